/*
 * Reads rows of the event_quest table as MasterEventQuestModel objects, by quest id or all at
 * once, querying on every call. MasterEventQuestScheduleModel uses GetQuest to resolve its
 * QuestId.
 */
using System;
using System.Collections.Generic;
using Revolve.DbModels;
using Revolve.ModelData;
using Revolve.Models;
using Revolve.Models.Abstract;
using UnityEngine;

/// <summary>
/// 週間クエストマスター
/// </summary>
namespace Revolve.Models
{
  public class MasterEventQuestModel : QuestModelAbstract<MasterEventQuestModelData>
  {
    // テーブル名
    public const string TableName = "event_quest";

    public MasterEventQuestModel() : base() { }
    /// <summary>
    /// IDからデータを取得
    /// </summary>
    public static MasterEventQuestModel GetQuest(string id) {
      // The id is matched on quest_id and the first row is used. No match logs an error and
      // returns null.
      var selectDatas = DbModel.SimpleSelect<MasterEventQuestModelData>(TableName, "quest_id", id);

      if(selectDatas.Count <= 0) {
        Debug.LogError("Not Found MasterEventQuestModel quest_id = " + id);
        return null;
      }

      MasterEventQuestModelData selectData = selectDatas[0];
      return selectData.ToModel<MasterEventQuestModel, MasterEventQuestModelData>();
    }

    /// <summary>
    /// 全てのMasterEventQuestModelを取得
    /// </summary>
    public static List<MasterEventQuestModel> GetAllQuest() {
      // An empty table gives an empty list; a new list is built on each call.
      var selectDatas = DbModel.SimpleSelectAll<MasterEventQuestModelData>(TableName);

      List<MasterEventQuestModel> models = new List<MasterEventQuestModel>();
      foreach(var selectData in selectDatas) {
        models.Add(selectData.ToModel<MasterEventQuestModel, MasterEventQuestModelData>());
      }

      return models;
    }

  }
}
