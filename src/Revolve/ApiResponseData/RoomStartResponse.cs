/*
 * Maps battle_key and preceding. PlayFirst and PlaySecond name 1 and 2, though Preceding itself
 * accepts any int.
 */
using Newtonsoft.Json;

namespace Revolve.ApiResponseData
{
	public class RoomStartResponse
    {
        public const int PlayFirst = 1;
        public const int PlaySecond = 2;


        [JsonProperty("battle_key")]
        public string BattleKey;

        [JsonProperty("preceding")]
        public int Preceding;
	}
}
