/*
 * Maps get_point, total_point and get_exp as ints, and decks into DeckModelData entries. The
 * gained points and the total points arrive as separate values.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using Revolve.ModelData;

namespace Revolve.ApiResponseData
{
	public class RoomEndResponse
    {
        [JsonProperty("get_point")]
        public int GetRankPoint;

        [JsonProperty("total_point")]
        public int TotalRankPoint;

        [JsonProperty("get_exp")]
        public int GetExp;

        [JsonProperty("decks")]
        public List<DeckModelData> AddDeckList;
	}
}
