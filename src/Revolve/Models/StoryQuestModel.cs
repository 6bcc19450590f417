/*
 * Reads rows from the "story_quest" table and converts them to StoryQuestModel with ToModel. One
 * quest can be fetched by quest_id, or every quest at once.
 */
using System.Collections.Generic;
using Revolve.Models.Abstract;
using Revolve.DbModels;
using Revolve.Utility;
using Revolve.ModelData;
using UnityEngine;

namespace Revolve.Models
{
    public class StoryQuestModel : QuestModelAbstract<StoryQuestModelData>
    {
        public const string TableName = "story_quest";

        public StoryQuestModel() {
            
        }

        public static StoryQuestModel GetQuest(string id) {
            List<StoryQuestModelData> list = DbModel.SimpleSelect<StoryQuestModelData>(TableName, "quest_id", id);

            // When no row matches, the method logs an error and returns null. If several rows
            // match, only the first is used.
            if (list.Count <= 0) {
                Debug.LogError("Not Found StoryQuest quest_id = " + id);
                return null;
            }

            var target = list[0];

            return target.ToModel<StoryQuestModel, StoryQuestModelData>();
        }

        public static List<StoryQuestModel> GetAllQuest() {
            // Every row is converted in query order, giving a new list of models on each call.
            List<StoryQuestModelData> list = DbModel.SimpleSelectAll<StoryQuestModelData>(TableName);

            List<StoryQuestModel> result = new List<StoryQuestModel>();

            foreach (var target in list) {
                result.Add(target.ToModel<StoryQuestModel, StoryQuestModelData>());
            }

            return result;
        }
    }//class 
}//namespace
