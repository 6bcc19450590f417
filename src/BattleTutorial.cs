using System;
using System.Collections;
using Assets.Revolve.Scripts.Battle.View;
using Core.Command.Communication;
using Core.Process;
using Revolve.DataContainer;
using Revolve.Utility.MonoBehaviour;
using Revolve.Utility.Resource;
using SPFX;
using UniRx;
using UnityEngine;

/// <summary>
/// Runs the tutorial script (the Game.Battle.Tutorial behaviours, from its own mapping) beside the battle on its own
/// channel. Each step the script sends is published by name for the tutorial UI and AI, which answer "Continue" here
/// once the player or the AI has done it.
/// </summary>
public class BattleTutorial : SingletonMonoBehaviour<BattleTutorial>
{
    // スクリプトの設定ファイル名
    private const string MappingKey = "DITutorialMap";

    // スクリプトとの通信チャンネル
    private const string URL = "UI-Tutorial";

    /// <summary>
    /// Blocks taps outside the step being shown.
    /// </summary>
    [SerializeField]
    private GameObject tapGuardObject;

    /// <summary>
    /// The field's tap plane.
    /// </summary>
    [SerializeField]
    private GameObject planeCollision;

    /// <summary>
    /// The battle effect that marks where to tap.
    /// </summary>
    [SerializeField]
    private string tapEffectName;

    private GameObject tapEffectPrefab;

    private Engine engine;
    private Communicator communicator;
    private bool isStarted;
    private bool isStop;

    private readonly Subject<UIController.ProcessData> processSubject = new Subject<UIController.ProcessData>();

    /// <summary>
    /// The script's steps, keyed by command name.
    /// </summary>
    public IObservable<UIController.ProcessData> ProcessAsObservable
    {
        get { return processSubject; }
    }

    public GameObject TapGuardObject
    {
        get { return tapGuardObject; }
    }

    /// <summary>
    /// The script runs only in tutorial battles.
    /// </summary>
    protected override void OnStart()
    {
        if (GameEngine.Instance.BattleData.BattleMode != BattleDataContainer.BattleModeEnum.Tutorial)
        {
            return;
        }

        engine = new Engine();
        engine.Setup(MappingKey, URL).Subscribe(_ => isStarted = true);

        communicator = Communicator.CreateLocalCommunicator();
        communicator.Connect(URL);
    }

    /// <summary>
    /// One step of the script and one of its commands per frame.
    /// </summary>
    private void Update()
    {
        if (!isStarted)
        {
            return;
        }

        if (!isStop)
        {
            engine.Processing();
        }

        if (communicator.HasCommand)
        {
            var jco = new JSONCommunicateObject();
            jco.ConvertFromJson(communicator.GetCommand());
            processSubject.OnNext(new UIController.ProcessData() { Key = jco.name, Jco = jco });

            // The script's start and "Repeat" (a wait on the battle that has to be checked again) need nobody's answer.
            if (jco.name == "Entry" || jco.name == "Repeat")
            {
                SendContinue();
            }
        }
    }

    public void SendContinue()
    {
        var jco = new JSONCommunicateObject();
        jco.SetName("Continue");
        communicator.Send(jco.ConvertToJson());
    }

    /// <summary>
    /// Holds the script while a help page is open.
    /// </summary>
    public void StopEngine()
    {
        isStop = true;
    }

    public void ResumeEngine()
    {
        isStop = false;
    }

    public void SetPlaneCollision(bool state)
    {
        planeCollision.SetActive(state);
    }

    /// <summary>
    /// Plays the tap mark at the position and hands it over; kicking its trigger ONE ends it.
    /// </summary>
    public IEnumerator GetTapEffect(Vector3 position, Action<SPFXInstance> complete)
    {
        if (tapEffectPrefab == null)
        {
            yield return StartCoroutine(AssetBundleHelper.Effect.LoadSpfxEffect(tapEffectName, o => tapEffectPrefab = o));
        }

        var effect = Instantiate(tapEffectPrefab);
        effect.transform.position = position;
        var spfx = effect.GetComponent<SPFXInstance>();
        spfx.Load();
        spfx.Play();
        complete(spfx);
    }

    public IEnumerator GetTapEffect(ObjectControllerBase target, Action<SPFXInstance> complete)
    {
        return GetTapEffect(target.transform.position, complete);
    }
}

/// <summary>
/// Triggers of the tutorial's tap mark.
/// </summary>
public enum PLAY_TYPE
{
    ONE = 1,
}

public static class PlayTypeExtension
{
    public static int ToInt(this PLAY_TYPE type)
    {
        return (int)type;
    }
}
