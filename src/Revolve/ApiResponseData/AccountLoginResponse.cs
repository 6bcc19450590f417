/*
 * Maps session_data, tutorial_state and high_version. The tutorial state arrives as an int and the
 * high version as a string.
 */
using Revolve.ModelData;
using Newtonsoft.Json;

namespace Revolve.ApiResponseData
{
    public class AccountLoginResponse
    {
        [JsonProperty("session_data")]
        public SessionModelData Session;

        // 遊び方再生の状態
        [JsonProperty("tutorial_state")]
        public int TutorialState;

        // 高バージョンのApp.ver
        [JsonProperty("high_version")]
        public string HighVersion;
    }
}
