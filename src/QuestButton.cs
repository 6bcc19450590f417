/*
 * Shows one quest entry. SetQuestData first resets every icon, frame and the ADV button to a
 * default, then sets the number and name. It applies the new, clear, ADV-only and battle-only
 * flags in that order. The public helpers switch single pieces on or off and can also be called on
 * their own.
 */
using Revolve.Models;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Revolve.Utility.Resource;

public class QuestButton : MonoBehaviour {

    [SerializeField]
    private Text storyNumberText;

    [SerializeField]
    private Text nameText;

    [SerializeField]
    private GameObject clearIcon;

    [SerializeField]
    private GameObject newIcon;

    [SerializeField]
    private GameObject newFrame;

    // ADV ONLYなど
    [SerializeField]
    private GameObject campaignFrame;

    [SerializeField]
    private Text campaignText;

    [SerializeField]
    private Button advButton;

    [SerializeField]
    private GameObject advLockIcon;

    // ADVのボタンを使用不可の時の影
    [SerializeField]
    private GameObject advButtonGrayOutFrame;

    void Start() {
	}

    /// <summary>
    /// クエストデータを元にクエストボタンの情報を変更する
    /// </summary>
    /// <param name="storyNumber"></param>
    /// <param name="questName"></param>
    /// <param name="isNew"></param>
    /// <param name="isClear"></param>
    /// <param name="isAdvOnly"></param>
    public void SetQuestData(string storyNumber, string questName, bool isNew = false, bool isClear = false, bool isAdvOnly = false, bool isBattleOnly = false) {
        // 初期化
        clearIcon.SetActive(false);
        // Resetting first means a reused button keeps no icons from a previous quest.
        newIcon.SetActive(false);
        newFrame.SetActive(false);
        campaignFrame.SetActive(false);
        advLockIcon.SetActive(false);
        advButtonGrayOutFrame.SetActive(false);
        advButton.gameObject.SetActive(true);
        advButton.interactable = true;

        // テキスト情報変更
        storyNumberText.text = storyNumber;
        nameText.text = questName;

        if (isNew)
        {
            // A new quest gets a locked, grayed-out, non-interactable ADV button.
            DisableAdvButton();
            ChangeNew();
        }

        if (isClear)
        {
            ChangeClear();
        }

        if (isAdvOnly)
        {
            SetCampaign("ADV ONLY");
            // The ADV-only and battle-only branches run after the isNew branch and both hide the
            // ADV button and its lock icon, overriding the lock shown there; only ADV-only also
            // shows the campaign label.
            advLockIcon.SetActive(false);
            advButton.gameObject.SetActive(false);
        }

        if (isBattleOnly)
        {
            advLockIcon.SetActive(false);
            advButton.gameObject.SetActive(false);
        }
    }

    /// <summary>
    ///　NEW要素の件取り付け
    /// </summary>
    public void ChangeNew()
    {
        newFrame.SetActive(true);
        newIcon.SetActive(true);
    }

    /// <summary>
    /// クリア要素取り付け
    /// </summary>
    public void ChangeClear()
    {
        clearIcon.SetActive(true);
    }

    /// <summary>
    /// ADVボタンを使用可能にする
    /// </summary>
    public void EnableAdvButton()
    {
        advButton.interactable = true;
        advLockIcon.SetActive(false);
        advButtonGrayOutFrame.SetActive(false);
    }

    /// <summary>
    /// ADVボタンを使用不可にする
    /// </summary>
    public void DisableAdvButton()
    {
        advButton.interactable = false;
        advLockIcon.SetActive(true);
        advButtonGrayOutFrame.SetActive(true);
    }

    /// <summary>
    /// Hides the button together with its lock icon and gray frame, while DisableAdvButton keeps
    /// the button visible but locked.
    /// </summary>
    public void InvisibleAdvButton()
    {
        advButton.gameObject.SetActive(false);
        advLockIcon.SetActive(false);
        advButtonGrayOutFrame.SetActive(false);
    }

    /// <summary>
    /// キャンペーン文字を付ける
    /// </summary>
    /// <param name="text"></param>
    public void SetCampaign(string text)
    {
        campaignFrame.SetActive(true);
        campaignText.text = text;
    }
}
