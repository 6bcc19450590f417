/*
 * Response type for an unfollow call; it declares no fields.
 */
namespace Revolve.ApiResponseData
{
    public class UnFollowResponse
    {
    }
}
