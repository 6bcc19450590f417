/*
 * Plays battle sounds the flow asks for. Player voices are set up once battle setup completes.
 * Play handles play processes keyed "Sound": "BGM" restarts the field's background music and
 * "Voice" plays a named voice for one player. Each handled type then calls SendContinue. For
 * voices this happens either at once or after playback, which is the default when Wait is missing
 * or true.
 */
using Assets;
using Core.Command.Communication;
using Revolve.Utility.MonoBehaviour;
using System;
using UnityEngine;
using UniRx;
using Assets.Revolve.Scripts.Battle.View;

public class PlaySoundController : MonoBehaviour
{
    [SerializeField]
    PlayerVoice _playerVoice;

    void Start ()
    {
        var controller = Assets.Revolve.Scripts.Battle.View.UIController.Instance;

        controller.SetupCompleteAsObservable.Subscribe(
            (_) => 
            {
                _playerVoice.SetUp();
            }
        ).AddTo(this);



        controller.PlayProcessAsObservable
        .Where(x => x.Key == "Sound")
        .Subscribe(x =>
        {
            Play(x.Jco);
        }).AddTo(this);
        
    }

    
    private void Play(JSONCommunicateObject jco)
    {
        // A Type other than "BGM" or "Voice" matches no case, so SendContinue is not called.
        var type = jco.GetValue("Type");
        switch (type)
        {
            case "BGM":
                {
                    // The running BGM is stopped before the field's track starts.
                    CRISoundPlayer.Instance.BGMStop();
                    var bType = GameEngine.Instance.BattleData.BattleFieldData.Bgm;
                    // The field's Bgm string must match a BgmTypeEnum member name, or Enum.Parse
                    // throws.
                    CRISoundPlayer.Instance.PlayBgm((CRISoundPlayer.BgmTypeEnum)Enum.Parse(typeof(CRISoundPlayer.BgmTypeEnum), bType), true);
                    Assets.Revolve.Scripts.Battle.View.UIController.Instance.SendContinue();
                    break;
                }
            case "Voice":
                {
                    // Name and Player must match member names of their enums; Player picks whose
                    // cue sheet plays the voice.
                    var voiceType = (CRISoundPlayer.VoiceTypeEnum)Enum.Parse(typeof(CRISoundPlayer.VoiceTypeEnum), jco.GetValue("Name"));
                    GameEngine.ControllerType target = (GameEngine.ControllerType)Enum.Parse(typeof(GameEngine.ControllerType), jco.GetValue("Player"));

                    var time = jco.GetValue("Wait");
                    // A missing or empty Wait means wait. Otherwise bool.Parse takes "true" or
                    // "false" in any case and throws on other text.
                    bool timeWait = true;
                    if (!string.IsNullOrEmpty(time))
                    {
                        timeWait = bool.Parse(time);
                    }
                    if (timeWait)
                    {
                        // SendContinue is deferred until the voice observable emits.
                        CRISoundPlayer.Instance.PlayVoiceAsObservable(voiceType, _playerVoice.GetCueSheet(target)).Subscribe(
                            (_) =>
                            {
                                Assets.Revolve.Scripts.Battle.View.UIController.Instance.SendContinue();
                            }
                        );
                    }
                    else
                    {
                        // Playback is not awaited, so the flow continues at once.
                        CRISoundPlayer.Instance.PlayVoice(voiceType, _playerVoice.GetCueSheet(target));
                        Assets.Revolve.Scripts.Battle.View.UIController.Instance.SendContinue();
                    }
                    break;
                }
        }
    }
}
