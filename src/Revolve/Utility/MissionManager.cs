/*
 * Builds the mission lists shown to the player and counts how many are complete. Normal missions
 * come straight from the user's stored list. Achievement and event missions are rebuilt on each
 * call from master data: entries are filtered by priority, by received ids and by an opening
 * prerequisite. Each kept entry then gets a progress count from TargetToCount and a state from
 * comparing that count with the master Amount, and the list is sorted by priority. TargetToCount
 * reads the shared OutGameDataContainer singleton, so results reflect whatever quest and action
 * data it holds at call time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Revolve.DataContainer;
using Revolve.ModelData;
using Revolve.Models;
using UniRx;
using Revolve.Utility.MonoBehaviour;

namespace Revolve.Utility
{
    public class MissionManager
    {
        /// <summary>
        /// 達成済みの数を取得する
        /// </summary>
        /// <returns></returns>
        public static int GetCompleteCount()
        {
            // Each getter builds a fresh list, so this call rebuilds every achievement and event
            // mission and re-runs TargetToCount for each. The three counts are simply added, with
            // no de-duplication across lists.
            var normalCount = GetNormalMissions().Count(x => x.Item1.State == UserMissionModel.MissionState.Succeed);
            var achieveCount = GetAchieveMissions().Count(x => x.Item1.State == UserMissionModel.MissionState.Succeed);
			var eventCount = GetEventMissions ().Count(x => x.Item1.State == UserMissionModel.MissionState.Succeed);
            return normalCount + achieveCount + eventCount;
        }

        public static List<System.Tuple<UserMissionModelData, MasterNormalMissionModel>> GetNormalMissions()
        {
            // Only the user's stored normal-mission list drives this result. No filtering or
            // sorting is applied, so order and length match the stored list.
            var userNormalMission = SingletonMonoBehaviour<OutGameDataContainer>.Instance.Mission.UserNormalMissionDataList;
            // A null or empty MissionId yields a null master model in Item2 instead of a lookup,
            // so callers must allow Item2 to be null.
            return userNormalMission
                .Select(x => new System.Tuple<UserMissionModelData, MasterNormalMissionModel>(x, string.IsNullOrEmpty(x.MissionId) ? null : MasterMissionModel.GetNormalModel(x.MissionId)))
                .ToList();
        }

        /// <summary>
        /// 達成/未達成を表示するミッション取得
        /// </summary>
        /// <returns></returns>
        public static List<System.Tuple<UserMissionModelData, MasterAchieveMissionModel>> GetAchieveMissions()
        {
            // 例外ミッション判定用のキャッシュを開始する
            MasterExceptionMissionModel.CacheStart();

            // 未達成リスト抽出
            // 表示条件
            // AchieveMissionのMissionIdがUserのReceivedMissionIdに含まれていない && (
            //   オープン条件なし
            //   || オープン条件のMissionIdがReceivedMissionIdに含まれている
            var achieveModels = MasterMissionModel.GetAchieveModels();
            var receivedMissions = SingletonMonoBehaviour<OutGameDataContainer>.Instance.Mission.UserReceivedMissionIds;
            // Beyond the received and prerequisite checks, entries with priority 0 are dropped.
            // For example, an entry whose open mission id is m1 appears only after m1 is in the
            // received ids, and it disappears once its own id is received.
            var notReceivedMissions = achieveModels.FindAll(model => (model.GetPriority() != 0) &&
                !receivedMissions.Contains(model.ModelData.MissionId) &&
                (string.IsNullOrEmpty(model.GetOpenMissionId()) ||
                (receivedMissions.Contains(model.GetOpenMissionId()))));

            // ユーザデータ取得
            var achieveList = notReceivedMissions
                .Select(master => 
                {
                    // A new user record is built here rather than read from stored state, so
                    // progress comes solely from TargetToCount.
                    var data = new UserMissionModelData();
                    data.MissionId = master.ModelData.MissionId;
                    // ClearCount is the live progress value. State becomes 2 once ClearCount
                    // reaches or exceeds the master Amount, otherwise 1; for example, a count of 5
                    // against Amount 5 gives 2, and 4 gives 1.
                    data.ClearCount = TargetToCount(master.ModelData.MissionId, master.ModelData.Category, master.ModelData.Target);
                    // 達成/未達成
                    data.State = (data.ClearCount >= master.ModelData.Amount
                        ? 2 : 1);
                    // Results are then ordered by ascending master priority. OrderBy is stable, so
                    // entries with equal priority keep their master-data order.
                    return new System.Tuple<UserMissionModelData, MasterAchieveMissionModel>(data, master);
                }).OrderBy(x => x.Item2.GetPriority()).ToList();

            // ミッション種類キャッシュをクリア
            MasterExceptionMissionModel.CacheEnd();

            // ToList ran before CacheEnd, so every TargetToCount call inside the Select happened
            // while the exception-mission cache was open. Returning the lazy query instead would
            // defer those calls until after CacheEnd.
            return achieveList;
        }

		/// <summary>
		/// Follows the same filter, progress and ordering steps as GetAchieveMissions, but over the
		/// event master list, and additionally requires isActiveMission to be true.
		/// </summary>
		public static List<System.Tuple<UserMissionModelData, MasterEventMissionModel>> GetEventMissions()
		{
			// 未達成リスト抽出
			// 表示条件
			// AchieveMissionのMissionIdがUserのReceivedMissionIdに含まれていない && (
			//   オープン条件なし
			//   || オープン条件のMissionIdがReceivedMissionIdに含まれている
			var achieveModels = MasterMissionModel.GetEventModels();
			var receivedMissions = SingletonMonoBehaviour<OutGameDataContainer>.Instance.Mission.UserReceivedMissionIds;
			var notReceivedMissions = achieveModels.FindAll(model => (model.GetPriority() != 0) &&
				model.isActiveMission () &&
				!receivedMissions.Contains(model.ModelData.MissionId) &&
				(string.IsNullOrEmpty(model.GetOpenMissionId()) ||
				(receivedMissions.Contains(model.GetOpenMissionId()))));

			// ユーザデータ取得
			var achieveList = notReceivedMissions
				.Select(master => 
					{
						var data = new UserMissionModelData();
						data.MissionId = master.ModelData.MissionId;
						// Progress and state are derived exactly as for achievement missions: the
						// same TargetToCount routing, with state 2 once ClearCount reaches Amount
						// and 1 below it.
						data.ClearCount = TargetToCount(master.ModelData.MissionId, master.ModelData.Category, master.ModelData.Target);
						// 達成/未達成
						data.State = (data.ClearCount >= master.ModelData.Amount
							? 2 : 1);
						return new System.Tuple<UserMissionModelData, MasterEventMissionModel>(data, master);
					}).OrderBy(x => x.Item2.GetPriority()).ToList();

			return achieveList;
		}


        /// <summary>
        /// The play count for one quest key is wins plus losses, so 3 wins and 2 losses give 5. A
        /// key absent from the dictionary counts as 0 rather than throwing.
        /// </summary>
        private static int GetPlayCount(Dictionary<string, UserQuestModelData> dic, string target)
        {
            return dic.ContainsKey(target) ? (dic[target].WinCount + dic[target].LoseCount) : 0;
        }

        /// <summary>
        /// Returns only the stored WinCount for the key, or 0 when the key is absent.
        /// </summary>
        private static int GetWinCount(Dictionary<string, UserQuestModelData> dic, string target)
        {
            return dic.ContainsKey(target) ? dic[target].WinCount : 0;
        }

        /// <summary>
        /// 対象キーのストーリー/パートナー/デイリーの内訳情報が存在していたら戦闘済とする
        /// </summary>
        /// <returns>1 if the quest was played, 0 otherwise.</returns>
        private static int CheckRead(Dictionary<string, UserQuestModelData> dic, string target)
        {
            // Presence of the key alone counts as read, so the result is always 0 or 1 regardless
            // of win or loss counts.
            return dic.ContainsKey(target) ? 1 : 0;
        }

        /// <summary>
        /// 内訳情報のプレイ回数の合計を取得する
        /// </summary>
        /// <returns>The use count.</returns>
        private static int TotalUseCount(Dictionary<string, UserQuestModelData> dic)
        {
            // Sums wins plus losses over every entry; an empty dictionary yields 0.
            int total = 0;
            var e = dic.Values.GetEnumerator();
            while (e.MoveNext())
            {
                total += e.Current.WinCount + e.Current.LoseCount;
            }
            return total;
        }

        /// <summary>
        /// 内訳情報の勝利回数の合計を取得する
        /// </summary>
        /// <returns>The won count.</returns>
        private static int TotalWinCount(Dictionary<string, UserQuestModelData> dic)
        {
            // Sums WinCount over every entry and ignores losses; an empty dictionary yields 0.
            int total = 0;
            var e = dic.Values.GetEnumerator();
            while (e.MoveNext())
            {
                total += e.Current.WinCount;
            }
            return total;
        }

        /// <summary>
        /// Maps a mission's category and target to its current progress number, and the order of
        /// checks matters. An exception-table entry for the mission id is checked first. Next, any
        /// target beginning with partner_ is handled entirely by the per-partner branch. Only other
        /// targets reach the general category switch, and unmatched combinations return 0.
        /// </summary>
        private static int TargetToCount(string mission_id, string category, string target)
        {
            var actionData = SingletonMonoBehaviour<OutGameDataContainer>.Instance.Mission.UserActionData;
            // カウント対象
            var userQuests = SingletonMonoBehaviour<OutGameDataContainer>.Instance.Quests;

            // 例外ミッションチェック
            // 大人の事情でtargetが使えないミッション
            if( MasterExceptionMissionModel.GetAll().ContainsKey( mission_id ) ){
                // The exception table is read twice, once for the key check and once for the
                // value. Only the three flag names below return early; any other exception name
                // falls through to the normal category handling.
                var exception_name = MasterExceptionMissionModel.GetAll()[ mission_id ];
                
                switch( exception_name )
                {
                    case "deck_change_flag":
                        return actionData.DeckChangeFlag;

                    case "card_sell_flag":
                        return actionData.CardSellFlag;

                    case "card_analysis_flag":
                        return actionData.CardAnalysisFlag;
                }
            }

            // パートナー種類
            if (target.IndexOf("partner_") == 0)
            {
                // A target starting with partner_ is treated as a partner key. If the partner
                // action data has no entry for it, the result is 0.
                var userPartnerActionData = SingletonMonoBehaviour<OutGameDataContainer>.Instance.Mission.UserPartnerActionData;
                if (!userPartnerActionData.ContainsKey(target))
                {
                    return 0;
                }
                var actionDataModel = userPartnerActionData[target];
                //目的で判断
                switch (category)
                {
                    // クエスト
                    case "quest_play": return actionDataModel.StoryUseCount + actionDataModel.PartnerUseCount + actionDataModel.DailyUseCount + actionDataModel.EventUseCount + actionDataModel.ExUseCount;
                    // Combined counts add the five quest modes; for example, story 2, partner 1,
                    // daily 0, event 3 and ex 1 wins give a quest_win of 7.
                    case "quest_win": return actionDataModel.StoryWinCount + actionDataModel.PartnerWinCount + actionDataModel.DailyWinCount + actionDataModel.EventWinCount + actionDataModel.ExWinCount;
                    // Category names such as story_quest_play also appear in the general switch,
                    // where the target is a quest id. Here the partner prefix on the target
                    // selects per-partner totals instead.
                    case "story_quest_play": return actionDataModel.StoryUseCount;
                    case "story_quest_win": return actionDataModel.StoryWinCount;
                    case "partner_quest_play": return actionDataModel.PartnerUseCount;
                    case "partner_quest_win": return actionDataModel.PartnerWinCount;
                    case "daily_quest_play": return actionDataModel.DailyUseCount;
                    case "daily_quest_win": return actionDataModel.DailyWinCount;
                    case "event_quest_play": return actionDataModel.EventUseCount;
                    case "event_quest_win": return actionDataModel.EventWinCount;
                    case "ex_quest_play": return actionDataModel.ExUseCount;
                    case "ex_quest_win": return actionDataModel.ExWinCount;

                    // 対戦
                    case "multi_play": return actionDataModel.RankUseCount + actionDataModel.FreeUseCount;
                    // Multi-match values add the ranked and free counts for this partner.
                    case "multi_win": return actionDataModel.RankWinCount + actionDataModel.FreeWinCount;
                    case "rank_match_play": return actionDataModel.RankUseCount;
                    case "rank_match_win": return actionDataModel.RankWinCount;
                    case "free_match_play": return actionDataModel.FreeUseCount;
                    case "free_match_win": return actionDataModel.FreeWinCount;

                    // ストーリー時のパートナー限定での戦闘数カウント
                    case "partner_quest_group_play":
                        // Counts battles across the quests PartnerQuestModel lists for this
                        // partner target, adding wins plus losses only for quests the user has
                        // stored data for. Quests never played add nothing.
                        int playCount = 0;
                        PartnerQuestModel.GetPartnerQuest(target).ForEach(x =>
                            {
                                string q_id = x.ModelData.QuestId;
                                if (userQuests.PartnerQuests.ContainsKey(q_id))
                                {
                                    playCount += (userQuests.PartnerQuests[q_id].WinCount + userQuests.PartnerQuests[q_id].LoseCount);
                                }
                            });
                        return playCount;

                    case "partner_quest_group_win":
                        // Same walk as the play case, but adds only wins.
                        int winCount = 0;
                        PartnerQuestModel.GetPartnerQuest(target).ForEach(x =>
                            {
                                string q_id = x.ModelData.QuestId;
                                if (userQuests.PartnerQuests.ContainsKey(q_id))
                                {
                                    winCount += (userQuests.PartnerQuests[q_id].WinCount);
                                }
                            });
                        return winCount;
                }

                // Reached for any category not listed above, so partner targets never fall into
                // the general switch.
                return 0;
            }

            // For aggregate categories such as quest, story_quest or multi, the target acts as a
            // selector: exactly play returns the play total, and any other target, not only win,
            // returns the win total.
            switch (category)
            {
                // クエスト
                case "quest": return target == "play" ? actionData.PlayCount : actionData.WinCount;
                // For story_quest with target play, wins plus losses are summed across every
                // stored story quest; two quests at 3+1 and 2+0 give 6.
                case "story_quest": return target == "play" ? TotalUseCount(userQuests.StoryQuests) : TotalWinCount(userQuests.StoryQuests);
                // The _play, _win and _read variants instead treat the target as a single quest id
                // in the matching dictionary.
                case "story_quest_play": return GetPlayCount(userQuests.StoryQuests, target);
                case "story_quest_win": return GetWinCount(userQuests.StoryQuests, target);
                case "story_quest_read": return CheckRead(userQuests.StoryQuests, target);
                case "partner_quest": return target == "play" ? TotalUseCount(userQuests.PartnerQuests) : TotalWinCount(userQuests.PartnerQuests);
                case "partner_quest_play": return GetPlayCount(userQuests.PartnerQuests, target);
                case "partner_quest_win": return GetWinCount(userQuests.PartnerQuests, target);
                case "partner_quest_read": return CheckRead(userQuests.PartnerQuests, target);
                case "daily_quest": return target == "play" ? TotalUseCount(userQuests.DailyQuests) : TotalWinCount(userQuests.DailyQuests);
                case "daily_quest_play": return GetPlayCount(userQuests.DailyQuests, target);
                case "daily_quest_win": return GetWinCount(userQuests.DailyQuests, target);
                case "daily_quest_read": return CheckRead(userQuests.DailyQuests, target);
                case "event_quest": return target == "play" ? TotalUseCount(userQuests.EventQuests) : TotalWinCount(userQuests.EventQuests);
                case "event_quest_play": return GetPlayCount(userQuests.EventQuests, target);
                case "event_quest_win": return GetWinCount(userQuests.EventQuests, target);
                case "event_quest_read": return CheckRead(userQuests.EventQuests, target);
                case "ex_quest": return target == "play" ? TotalUseCount(userQuests.ExQuests) : TotalWinCount(userQuests.ExQuests);
                case "ex_quest_play": return GetPlayCount(userQuests.ExQuests, target);
                case "ex_quest_win": return GetWinCount(userQuests.ExQuests, target);
                case "ex_quest_read": return CheckRead(userQuests.ExQuests, target);

                // 対戦
                case "multi": return target == "play" ? (actionData.RankPlayCount + actionData.FreePlayCount) : (actionData.RankWinCount + actionData.FreeWinCount);
                case "rank_match": return target == "play" ? actionData.RankPlayCount : actionData.RankWinCount;
                case "free_match": return target == "play" ? actionData.FreePlayCount : actionData.FreeWinCount;

                // カード
                case "card":
                    // Only evolution and create are recognised here; any other card target breaks
                    // out and returns 0.
                    switch (target)
                    {
                        case "evolution": return actionData.CardEvolution;
                        case "create": return actionData.CardCreate;
                    }
                    break;
                // ログイン
                case "login": return actionData.LoginCount;
                // フォロワー機能
                case "follower": return SingletonMonoBehaviour<OutGameDataContainer>.Instance.UserModel.ModelData.FollowerCount;
				// Like login and follower, the remaining cases ignore target and return a stored
				// value directly.
				case "rank_match_rank": return SingletonMonoBehaviour<OutGameDataContainer>.Instance.Mission.UserActionData.HighestRank;

				// ランク報酬
				case "user_rank": return SingletonMonoBehaviour<OutGameDataContainer>.Instance.UserModel.ModelData.Rank;
            }
            // Unknown categories, and card targets not matched above, produce 0 progress.
            return 0;
        }
    }
}
