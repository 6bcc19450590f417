/*
 * Loads partner quest rows as quest models in three ways: one quest by quest_id, every quest, or
 * all quests in one partner group.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Revolve.ModelData;
using Revolve.Models.Abstract;

namespace Revolve.Models
{
	public class PartnerQuestModel : QuestModelAbstract<PartnerQuestModelData>
    {
        public const string TableName = "partner_quest";

        public PartnerQuestModel()
		{
		}

        /// <summary>
        /// A missing quest_id logs an error and returns null; only the first match is used.
        /// </summary>
        public static PartnerQuestModel GetQuest(string id)
        {
            var datas = DbModels.DbModel.SimpleSelect<PartnerQuestModelData>(TableName, "quest_id", id);
            if (datas.Count <= 0)
            {
                UnityEngine.Debug.LogError ("Not Found AvatarQuest quest_id = " + id);
                return null;
            }
            var data = datas [0];
            return data.ToModel<PartnerQuestModel, PartnerQuestModelData> ();
        }

        public static List<PartnerQuestModel> GetAllQuest()
        {
            var datas = DbModels.DbModel.SimpleSelectAll<PartnerQuestModelData>(TableName);
			var list = new List<PartnerQuestModel>();

            foreach (var data in datas) 
			{
				list.Add (data.ToModel<PartnerQuestModel, PartnerQuestModelData> ());
            }

            return list;
        }
        /// <summary>
        /// Here id is matched against the partner_group column, not quest_id, and every matching
        /// row is returned. No match gives an empty list without logging.
        /// </summary>
        public static List<PartnerQuestModel> GetPartnerQuest(string id)
        {
            var datas = DbModels.DbModel.SimpleSelect<PartnerQuestModelData>(TableName, "partner_group", id);
			var list = new List<PartnerQuestModel>();

            foreach (var data in datas) 
			{
				list.Add (data.ToModel<PartnerQuestModel, PartnerQuestModelData> ());
            }

            return list;
        }
	}
}
