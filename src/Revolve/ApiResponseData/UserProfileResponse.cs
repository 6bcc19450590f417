/*
 * Carries a full user profile reply: the user record with decks, cards, quests, exchanges,
 * partners, items, missions, rank match data, presents, information entries, packs and monthly
 * payment data. Each field is bound by its JsonProperty key, and field casing varies, so go by the
 * keys.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Revolve.ModelData;

namespace Revolve.ApiResponseData
{
    public class UserProfileResponse
    {
        [JsonProperty("user")]
        public UserModelData user;
        /// <summary>
        /// Titles arrive as plain string-to-string maps rather than a model type, so their inner
        /// keys are not fixed here.
        /// </summary>
        [JsonProperty("titles")]
        public List<Dictionary<string, string>> titleIdList;
        [JsonProperty("decks")]
        public List<DeckModelData> deckList;
        [JsonProperty("cards")]
        public List<UserCardModelData> userCardList;
        [JsonProperty("quests")]
        public UserQuestsModelData userQuests;
        [JsonProperty("exchange_data")]
        public List<UserExchangeModelData> userExchangeList;
        [JsonProperty("partner_data")]
        public List<UserPartnerModelData> userPartnerList;
        [JsonProperty("items")]
        public UserItemGroupModelData userItems;
        /// <summary>
        /// Achievement and event missions share one model type and differ only by their JSON key.
        /// </summary>
        [JsonProperty("achieve_mission")]
        public List<UserReceivedMissionModelData> AchieveMission;
        [JsonProperty("event_mission")]
        public List<UserReceivedMissionModelData> EventMission;
        [JsonProperty("rank_match_data")]
        public List<UserRankMatchDataModelData> RankMatchData;
        [JsonProperty("present_list")]
        public List<UserPresentModelData> PresentDataList;
        [JsonProperty("information_list")]
        public List<MasterInformationModelData> InformationDataList;
        [JsonProperty("ex_stock_quest_list")]
        public List<Dictionary<string, string>> StockQuestIdlist;
        [JsonProperty("management_pack_list")]
        public List<UserManagementPackModelData> ManagementPackList;
        /// <summary>
        /// A single object, unlike most of the neighboring list fields.
        /// </summary>
        [JsonProperty("monthly_payment_data")]
        public UserMonthlyPaymentModelData MonthlyPaymentData;
    }
}
