/*
 * Plays the opponent's side of a scripted battle tutorial by listening to BattleTutorial's process
 * stream for four AI keys. Each matching event starts a coroutine that waits a random delay,
 * builds a JSONCommunicateObject command from the event payload and sends it through
 * UIController's Communicator. Summon, material-send and attack then wait on UIController's play
 * and state streams for a "Turn" state before calling SendContinue, while turn end calls it right
 * after sending. The key subscriptions end when the GameObject is destroyed, and the completion
 * waits end when it is disabled.
 */
using System.Linq;
using System.Collections;
using Assets.Revolve.Scripts.Battle.View;
using Core.Command.Communication;
using Revolve.Utility.MonoBehaviour;
using UniRx;
using UnityEngine;

public class TutorialAI : MonoBehaviour {
    /// <summary>
    /// Bounds in seconds for the random pause before each AI command; Unity's float Random.Range
    /// picks a value between them inclusive, so the defaults give 0.1 to 0.5 seconds.
    /// </summary>
    [SerializeField]
    private float MinWaitTime = 0.1f;
    [SerializeField]
    private float MaxWaitTime = 0.5f;

    /// <summary>
    /// Each subscription starts a new coroutine per matching event, so two events with the same key
    /// arriving close together run overlapping coroutines.
    /// </summary>
    private void Start() {
        var manager = BattleTutorial.Instance;

        // 召喚
        manager.ProcessAsObservable.Where(x => x.Key == "AISummon").Select(x => x.Jco).TakeUntilDestroy(gameObject).Subscribe(x =>
        {
            StartCoroutine(AiSummon(x));
        });

        // マテリアル送り
        manager.ProcessAsObservable.Where(x => x.Key == "AISendMaterial").Select(x => x.Jco).TakeUntilDestroy(gameObject).Subscribe(x =>
        {
            StartCoroutine(AiSendmaterial(x));
        });

        // アタックアニメ
        manager.ProcessAsObservable.Where(x => x.Key == "AIAttackAnima").Select(x => x.Jco).TakeUntilDestroy(gameObject).Subscribe(x =>
        {
            StartCoroutine(AiAttackAnima(x));
        });

        // ターンエンド
        manager.ProcessAsObservable.Where(x => x.Key == "AITurnEnd").TakeUntilDestroy(gameObject).Subscribe(_ =>
        {
            StartCoroutine(AiTurnEnd());
        });
    }

    /// <summary>
    /// Anima sends a "PreSet" command with UseChage set, and Gimmick sends "Set"; any other Type
    /// leaves the name unset but still sends the same values.
    /// </summary>
    private IEnumerator AiSummon(JSONCommunicateObject summonJson) {
        yield return new WaitForSeconds(GetRandomWait());
        var key       = summonJson.GetValue("Key");
        var player    = summonJson.GetValue("Player");
        var position  = summonJson.GetValue("Position");
        var setType   = summonJson.GetValue("Type");
        var jco       = new JSONCommunicateObject();
        switch (setType)
        {
            case "Anima":
                jco.SetName("PreSet");
                jco.SetValue("UseChage", "true");
                break;
            case "Gimmick":
                jco.SetName("Set");
                break;
        }
        jco.SetValue("Type", setType);
        jco.SetValue("Key", key);
        jco.SetValue("Player", player);
        // Host and ToPlayer both reuse the incoming Player, so the summon lands on the side that
        // issues it.
        jco.SetValue("Host", player);
        jco.SetValue("ToPlayer", player);
        jco.SetValue("ToPosition", position);
        // After sending, SelectMany subscribes to the state stream only once a "Summoning" play
        // event arrives, then waits for the next "Turn" state; Take(1) fires SendContinue once,
        // and disabling the GameObject drops the wait without calling it.
        UIController.Instance.Communicator.Send(jco.ConvertToJson());
        // 召喚演出完了まで待ち
        UIController.Instance.PlayProcessAsObservable
            .Where(x => x.Key == "Summoning")
            .SelectMany(UIController.Instance.StateProcessAsObservable.Where(x => x.Key == "Turn").Take(1))
            .Take(1)
            .TakeUntilDisable(gameObject)
            .Subscribe(
                _ => BattleTutorial.Instance.SendContinue()
            );
    }

    /// <summary>
    /// Same flow as the summon, but it sends a single "SendMaterial" command and waits for a
    /// "SendMaterial" play event before the Turn state.
    /// </summary>
    private IEnumerator AiSendmaterial(JSONCommunicateObject sendJson) {
        yield return new WaitForSeconds(GetRandomWait());
        var key       = sendJson.GetValue("Key");
        var player    = sendJson.GetValue("Player");
        var jco       = new JSONCommunicateObject();
        jco.SetName("SendMaterial");
        jco.SetValue("Key", key);
        jco.SetValue("Player", player);
        jco.SetValue("ToPlayer", player);
        jco.SetValue("Host", player);
        UIController.Instance.Communicator.Send(jco.ConvertToJson());
        // 演出完了まで待ち
        UIController.Instance.PlayProcessAsObservable
            .Where(x => x.Key == "SendMaterial")
            .SelectMany(UIController.Instance.StateProcessAsObservable.Where(x => x.Key == "Turn").Take(1))
            .Take(1)
            .TakeUntilDisable(gameObject)
            .Subscribe(
                _ => BattleTutorial.Instance.SendContinue()
            );
    }

    private IEnumerator AiAttackAnima(JSONCommunicateObject attackJson) {
        yield return new WaitForSeconds(GetRandomWait());
        var from = attackJson.GetValue("From");
        var to = attackJson.GetValue("To");
        var jco = new JSONCommunicateObject();
        jco.SetName("Attack");
        jco.SetValue("From", from);
        // To is added only when non-empty, so an untargeted attack carries From alone.
        if(!string.IsNullOrEmpty(to)) {
            jco.SetValue("To", to);
        }
        // Unlike summon and material-send, completion waits only for the next Turn state, with no
        // play event first.
        UIController.Instance.Communicator.Send(jco.ConvertToJson());
        // 演出完了まで待ち
        UIController.Instance.StateProcessAsObservable.Where(x => x.Key == "Turn")
            .Take(1)
            .TakeUntilDisable(gameObject)
            .Subscribe(
                _ => BattleTutorial.Instance.SendContinue()
            );
    }

    /// <summary>
    /// Host comes from the controller type registered as "Op", and SendContinue follows immediately
    /// without waiting on any UI stream.
    /// </summary>
    private IEnumerator AiTurnEnd(){
        yield return new WaitForSeconds(GetRandomWait());
        var jco = new JSONCommunicateObject();
        var host = GameEngine.Instance.GetControllerType("Op").ToString();
        jco.SetName("End");
        jco.SetValue("Host", host);
        UIController.Instance.Communicator.Send(jco.ConvertToJson());

        BattleTutorial.Instance.SendContinue();
    }

    private float GetRandomWait()
    {
        return Random.Range(MinWaitTime,MaxWaitTime);
    }
}
