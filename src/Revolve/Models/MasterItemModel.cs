/*
 * Reads rows of the item table as MasterItemModel objects, one by item_id or all of them. Nothing
 * is cached, so every call queries the table.
 */
using System;
using System.Collections.Generic;
using Revolve.DbModels;
using Revolve.ModelData;
using Revolve.Models;
using Revolve.Models.Abstract;
using UnityEngine;

namespace Revolve.Models
{
  /// <summary>
  /// 汎用アイテムマスター
  /// </summary>
  public class MasterItemModel : ModelAbstract<MasterItemModelData>
  {
    // テーブル名
    public const string TableName = "item";
    public MasterItemModel() : base() { }

    /// <summary>
    /// IDからデータを取得
    /// </summary>
    public static MasterItemModel GetModel(string id) {
      // Only the first matching row is used. No match logs an error and returns null.
      var selectDatas = DbModel.SimpleSelect<MasterItemModelData>(TableName, "item_id", id);

      if(selectDatas.Count <= 0) {
        Debug.LogError("Not Found MasterDailyQuestModel quest_id = " + id);
        return null;
      }

      MasterItemModelData selectData = selectDatas[0];
      return selectData.ToModel<MasterItemModel, MasterItemModelData>();
    }

    /// <summary>
    /// 全てのMasterItemModelを取得
    /// </summary>
    public static List<MasterItemModel> GetAllModel() {
      // An empty table gives an empty list; a new list is built on each call.
      var selectDatas = DbModel.SimpleSelectAll<MasterItemModelData>(TableName);

      List<MasterItemModel> models = new List<MasterItemModel>();
      foreach(var selectData in selectDatas) {
        models.Add(selectData.ToModel<MasterItemModel, MasterItemModelData>());
      }

      return models;
    }
  }
}
