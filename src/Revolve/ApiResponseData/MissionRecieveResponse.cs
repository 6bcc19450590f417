/*
 * Maps reward_id, reward_amount and reward_category. Only the amount is numeric; the id and
 * category stay strings.
 */
using Revolve.ModelData;
using Newtonsoft.Json;

namespace Revolve.ApiResponseData
{
    public class MissionRecieveResponse
    {
        [JsonProperty("reward_id")]
        public string RewardId;

        [JsonProperty("reward_amount")]
        public int RewardAmount;

        [JsonProperty("reward_category")]
        public string RewardCategory;
    }
}
