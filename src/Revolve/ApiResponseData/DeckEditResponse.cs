/*
 * Maps deck_cards to a single string field rather than a collection.
 */
using Newtonsoft.Json;

namespace Revolve.ApiResponseData
{
	public class DeckEditResponse
    {
        [JsonProperty("deck_cards")]
        public string DeckCardIds;
	}
}
