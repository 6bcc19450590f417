/*
 * Shows one clear reward by finding the effect icon under the prefab holder, then either hiding it
 * when the reward is null or loading the reward and playing its first animation; OpenReward and
 * SkipReward act on that same cached icon.
 */
using Assets;
using Assets.Revolve.Scripts.Utility.Prefab;
using Revolve.Models;
using Revolve.Utility.MonoBehaviour;
using Revolve.Utility.Resource;
using UnityEngine;
using UnityEngine.UI;

public class ClearRewardItem : MonoBehaviour
{
    [SerializeField]
    private PrefabLoader rewardObject;

    /// <summary>
    /// Set only by SetClearReward, so OpenReward and SkipReward must be called after it.
    /// </summary>
    private EffectOpenIconController iconController;

    private RewardModel rewardModel;

    public virtual void SetClearReward(RewardModel reward)
    {
        this.rewardModel = reward;
        // A null reward still caches the icon but deactivates its game object.
        if (reward == null)
        {
            this.iconController = this.rewardObject.GetComponentInChildren<EffectOpenIconController>();
            this.iconController.gameObject.SetActive(false);
        }
        else
        {
            this.iconController = this.rewardObject.GetComponentInChildren<EffectOpenIconController>();
            this.iconController.SetRewardModel(reward, true);
            this.iconController.StartResultFirstAnimation();
        }
    }

    public void OpenReward()
    {
        // The coroutine runs on this component; the first callback plays a sound effect and the
        // second does nothing.
        base.StartCoroutine(this.iconController.StartResultOpenAnimation(delegate
        {
            SingletonMonoBehaviour<CRISoundPlayer>.Instance.PlaySe(CRISoundPlayer.SeTypeEnum.SE_35);
        }, delegate
        {
        }));
    }


    public void SkipReward()
    {
        this.iconController.Skip();
    }
}
