/*
 * Reads rows of the daily_quest_schedule table, each naming a quest through QuestId.
 * GetCurrentModel loads every row through GetAllModel and narrows them with the base class's
 * GetAvailableModels. GetQuestMasterModel resolves an instance's quest through
 * MasterDailyQuestModel.GetQuest and keeps it on that instance.
 */
using System.Collections.Generic;
using Revolve.DbModels;
using Revolve.ModelData;
using Revolve.Models;
using Revolve.Models.Abstract;
using UnityEngine;

/// <summary>
/// 限定週間クエストスケジュールマスター
/// </summary>
namespace Revolve.Models
{
    public class MasterDailyQuestScheduleModel : ScheduleRepeatModelAbstract<MasterDailyQuestScheduleModelData> {
        // テーブル名
        public const string TableName = "daily_quest_schedule";

        // クエストマスターキャッシュ
        MasterDailyQuestModel _masterModel;

        public MasterDailyQuestScheduleModel() : base() { }

        /// <summary>
        /// デイリークエストマスター取得
        /// </summary>
        public MasterDailyQuestModel GetQuestMasterModel() {

            // Only a found quest stays cached. A null result from GetQuest is stored but fails
            // this check, so a missing quest is queried and logged again on every call.
            if(_masterModel != null) {
                return _masterModel;
            }
            _masterModel = MasterDailyQuestModel.GetQuest(modelData.QuestId);

            return _masterModel;
        }

        /// <summary>
        /// 現在有効なデイリークエストスケジュールモデルを取得
        /// </summary>
        /// <returns>The model.</returns>
        public static List<MasterDailyQuestScheduleModel> GetCurrentModel() {
            // Every call reads the whole table again before filtering.
            var allModels = GetAllModel();
            var currentModels = GetAvailableModels<MasterDailyQuestScheduleModel, MasterDailyQuestScheduleModelData>(allModels);

            return currentModels;
        }

        /// <summary>
        /// 全てのMasterDailyQuestScheduleModelを取得
        /// </summary>
        public static List<MasterDailyQuestScheduleModel> GetAllModel() {
            var selectDatas = DbModel.SimpleSelectAll<MasterDailyQuestScheduleModelData>(TableName);

            var models = new List<MasterDailyQuestScheduleModel>();
            foreach (var selectData in selectDatas) {
                models.Add(selectData.ToModel<MasterDailyQuestScheduleModel, MasterDailyQuestScheduleModelData>());
            }

            return models;
        }
    }
}
