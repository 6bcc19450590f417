/*
 * Loads rank match schedule rows, filters them to the currently available schedules through the
 * inherited GetAvailableModels, and picks the first available one as the default.
 * GetDefaultGroupId reads BattleRankGroupId from that default and turns any failure along the way
 * into -1. Lookups by rank_match_id never let a database exception escape.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Revolve.ModelData;
using Revolve.Models.Abstract;
using UnityEngine;

namespace Revolve.Models
{
    public class MasterRankMatchScheduleModel : ScheduleModelAbstract<MasterRankMatchScheduleModelData>
    {
        public const string TableName = "rank_match_schedule";

        private static int _defaultGroupId = 0;

        public MasterRankMatchScheduleModel()
        {
        }

        public static List<MasterRankMatchScheduleModel> GetAllModel()
        {
            var datas = DbModels.DbModel.SimpleSelectAll<MasterRankMatchScheduleModelData>(TableName);
            var list = new List<MasterRankMatchScheduleModel>();

            foreach (var data in datas)
            {
                list.Add(data.ToModel<MasterRankMatchScheduleModel, MasterRankMatchScheduleModelData>());
            }

            return list;
        }

        public static List<MasterRankMatchScheduleModel> GetCurrentModel()
        {
            var list = GetAllModel();
            return GetAvailableModels<MasterRankMatchScheduleModel, MasterRankMatchScheduleModelData>(list);
        }

        public static MasterRankMatchScheduleModel GetModel(string rankMatchId)
        {
			List<MasterRankMatchScheduleModelData> datas;
			// Any exception from the select is treated as an empty result, so a failing query logs
			// "Not Found" and returns null, just like a missing id.
			try{
				datas = DbModels.DbModel.SimpleSelect<MasterRankMatchScheduleModelData>(TableName, "rank_match_id", rankMatchId);
			}catch{
				datas = new List<MasterRankMatchScheduleModelData>();
			}
            if (datas.Count <= 0)
            {
                Debug.LogError("Not Found MasterRankMatchScheduleModel rank_match_id = " + rankMatchId);
                return null;
            }
            var data = datas[0];
            return data.ToModel<MasterRankMatchScheduleModel, MasterRankMatchScheduleModelData>();
        }

        /// <summary>
        /// 現在利用可能なデフォルトとなるランクマッチ情報を取得
        /// </summary>
        /// <returns></returns>
        public static MasterRankMatchScheduleModel GetDefaultMasterRankMatchScheduleModel()
        {
            // The default is whatever comes first in the list returned by the availability filter,
            // so that list's order decides which schedule wins.
            var models = GetCurrentModel();
            if (models.Count <= 0)
            {
                Debug.LogError("Dont Available Rank Match");
                return null;
            }

            return models[0];
        }

        /// <summary>
        /// 現在利用可能なデフォルトとなるランクマッチグループ作成IDを取得
        /// ランクマッチ未取得分、マスタ作成つまり開発途上をケアする
        /// </summary>
        /// <returns>グループID、取得できない場合は-1</returns>
        public static int GetDefaultGroupId()
        {
            try
            {
                // When no schedule is available, the call above returns null and reading modelData
                // throws. The catch turns that, and any other exception, into -1.
                return MasterRankMatchScheduleModel.GetDefaultMasterRankMatchScheduleModel().modelData.BattleRankGroupId;
            }
            catch
            {
                return -1;
            }

        }
    }
}
