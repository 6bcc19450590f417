/*
 * Plays the start-of-battle cut-in. When UIController emits a StartMessage play process, the view
 * shows itself and plays the turn player's cut-in sprite with the voice named in the message. Once
 * the animation completes, it tells UIController to continue and hides again.
 */
using Core.Data;
using UnityEngine;
using Core.Utility;
using System;
using Core.Command.Communication;
using UniRx;
using Assets;
using Assets.Revolve.Scripts.Battle.View;
using Core.Data.Value;
using Revolve.DataContainer;
using static Revolve.Utility.Resource.AssetBundleHelper;
using Revolve.Utility.MonoBehaviour;

public class StartMessageView : MonoBehaviour
{
    [SerializeField]
    private CutinController cutinController;
    void Start()
    {
        UIController.Instance.PlayProcessAsObservable
            .Where(x => x.Key == "StartMessage")
            .Select(x => x.Jco)
            .Subscribe(x =>
                {
                    gameObject.SetActive(true);
                    Play(x);
                });

        // The view is hidden only after subscribing. The subscription does not depend on the
        // active state, so events still reach the inactive object and can reactivate it.
        gameObject.SetActive(false);
    }

    void Play(JSONCommunicateObject jco)
    {
        var key = GameEngine.Instance.GetControllerType(jco.GetValue("Player"));

        var cueSheet = PlayerVoice.Instance.GetCueSheet(key);
        // Enum.Parse throws if the Name value matches no VoiceTypeEnum member.
        var voiceType = (CRISoundPlayer.VoiceTypeEnum)Enum.Parse(typeof(CRISoundPlayer.VoiceTypeEnum), jco.GetValue("Name"));
        var sprite = ImagePool.Instance.GetSprite(string.Format("{0}/Cutin", key));

        cutinController.CutinAnimationAsObservable(sprite, true, voiceType, cueSheet)
            .Subscribe(_ => { }
            , () =>
                {
                    UIController.Instance.SendContinue();
                    gameObject.SetActive(false);
                });
    }
}
