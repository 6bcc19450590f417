/*
 * Declares no fields, so a decoded instance carries no data at all.
 */
namespace Revolve.ApiResponseData
{
	public class FollowResponse
    {
	}
}
