/*
 * Loads title master rows as title models and derives a readable unlock condition for a title from
 * the mission that rewards it. GetTitleCondition goes through
 * MasterMissionModel.GetMissionModelByTitleId, which searches the three mission tables by
 * reward_id.
 */
using System.Collections.Generic;

using Revolve.ModelData;
using Revolve.Models.Abstract;

namespace Revolve.Models
{
	public class MasterTitleModel : ModelAbstract<MasterTitleModelData>
	{
        public const string TableName = "title";

		public MasterTitleModel()
		{
		}

        public static MasterTitleModel GetModel(string id)
        {
            var datas = DbModels.DbModel.SimpleSelect<MasterTitleModelData>(TableName, "title_id", id);
            if (datas.Count <= 0)
            {
                UnityEngine.Debug.LogError ("Not Found Title title_id = " + id);
                return null;
            }
            var data = datas [0];
            return data.ToModel<MasterTitleModel, MasterTitleModelData> ();
        }

        public static List<MasterTitleModel> GetAllModel()
        {
            var datas = DbModels.DbModel.SimpleSelectAll<MasterTitleModelData>(TableName);
			var list = new List<MasterTitleModel>();

            foreach (var data in datas) 
			{
				list.Add (data.ToModel<MasterTitleModel, MasterTitleModelData> ());
			}

            return list;
        }

        /// <summary>
        /// Nothing is cached, so every call runs up to three mission table queries. Falls back to
        /// "Unknown" when no mission lists this TitleId as its reward; otherwise it returns the
        /// mission data's Description as stored.
        /// </summary>
        public string GetTitleCondition()
        {
            MasterMissionModel mission = MasterMissionModel.GetMissionModelByTitleId(modelData.TitleId);
            string condition = "Unknown";
            if (mission != null)
            {
                condition = mission.ModelData.Description;
            }
            return condition;
        }
	}
}
