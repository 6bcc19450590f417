/*
 * On open, fetches the quests of the current event schedule and passes them to the data controller
 * on the parent object. The other hooks only log.
 */
using LANLEDOR.TransitionSystem;
using UnityEngine;
using UnityEngine.UI;
using Revolve.Models;
using Revolve.Utility;

public class QuestSoloEventWindowController : WindowControllerAbstract
{
	public QuestSoloEventWindowController()
	{

	}

	public override void onWindowCreate()
	{
		Debug.Log("QuestSoloEventWindowController onWindowCreate");
	}

	public override void onWindowDestroy()
	{
		Debug.Log("QuestSoloEventWindowController onWindowDestroy");
	}

	public override void onWindowOpen()
	{
        var questList = MasterAllEventScheduleModel.GetCurrentEventQuest();
        var controller = this.parent.GetComponent<QuestSoloEventDataController>();
        // The list goes to the controller exactly as GetCurrentEventQuest returned it, with no
        // filtering or sorting here.
        controller.SetQuestList(questList);
	}

	public override void onWindowClose()
	{
		Debug.Log("QuestSoloEventWindowController onWindowClose");
	}

	public override void onUpdate()
	{
	}
}
