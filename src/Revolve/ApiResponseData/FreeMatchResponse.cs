/*
 * Maps a reply's state and room_id, both as strings.
 */
using Newtonsoft.Json;

namespace Revolve.ApiResponseData
{
	public class FreeMatchResponse
    {
        [JsonProperty("state")]
        public string State;

        [JsonProperty("room_id")]
        public string RoomId;
	}
}
