/*
 * Looks up message_table rows by window id and keeps found models in the static masterMap, so
 * later lookups for that window skip the database. GetAllModel reads every row and returns an
 * empty list on failure.
 */
using System;
using System.Collections.Generic;
using Revolve.DbModels;
using Revolve.ModelData;
using Revolve.Models;
using Revolve.Models.Abstract;
using UnityEngine;

/// <summary>
/// メッセージテーブルマスター
/// </summary>
namespace Revolve.Models
{
    public class MasterMessageTableModel : ModelAbstract<MasterMessageTableModelData>
    {
        // テーブル名
        public const string TableName = "message_table";

        public MasterMessageTableModel() : base() { }

        /// <summary>
        /// Public static cache keyed by window id and shared by all callers. Entries are never
        /// removed here.
        /// </summary>
        public static Dictionary<string, MasterMessageTableModel> masterMap = new Dictionary<string, MasterMessageTableModel>();
        public static MasterMessageTableModel GetModelByWindowId(string windowId) {
            if (masterMap.ContainsKey(windowId)) {
                return masterMap[windowId];
            }

            List<MasterMessageTableModelData> selectDatas = null;
            // A query exception becomes an empty list, so a failure is logged as not found and
            // returns null.
            try{
                selectDatas = DbModel.SimpleSelect<MasterMessageTableModelData>(TableName, "window_id", windowId);
            } catch {
                selectDatas = new List<MasterMessageTableModelData>();
            }

            // Null results are not cached, so the next call for the same window id queries again.
            if (selectDatas.Count <= 0) {
                Debug.LogError("Not Found MasterMessageTableModel window_id = " + windowId);
                return null;
            }

            MasterMessageTableModelData selectData = selectDatas[0];
            masterMap[windowId] = selectData.ToModel<MasterMessageTableModel, MasterMessageTableModelData>();
            return masterMap[windowId];
        }

        /// <summary>
        /// 全てのMasterMessageTableModelを取得
        /// </summary>
        public static List<MasterMessageTableModel> GetAllModel() {
            // Any exception gives an empty list, which cannot be told apart from an empty table.
            // masterMap is not filled here.
            try {
                var selectDatas = DbModel.SimpleSelectAll<MasterMessageTableModelData>(TableName);

                List<MasterMessageTableModel> models = new List<MasterMessageTableModel>();
                foreach (var selectData in selectDatas) {
                    models.Add(selectData.ToModel<MasterMessageTableModel, MasterMessageTableModelData>());
                }
                return models;
            } catch {
                return new List<MasterMessageTableModel>();
            }
        }
    }
}
