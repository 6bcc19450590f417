/*
 * Lists the partner reward rows whose group_id equals the given id, wrapped as reward models in
 * table order. An unmatched id yields an empty list without logging.
 */
using System.Collections.Generic;

using Revolve.ModelData;
using Revolve.Models.Abstract;

namespace Revolve.Models
{
    public class PartnerRewardModel : ModelAbstract<PartnerRewardModelData>
    {
        public const string TableName = "partner_reward";

        public PartnerRewardModel()
        {
        }

        public static List<PartnerRewardModel> GetPartnerReward(string id)
        {
            var datas = DbModels.DbModel.SimpleSelect<PartnerRewardModelData>(TableName, "group_id", id);
            var list = new List<PartnerRewardModel>();

            foreach (var data in datas)
            {
                list.Add(data.ToModel<PartnerRewardModel, PartnerRewardModelData>());
            }

            return list;
        }
    }
}
