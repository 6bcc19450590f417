/*
 * Maps a reply's get_exp value into the int GetExp.
 */
using Newtonsoft.Json;

namespace Revolve.ApiResponseData
{
	public class FreeMatchExitResponse
    {
        [JsonProperty("get_exp")]
        public int GetExp;
	}
}
