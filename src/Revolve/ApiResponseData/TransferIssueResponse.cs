/*
 * Maps player_id and takeover_code into two string fields, PlayerId and TransferCode, and carries
 * no other data.
 */
using Revolve.ModelData;
using Newtonsoft.Json;
namespace Revolve.ApiResponseData
{
    /// <summary>
    /// 引き継ぎ発行 APIResponseData
    /// </summary>
    public class TransferIssueResponse
    {
        [JsonProperty("player_id")]
        public string PlayerId;                     // プレイヤーID
        [JsonProperty("takeover_code")]      
        public string TransferCode;                  // 引き継ぎコード
    }
}
