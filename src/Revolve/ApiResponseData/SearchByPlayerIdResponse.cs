/*
 * Maps state as an int and user as ProfileModelData. SearchErrorState members are numbered 0, 1
 * and 2, so comparing with State needs a cast; for example, (int)SearchErrorState.eNotFound is 1.
 */
using Revolve.ModelData;
using Newtonsoft.Json;

namespace Revolve.ApiResponseData
{
    public class SearchByPlayerIdResponse
    {
        public enum SearchErrorState
        {
            eNone,
            eNotFound,
            eAlready,
        }

        [JsonProperty("state")]
        public int State;

        [JsonProperty("user")]
        public ProfileModelData profileData;
    }
}
