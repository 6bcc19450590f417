/*
 * On open, builds the list of partner quests the user can play. It takes all partner quests and
 * keeps those whose IsOpen accepts the ids of quests the user has won at least once. The survivors
 * are converted to common quest data and handed to the data controller on the parent.
 */
using LANLEDOR.TransitionSystem;
using UnityEngine;
using UnityEngine.UI;
using Revolve.Models;
using Revolve.ModelData;
using System.Collections.Generic;
using System.Linq;
using Revolve.Utility;
using Revolve.Utility.MonoBehaviour;
using Revolve.DataContainer;

public class QuestSoloPartnerWindowController : WindowControllerAbstract
{
    public QuestSoloPartnerWindowController()
	{

	}

	public override void onWindowCreate()
	{
		Debug.Log("QuestSoloPartnerWindowController onWindowCreate");
	}

	public override void onWindowDestroy()
	{
		Debug.Log("QuestSoloPartnerWindowController onWindowDestroy");
	}

	public override void onWindowOpen()
	{
        var allQuests = PartnerQuestModel.GetAllQuest();
        var userQuests = SingletonMonoBehaviour<OutGameDataContainer>.Instance.Quests.AllQuests;
        // Keys of user quests with WinCount > 0. The ToDictionary step changes nothing, so the
        // result is simply those keys.
        var clearList =
          userQuests
            .Where(x => x.Value.WinCount > 0)
            .ToDictionary(x => x.Key, x => x.Value)
            .Keys
            .ToList();
        // IsOpen decides unlocking per quest from the cleared ids; with no wins the list is empty.
        allQuests = allQuests.Where(x => x.IsOpen(clearList)).ToList();
        List<QuestCommonData> quests = new List<QuestCommonData>();
        foreach (var quest in allQuests)
        {
            quests.Add(quest.ToCommonData());
        }
        var controller = this.parent.GetComponent<QuestSoloPartnerDataController>();
        controller.SetQuestList(quests);
    }

	public override void onWindowClose()
	{
		Debug.Log("QuestSoloPartnerWindowController onWindowClose");
	}

	public override void onUpdate()
	{
	}
}
