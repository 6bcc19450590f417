/*
 * Shows one reward as an icon: the reward's id is loaded as a drop reward, its count hidden, then
 * displayed.
 */
using Revolve.Models;
using Revolve.ModelData;
using UnityEngine;
using UnityEngine.UI;


public class MatchQuestInfoIcon : MonoBehaviour
{
    [SerializeField]  private RewardItem rewardIcon = null;

    public void SetIcon(RewardModel reward)
    {
        rewardIcon.InitializeDropReward(reward.ModelData.Id, false, true);
        rewardIcon.InVisibleNum();
        rewardIcon.OpenDropReward();
    }

}
