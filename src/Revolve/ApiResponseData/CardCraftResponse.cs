/*
 * Declares no fields, so an instance decoded from any body holds no data.
 */
namespace Revolve.ApiResponseData
{
	public class CardCraftResponse
    {
	}
}
