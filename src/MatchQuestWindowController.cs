/*
 * Works out which quest the window shows from the transition arguments and passes its common quest
 * data to the MatchQuestDataController on the parent. onWindowOpen reads "quest_type" and
 * "quest_id" and looks the quest up in the model that matches the type. It then converts the
 * result with ToCommonData.
 */
using Rev = Revolve.DataContainer.OutGameDataContainer;
using UnityEngine;
using LANLEDOR.TransitionSystem;
using Revolve.ApiModels;
using Revolve.Models;
using System;
using UniRx;

public class MatchQuestWindowController : WindowControllerAbstract
{
    /// <summary>
    /// Defaults used when no argument is supplied. Because these are fields, a value set by one
    /// open remains for later opens that pass no argument.
    /// </summary>
    private string questId = "1";
    private string questType = "story";
    public override void onWindowCreate()
    {
        Debug.Log("MatchQuestWindowController onWindowCreate");
    }

    public override void onWindowDestroy()
    {
        Debug.Log("MatchQuestWindowController onWindowDestroy");
    }

    public override void onWindowOpen()
    {
        var type = TransitionSystem.GetArgement("quest_type");
        if (type != null)
        {
            // A cast with as yields null for a non-string argument, which the empty check below
            // then reports.
            this.questType = type as String;
        }

        var quest = TransitionSystem.GetArgement("quest_id");
        if (quest != null)
        {
            this.questId = quest as String;
        }
        // This only logs; the lookup below still runs with the empty value.
        if (string.IsNullOrEmpty(this.questId) || string.IsNullOrEmpty(this.questType))
        {
            Debug.LogError("questId or questType is empty");
        }

        QuestCommonData questData = null;
        // Six type strings are recognised. Any other value matches no case and leaves questData
        // null, which is what SetQuestCommonData then receives.
        switch (this.questType)
        {
            case "story":
                var storyData = StoryQuestModel.GetQuest(this.questId);
                questData = storyData.ToCommonData();
                break;
            case "partner":
                var partnerData = PartnerQuestModel.GetQuest(this.questId);
                questData = partnerData.ToCommonData();
                break;
            case "event":
                var eventData = MasterEventQuestModel.GetQuest(this.questId);
                questData = eventData.ToCommonData();
                break;
            case "daily":
                var dayliData = MasterDailyQuestModel.GetQuest(this.questId);
                questData = dayliData.ToCommonData();
                break;
            case "ex":
                var exData = MasterExQuestModel.GetQuest(this.questId);
                questData = exData.ToCommonData();
                break;
            case "scenario":
                var scenarioData = ScenarioQuestModel.GetQuest(this.questId);
                questData = scenarioData.ToCommonData();
                break;
        }
        var match = this.parent.GetComponent<MatchQuestDataController>();
        match.SetQuestCommonData(questData);
    }

    public override void onWindowClose()
    {
        Debug.Log("MatchQuestWindowController onWindowClose");
    }

    public override void onUpdate()
    {
    }
}
