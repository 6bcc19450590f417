/*
 * Reads rows of the daily_quest table as MasterDailyQuestModel objects, either one by quest id or
 * all of them. Nothing is cached, so every call queries the table. MasterDailyQuestScheduleModel
 * calls GetQuest to resolve its QuestId.
 */
using System;
using System.Collections.Generic;
using Revolve.DbModels;
using Revolve.ModelData;
using Revolve.Models;
using Revolve.Models.Abstract;
using UnityEngine;

/// <summary>
/// 限定週間クエストマスター
/// </summary>
namespace Revolve.Models
{
    public class MasterDailyQuestModel : QuestModelAbstract<MasterDailyQuestModelData> {
        // テーブル名
        public const string TableName = "daily_quest";

        public MasterDailyQuestModel() : base() { }

        /// <summary>
        /// IDからデータを取得
        /// </summary>
        public static MasterDailyQuestModel GetQuest(string id) {
            // Only the first matching row is used. No match logs an error and returns null, so
            // callers must check the result for null.
            var selectDatas = DbModel.SimpleSelect<MasterDailyQuestModelData>(TableName, "quest_id", id);

            if (selectDatas.Count <= 0) {
                Debug.LogError("Not Found MasterDailyQuestModel quest_id = " + id);
                return null;
            }

            MasterDailyQuestModelData selectData = selectDatas[0];
            return selectData.ToModel<MasterDailyQuestModel, MasterDailyQuestModelData>();
        }

        /// <summary>
        /// 全てのMasterDailyQuestModelを取得
        /// </summary>
        public static List<MasterDailyQuestModel> GetAllQuest() {
            // An empty table gives an empty list; a new list is built on each call.
            var selectDatas = DbModel.SimpleSelectAll<MasterDailyQuestModelData>(TableName);

            var models = new List<MasterDailyQuestModel>();
            foreach (var selectData in selectDatas) {
                models.Add(selectData.ToModel<MasterDailyQuestModel, MasterDailyQuestModelData>());
            }

            return models;
        }

    }
}
