/*
 * Maps the cards array of a reply into a list of UserCardModelData.
 */
using System.Collections.Generic;
using Revolve.ModelData;
using Newtonsoft.Json;

namespace Revolve.ApiResponseData
{
    public class CardListResponse
    {
        [JsonProperty("cards")]
        public List<UserCardModelData> CardList;
    }
}
