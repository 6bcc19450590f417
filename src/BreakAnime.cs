/*
 * Plays the "Break" step of the UI process queue. For each Break event it finds the card named in
 * FromPos and moves it toward the first segment of ToPos. When the move completes, it removes the
 * card's scene object and then calls SendContinue so the queued processing resumes.
 */
using System;
using UniRx;
using Revolve.Utility;
using Core.Data;
using Assets.Revolve.Scripts.Battle.View;

public class BreakAnime : UnityEngine.MonoBehaviour
{
	void Start()
    {
        UIController ui = UIController.Instance;

        ui.PlayProcessAsObservable
            .Where(x => x.Key == "Break")
            .Select(x => x.Jco)
            .TakeUntilDestroy(this.gameObject)
            .Subscribe(x => {
                // For example, FromPos "a/b/12" splits so that f[2] = "12", giving the lookup path
                // "Game/Card/12"; only the last segment is used.
                string from = x.GetValue("FromPos");
                string[] f = from.Split('/');

                string to = x.GetValue("ToPos");
                // Only t[0] is used, as the target passed to BreakMoveMaterial.
                string[] t = to.Split('/');

                Core.Data.Object cardData = Manager.Instance.GetObject(string.Format("Game/Card/{0}", f[f.Length - 1]));
                ObjectControllerBase cardOb = ObjectController.Instance.GetCardObject(cardData);
                ObjectController.Instance.BreakMoveMaterial(cardOb.gameObject, t[0]).Subscribe(_ => 
                {
                    // These are exact type checks, so a subclass of either controller matches
                    // neither branch and is left in place.
                    if (cardOb.GetType() == typeof(AnimaObjectController))
                    {
                        AnimaObjectController anima = cardOb as AnimaObjectController;
                        anima.Remove();
                    }
                    if (cardOb.GetType() == typeof(GimmickObjectController))
                    {
                        GimmickObjectController gimmick = cardOb as GimmickObjectController;
                        gimmick.DeactiveGimmick();
                        gimmick.Remove();
                    }
                    // Runs after either branch or neither, so the process queue continues even for
                    // other controller types.
                    ui.SendContinue();
                });
            })
            .AddTo(this);

    }
}
