/*
 * Maps a reply's room_id into the string RoomId.
 */
using Newtonsoft.Json;

namespace Revolve.ApiResponseData
{
	public class RoomCreateResponse
    {
        [JsonProperty("room_id")]
        public string RoomId;
	}
}
