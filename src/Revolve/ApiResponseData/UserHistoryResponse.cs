/*
 * Receives a user's play history as JSON: arena rank progress, follower and login counts, win and
 * streak tallies per mode, card evolution and creation counts, and per-partner usage entries.
 * Newtonsoft binds each field by its JsonProperty key, so the C# names do not always match the
 * keys.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Revolve.ApiResponseData
{
    public class UserHistoryResponse
    {
        /// <summary>
        /// One partner_use_data entry: a partner id string and how many times that partner was
        /// used, read from use_count.
        /// </summary>
        public class PartnerUserdData {
            [JsonProperty("partner_id")]
            public string PartnerId;
            [JsonProperty("use_count")]
            public int UsedCount;
        }

        [JsonProperty("arena_rank")]
        public int ArenaRank;
        [JsonProperty("arena_next_exp")]
        public int ArenaNextExp;
        [JsonProperty("arena_highest_rank")]
        public int ArenaHighestRank;
        [JsonProperty("follower_num")]
        public int FollowerNum;
        /// <summary>
        /// Filled from the mutual_follower_num key despite its field name.
        /// </summary>
        [JsonProperty("mutual_follower_num")]
        public int EachFollowerNum;
        [JsonProperty("login_succession")]
        public int LoginSuccessionNum;
        [JsonProperty("login_count")]
        public int LoginCount;
        [JsonProperty("total_gold")]
        public int TotalGold;
        [JsonProperty("exp")]
        public int TotalExp;
        [JsonProperty("total_play_count")]
        public int TotalPlayCount;
        [JsonProperty("total_win_count")]
        public int TotalWinCount;
        [JsonProperty("no_continue_count")]
        public int TotalNoContinueCount;
        [JsonProperty("free_win_count")]
        public int TotalFreeWinCount;
        [JsonProperty("free_succession")]
        public int FreeWinSuccessionNum;
        [JsonProperty("highest_free_succession")]
        public int FreeWinHeighestSuccessionNum;
        [JsonProperty("rank_win_count")]
        public int TotalRankWinCount;
        [JsonProperty("rank_succession")]
        public int RankWinSuccessionNum;
        [JsonProperty("highest_rank_succession")]
        public int RankWinHeighestSuccessionNum;
        [JsonProperty("card_evolution")]
        public int CardEvolutionCount;
        /// <summary>
        /// Bound to the card_create key, not a craft-named key.
        /// </summary>
        [JsonProperty("card_create")]
        public int CardCraftCount;
        /// <summary>
        /// Left null when the key is missing or null in the JSON, so iterate only after a null
        /// check.
        /// </summary>
        [JsonProperty("partner_use_data")]
        public List<PartnerUserdData> PartnerUsedDatas;
    }
}
