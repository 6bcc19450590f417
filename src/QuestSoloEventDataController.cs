/*
 * Event variant of the quest list: it titles the header for events and tags each quest as daily or
 * event when opening the match window.
 */
using System;
using Assets.Revolve.Scripts.Utility.Prefab;
using Revolve.DataContainer;
using Revolve.ModelData;
using Revolve.Utility;
using Revolve.Utility.MonoBehaviour;
using Revolve.Utility.Resource;
using LANLEDOR.TransitionSystem;
using UnityEngine;

public class QuestSoloEventDataController : QuestDataController
{
    public override void StartInit()
    {
        var windowHeaderManager = windowHeader.GetScript<WindowHeaderManager>();
        var window = gameObject.GetComponent<Window>();
        windowHeaderManager.SetHeaderText("イベント", () => {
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

        // The type is chosen from the id text. Any id containing "daily", such as
        // "event_daily_01", is passed as "daily", and every other id as "event". The check is
        // case-sensitive.
        if (data.QuestId.Contains("daily"))
        {
            TransitionSystem.SetArgument("quest_type", "daily");
        }
        else
        {
            TransitionSystem.SetArgument("quest_type", "event");
        }
        gameObject.GetComponent<Window>().asyncOpenWindow("MatchQuestWindow");
    }
}
