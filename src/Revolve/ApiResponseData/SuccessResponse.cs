/*
 * Maps a reply's success flag into a bool; the class is internal to its assembly.
 */
using Newtonsoft.Json;

namespace Revolve.ApiResponseData
{
    internal class SuccessResponse
    {
        [JsonProperty("success")]
        public bool Success;
	}
}
