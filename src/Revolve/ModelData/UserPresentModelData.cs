using Newtonsoft.Json;
using Revolve.ModelData.Abstract;

namespace Revolve.ModelData
{
	/// <summary>
	/// ユーザープレゼントモデルデータクラス
	/// </summary>
	[JsonObject("present_data")]
    public class UserPresentModelData : ModelDataAbstract
    {
        /// <summary>受取ボタン表示</summary>
        public const int PresentStateNotYetReceive = 0;

        /// <summary>消滅</summary>
        public const int PresentStateReceive = 1;

        /// <summary>受取済(不使用)</summary>
        public const int PresentStateExpired = 3;

        /// <summary>期限切れ</summary>
        public const int PresentStateDelete = 4;

        /// <summary>プレゼントID</summary>
        [JsonProperty("present_id")]
        public string PresentId;

        /// <summary>タイトル</summary>
        [JsonProperty("title")]
        public string Title;

        /// <summary>カテゴリー</summary>
        [JsonProperty("category")]
        public string Category;

        /// <summary>アイテムのID</summary>
        [JsonProperty("item_id")]
        public string ItemId;

        /// <summary>個数</summary>
        [JsonProperty("num")]
        public int Num;

        /// <summary>プレゼント状態</summary>
        [JsonProperty("state")]
        public int State;

        /// <summary>ロック状態</summary>
        [JsonProperty("lock_flag")]
        public int LockFlag;

        /// <summary>説明文</summary>
        [JsonProperty("description")]
        public string Description;

        /// <summary>受取期限</summary>
        [JsonProperty("receipt_deadline")]
        public string ReceiptLimitAt;

        /// <summary>作成日時</summary>
        [JsonProperty("created_at")]
        public string CreatedAt;
    }
}
