/*
 * Loads mission master rows from three tables (achieve, event and normal) and turns them into
 * typed mission models behind one abstract base. Callers can route a mission id by the prefix it
 * contains, list a whole table, or find the mission whose reward_id holds a title id. Each
 * single-row lookup takes the first matching row. The virtual getters give neutral defaults that
 * subtypes can override: priority 0, no start or end time, active, and an empty open mission id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Revolve.DbModels;
using Revolve.ModelData;
using Revolve.ModelData.Abstract;
using Revolve.Models.Abstract;

using UnityEngine;

namespace Revolve.Models
{
    public abstract class MasterMissionModel : ModelAbstract<MasterMissionModelDataAbstract>
    {
        /// <summary>
        /// Table names shared by the per-type lookups and by GetMissionModelByTitleId; each table
        /// is queried on its mission_id and reward_id columns.
        /// </summary>
        public const string AchieveTableName = "achieve_mission";
        public const string EventTableName = "event_mission";
        public const string NormalTableName = "normal_mission";

        public virtual int GetPriority()
        {
            return 0;
        }

        public virtual DateTime? GetStartTime()
        {
            return null;
        }

        public virtual DateTime? GetEndTime()
        {
            return null;
        }

        public virtual bool isActiveMission()
        {
            return true;
        }

        public virtual string GetOpenMissionId()
        {
            return string.Empty;
        }

        /// <summary>
        /// Routing depends on the order of the checks: an id such as "event_achieve_01" contains
        /// "achieve_", so it is read from the achieve table. The prefix may sit anywhere in the id,
        /// not only at its start. An id matching none of the three prefixes gives null without
        /// logging. id must be non-null because IndexOf is called on it.
        /// </summary>
        public static MasterMissionModel GetModel(string id)
        {
            if (id.IndexOf("achieve_") >= 0)
            {
                return GetAchieveModel(id);
            }
            else if (id.IndexOf("event_") >= 0)
            {
                return GetEventModel(id);
            }
            else if (id.IndexOf("normal_") >= 0)
            {
                return GetNormalModel(id);
            }
            return null;
        }

        public static MasterAchieveMissionModel GetAchieveModel(string id)
        {
            // Only the first row is used when several share the mission_id. That row becomes the
            // achieve model, with the shared abstract data class as the data type argument.
            List<MasterAchieveMissionModelData> datas = DbModel.SimpleSelect<MasterAchieveMissionModelData>(AchieveTableName, "mission_id", id);
            if (datas.Count <= 0)
            {
                Debug.LogError("Not Found MasterAchieveMissionModelData mission_id = " + id);
                return null;
            }
            var data = datas[0];
            return data.ToModel<MasterAchieveMissionModel, MasterMissionModelDataAbstract>();
        }

        public static MasterEventMissionModel GetEventModel(string id)
        {
            List<MasterEventMissionModelData> datas = DbModel.SimpleSelect<MasterEventMissionModelData>(EventTableName, "mission_id", id);
            if (datas.Count <= 0)
            {
                Debug.LogError("Not Found MasterEventMissionModelData mission_id = " + id);
                return null;
            }
            var data = datas[0];
            return data.ToModel<MasterEventMissionModel, MasterMissionModelDataAbstract>();
        }

        public static MasterNormalMissionModel GetNormalModel(string id)
        {
            List<MasterNormalMissionModelData> datas = DbModel.SimpleSelect<MasterNormalMissionModelData>(NormalTableName, "mission_id", id);
            if (datas.Count <= 0)
            {
                Debug.LogError("Not Found MasterNormalMissionModelData mission_id = " + id);
                return null;
            }
            var data = datas[0];
            return data.ToModel<MasterNormalMissionModel, MasterMissionModelDataAbstract>();
        }

        /// <summary>
        /// An empty table is logged as an error but still yields an empty list, so callers can
        /// iterate without a null check.
        /// </summary>
        public static List<MasterAchieveMissionModel> GetAchieveModels()
        {
            List<MasterAchieveMissionModelData> datas = DbModel.SimpleSelectAll<MasterAchieveMissionModelData>(AchieveTableName);
            if (datas.Count <= 0)
            {
                Debug.LogError("Not Found MasterAchieveMissionModelData");
                return new List<MasterAchieveMissionModel>();
            }
            return datas.Select(x =>  x.ToModel<MasterAchieveMissionModel, MasterMissionModelDataAbstract>()).ToList();
        }
        public static List<MasterEventMissionModel> GetEventModels()
        {
            List<MasterEventMissionModelData> datas = DbModel.SimpleSelectAll<MasterEventMissionModelData>(EventTableName);
            if (datas.Count <= 0)
            {
                Debug.LogError("Not Found MasterEventMissionModel");
                return new List<MasterEventMissionModel>();
            }
            return datas.Select(x => x.ToModel<MasterEventMissionModel, MasterMissionModelDataAbstract>()).ToList();
        }

        /// <summary>
        /// Searches reward_id in a fixed order: achieve, then event, then normal. It returns the
        /// first row of the first table that matches, so a title rewarded by both an achieve and an
        /// event mission resolves to the achieve one. Gives null without logging when no table
        /// matches.
        /// </summary>
        public static MasterMissionModel GetMissionModelByTitleId(string titleId)
        {
            MasterEventMissionModel res = null;

            List<MasterAchieveMissionModelData> datasAchieve = DbModel.SimpleSelect<MasterAchieveMissionModelData>(MasterMissionModel.AchieveTableName, "reward_id", titleId);
            if (0 < datasAchieve.Count)
            {
                return datasAchieve[0].ToModel<MasterAchieveMissionModel, MasterMissionModelDataAbstract>();
            }

            List<MasterEventMissionModelData> datasEvent = DbModel.SimpleSelect<MasterEventMissionModelData>(MasterMissionModel.EventTableName, "reward_id", titleId);
            if (0 < datasEvent.Count)
            {
                return datasEvent[0].ToModel<MasterEventMissionModel, MasterMissionModelDataAbstract>();
            }

            List<MasterNormalMissionModelData> datasNormal = DbModel.SimpleSelect<MasterNormalMissionModelData>(MasterMissionModel.NormalTableName, "reward_id", titleId);
            if (0 < datasNormal.Count)
            {
                return datasNormal[0].ToModel<MasterNormalMissionModel, MasterMissionModelDataAbstract>();
            }

            return res;
        }
    }
}
