/*
 * Plays an attack animation whenever the UI reports a "Battle" state. It closes the battle info
 * view, aims the shared AttackCursor from the attacking card to its target, and waits for the
 * attacker's voice to finish. It then tells the UI to continue and hides itself again.
 */
using Assets;
using Assets.Revolve.Scripts.Battle.View;
using Core.Command.Communication;
using Revolve.Utility.MonoBehaviour;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;

public class AttackAnimController : MonoBehaviour
{
    [SerializeField]
    Assets.Revolve.Scripts.Battle.View.PlayerVoice _playerVoice;

    // Use this for initialization
    void Start()
    {
        // Starts hidden. The subscription re-activates the object before StartCoroutine, because
        // Unity cannot start a coroutine on an inactive object.
        gameObject.SetActive(false);
        var instance = UIController.Instance;
        instance.StateProcessAsObservable.Where(x => x.Key == "Battle")
            .Select(x => x.Jco)
            .TakeUntilDestroy(gameObject)
            .Subscribe(x =>
            {
                SingletonMonoBehaviour<BattleInfoView>.Instance.Close();
                gameObject.SetActive(true);
                StartCoroutine(BattleShow(x));
            }).AddTo(this);
    }

    IEnumerator BattleShow(JSONCommunicateObject jco)
    {
        string to = null;
        // "To" is optional. Without it, the target falls back to a fixed slot on the other side.
        var keys = jco.keys.ToList();
        if (keys.Exists(x => x == "To"))
        {
            to = jco.GetValue("To");
        }

        var from = Core.Utility.Singleton<Core.Data.Manager>.Instance.GetObject(jco.GetValue("From"));
        ObjectControllerBase fromOjb = SingletonMonoBehaviour<ObjectController>.Instance.GetCardObject(from);
        if (fromOjb != null)
        {
            var fromObject = fromOjb.gameObject;
            SingletonMonoBehaviour<AttackCursor>.Instance.PosStart = fromObject.transform.position;
        }

        if (!string.IsNullOrEmpty(to))
        {
            var toCard = Core.Utility.Singleton<Core.Data.Manager>.Instance.GetObject(to);
            ObjectControllerBase toObj = SingletonMonoBehaviour<ObjectController>.Instance.GetCardObject(toCard);
            if (toObj != null)
            {
                var toObject = toObj.gameObject;

                SingletonMonoBehaviour<AttackCursor>.Instance.PosEnd = toObject.transform.position;
            }
        }
        else
        {
            string fromstr = jco.GetValue("From");
            string[] fromPath = fromstr.Split('/');

            string now = SingletonMonoBehaviour<GameEngine>.Instance.GetControllerType("Mine").ToString();
            // The first segment of the "From" path names the attacker's side. If it equals the
            // local player's controller type, the end point is the opponent's Anima/3 card;
            // otherwise it is the local player's.
            string op = fromPath[0] == now ? "Op" : "Mine";
            ObjectControllerBase ojb = SingletonMonoBehaviour<ObjectController>.Instance.GetCardObject(string.Format("{0}/Anima/3", SingletonMonoBehaviour<GameEngine>.Instance.GetControllerType(op)));
            if (ojb != null)
                SingletonMonoBehaviour<AttackCursor>.Instance.PosEnd = ojb.transform.position;
        }

        // If a card lookup returned null, that cursor end keeps its earlier position.
        SingletonMonoBehaviour<AttackCursor>.Instance.IsUse.Value = true;

        
        yield return _playerVoice.Attack(jco).StartAsCoroutine();


        // Sent only after the voice coroutine ends, so the battle flow waits for the clip.
        UIController.Instance.SendContinue();

        this.gameObject.SetActive(false);
    }
}
