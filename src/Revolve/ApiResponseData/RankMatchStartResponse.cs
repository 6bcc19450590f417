/*
 * Maps the state value as a string; the class is internal to its assembly.
 */
using Newtonsoft.Json;

namespace Revolve.ApiResponseData
{
    internal class RankMatchStartResponse
    {
        [JsonProperty("state")]
        public string State;
    }
}
