/*
 * Binds a QuestCommonData entry to a QuestButton and forwards the quest and ADV button presses to
 * caller-supplied callbacks, passing the stored quest back.
 */
using UnityEngine;
using Revolve.Models;
using LANLEDOR.TransitionSystem;
using Revolve.DataContainer;
using Revolve.Utility;

public class QuestCommonButton : MonoBehaviour
{
    [SerializeField]
    private QuestButton questButton;

    /// <summary>
    /// ソロかパートナーが用意してある
    /// </summary>
    private QuestCommonData commonQuestData;

    /// <summary>
    /// パートナーとソロそれぞれのデータコントローラー
    /// </summary>
    private QuestSoloStoryDataController dataController;

    /// <summary>
    /// クエストボタンを押して別シーンに移動する処理
    /// </summary>
    private System.Action<QuestCommonData> onEnterQuest;

    /// <summary>
    /// ADVボタンを押して別シーンに移動する処理
    /// </summary>
    private System.Action<QuestCommonData> onEnterAdv;

    public void SetQuestData(QuestCommonData quest, bool isNew = false, bool isClear = false, System.Action<QuestCommonData> onEnterQuest = null, System.Action<QuestCommonData> onEnterAdv = null)
    {
        commonQuestData = quest;
        // isAdvOnly is true only when both StartAdv and EndAdv are null or empty; isbattleOnly is
        // true when Cpu is null.
        bool isAdvOnly = string.IsNullOrEmpty(quest.StartAdv) && string.IsNullOrEmpty(quest.EndAdv);
        bool isbattleOnly = quest.Cpu == null;
        
        // In QuestButton both of the last two flags hide the ADV button, and only the fifth
        // argument also shows the "ADV ONLY" label.
        questButton.SetQuestData(quest.QuestNo, quest.QuestName, isNew, isClear, isbattleOnly, isAdvOnly);
        this.onEnterAdv = onEnterAdv;
        this.onEnterQuest = onEnterQuest;
    }

    public void SetDataController(QuestSoloStoryDataController dataController)
    {
        this.dataController = dataController;
    }

    public void OnEnterQuest()
    {
        // A press does nothing when no callback was passed to SetQuestData.
        if (onEnterQuest != null)
        {
            onEnterQuest(commonQuestData);
        }
    }

    public void OnEnterAdv()
    {
        if (onEnterAdv != null)
        {
            onEnterAdv(commonQuestData);
        }
    }
}
