/*
 * Reads card alchemy recipe rows from the recipe table as MasterCardAlchemyModel objects. GetModel
 * fetches one row by id and GetAllModel fetches every row. GetEvolveCard turns a recipe's
 * EvolveCardId into a CardModel. Nothing is cached, so each call queries again.
 */
using System;
using System.Collections.Generic;
using Revolve.DbModels;
using Revolve.ModelData;
using Revolve.Models;
using Revolve.Models.Abstract;
using UnityEngine;

/// <summary>
/// カード錬成レシピマスター
/// </summary>
namespace Revolve.Models
{
  public class MasterCardAlchemyModel : ModelAbstract<MasterCardAlchemyModelData>
  {
    // テーブル名
    public const string TableName = "recipe";

    public MasterCardAlchemyModel() : base() { }

    /// <summary>
    /// IDからデータを取得
    /// </summary>
    public static MasterCardAlchemyModel GetModel(string id) {
      // The id is matched against the quest_id column. With several matches only the first is
      // used, and no match logs an error and returns null.
      var selectDatas = DbModel.SimpleSelect<MasterCardAlchemyModelData>(TableName, "quest_id", id);

      if(selectDatas.Count <= 0) {
        Debug.LogError("Not Found MasterDailyQuestModel quest_id = " + id);
        return null;
      }

      MasterCardAlchemyModelData selectData = selectDatas[0];
      return selectData.ToModel<MasterCardAlchemyModel, MasterCardAlchemyModelData>();
    }

    /// <summary>
    /// 全てのMasterCardAlchemyModelを取得
    /// </summary>
    public static List<MasterCardAlchemyModel> GetAllModel() {
      var selectDatas = DbModel.SimpleSelectAll<MasterCardAlchemyModelData>(TableName);

      List<MasterCardAlchemyModel> models = new List<MasterCardAlchemyModel>();
      foreach(var selectData in selectDatas) {
        models.Add(selectData.ToModel<MasterCardAlchemyModel, MasterCardAlchemyModelData>());
      }

      return models;
    }

    public CardModel GetEvolveCard() {
      // Each call builds a fresh CardModel and loads it through Select with EvolveCardId, then
      // returns it as Select leaves it.
      var card = new CardModel();
      card.Select(modelData.EvolveCardId);
      return card;
    }
  }
}
