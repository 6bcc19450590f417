/*
 * Story variant of the quest list. It keeps the base header, and its override passes quest type
 * "story" to the match window just as the inherited method does.
 */
using Assets.Revolve.Scripts.Utility.Prefab;
using Revolve.DataContainer;
using Revolve.Utility;
using Revolve.Utility.MonoBehaviour;
using Revolve.Utility.Resource;
using LANLEDOR.List;
using LANLEDOR.TransitionSystem;
using UnityEngine;
using UnityEngine.UI;

public class QuestSoloStoryDataController : QuestDataController
{
    /// <summary>
    /// 各ボタンを押したときの処理
    /// </summary>
    /// <param name="data"></param>
    public override void EnterQuestDetail(QuestCommonData data)
    {
        //　次の画面(マッチメイク)へ渡す引数
        TransitionSystem.SetArgument("quest_id", data.QuestId);
        TransitionSystem.SetArgument("quest_type", "story");
        gameObject.GetComponent<Window>().asyncOpenWindow("MatchQuestWindow");
    }
}
