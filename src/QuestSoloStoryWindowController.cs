/*
 * The story quest window: pre-processing only sets the flag, so opening never waits. On open, it
 * keeps the story quests whose IsOpen accepts the ids of quests won at least once. They are
 * converted to common quest data and sorted by quest id from highest to lowest. The sorted list is
 * handed to the data controller on the parent.
 */
using System.Collections.Generic;
using System.Linq;
using Revolve.DataContainer;
using Revolve.Models;
using Revolve.Utility;
using Revolve.Utility.MonoBehaviour;
using LANLEDOR.TransitionSystem;
using UnityEngine;

public class QuestSoloStoryWindowController : WindowControllerAbstract
{
    private bool isCompleate; // データ取得が終わるまでkeepする

    public QuestSoloStoryWindowController()
    {

    }

    public override void preProcessing()
	{
        // 開かない可能性があるのでインポートしない
        this.isCompleate = true;
    }

    public override bool isPreProcessing()
    {
        // Equivalent to !isCompleate.
        return this.isCompleate ? false : true;
    }

	public override void onWindowCreate()
	{
		Debug.Log("QuestSoloStoryWindowController onWindowCreate");
	}

	public override void onWindowDestroy()
	{
		Debug.Log("QuestSoloStoryWindowController onWindowDestroy");
	}

	public override void onWindowOpen()
	{
        var allQuests = StoryQuestModel.GetAllQuest();
        var userQuests = SingletonMonoBehaviour<OutGameDataContainer>.Instance.Quests.AllQuests;
        // Only keys of quests with at least one win are used; the dictionary round trip keeps
        // those same keys.
        var clearList =
          userQuests
            .Where(x => x.Value.WinCount > 0)
            .ToDictionary(x => x.Key, x => x.Value)
            .Keys
            .ToList();
        allQuests = allQuests.Where(x => x.IsOpen(clearList)).ToList();
        List<QuestCommonData> quests = new List<QuestCommonData>();
        foreach (var quest in allQuests)
        {
            quests.Add(quest.ToCommonData());
        }
        // Descending by QuestId puts the highest id first; quests with equal ids keep their
        // earlier relative order.
        quests = quests.OrderByDescending(x => x.QuestId).ToList();
        var controller = this.parent.GetComponent<QuestSoloStoryDataController>();
        controller.SetQuestList(quests);
    }

	public override void onWindowClose()
	{
		Debug.Log("QuestSoloStoryWindowController onWindowClose");
	}

	public override void onUpdate()
	{
	}
}
