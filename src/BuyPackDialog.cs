/*
 * Fills a two-option pack purchase dialog and forwards its two button presses to callbacks
 * supplied by the caller. Initialize writes every label and hides both pack title badges.
 * SetLeftPackTitle and SetRightPackTitle show a badge again, so they must run after Initialize.
 * SetButtonFunction stores the actions that OnLeftButton and OnRightButton invoke, and it must be
 * called before either button can be pressed.
 */
using System;
using Revolve.Models;
using LANLEDOR.TransitionSystem;
using UnityEngine;
using UnityEngine.UI;

public class BuyPackDialog : Dialog
{

    [SerializeField] Text titleText;
    [SerializeField] ItemImageIcon useCategoryIcon;
    [SerializeField] Text useCategoryNmaeText;
    [SerializeField] Text useCategoryNumText;

    [SerializeField] GameObject leftPackTitleObj;
    [SerializeField] Text leftPackTitleText;
    [SerializeField] Text leftPackNameText;
    [SerializeField] Text leftPackUseNumText;

    [SerializeField] GameObject rightPackTitleObj;
    [SerializeField] Text rightPackTitleText;
    [SerializeField] Text rightPackNameText;
    [SerializeField] Text rightPackUseNumText;

    [SerializeField] Text leftButtonText;
    [SerializeField] Text rightButtonText;

    Action onLeftButtonAction;
    Action onRightButtonAction;

    [SerializeField]
    private GameObject HalfBanner;

    /// <summary>
    /// Lパックを購入をするボタン
    /// </summary>
    public void OnLeftButton()
    {
        // Invoked with no null check, so pressing the button before SetButtonFunction has stored
        // an action throws.
        onLeftButtonAction();
    }

    /// <summary>
    /// Rパックを購入するボタン
    /// </summary>
    public void OnRightButton()
    {
        onRightButtonAction();
    }


    public void Initialize(
        string title,
        string categoryName,
        int nowNum,
        string leftPackTitle,
        int leftPackUseCount,
        string rightPackTitle,
        int rightPackUseCount,
        string leftButtonText,
        string rightButtonText,
        bool isHalf = false,
        int halfUseCount = 0
    )
    {
        titleText.text = title;

        // The category name is used to look up the display name shown below, and is passed as both
        // arguments for the icon.
        RewardCategoryModel rewardCategory = RewardCategoryModel.GetRewardCategoryModel(categoryName);

        useCategoryIcon.SetItem(categoryName, categoryName);
        useCategoryNmaeText.text = "現在の" + rewardCategory.ModelData.DisplayName;
        useCategoryNumText.text = nowNum.ToString();

        leftPackNameText.text = leftPackTitle;
        // Counts get the 個 counter suffix, so 5 becomes 5個.
        leftPackUseNumText.text = leftPackUseCount.ToString() + "個";
        rightPackNameText.text = rightPackTitle;
        rightPackUseNumText.text = rightPackUseCount.ToString() + "個";

        this.leftButtonText.text = leftButtonText;
        this.rightButtonText.text = rightButtonText;

        // Badges are hidden on every call, which also clears badges left from an earlier use of
        // the dialog.
        leftPackTitleObj.SetActive(false);
        rightPackTitleObj.SetActive(false);
        // スレードパック購入中であるかの判断
        HalfBanner.SetActive( isHalf );
        // The banner text is only rewritten when the banner is shown; for example, halfUseCount 30
        // ends the rich-text line with 30個 in the highlight color.
        if ( isHalf ) {
            HalfBanner.GetComponentInChildren<Text>().text = "<color=#FF6000>サービスパック</color>輝石<color=#FF6000>" + halfUseCount + "個</color>!!";
        }
    }

    public void SetButtonFunction(Action onLeftButton, Action onRightButton)
    {
        onLeftButtonAction = onLeftButton;
        onRightButtonAction = onRightButton;
    }

    public void SetLeftPackTitle(string text)
    {
        leftPackTitleObj.SetActive(true);
        leftPackTitleText.text = text;
    }

    public void SetRightPackTitle(string text)
    {
        rightPackTitleObj.SetActive(true);
        rightPackTitleText.text = text;
    }
}
