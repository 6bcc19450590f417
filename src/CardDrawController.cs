/*
 * Waits for "Draw" play processes from UIController. For each one it plays a sound effect, draws
 * one card for the named player's controller, and reports CardDrawFinish to the UI.
 */
using System;
using Core.Command.Communication;
using UniRx;
using Assets.Revolve.Scripts.Battle.View;
using Revolve.Utility.MonoBehaviour;

public class CardDrawController : UnityEngine.MonoBehaviour {

	// Use this for initialization
	private void Start () {
		UIController.Instance.PlayProcessAsObservable
			.Where (x => x.Key == "Draw")
			.Select (x => x.Jco)
			.Subscribe (x => {
				Play(x.GetValue("Player"));
			}).AddTo (this);
	}

	private void Play(string player)
	{
		SingletonMonoBehaviour<Assets.CRISoundPlayer>.Instance.PlaySe(Assets.CRISoundPlayer.SeTypeEnum.SE_02);

		var ctrl = SingletonMonoBehaviour<GameEngine>.Instance.GetControllerType(player);
		// Emitted items are ignored, so CardDrawFinish fires only when the draw sequence
		// completes, not once for each item.
		SingletonMonoBehaviour<ObjectController>.Instance.Draw(ctrl, 1).Subscribe(_ => {}, () => {
			Assets.Revolve.Scripts.Battle.View.UIController.Instance.CardDrawFinish(ctrl);
		});
	}
}
