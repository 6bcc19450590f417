/*
 * Reads rows of the ex_quest table as MasterExQuestModel objects, one by quest id or all of them.
 * Nothing is cached, so each call queries the table.
 */
using System;
using System.Collections.Generic;
using Revolve.DbModels;
using Revolve.ModelData;
using Revolve.Models;
using Revolve.Models.Abstract;
using UnityEngine;

/// <summary>
/// ExtraStageクエストマスター
/// </summary>
namespace Revolve.Models
{
  public class MasterExQuestModel : QuestModelAbstract<MasterExQuestModelData>
  {
    // テーブル名
    public const string TableName = "ex_quest";

    public MasterExQuestModel() : base() { }
    /// <summary>
    /// IDからデータを取得
    /// </summary>
    public static MasterExQuestModel GetQuest(string id) {
      // The id is matched on quest_id and only the first row is used. No match logs an error and
      // returns null.
      var selectDatas = DbModel.SimpleSelect<MasterExQuestModelData>(TableName, "quest_id", id);

      if(selectDatas.Count <= 0) {
        Debug.LogError("Not Found MasterEventQuestModel quest_id = " + id);
        return null;
      }

      MasterExQuestModelData selectData = selectDatas[0];
      return selectData.ToModel<MasterExQuestModel, MasterExQuestModelData>();
    }

    /// <summary>
    /// 全てのMasterExQuestModelを取得
    /// </summary>
    public static List<MasterExQuestModel> GetAllQuest() {
      // An empty table gives an empty list; a new list is built each call.
      var selectDatas = DbModel.SimpleSelectAll<MasterExQuestModelData>(TableName);

      List<MasterExQuestModel> models = new List<MasterExQuestModel>();
      foreach(var selectData in selectDatas) {
        models.Add(selectData.ToModel<MasterExQuestModel, MasterExQuestModelData>());
      }

      return models;
    }

  }
}
