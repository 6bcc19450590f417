/*
 * Reads rows of the event_quest_schedule table, each naming a quest through QuestId.
 * GetCurrentModel loads all rows through GetAllModel and narrows them with the base class's
 * GetAvailableModels. GetQuestMasterModel resolves an instance's quest through
 * MasterEventQuestModel.GetQuest and keeps it on that instance.
 */
using System.Collections.Generic;
using Revolve.DbModels;
using Revolve.ModelData;
using Revolve.Models;
using Revolve.Models.Abstract;
using UnityEngine;

/// <summary>
/// 週間クエストスケジュールマスター
/// </summary>
namespace Revolve.Models
{
  public class MasterEventQuestScheduleModel : ScheduleRepeatModelAbstract<MasterEventQuestScheduleModelData>
  {
    // テーブル名
    public const string TableName = "event_quest_schedule";

    // クエストマスターキャッシュ
    MasterEventQuestModel _masterModel;

    public MasterEventQuestScheduleModel() : base() { }

    /// <summary>
    /// イベントクエストマスター取得
    /// </summary>
    public MasterEventQuestModel GetQuestMasterModel() {

      // Only a found quest stays cached. A null from GetQuest fails this check, so a missing quest
      // is queried and logged again on each call.
      if(_masterModel != null) {
        return _masterModel;
      }
      _masterModel = MasterEventQuestModel.GetQuest(modelData.QuestId);

      return _masterModel;
    }

    /// <summary>
    /// 現在有効なイベントクエストスケジュールモデルを取得
    /// </summary>
    /// <returns>The model.</returns>
    public static List<MasterEventQuestScheduleModel> GetCurrentModel() {
      // Every call reads the whole table again before filtering.
      var allModels = GetAllModel();
      var currentModels = GetAvailableModels<MasterEventQuestScheduleModel, MasterEventQuestScheduleModelData>(allModels);

      return currentModels;
    }

    /// <summary>
    /// 全てのMasterEventQuestScheduleModelを取得
    /// </summary>
    public static List<MasterEventQuestScheduleModel> GetAllModel() {
      var selectDatas = DbModel.SimpleSelectAll<MasterEventQuestScheduleModelData>(TableName);

      List<MasterEventQuestScheduleModel> models = new List<MasterEventQuestScheduleModel>();
      foreach(var selectData in selectDatas) {
        models.Add(selectData.ToModel<MasterEventQuestScheduleModel, MasterEventQuestScheduleModelData>());
      }

      return models;
    }
  }
}
