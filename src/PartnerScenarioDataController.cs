/*
 * A quest list window for partner scenarios, built on QuestDataController through overrides. It
 * routes the header back button to the goods window and closes itself with a message when the list
 * is empty. It counts a quest as cleared once its id is in ScenarioQuests. Entering a quest queues
 * its start and end adventure scenes, then MyPage with this window reopened, before starting a
 * scene fade.
 */
using Revolve.DataContainer;
using Revolve.ModelData;
using Revolve.Utility;
using Revolve.Utility.MonoBehaviour;
using System;
using System.Collections.Generic;
using LANLEDOR.TransitionSystem;
using UnityEngine;

public class PartnerScenarioDataController : QuestDataController
{
    [SerializeField]
    GameObject ScenarioEmpty;

    public override void StartInit()
    {
        var header = this.windowHeader.GetScript<WindowHeaderManager>();
        var window = this.gameObject.GetComponent<Window>();
        header.SetHeaderText("シナリオ", () => {
            window.asyncForceReplaceWindow("PartnerGoodsWindow");
        });
    }

    public override void SetQuestList(List<QuestCommonData> questList)
    {
        this.ScenarioEmpty.SetActive(false);
        // An empty list does not reach the base class. The dialog's positive button closes this
        // window.
        if (questList.Count <= 0) {
            TransitionSystem.openDialog("Dialog/SingleButtonDialog", R_M.Msg("1_1_5", string.Empty), true);
            TransitionSystem.bindDialogPositiveButton(() => {
                this.gameObject.GetComponent<Window>().asyncCloseWindow(string.Empty);
            }, true);
            return;
        }
        base.SetQuestList(questList);
    }

    public override bool IsClearQuest(QuestCommonData quest)
    {
        var userQuestDatas = SingletonMonoBehaviour<OutGameDataContainer>.Instance.Quests.ScenarioQuests;
        if (userQuestDatas.ContainsKey(quest.QuestId)) {
            return true;
        }
        return false;
    }

    public override void EnterQuestDetail(QuestCommonData data)
    {
        // Opening a new quest records its id in ScenarioQuests, and from then on IsClearQuest
        // counts it as cleared.
        if (this.IsNewQuest(data)) {
            SingletonMonoBehaviour<OutGameDataContainer>.Instance.Quests.AddScenarioQuests(data.QuestId);
        }

        var container = SingletonMonoBehaviour<OutGameDataContainer>.Instance;
        // Clears the pending scene chain before building a new one, so an old chain is not mixed
        // in.
        container.ClearNextSceneAndWindow();

        // Each adventure label is queued together with an Adv scene entry, and a missing StartAdv
        // or EndAdv is skipped. MyPage is always pushed last.
        if (!string.IsNullOrEmpty(data.StartAdv)) {
            container.EnqueueAdvLabel(data.StartAdv);
            container.PushNextSceneNameEnum(SceneNameEnum.Adv);
        }

        if (!string.IsNullOrEmpty(data.EndAdv)) {
            container.EnqueueAdvLabel(data.EndAdv);
            container.PushNextSceneNameEnum(SceneNameEnum.Adv);
        }

        container.SetOpenWindowName("PartnerScenarioWindow");
        container.PushNextSceneNameEnum(SceneNameEnum.Mypage);

        // Reads the first scene of the chain from the container and fades to it over 0.3 seconds.
        var nextScene = container.GetNextSceneNameEnum();
        FadeSceneTransition.Instance.FadeChangeScene(nextScene, 0.3f);
    }
}
