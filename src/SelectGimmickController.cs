/*
 * Handles confirmation of a card's gimmick effect. The panel starts hidden and closes on play
 * processes, "Turn" or "TurnEnd" states, gimmick sends and uses, and when isTurnEnd turns true.
 * For each card key from GimmickCardShow, Setup cancels any open popup and then acts on the card's
 * values. If both IsSelectGimmick and GimmickCondition are set, the effect fires at once; if only
 * GimmickCondition is set, a battle popup asks first; otherwise nothing happens. The open popup is
 * kept in lastBattlePopWindow so a turn-end send or a "Card" target selection can cancel it.
 */
using UnityEngine;
using System;
using System.Linq;
using UnityEngine.UI;
using Assets.Revolve.Scripts.Battle.View;
using UniRx;
using UniRx.Triggers;
using Revolve.Utility.MonoBehaviour;
using Core.Command.Communication;


public class SelectGimmickController : UnityEngine.MonoBehaviour
{
    private string _key;

    private BattlePopWindow lastBattlePopWindow;

    void Start()
    {
        gameObject.SetActive(false);

        var ui = UIController.Instance;
        ui.PlayProcessAsObservable.TakeUntilDestroy(gameObject).Subscribe(_ => Close()).AddTo(this);
        ui.StateProcessAsObservable.Where(x => x.Key == "TurnEnd" || x.Key == "Turn").TakeUntilDestroy(gameObject).Subscribe(_ => Close()).AddTo(this);

        //効果を使った後にメッセージを閉じる
        ui.SendUseGimmickAsObservable.TakeUntilDestroy(gameObject).Subscribe(_ => Close()).AddTo(this);

        ui.GimmickCardShowAsObservable.TakeUntilDestroy(gameObject).Subscribe(Setup).AddTo(this);
        
        ui.UseGimmickProcessAsObservable.TakeUntilDestroy(gameObject).Subscribe(_ => Close()).AddTo(this);

        // isTurnEnd is polled every frame; DistinctUntilChanged followed by Where(x) fires only
        // when it changes from false to true.
        this.UpdateAsObservable().Select(_ => ui.isTurnEnd).TakeUntilDestroy(gameObject).DistinctUntilChanged().Where(x => x).Subscribe(_ => Close());

        ui.TurnEndSendAsObservable.TakeUntilDestroy(gameObject).Where(_ => lastBattlePopWindow != null).Subscribe(_ =>
        {
            lastBattlePopWindow.Cancel();
            lastBattlePopWindow = null;
        });

        ui.SelectTergetProcessAsObservable.Where(x => x.GetValue("Type") == "Card").Where(_ => lastBattlePopWindow != null).Subscribe(_ =>
        {
            lastBattlePopWindow.Cancel();
            lastBattlePopWindow = null;
        });
}

    public void CloseButton()
    {
        Close();
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }

    private void Setup(string key)
    {
        if (lastBattlePopWindow != null)
        {
            lastBattlePopWindow.Cancel();
            lastBattlePopWindow = null;
        }
        var card = Core.Utility.Singleton<Core.Data.Manager>.Instance.GetObject(key);

        var IsSelect = card.GetValue("IsSelectGimmick").ValueToBoolean();
        var IsEnabled = card.GetValue("GimmickCondition").ValueToBoolean();

        // Stored before UseGimmick, which reads it.
        _key = key;

        if (IsEnabled && IsSelect)
        {
            UseGimmick();
            Close();
        }
        else if(IsEnabled)
        {
            var message = string.Format(R_M.Msg("8_2_4", "「{0}」\nの効果を発動しますか？"), card.GetValue("DescG").ValueToString()); ;
            // Take(1) handles only the first answer; confirming fires the effect and locks all
            // cards, while cancelling only clears the stored popup.
            UIController.Instance.BattlePopupAsObservable("発動確認", "\n" + message + "\n", "発動", "キャンセル").Take(1).Subscribe(x =>
            {
                lastBattlePopWindow = null;
                if (x)
                {
                    UseGimmick();

                    //効果の発動時はカードをロックする
                    SingletonMonoBehaviour<ObjectController>.Instance.AllCardLock();
                }
            });
                // Captures a BattlePopWindow found in the scene right after the popup call, so the
                // later events above can cancel it.
                lastBattlePopWindow = FindObjectOfType<BattlePopWindow>();
        }
    }


    /// <summary>
    /// ギミックの発動
    /// </summary>
    public void UseGimmick()
    {
        // The owner argument is the controller type returned for "Mine", converted to a string.
        UIController.Instance.UseGimmick(_key, Revolve.Utility.MonoBehaviour.SingletonMonoBehaviour<GameEngine>.Instance.GetControllerType("Mine").ToString());
    }
}
