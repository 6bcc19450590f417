/*
 * Starts hidden and becomes active when UIController emits a "PlayGimmick" play process. On a
 * "GimmickEnd" state process it hides itself again and then calls UIController.SendContinue.
 */
using UnityEngine;
using UniRx;
using Assets.Revolve.Scripts.Battle.View;

public class GimmickBlock : MonoBehaviour 
{
	// Use this for initialization
	void Start () {
		this.gameObject.SetActive (false);
		var ui = UIController.Instance;
		ui.PlayProcessAsObservable
			.Where (x => x.Key == "PlayGimmick")
			.TakeUntilDestroy (this.gameObject)
			.Subscribe (x => {
				this.gameObject.SetActive(true);
			}).AddTo (this);
		
		ui.StateProcessAsObservable
			.Where (x => x.Key == "GimmickEnd")
			.TakeUntilDestroy (this.gameObject)
			.Subscribe (x => {
				this.gameObject.SetActive(false);
				ui.SendContinue();
			}).AddTo (this);
	}
}
