/*
 * Reads every banner_schedule row as a MasterBannerScheduleModel and narrows the list to current
 * entries through the base class's GetAvailableModels.
 */
using System.Collections.Generic;
using Revolve.DbModels;
using Revolve.ModelData;
using Revolve.Models.Abstract;

namespace Revolve.Models
{
    public class MasterBannerScheduleModel : ScheduleRepeatModelAbstract<MasterBannerScheduleModelData>
    {
        public MasterBannerScheduleModel()
        {
        }

        /// <summary>
        /// Hides the base TableName, so queries in this class use banner_schedule.
        /// </summary>
        public new const string TableName = "banner_schedule";

        public static List<MasterBannerScheduleModel> GetCurrentModel()
        {
            var models = GetAllModel();
            // The full table is loaded before filtering, so each call reads every row.
            models = GetAvailableModels<MasterBannerScheduleModel, MasterBannerScheduleModelData>(models);
            return models;
        }

        public static List<MasterBannerScheduleModel> GetAllModel()
        {
            var datas = DbModel.SimpleSelectAll<MasterBannerScheduleModelData>(TableName);

            var models = new List<MasterBannerScheduleModel>();
            foreach (var data in datas)
            {
                models.Add(data.ToModel<MasterBannerScheduleModel, MasterBannerScheduleModelData>());
            }
            return models;
        }
    }
}
