using Revolve.ModelData;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Revolve.ApiResponseData
{
    /// <summary>
    /// Reply to QuestFinish. Reward lists are left null when their key is missing, so check for
    /// null before reading them.
    /// </summary>
    public class QuestFinishResponse
    {
        /// <summary>
        /// Clear rank as an int. Its scale is not set here.
        /// </summary>
        [JsonProperty("rank")]
        public int Rank;

        /// <summary>
        /// ユーザのEXP獲得量
        /// </summary>
        [JsonProperty("exp")]
        public int Exp;

        /// <summary>
        /// ユーザのゴールド獲得量
        /// </summary>
        [JsonProperty("gold")]
        public int Gold;

        /// <summary>
        /// パートナーの獲得メダル数
        /// </summary>
        [JsonProperty("reward_medal")]
        public int RewardMedal;

        /// <summary>
        /// パートナーの保持メダル数
        /// </summary>
        [JsonProperty("total_medal")]
        public int TotalMedal;

        /// <summary>
        /// ユーザの無料ストーン
        /// </summary>
        [JsonProperty("gem_free")]
        public int StoneFree;

        /// <summary>
        /// ユーザの課金ストーン
        /// </summary>
        [JsonProperty("gem")]
        public int StonePayment;

        /// <summary>
        /// ゴールドドロップ量
        /// </summary>
        [JsonProperty("gold_drop")]
        public int DropGold;

        /// <summary>
        /// EXクエスト解放ID
        /// </summary>
        [JsonProperty("ex_quest_id")]
        public string ExQuestId;
        /// <summary>
        /// 初回クエストクリア報酬一覧
        /// </summary>
        [JsonProperty("first_clear_reward")]
        public List<RewadModelData> FirstClearReward;

        /// <summary>
        /// クエストクリア報酬一覧
        /// </summary>
        [JsonProperty("clear_reward")]
        public List<RewadModelData> ClearReward;

        /// <summary>
        /// スピードクリアクエストの報酬一覧
        /// </summary>
        [JsonProperty("speed_clear_reward")]
        public List<RewadModelData> SpeedClearReward;

        /// <summary>
        /// コンティニューなしでクリアした場合の報酬一覧
        /// </summary>
        [JsonProperty("no_continue_reward")]
        public List<RewadModelData> NoContinueClearReward;

        /// <summary>
        /// 通常のドロップ報酬
        /// </summary>
        [JsonProperty("normal_drop")]
        public List<RewadModelData> NormalDropReward;

        /// <summary>
        /// レア報酬
        /// </summary>
        [JsonProperty("rare_drop")]
        public List<RewadModelData> RareDropReward;

        /// <summary>
        /// デッキ報酬一覧
        /// </summary>
        [JsonProperty("decks")]
        public List<DeckModelData> AddDeckList;
    }
}
