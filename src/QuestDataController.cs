/*
 * Base controller for the quest list windows. It sets the header and builds one button per quest
 * in descending SortNumber order. It marks each quest as new or cleared from the user's quest
 * records, and turns scrolling on or off depending on whether the content fits. A button tap
 * either opens the match window with quest id and type arguments, or queues the start and end
 * story scenes followed by a return to my page. Subclasses override StartInit and EnterQuestDetail
 * to change the header title and the quest type passed on.
 */
using System.Collections.Generic;
using System.Linq;
using Assets.Revolve.Scripts.Utility.Prefab;
using Revolve.DataContainer;
using Revolve.ModelData;
using Revolve.Utility;
using Revolve.Utility.MonoBehaviour;
using Revolve.Utility.Resource;
using LANLEDOR.TransitionSystem;
using UnityEngine;
using UnityEngine.UI;

public class QuestDataController : MonoBehaviour
{
    [SerializeField]
    protected PrefabLoader windowHeader;

    [SerializeField]
    protected ScrollRect scrollArea;
    [SerializeField]
    protected FlexibleContent content;

    // Use this for initialization
    void Start () {
	    // Start goes through the virtual StartInit so that subclasses can set their own header.
	    StartInit();
    }

    public virtual void StartInit()
    {
        var windowHeaderManager = windowHeader.GetScript<WindowHeaderManager>();
        var window = gameObject.GetComponent<Window>();
        windowHeaderManager.SetHeaderText("ストーリー", () =>
        {
            window.asyncCloseWindow();
        });
    }

    public virtual void SetQuestList(List<QuestCommonData> questList)
    {
        var questButtonPrefab = TransitionSystemLoader.load<GameObject>("QuestCommon/QuestCommonButton");

        questList = SortQuest(questList);

        // Existing children are deleted first, so calling this again replaces the list instead of
        // appending to it.
        content.DeleteChildren();
        foreach (var quest in questList)
        {
            var button = Instantiate(questButtonPrefab);
            
            var controller = button.GetComponent<QuestCommonButton>();
            var isNew = IsNewQuest(quest);
            var isClear = IsClearQuest(quest);
            controller.SetQuestData(quest, isNew, isClear, questData =>
            {
                EnterQuestDetail(questData);
            }, questData =>
             {
                 EnterAdv(questData);
             });
            content.ItemList.Add(button);
        }
        
        // ReSize runs once, after every button is in ItemList, and the height check below reads
        // the content size afterwards.
        content.ReSize();

        var rt = scrollArea.gameObject.transform as RectTransform;

        var bannerRectheight = rt.sizeDelta.y;
        var contentRectheight = scrollArea.content.sizeDelta.y;

        // When the content is no taller than the scroll area, for example 400 inside 600, the
        // scrollbar is hidden and vertical scrolling is disabled. sizeDelta.y equals the height
        // only when the area's anchors do not stretch vertically.
        if (contentRectheight <= bannerRectheight)
        {
            scrollArea.verticalScrollbar.gameObject.SetActive(false);
            scrollArea.vertical = false;

        }
        else
        {
            scrollArea.verticalScrollbar.gameObject.SetActive(true);
            scrollArea.vertical = true;

        }
    }

    public virtual List<QuestCommonData> SortQuest(List<QuestCommonData> questDataList)
    {
        return questDataList.OrderByDescending(x => x.SortNumber).ToList();
    }

    public virtual bool IsNewQuest(QuestCommonData quest)
    {
        var allQuests = OutGameDataContainer.Instance.Quests.AllQuests;

        // questを既に挑めていないか判定
        return !allQuests.ContainsKey(quest.QuestId);
    }

    public virtual bool IsClearQuest(QuestCommonData quest)
    {
        var allQuests = OutGameDataContainer.Instance.Quests.AllQuests;
        // questをクリアしているか判定
        if (allQuests.ContainsKey(quest.QuestId))
        {
            var userQuestModelData = allQuests[quest.QuestId];
            // Cleared means at least one recorded win, so a record with zero wins is attempted but
            // not cleared.
            return userQuestModelData.WinCount > 0;
        }

        return false;
    }

    /// <summary>
    /// 各ボタンを押したときの処理
    /// </summary>
    /// <param name="data"></param>
    public virtual void EnterQuestDetail(QuestCommonData data)
    {
        //　次の画面(マッチメイク)へ渡す引数
        TransitionSystem.SetArgument("quest_id", data.QuestId);
        TransitionSystem.SetArgument("quest_type", "story");
        gameObject.GetComponent<Window>().asyncOpenWindow("MatchQuestWindow");
    }

    /// <summary>
    /// Advを再生してからステージへ移動する場合の処理
    /// </summary>
    /// <param name="data"></param>
    public virtual void EnterAdv(QuestCommonData data)
    {
        var container = OutGameDataContainer.Instance;

        //　次の遷移先をクリア
        container.ClearNextSceneAndWindow();

        // 開始Advがある場合
        if (string.IsNullOrEmpty(data.StartAdv) == false)
        {
            container.EnqueueAdvLabel(data.StartAdv);
            container.PushNextSceneNameEnum(Revolve.Utility.SceneNameEnum.Adv);
        }

        // 終了Advがある場合
        if (string.IsNullOrEmpty(data.EndAdv) == false)
        {
            container.EnqueueAdvLabel(data.EndAdv);
            container.PushNextSceneNameEnum(Revolve.Utility.SceneNameEnum.Adv);
        }

        container.SetOpenWindowName("QuestSoloWindow");
        container.PushNextSceneNameEnum(Revolve.Utility.SceneNameEnum.Mypage);

        // 遷移順番の1つ目
        var nextSceneNameEnum = container.GetNextSceneNameEnum();

        FadeSceneTransition.Instance.FadeChangeScene(nextSceneNameEnum, 0.3f);
    }
}
