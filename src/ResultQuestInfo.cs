/*
 * Shows a quest's number and name by copying both strings from the given QuestCommonData into two
 * text fields.
 */
using Revolve.Models;
using UnityEngine;
using UnityEngine.UI;

public class ResultQuestInfo : MonoBehaviour
{
    [SerializeField]
    private Text questNoText;

    [SerializeField]
    private Text questName;

    public void SetQuest(QuestCommonData quest)
    {
        questNoText.text = quest.QuestNo;
        questName.text = quest.QuestName;
    }
}
