/*
 * Builds the list of quests currently offered to the player by merging scheduled event quests and
 * scheduled daily quests. Each schedule entry is resolved to its quest master model, filtered by
 * IsOpen against quest ids from the OutGameDataContainer quest map, and converted to
 * QuestCommonData. Event quests are placed before daily ones.
 */
using System.Collections.Generic;
using System.Linq;
using Revolve.DataContainer;
using Revolve.DbModels;
using Revolve.ModelData;
using Revolve.Models.Abstract;
using Revolve.Utility;
using Revolve.Utility.MonoBehaviour;
using UnityEngine;

namespace Revolve.Models
{
    public class MasterAllEventScheduleModel
    {
        public MasterAllEventScheduleModel()
        {
        }

        public static List<QuestCommonData> GetCurrentEventQuest()
        {
            var currentEventModels = MasterEventQuestScheduleModel.GetCurrentModel();
            var questMap = SingletonMonoBehaviour<OutGameDataContainer>.Instance.Quests.AllQuests;

            //ユーザーの保持しているクリア情報から判別
            var quest = currentEventModels.Select(x =>
                    x.GetQuestMasterModel())
                .Cast<MasterEventQuestModel>()
                .ToList();
            // Only quests won at least once count as cleared for event quests.
            var clearList = questMap.Where(x => x.Value.WinCount > 0)
                .ToDictionary(x => x.Key, x => x.Value).Keys.ToList();
            quest = quest.Where(x => x.IsOpen(clearList)).ToList();

            var returnValue = new List<QuestCommonData>();
            foreach (var resultData in quest)
            {
                returnValue.Add(resultData.ToCommonData());
            }


            var currentDailyModels = MasterDailyQuestScheduleModel.GetCurrentModel();
            var dailyQuest = currentDailyModels.Select(x =>
                    x.GetQuestMasterModel())
                .Cast<MasterDailyQuestModel>()
                .ToList();
            // Daily quests are checked against every quest id in the map, won or not.
            dailyQuest = dailyQuest.Where(x => x.IsOpen(new List<string>(questMap.Keys))).ToList();
            foreach (var resultData in dailyQuest)
            {
                returnValue.Add(resultData.ToCommonData());
            }

            return returnValue;
        }
    }
}
