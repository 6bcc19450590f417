/*
 * Wraps one reward entry's id, type and count. It resolves the image path and display name from id
 * and type, grants the count through ReceiveManager, and lazily looks up the reward category model
 * by type.
 */
using Revolve.Models.Abstract;
using UnityEngine;
using Revolve.ModelData;
using Revolve.Utility;
using Revolve.Utility.Resource;

namespace Revolve.Models
{
    public class RewardModel : ModelAbstract<RewadModelData>
    {
        private RewardCategoryModel rewardCategoryModel;

        public RewardModel()
        {
            
        }

        public string GetImageResouce()
        {
            return ResourcePathManager.GetItemResoucePath(modelData.Id, modelData.Type);
        }

        public string GetRewardName()
        {
            return ResourceNameManager.GetItemName(modelData.Id, modelData.Type);
        }

        public void AddReward()
        {
            ReceiveManager.RecieveItem(modelData.Id, modelData.Num);
        }

        public RewardCategoryModel GetRewardCategoryModel()
        {
            // The category model is fetched on first use and then reused even if Type changes
            // later. A null lookup result is retried on the next call.
            if (rewardCategoryModel == null) {
                rewardCategoryModel = RewardCategoryModel.GetRewardCategoryModel(modelData.Type);
            }

            return rewardCategoryModel;
        }
    }//class 
}//namespace
