/*
 * Handles "Charge" entries from UIController's process stream. It splits the comma-separated
 * "Card" value into ids and has ObjectController charge those cards for the controller type
 * resolved from "Host". When the charge stream first emits, it reports ChargeFinish for that same
 * host.
 */
using System;
using Assets.Revolve.Scripts.Battle.View;
using Core.Command.Communication;
using Revolve.Utility;
using Revolve.Utility.MonoBehaviour;
using UniRx;
using UnityEngine;

public class ChargeController : global::UnityEngine.MonoBehaviour
{
	private void Start()
	{
		global::Assets.Revolve.Scripts.Battle.View.UIController instance = global::Assets.Revolve.Scripts.Battle.View.UIController.Instance;
		global::UniRx.DisposableExtensions.AddTo<global::System.IDisposable>(global::UniRx.ObservableExtensions.Subscribe<JSONCommunicateObject>(global::UniRx.Observable.Select<global::Assets.Revolve.Scripts.Battle.View.UIController.ProcessData, JSONCommunicateObject>(global::UniRx.Observable.Where<global::Assets.Revolve.Scripts.Battle.View.UIController.ProcessData>(instance.PlayProcessAsObservable, (global::Assets.Revolve.Scripts.Battle.View.UIController.ProcessData x) => x.Key == "Charge"), (global::Assets.Revolve.Scripts.Battle.View.UIController.ProcessData x) => x.Jco), (JSONCommunicateObject x) =>
		{
			string host = x.GetValue("Host");
			string cards = x.GetValue("Card");
			// "a,b" becomes ["a","b"], while an empty string yields one empty id.
			string[] cardIds = cards.Split(new char[]
			{
				','
			});
			var charge = SingletonMonoBehaviour<global::ObjectController>.Instance.Chage(cardIds, SingletonMonoBehaviour<global::GameEngine>.Instance.GetControllerType(host));
			// Take(1) makes ChargeFinish run at most once per charge, even if the stream emits
			// again.
			global::UniRx.ObservableExtensions.Subscribe<global::UniRx.Unit>(global::UniRx.Observable.Take<global::UniRx.Unit>(charge, 1), (global::UniRx.Unit _) =>
			{
				global::Assets.Revolve.Scripts.Battle.View.UIController.Instance.ChargeFinish(host);
			});
		}), this);
	}
}
