/*
 * Looks up gold type rows from gold_type_master by id and keeps each found model in the static
 * masterMap, so repeated lookups skip the database. GetAllModel reads every row directly and
 * returns an empty list on failure.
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
    public class MasterGoldTypeModel : ModelAbstract<MasterGoldTypeModelData>
    {
        // テーブル名
        public const string TableName = "gold_type_master";

        public MasterGoldTypeModel() : base() { }

        /// <summary>
        /// Public static cache shared by all callers and keyed by id. Only found rows are stored,
        /// and entries are never removed here.
        /// </summary>
        public static Dictionary<string, MasterGoldTypeModel> masterMap = new Dictionary<string, MasterGoldTypeModel>();

        public static MasterGoldTypeModel GetModel(string id) {
            if(masterMap.ContainsKey(id)) {
                return masterMap[id];
            }
            var selectDatas = DbModel.SimpleSelect<MasterGoldTypeModelData>(TableName, "id", id);

            // Misses are not cached, so an unknown id queries and logs again on each call.
            if (selectDatas.Count <= 0) {
                Debug.LogError("Not Found MasterGoldTypeModel id = " + id);
                return null;
            }

            MasterGoldTypeModelData selectData = selectDatas[0];
            masterMap[id] = selectData.ToModel<MasterGoldTypeModel, MasterGoldTypeModelData>();
            return masterMap[id];
        }

        /// <summary>
        /// 全てのMasterGoldTypeModelを取得
        /// </summary>
        public static List<MasterGoldTypeModel> GetAllModel() {
            // Any exception gives an empty list. This path neither reads nor fills masterMap.
            try {
                var selectDatas = DbModel.SimpleSelectAll<MasterGoldTypeModelData>(TableName);

                List<MasterGoldTypeModel> models = new List<MasterGoldTypeModel>();
                foreach (var selectData in selectDatas) {
                    models.Add(selectData.ToModel<MasterGoldTypeModel, MasterGoldTypeModelData>());
                }
                return models;
            } catch {
                return new List<MasterGoldTypeModel>();
            }
        }
    }
}
