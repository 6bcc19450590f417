/*
 * Partner variant of the quest list, with a partner header title; its quests open the match window
 * with quest type "partner". Only StartInit and EnterQuestDetail are overridden, so listing,
 * sorting and story playback come from the base.
 */
using Assets.Revolve.Scripts.Utility.Prefab;
using LANLEDOR.TransitionSystem;
using UnityEngine;


public class QuestSoloPartnerDataController : QuestDataController
{
    public override void StartInit()
    {
        var windowHeaderManager = windowHeader.GetScript<WindowHeaderManager>();
        var window = gameObject.GetComponent<Window>();
        windowHeaderManager.SetHeaderText("パートナー", () => {
            window.asyncCloseWindow();
        });
    }

    /// <summary>
    /// 各ボタンを押したときの処理
    /// </summary>
    /// <param name="data"></param>
    public override void EnterQuestDetail(QuestCommonData data)
    {
        //　次の画面(マッチメイク)へ渡す引数
        TransitionSystem.SetArgument("quest_id", data.QuestId);
        TransitionSystem.SetArgument("quest_type", "partner");
        gameObject.GetComponent<Window>().asyncOpenWindow("MatchQuestWindow");
    }
}
