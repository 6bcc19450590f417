/*
 * Wraps pack schedule rows as schedule models and narrows them to the currently available ones
 * through the inherited GetAvailableModels filter. Each schedule resolves its pack through its
 * PackId.
 */
using System.Collections.Generic;
using Revolve.ModelData;
using Revolve.Models.Abstract;

namespace Revolve.Models
{
	public class MasterPackScheduleModel : ScheduleModelAbstract<MasterPackScheduleModelData>
    {
        public const string TableName = "pack_schedule";
        /// <summary>
        /// Cache for GetMasterPackModel; it is filled only once a lookup succeeds.
        /// </summary>
        MasterPackModel _masterPackModel;

        public MasterPackScheduleModel()
        {
        }

        public static List<MasterPackScheduleModel> GetAllModel()
        {
            var datas = DbModels.DbModel.SimpleSelectAll<MasterPackScheduleModelData>(TableName);
            var list = new List<MasterPackScheduleModel>();

            foreach (var data in datas)
            {
                list.Add(data.ToModel<MasterPackScheduleModel, MasterPackScheduleModelData>());
            }

            return list;
        }

        public static List<MasterPackScheduleModel> GetCurrentPackMaster()
        {
            var list = GetAllModel();
            return GetAvailableModels<MasterPackScheduleModel, MasterPackScheduleModelData>(list);
        }

        /// <summary>
        /// Queries the pack table on the first call and reuses the result afterwards. When the pack
        /// is not found, the null result is not cached, so every later call queries and logs again.
        /// </summary>
        public MasterPackModel GetMasterPackModel()
        {
            if (_masterPackModel != null)
            {
                return _masterPackModel;
            }
            _masterPackModel = MasterPackModel.GetModel(modelData.PackId);
            return _masterPackModel;
        }
    }
}
