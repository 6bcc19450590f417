/*
 * Extends the common reward panel with a reward name and a gray-out frame that marks a first-clear
 * reward as already obtained.
 */
using Revolve.Models;
using UnityEngine;
using UnityEngine.UI;

public class FirstClearRwardItem : ClearRewardItem
{
    [SerializeField]
    private Text rewardName;
    [SerializeField]
    private GameObject grayOutFrame;

    /// <summary>
    /// あらゆる報酬を表示できるように設定する。
    /// </summary>
    /// <param name="reward"></param>
    public override void SetClearReward(RewardModel reward)
    {
        base.SetClearReward(reward);
        rewardName.text = reward.GetRewardName();
        // Setting a reward always clears the gray-out, so GetArleady only sticks when it is called
        // after this.
        grayOutFrame.SetActive(false);
    }

    public void GetArleady()
    {
        grayOutFrame.SetActive(true);
    }
}
