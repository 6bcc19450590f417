/*
 * Shows a card briefly when the battle flow issues a "CardCheck" play process, then lets the flow
 * go on. Start hides the object and subscribes to those items until destroy. CardCheck decides
 * whether the local side may see the card. If so, it opens the detail for five seconds, closes it,
 * waits one more second, then hides itself and calls SendContinue. When the check fails or no card
 * matches, it hides and continues at once.
 */
using Core.Command.Communication;
using Revolve.Utility.MonoBehaviour;
using System;
using System.Linq;
using UniRx;
using UnityEngine;

public class CardCheckController : MonoBehaviour
{
    void Start ()
    {
        gameObject.SetActive(false);

        Assets.Revolve.Scripts.Battle.View.UIController.Instance.PlayProcessAsObservable
            .Where(x => x.Key == "CardCheck")
            .Select(x => x.Jco)
            .TakeUntilDestroy(gameObject)
            .Subscribe(CardCheck);
    }

    private void CardCheck(JSONCommunicateObject jco)
    {
        gameObject.SetActive(true);

        string path = jco.GetValue("Path");
        string type = jco.GetValue("Type");

        // Type "All" shows the card to both sides. Any other value is resolved as a controller
        // name and compared with the local "Mine" type, so "Op" passes only if it resolves to the
        // same side.
        GameEngine.ControllerType ft = GameEngine.Instance.GetControllerType("Mine");
        bool flag = false;
        switch (type)
        {
            case "All": flag = true; break;
            default: flag = ft == GameEngine.Instance.GetControllerType(type); break;
        }

        if(flag)
        {
            // Only the last path segment is used: "A/B/123" looks up "Game/Card/123".
            var spt = path.Split('/');
            var temObj = Core.Utility.Singleton<Core.Data.Manager>.Instance.GetObject(string.Format("Game/Card/{0}", spt.Last()));
            if(temObj != null)
            {
                gameObject.SetActive(true);
                var detail = CardDetailAction.OpenCardDetailNoButton(GameEngine.Instance.GetCardmodel(temObj));
                // After 5 s, Do closes the detail and Delay adds 1 s before the subscriber hides
                // and continues. TakeUntilDisable drops the chain if this object is deactivated
                // first.
                Observable.Timer(TimeSpan.FromSeconds(5)).Do(
                    (_) =>
                    {
                        detail.CloseDetail();
                    }
                ).Delay(TimeSpan.FromSeconds(1))
                    .TakeUntilDisable(this)
                    .Subscribe(
                    (_) =>
                    {
                        gameObject.SetActive(false);
                        Assets.Revolve.Scripts.Battle.View.UIController.Instance.SendContinue();
                    }
                );
                return;
            }
        }

        // Reached when the type check fails or no card matches; the flow must still be told to
        // continue.
        gameObject.SetActive(false);
        Assets.Revolve.Scripts.Battle.View.UIController.Instance.SendContinue();

    }
}
