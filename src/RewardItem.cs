/*
 * Displays one reward as a box that can be opened. InitializeDropReward loads the reward sprite,
 * picks the box art and hides the reward; OpenDropReward swaps the box for the reward;
 * InitializeItem does both at once. The count overlay and the background are set separately.
 */
using Revolve.Utility.Resource;
using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class RewardItem : MonoBehaviour {

    [SerializeField]
    private Image backGroundImage;

    [SerializeField]
    private Image boxImage;

    [SerializeField]
    private Image RewardImage;

    [SerializeField]
    private Sprite goldBoxSprite;

    [SerializeField]
    private GameObject RewardBoxObject;

    [SerializeField]
    private GameObject RewardObject;

    [SerializeField]
    private GameObject RewardNumObject;

    [SerializeField]
    private Text RewardNumText;

    [SerializeField]
    private GameObject frameObject;

    // お話クリア報酬かどうか
    private bool isGoldBox;

    /// <summary>
    /// 報酬情報を初期化
    /// </summary>
    /// <param name="itemId"></param>
    public void InitializeItem(string itemId, bool isGoldBox = false, bool isVisibleFrame = false)
    {
        // 報酬情報を反映
        InitializeDropReward(itemId, isGoldBox, isVisibleFrame);
        // 宝箱を開けて報酬を見せる
        OpenDropReward();
    }

    #region Public Method

    /// <summary>
    /// 報酬情報のセッティング
    /// </summary>
    /// <param name="itemId"></param>
    /// <param name="isGoldBox"></param>
    public void InitializeDropReward(string itemId, bool isGoldBox = false, bool isVisibleFrame = false)
    {
        if (!string.IsNullOrEmpty(itemId))
        {
            // The sprite is assigned when the load finishes, and TakeUntilDestroy ends the
            // subscription if this object is destroyed first; an empty itemId keeps the current
            // sprite.
            AssetBundleHelper.LoadFlexibleUniRx(itemId)
                .TakeUntilDestroy(this).Subscribe(a =>
            {
                RewardImage.sprite = a;
            });
        }

        this.isGoldBox = isGoldBox;
        // The box sprite changes only when isGoldBox is true; otherwise the existing sprite stays.
        if(isGoldBox)
        {
            boxImage.sprite = goldBoxSprite;
        }

        // フレームの表示・非表示
        if (!isVisibleFrame) frameObject.SetActive(false);

        // 初期状態では報酬を見えないようにしておく
        RewardObject.SetActive(false);
    }

    /// <summary>
    /// 宝箱を開けて報酬を出現させる
    /// </summary>
    public void OpenDropReward()
    {
        RewardBoxObject.SetActive(false);
        RewardObject.SetActive(true);
    }

    /// <summary>
    /// 数字を報酬にかぶせる
    /// </summary>
    /// <param name="num"></param>
    public void SetRewardNum(int num)
    {
        // Only sets the text; VisibleNum and InVisibleNum control whether it is shown.
        RewardNumText.text = num.ToString();
    }

    /// <summary>
    /// 数字を表示する
    /// </summary>
    public void VisibleNum()
    {
        RewardNumObject.SetActive(true);
    }

    /// <summary>
    /// 数字を表示しない
    /// </summary>
    public void InVisibleNum()
    {
        RewardNumObject.SetActive(false);
    }

    /// <summary>
    /// Resources.loadの場合(トロフィー報酬)の)ロード発生する
    /// </summary>
    /// <param name="resourcePath"></param>
    public void ChangeBackGroundImage(string resourcePath)
    {
        if(!string.IsNullOrEmpty(resourcePath))
        {
            // Resources.Load returns null when no sprite exists at the path, which clears the
            // background image.
            Sprite sprite = Resources.Load<Sprite>(resourcePath);
            backGroundImage.sprite = sprite;
        }
    }
    #endregion
}
