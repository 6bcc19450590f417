/*
 * Maps each mission id to a flag name from the exception_mission table. GetAll reads the table on
 * every call unless CacheStart has stored a map, and CacheEnd drops that map again. Wrapping a
 * batch of GetAll calls in CacheStart and CacheEnd makes them share one read and one dictionary
 * instance.
 */
using System.Collections.Generic;
using Revolve.DbModels;
using Revolve.ModelData;
using Revolve.Models;
using Revolve.Models.Abstract;
using UnityEngine;

namespace Revolve.Models
{
    class MasterExceptionMissionModel : ModelAbstract<MasterExceptionMissionModelData>
    {
        // テーブル名
        public const string TableName = "exception_mission";
        public MasterExceptionMissionModel() : base() { }


        /// <summary>
        /// Null means no cached map is held, so GetAll builds a new one.
        /// </summary>
        private static Dictionary<string, string> ModelCache = null;

        public static Dictionary<string,string> GetAll()
        {
            if(ModelCache != null)
            {
                return ModelCache;
            }
            else
            {
                var dic = new Dictionary<string,string>();
                List<MasterExceptionMissionModelData> selectDatas = DbModel.SimpleSelectAll<MasterExceptionMissionModelData>(TableName);
                selectDatas.ForEach(x =>
                {
                    // Dictionary.Add throws ArgumentException if two rows share a MissionId, so
                    // the whole read fails.
                    dic.Add(x.MissionId,x.FlagName);
                });
                return dic;
            }
        }
        
        public static void CacheStart()
        {
            ModelCache = GetAll();
        }
        public static void CacheEnd()
        {
            ModelCache = null;
        }
    }

    
}
