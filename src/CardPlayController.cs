/*
 * Plays a summon effect on the card object named by each "PlayCard" process message. It then tells
 * the UI controller to continue once the effect object is gone and the card's voice observable has
 * emitted. If no card object is found, it continues at once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Revolve.Scripts.Battle.View;
using Core.Command.Communication;
using Core.Data;
using Core.Utility;
using Revolve.Utility;
using Revolve.Utility.MonoBehaviour;
using Revolve.Utility.Resource;
using UnityEngine;
using UniRx;
using SPFX;

public class CardPlayController : MonoBehaviour
{
    [SerializeField]
    private BattleUiCardController _card;
    private GameObject SummonEffectPrefab;

    private void Start()
    {
        var controller = UIController.Instance;
        // Each matching message starts its own Setup coroutine, and AddTo ties the subscription to
        // this component's lifetime.
        controller.PlayProcessAsObservable.Where(x => x.Key == "PlayCard").Select(x => x.Jco)
            .Subscribe(x => { StartCoroutine(Setup(x)); }).AddTo(this);
    }

    public void Finish()
    {
        UIController.Instance.SendContinue();
    }

    public IEnumerator Setup(JSONCommunicateObject jco)
    {
        var key = jco.GetValue("Key");
        var voiceObservable = PlayerVoice.Instance.PlayCard(jco);
        var obj = ObjectController.Instance.GetCardObject(Manager.Instance.GetObject(key));
        if (obj == null)
        {
            Finish();
            yield break;
        }

        // The prefab is loaded on first use and cached for later plays.
        if (SummonEffectPrefab == null)
        {
            yield return StartCoroutine(AssetBundleHelper.Effect.LoadSpfxEffect("buff_summons_00", o =>
            {
                SummonEffectPrefab = o;
            }));
        }

        var summonObj = Instantiate(SummonEffectPrefab);
        summonObj.transform.SetParent(obj.transform, false);
        summonObj.transform.localScale = Vector3.one;
        summonObj.transform.localPosition = Vector3.zero;
        summonObj.transform.localRotation = Quaternion.identity;

        var inst = summonObj.GetComponent<SPFX.SPFXInstance>();
        inst.IsAutoRelease = true;
        inst.IsLoop = false;

        // CheckObjDestory waits for summonObj to become null, so completion depends on this
        // instance being released.
        StartCoroutine(CheckObjDestory(summonObj, voiceObservable));
    }

    private IEnumerator CheckObjDestory(GameObject obj, System.IObservable<Unit> voiceObservable)
    {
        // Stays true until the voice observable emits; if it never emits, Finish is never called.
        bool VoiceState = true;
        voiceObservable.Subscribe(_ =>
        {
            VoiceState = false;
        });

        // Unity's overloaded null check becomes true once the GameObject is destroyed, so this
        // polls each frame.
        while (obj != null || VoiceState)
        {
            yield return 0;
        }

        Finish();

        yield return 0;
    }    
}
