/*
 * Reads CPU opponent rows from the cpu table, one by cpu_id or all at once, and wraps them as CPU
 * models.
 */
using System.Collections.Generic;
using DbModels = Revolve.DbModels.DbModel;

using Revolve.ModelData;
using Revolve.Models.Abstract;


namespace Revolve.Models
{
    public class QuestCpuModel : ModelAbstract<QuestCpuModelData>
    {
        public const string TableName = "cpu";

        public QuestCpuModel()
        {
        }

        public static QuestCpuModel GetQuestCpuModel(string cpuId)
        {
            // A null or empty id returns null at once, with no query and no error log, unlike an
            // id that is simply not found.
            if (string.IsNullOrEmpty(cpuId))
            {
                return null;
            }
            
            var datas = DbModels.DbModel.SimpleSelect<QuestCpuModelData>(TableName, "cpu_id", cpuId.ToString());
            if (datas.Count <= 0)
            {
                UnityEngine.Debug.LogError("Not Found QuestCpuModel cpu_id = " + cpuId.ToString());
                return null;
            }

            // Only the first row with this cpu_id is used.
            var data = datas[0];
            return data.ToModel<QuestCpuModel, QuestCpuModelData>();
        }

        public static List<QuestCpuModel> GetAllQuestCpu()
        {
            // An empty table gives an empty list.
            var datas = DbModels.DbModel.SimpleSelectAll<QuestCpuModelData>(TableName);
            var list = new List<QuestCpuModel>();

            foreach (var data in datas)
            {
                list.Add(data.ToModel<QuestCpuModel, QuestCpuModelData>());
            }

            return list;
        }
    }
}
