/*
 * Destroys this loading-wait object once the battle UIController reports that setup is complete.
 */
using Assets.Revolve.Scripts.Battle.View;
using UnityEngine;
using UniRx;
using UnityEngine.UI;

public class BattleLoadingWaitController : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
	    var controller = Assets.Revolve.Scripts.Battle.View.UIController.Instance;
        // TakeUntilDestroy ends the subscription if this object is destroyed some other way first.
        controller.SetupCompleteAsObservable
            .TakeUntilDestroy(this.gameObject)
            .Subscribe(_ =>
            {
                Destroy(this.gameObject);
            })
            .AddTo(this);
	}
	
	
}
