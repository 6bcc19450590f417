/*
 * Maps gem_free and gem into StoneFree and StonePayment, two separate int balances.
 */
using Newtonsoft.Json;

namespace Revolve.ApiResponseData
{
	public class ShopPurchaseResponse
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
