/*
 * Reads rows from the "scenario_quest" table and converts each row to a ScenarioQuestModel with
 * ToModel. Quests can be fetched in three ways: one by quest_id, all that match a partner_id, or
 * every row.
 */
using System.Collections.Generic;
using Revolve.Models.Abstract;
using Revolve.DbModels;
using Revolve.Utility;
using Revolve.ModelData;
using UnityEngine;

namespace Revolve.Models
{
    public class ScenarioQuestModel : QuestModelAbstract<ScenarioQuestModelData>
    {
        public const string TableName = "scenario_quest";

        public ScenarioQuestModel() {
            
        }

        public static ScenarioQuestModel GetQuest(string id) {
            List<ScenarioQuestModelData> list = DbModel.SimpleSelect<ScenarioQuestModelData>(TableName, "quest_id", id);

            // When no row matches, the method logs an error and returns null, so callers must
            // handle null.
            if (list.Count <= 0) {
                Debug.LogError("Not Found ScenarioQuest quest_id = " + id);
                return null;
            }

            // If several rows share the quest_id, only the first row returned is used.
            var target = list[0];

            return target.ToModel<ScenarioQuestModel, ScenarioQuestModelData>();
        }

        public static List<ScenarioQuestModel> GetPartnerAllQuest(string id)
        {
            // Every quest linked to the partner is returned, in query order. When none match, the
            // result is an empty list, not null.
            List<ScenarioQuestModelData> list = DbModel.SimpleSelect<ScenarioQuestModelData>(TableName, "partner_id", id);

            List<ScenarioQuestModel> result = new List<ScenarioQuestModel>();

            foreach (var target in list) {
                result.Add(target.ToModel<ScenarioQuestModel, ScenarioQuestModelData>());
            }

            return result;
        }

        public static List<ScenarioQuestModel> GetAllQuest() {
            // Each row becomes its own model instance, so callers get new objects on every call.
            List<ScenarioQuestModelData> list = DbModel.SimpleSelectAll<ScenarioQuestModelData>(TableName);

            List<ScenarioQuestModel> result = new List<ScenarioQuestModel>();

            foreach (var target in list) {
                result.Add(target.ToModel<ScenarioQuestModel, ScenarioQuestModelData>());
            }

            return result;
        }
    }//class 
}//namespace
