/*
 * Maps a reply that carries pass_code, session_data and success into a string, a SessionModelData
 * and a bool.
 */
using Revolve.ModelData;
using Newtonsoft.Json;

namespace Revolve.ApiResponseData
{
    public class AccountCreateResponse
    {
        [JsonProperty("pass_code")]          public string PassCode;
        [JsonProperty("session_data")]    public SessionModelData Session;
        [JsonProperty("success")]       public bool Success;
    }
}
