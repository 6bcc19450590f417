/*
 * Holds a user transfer reply: an integer state to compare against the three constants, plus a
 * pass code and session data, each bound by its JSON key.
 */
using Newtonsoft.Json;
using Revolve.ModelData;

namespace Revolve.ApiResponseData
{
    public class TransferUserResponse
    {
        public const int StateSuccess = 0;
        public const int StateAlreadyUsed = 1;
        public const int StateNotFound = 2;

        [JsonProperty("state")]
        public int State;

        [JsonProperty("pass_code")]
        public string PassCode;

        [JsonProperty("session_data")]
        public SessionModelData Session;
    }
}
