/*
 * Maps the cards array into PackResponseCardModel entries, each carrying only a card_id string.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Revolve.ApiResponseData
{
    public class PackResponseCardModel
    {
        [JsonProperty("card_id")]
        public string CardId;
    }

    public class PackResponse
    {
        [JsonProperty("cards")]
        public List<PackResponseCardModel> Cards;
    }
}
