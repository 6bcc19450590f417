/*
 * Reads quest difficulty rows from the quest_difficult table, one by numeric difficulty id or all
 * of them, and wraps them as difficulty models.
 */
using System.Collections.Generic;
using DbModels = Revolve.DbModels.DbModel;

using Revolve.ModelData;
using Revolve.Models.Abstract;

namespace Revolve.Models
{
    public class QuestDifficultModel : ModelAbstract<QuestDifficultModelData>
    {
        public const string TableName = "quest_difficult";
        
        public QuestDifficultModel()
        {
        }

        public static QuestDifficultModel GetQuestDifficultModel(int difficultId)
        {
            // The integer id is turned into its decimal string to match the difficult_id column;
            // for example, 3 becomes "3". A missing id logs an error and returns null.
            var datas = DbModels.DbModel.SimpleSelect<QuestDifficultModelData>(TableName, "difficult_id", difficultId.ToString());
            if (datas.Count <= 0)
            {
                UnityEngine.Debug.LogError("Not Found QuestDifficultModel difficult_id = " + difficultId.ToString());
                return null;
            }

            var data = datas[0];
            return data.ToModel<QuestDifficultModel, QuestDifficultModelData>();
        }

        public static List<QuestDifficultModel> GetAllQuestDifficult()
        {
            // An empty table yields an empty list without logging.
            var datas = DbModels.DbModel.SimpleSelectAll<QuestDifficultModelData>(TableName);
            var list = new List<QuestDifficultModel>();

            foreach (var data in datas)
            {
                list.Add(data.ToModel<QuestDifficultModel, QuestDifficultModelData>());
            }

            return list;
        }
    }
}
