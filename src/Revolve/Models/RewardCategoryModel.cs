/*
 * Looks up a reward category in the item category master table by its name column and wraps the
 * first matching row as a category model. An unknown name logs an error and returns null.
 */
using DbModels = Revolve.DbModels.DbModel;

using Revolve.ModelData;
using Revolve.Models.Abstract;

namespace Revolve.Models
{
    public class RewardCategoryModel : ModelAbstract<RewardCategoryModelData>
    {
        public const string TableName = "item_category_master";

        public RewardCategoryModel()
        {
        }

        public static RewardCategoryModel GetRewardCategoryModel(string categoryName)
        {
            var datas = DbModels.DbModel.SimpleSelect<RewardCategoryModelData>(TableName, "name", categoryName);
            if (datas.Count <= 0)
            {
                UnityEngine.Debug.LogError("Not Found RewardCategory name = " + categoryName);
                return null;
            }

            var data = datas[0];
            return data.ToModel<RewardCategoryModel, RewardCategoryModelData>();
        }
    }
}
