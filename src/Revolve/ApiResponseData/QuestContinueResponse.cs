/*
 * Maps gem_free and gem into two separate int balances, StoneFree and StonePayment, without
 * combining them.
 */
using Newtonsoft.Json;

namespace Revolve.ApiResponseData
{
	public class QuestContinueResponse
    {
        /// <summary>
        /// 無料ストーン
        /// </summary>
        [JsonProperty("gem_free")]
        public int StoneFree;
        /// <summary>
        /// 課金ストーン
        /// </summary>
        [JsonProperty("gem")]
        public int StonePayment;
	}
}
