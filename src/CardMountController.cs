/*
 * Keeps a card-pile display (image visibility and count text) in step with a data object found by
 * a slash-separated path. Start merges several UIController event streams, and every event that
 * gets through calls UpdateCardMount. UpdateCardMount and GetPlayerName both map the path's first
 * segment through the GameEngine's GetControllerType, so draw events are filtered by the same
 * player name that is used for the lookup.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using System;
using Core.Data;
using Core.Command.Communication;
using Core.Utility;
using Assets.Revolve.Scripts.Battle.View;

public class CardMountController : MonoBehaviour
{
    /// <summary>
    /// The image and count fields may be left unassigned; UpdateCardMount null-checks both before
    /// using them.
    /// </summary>
    [SerializeField]
    private Image image;
    [SerializeField]
    private Text count;
    /// <summary>
    /// The first segment is replaced by the controller type name before lookup; a path with no '/'
    /// is treated as that segment alone.
    /// </summary>
    [SerializeField]
    private string objectPath;

    // 開始
    void Start()
    {
        //表示更新タイミングの監視
        var updateCardMountObservables = new List<IObservable<Unit>>();
        {
            //PlayProcessによって更新される箇所の監視
            updateCardMountObservables.Add(UIController.Instance.PlayProcessAsObservable
                .Where(x => new[] { "Draw", "OpDraw" }.Any(y => y == x.Key))
                .Select(x => x.Jco)
                .Where(x => x.GetValue("Player") == GetPlayerName())
                .Select(_ => Unit.Default)
                );
            // Unlike draw events, these keys refresh the display for either player.
            updateCardMountObservables.Add(UIController.Instance.PlayProcessAsObservable
                .Where(x => new[] { "Summoning", "UpdateWait", "GameSet", "UpdateUI", "GimmickCheck", "TurnEnd", "Charge", "OpCharge", "SendMaterial", "Turn" }.Any(y => y == x.Key))
                .Select(_ => Unit.Default)
                );
        }
        {
            //生成が完了した場合
            updateCardMountObservables.Add(UIController.Instance.SetupCompleteAsObservable);
        }
        {
            //ゲームが終了した場合
            updateCardMountObservables.Add(UIController.Instance.BattleSceneFinishAsObservable);
        }
        {
            //Charge終了時
            updateCardMountObservables.Add(UIController.Instance.ChargeFinishAsObservable.Select(_=>Unit.Default));
        }
        {
            //CardDraw時
            updateCardMountObservables.Add(UIController.Instance.CardDrawFinishAsObservable.Select(_=>Unit.Default));
        }

        // Amb follows whichever source emits first; Take(1) then completes and RepeatUntilDestroy
        // resubscribes to all sources, so each round reacts to the first event from any of them
        // until the GameObject is destroyed.
        Observable.Amb(updateCardMountObservables.ToArray())
            .Take(1)
            .RepeatUntilDestroy(this.gameObject)
            .Subscribe(_ =>
            {
                UpdateCardMount();
            })
            .AddTo(this);
    }
    
    string GetPlayerName()
    {
        string[] path = objectPath.Split('/');
        return Revolve.Utility.MonoBehaviour.SingletonMonoBehaviour<GameEngine>.Instance.GetControllerType(path[0]).ToString();
    }

    public void UpdateCardMount()
    {
        string[] path = objectPath.Split('/');

        path[0] = Revolve.Utility.MonoBehaviour.SingletonMonoBehaviour<GameEngine>.Instance
                    .GetControllerType(path[0])
                    .ToString();
        string createPath = string.Join("/", path);

        Core.Data.Object target = Core.Utility.Singleton<Core.Data.Manager>.Instance.GetObject(createPath);

        // The count text is written in both branches, so an empty pile shows "0" with its image
        // hidden.
        if (target.ObjectCount > 0)
        {
            if (image != null)
            {
                image.gameObject.SetActive(true);
            }
            if (count != null)
            {
                count.text = target.ObjectCount.ToString();
            }
        }
        else
        {
            if (image != null)
            {
                image.gameObject.SetActive(false);
            }

            if (count != null)
            {
                count.text = target.ObjectCount.ToString();
            }
        }
    }
}
