/*
 * Binds one quest row in a list. SetQuestModel stores the quest and two callbacks and fills the
 * child button. Later, each button handler passes the stored quest back through its matching
 * callback.
 */
using Revolve.DataContainer;
using Revolve.ModelData;
using Revolve.ModelData.Abstract;
using Revolve.Models;
using System;
using UnityEngine;
using UnityEngine.UI;

public class QuestListItemController : MonoBehaviour {
	[SerializeField]
	QuestButton questButton;

	private QuestModelDataAbstract QuestModel;
    private Action<QuestModelDataAbstract> EnterQuest;
    private Action<QuestModelDataAbstract> EnterAdv;

	public QuestListItemController() {
	}

	public void SetQuestModel(QuestModelDataAbstract quest, Action<QuestModelDataAbstract> enter, Action<QuestModelDataAbstract> adv) {
        this.QuestModel = quest;
		this.EnterQuest = enter;
        this.EnterAdv = adv;

        // Only the quest number and name change from row to row; the four flags are always passed
        // as false.
        this.questButton.SetQuestData(quest.QuestNo, quest.Name, false, false, false, false);
	}

	public void OnEnterQuest() {
        // Call SetQuestModel first. Before that, EnterQuest is null, and invoking a null delegate
        // throws NullReferenceException.
        this.EnterQuest(QuestModel);
    }

    public void OnEnterAdv() {
        this.EnterAdv(QuestModel);
    }
}
