using Newtonsoft.Json;
using Revolve.ModelData.Abstract;

namespace Revolve.ModelData
{
    /// <summary>
    /// ユーザーランクマッチモデルデータクラス
    /// </summary>
    public class UserRankMatchDataModelData : ModelDataAbstract
    {
        /// <summary>ランクマッチID</summary>
        [JsonProperty("rank_match_id")]
        public string RankMatchId;

        /// <summary>ランクマッチ内RP</summary>
        [JsonProperty("point")]
        public int RankPoint;

        /// <summary>ランクマッチ内ランク</summary>
        [JsonProperty("rank")]
        public string Rank;
    }
}
