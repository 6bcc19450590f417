/*
 * Shows one dropped reward through a RewardItem and keeps its model for later reads; SetReward
 * must run before OpenReward passes the open request on.
 */
using Revolve.Models;
using UnityEngine;

public class ResultDropReward : MonoBehaviour
{
    [SerializeField]
    private RewardItem dropReward;

    private RewardModel rewardModel;
    public RewardModel RewardModel
    {
        get { return rewardModel; }
    }

    public void SetReward(RewardModel reward, bool isGoldBox = false)
    {
        this.rewardModel = reward;

        dropReward.InitializeDropReward(reward.ModelData.Id, isGoldBox:isGoldBox);

        // The count is hidden for single items and for any gold reward, whatever its number;
        // otherwise Num is shown.
        if (rewardModel.ModelData.Num <= 1 || reward.ModelData.Type == "gold")
        {
            dropReward.InVisibleNum();
        }
        else
        {
            dropReward.SetRewardNum(rewardModel.ModelData.Num);
        }
    }

    public void OpenReward()
    {
        dropReward.OpenDropReward();
    }
}
