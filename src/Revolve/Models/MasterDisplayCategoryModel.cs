/*
 * Resolves rows of display_category_master by category name and category id. Each result is kept
 * in the static masterMap so later lookups skip the database. GetModel builds its SQL with both
 * values passed through EscapeSqlValue. GetAllModel reads every row without touching masterMap.
 */
using System;
using System.Collections.Generic;
using Revolve.DbModels;
using Revolve.DbModels.Abstract;
using Revolve.ModelData;
using Revolve.Models;
using Revolve.Models.Abstract;
using UnityEngine;

/// <summary>
/// 表示カテゴリーマスター
/// </summary>
namespace Revolve.Models
{
  public class MasterDisplayCategoryModel : ModelAbstract<MasterDisplayCategoryModelData>
  {
    // テーブル名
    public const string TableName = "display_category_master";

    public const string DisplayCategoryCardElement = "card_element";
    public const string DisplayCategoryCardRace = "card_race";
    public const string DisplayCategoryCardRarity = "card_rarity";


        public MasterDisplayCategoryModel() : base() { }

        /// <summary>
        /// Public static cache shared by all callers, keyed by name and id joined with an
        /// underscore: ("card_element", "3") becomes "card_element_3". Entries are never removed
        /// here.
        /// </summary>
        public static Dictionary<string, MasterDisplayCategoryModel> masterMap = new Dictionary<string, MasterDisplayCategoryModel>();
        public static MasterDisplayCategoryModel GetModel(string categoryName, string categoryId) {

            var key = categoryName + "_" + categoryId;

            if(masterMap.ContainsKey(key)) {
                return masterMap[key];
            }

            MasterDisplayCategoryModelData selectData;
            try {
                string colmunCategoryName = "category_name";
                string colmunCategoryId = "category_id";
                var sql = string.Format("SELECT * from {0} where {1} = '{2}' AND {3} = '{4}';", TableName, colmunCategoryName, EscapeSqlValue(categoryName), colmunCategoryId, EscapeSqlValue(categoryId));
                var selectDatas = DbModelAbstract.Get<MasterDisplayCategoryModelData>(sql);
                // A missing row returns null before the cache is written, so the same lookup
                // queries again next time.
                if (selectDatas.Count <= 0) {
                    Debug.LogError("Not Found MasterDisplayCategoryModel id = ");
                    return null;
                }

                selectData = selectDatas[0];
            } catch {
                selectData = new MasterDisplayCategoryModelData();
            }
            masterMap[key] = selectData.ToModel<MasterDisplayCategoryModel, MasterDisplayCategoryModelData>();

            return masterMap[key];
    }

    /// <summary>
    /// SQL文字列リテラル用にシングルクォートをエスケープする
    /// </summary>
    private static string EscapeSqlValue(string value) {
      // Doubling each single quote keeps a value such as O'Neil inside the quoted literal as
      // O''Neil. Null passes through unchanged.
      return value == null ? null : value.Replace("'", "''");
    }

    /// <summary>
    /// 全てのMasterDisplayCategoryModelを取得
    /// </summary>
    public static List<MasterDisplayCategoryModel> GetAllModel() {
      // Any exception gives an empty list, so a failed read looks the same as an empty table.
      try {
        var selectDatas = DbModel.SimpleSelectAll<MasterDisplayCategoryModelData>(TableName);

        List<MasterDisplayCategoryModel> models = new List<MasterDisplayCategoryModel>();
        foreach (var selectData in selectDatas) {
            models.Add(selectData.ToModel<MasterDisplayCategoryModel, MasterDisplayCategoryModelData>());
        }

        return models;
      } catch {
        return new List<MasterDisplayCategoryModel>();
      }
    }
  }
}
