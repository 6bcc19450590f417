/*
 * Reads costume_item rows by their target column or by item_id and wraps them as CostumeItemModel
 * instances, and pulls a number segment out of a loaded item id.
 */
using System;
using Revolve.DbModels;
using System.Collections.Generic;
using Revolve.ModelData;
using UnityEngine;

namespace Revolve.Models
{
    public class CostumeItemModel :
            Abstract.ModelAbstract<CostumeItemModelData>
    {
        public const string TableName = "costume_item";

        public CostumeItemModel()
        {
        }

        /// <summary>
        /// JOIN使わず、 Target(パートナーID)を使って実装する
        /// </summary>
        /// <param name="PartnerId"></param>
        /// <returns>複数のコスチュームを想定</returns>
        public static List<CostumeItemModel> GetPartnerCostume(String PartnerId)
        {
            var list = DbModel.SimpleSelect<CostumeItemModelData>(TableName, "target", PartnerId);
            // Zero matches return null rather than an empty list, so callers must check for null.
            if (list.Count != 0)
            {
                var returnValue = new List<CostumeItemModel>();
                list.ForEach(x =>
                {
                    returnValue.Add(x.ToModel<CostumeItemModel, CostumeItemModelData>());
                });
                return returnValue;
            }
            Debug.LogError("Costume notfount => PartnerId:" + PartnerId);
            return null;
        }

        /// <summary>
        /// コスチュームIDを指定してデータを取る
        /// </summary>
        /// <param name="CostumeId"></param>
        /// <returns>存在しないコスチュームでNullが帰る</returns>
        public static CostumeItemModel GetCostume(String CostumeId)
        {
            var list = DbModel.SimpleSelect<CostumeItemModelData>(TableName, "item_id", CostumeId);
            // Only exactly one match is accepted; duplicate item_id rows also give null.
            if (list.Count == 1)
            {
                return list[0].ToModel<CostumeItemModel, CostumeItemModelData>();
            }
            Debug.LogError("Costume notfount => CostumeId:" + CostumeId);
            return null;
        }

        //_1_001の一部を返す
        public String GetCostumeNumber()
        {
            const int Number = 2;
            // For example, an ItemId of a_1_005 splits into three parts, so index 2 yields 005;
            // with fewer than three parts the method returns 001.
            var s = modelData.ItemId.Split(new[] { '_' });
            if (Number + 1 <= s.Length)
            {
                return s[Number];
            }
            return "001";
        }
    }
}
