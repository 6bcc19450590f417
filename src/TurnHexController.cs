/*
 * Plays the turn-change telop at each StartTurn state. Start begins loading the own-turn and
 * opponent-turn effect prefabs. Setup picks one by comparing the turn player's controller type
 * with that of "Mine", then waits in a coroutine until that prefab has loaded. It then
 * instantiates the prefab with the player's texture and an optional limit or speed-clear
 * countdown. When the instance has been destroyed, the observable completes and
 * UIController.SendContinue lets the battle go on.
 */
using Core.Command.Communication;
using UnityEngine;
using System.Collections;
using Core.Data;
using Core.Utility;
using Assets.Revolve.Scripts.Battle.View;
using Revolve.DataContainer;
using Revolve.Utility.MonoBehaviour;
using static Revolve.Utility.Resource.AssetBundleHelper;
using UniRx;
using System;
using Revolve.Utility.Resource;
using SPFX;

public class TurnHexController : MonoBehaviour
{
    /// <summary>
    /// Which countdown the telop shows, if any.
    /// </summary>
    public enum TurnTelopType
    {
        None,
        Speed,
        Limit
    }
    /// <summary>
    /// A limit countdown appears only when 3 or fewer turns are left, and a speed-clear countdown
    /// only when 5 or fewer are left.
    /// </summary>
    private const int LimitTurnShowCount = 3;
    private const int SpeedClearShowCount = 5;

    /// <summary>
    /// Both fields stay null until their load callback runs; WaitForPrefabAndShow polls them.
    /// </summary>
    private GameObject mineTurnPrefab;
    private GameObject opTurnPrefab;
    void Start()
    {
        var uiController = UIController.Instance;
        uiController.StateProcessAsObservable
            .Where(x => x.Key == "StartTurn")
            .Select(x => x.Jco)
            .TakeUntilDestroy(gameObject)
            .Subscribe(x => Setup(x))
            .AddTo(this);
        Observable.FromCoroutine<GameObject>(observer => Effect.LoadSpfxEffect("telop_turn_your", o => observer.OnNext(o)))
            .TakeUntilDestroy(gameObject)
            .Subscribe(x => mineTurnPrefab = x);
        Observable.FromCoroutine<GameObject>(observer => Effect.LoadSpfxEffect("telop_turn_enemy", o => observer.OnNext(o)))
            .TakeUntilDestroy(gameObject)
            .Subscribe(x => opTurnPrefab = x);
    }

    private void Setup(JSONCommunicateObject jco)
    {
        SingletonMonoBehaviour<Assets.CRISoundPlayer>.Instance.PlaySe(Assets.CRISoundPlayer.SeTypeEnum.SE_12);

        var playerName = jco.GetValue("Player");
        var controllerType = GameEngine.Instance.GetControllerType(playerName);
        var isMine = controllerType == GameEngine.Instance.GetControllerType("Mine");
        var texutre = ImagePool.Instance.GetSprite(string.Format("{0}/1", controllerType)).texture;

        // The prefab field is read once it has loaded, so a load that finishes later is still seen.
        Observable.FromCoroutine<Unit>(observer => WaitForPrefabAndShow(isMine, texutre, observer))
            .Subscribe(_ => { }
                , () =>
                    {
                        UIController.Instance.SendContinue();
                    });
    }

    private IEnumerator WaitForPrefabAndShow(bool isMine, Texture playerTexture, IObserver<Unit> observer)
    {
        // Polls once per frame with no time limit, and SendContinue is not sent until this wait
        // and the animation finish.
        while ((isMine ? mineTurnPrefab : opTurnPrefab) == null)
        {
            yield return 0;
        }

        yield return ShowTurnChagneAnim(isMine ? mineTurnPrefab : opTurnPrefab, playerTexture, observer);
    }

    IEnumerator ShowTurnChagneAnim(GameObject prefab, Texture playerTexture, IObserver<Unit> observer)
    {
        // The caller has already waited for the prefab to load, so this wait ends at once.
        while (prefab == null)
        {
            yield return 0;
        }

        var gmObj = Instantiate(prefab);
        gmObj.transform.position = Vector3.zero;
        gmObj.transform.localScale = Vector3.one;
        gmObj.transform.rotation = Quaternion.identity;

        var spfx = gmObj.GetComponent<SPFXInstance>();
        spfx.SwapTexture("partner_001_001_001_bl", playerTexture);

        var game = Core.Utility.Singleton<Manager>.Instance.GetObject("Game");
        var turn = game.GetValue("TurnCount").ValueToInteger();

        var telopType = TurnTelopType.None;
        int telopValue = 0;
        // A nonzero LimitTurn takes precedence, so the speed-clear countdown is not checked even
        // when the limit is too far away to show. For example, LimitTurn 10 at turn 8 gives 2
        // turns left and a Limit telop using TurnTelopTextures[2]. The absolute value is used, so
        // -10 behaves the same.
        if (SingletonMonoBehaviour<GameEngine>.Instance.BattleData.LimitTurn != 0)
        {
            var turnValue = Mathf.Abs(SingletonMonoBehaviour<GameEngine>.Instance.BattleData.LimitTurn) - turn;
            if (turnValue <= LimitTurnShowCount && turnValue >= 0)
            {
                telopType = TurnTelopType.Limit;
                telopValue = turnValue;
            }
        }
        else if (SingletonMonoBehaviour<GameEngine>.Instance.BattleData.SpeedClearTurn != 0)
        {
            // For example, SpeedClearTurn 5 at turn 1 gives 4, shown as a Speed telop. Turn 6
            // gives -1, so no countdown appears.
            var turnValue = SingletonMonoBehaviour<GameEngine>.Instance.BattleData.SpeedClearTurn - turn;
            if (turnValue <= SpeedClearShowCount && turnValue >= 0)
            {
                telopType = TurnTelopType.Speed;
                telopValue = turnValue;
            }
        }

        switch (telopType)
        {
            case TurnTelopType.Limit:
                spfx.SwapTexture("btl_telop_turn_limit_00", UIController.Instance.TelopLimitTexture);
                // telopValue ranges from 0 to 3 for Limit and from 0 to 5 for Speed, so
                // TurnTelopTextures needs at least six entries for speed-clear battles.
                spfx.SwapTexture("btl_telop_turn_num_09_00", UIController.Instance.TurnTelopTextures[telopValue]);
                break;
            case TurnTelopType.Speed:
                spfx.SwapTexture("btl_telop_turn_limit_00", UIController.Instance.TelopSpeedTexture);
                spfx.SwapTexture("btl_telop_turn_num_09_00", UIController.Instance.TurnTelopTextures[telopValue]);
                break;
        }

        spfx.Load();
        spfx.Play();
        spfx.IsAutoRelease = true;
        if (telopType == TurnTelopType.None)
        {
            spfx.KickTrigger(2);
        }

        // Completes only after the instance has been destroyed, which is detected through Unity's
        // overloaded null check, so the battle waits for the whole telop to finish.
        while (gmObj != null)
        {
            yield return 0;
        }

        observer.OnNext(Unit.Default);
        observer.OnCompleted();
    }
}
