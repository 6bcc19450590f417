/*
 * Maps state and room_id as strings; the class is visible only inside its assembly.
 */
using Newtonsoft.Json;

namespace Revolve.ApiResponseData
{
    internal class RankMatchResponse
    {
        [JsonProperty("state")]
        public string State;

        [JsonProperty("room_id")]
        public string RoomId;
	}
}
