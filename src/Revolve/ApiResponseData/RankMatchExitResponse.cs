/*
 * Maps get_point and get_exp into two ints; the class is internal.
 */
using Newtonsoft.Json;

namespace Revolve.ApiResponseData
{
    internal class RankMatchExitResponse
    {
        [JsonProperty("get_point")]
        public int GetPoint;
        [JsonProperty("get_exp")]
        public int GetExp;
    }
}
