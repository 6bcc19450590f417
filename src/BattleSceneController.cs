/*
 * Plays the battle animation for each "Battle" entry on UIController's process stream. It reads
 * the result flags and the two anima references from the payload and resolves both references to
 * card objects. It then runs ObjectController's attack animation and, half a second after that
 * animation emits, tells UIController the battle scene is done. The game object is hidden in
 * Start, shown by Play and hidden again by BattleSceneFieldFinish, so it is visible only while a
 * battle plays.
 */
using System;
using Assets.Revolve.Scripts.Battle.View;
using Core.Command.Communication;
using Core.Data;
using Revolve.Utility;
using Revolve.Utility.MonoBehaviour;
using UniRx;
using UnityEngine;

public class BattleSceneController : global::UnityEngine.MonoBehaviour
{
	private void Start()
	{
		// Deactivating does not end the subscription below, because TakeUntilDestroy and AddTo end
		// it only when the object is destroyed.
		this.gameObject.SetActive(false);
		global::Assets.Revolve.Scripts.Battle.View.UIController instance = global::Assets.Revolve.Scripts.Battle.View.UIController.Instance;
		global::UniRx.DisposableExtensions.AddTo<global::System.IDisposable>(global::UniRx.ObservableExtensions.Subscribe<JSONCommunicateObject>(global::UniRx.Observable.TakeUntilDestroy<JSONCommunicateObject>(global::UniRx.Observable.Select<global::Assets.Revolve.Scripts.Battle.View.UIController.ProcessData, JSONCommunicateObject>(global::UniRx.Observable.Where<global::Assets.Revolve.Scripts.Battle.View.UIController.ProcessData>(instance.PlayProcessAsObservable, (global::Assets.Revolve.Scripts.Battle.View.UIController.ProcessData x) => x.Key == "Battle"), (global::Assets.Revolve.Scripts.Battle.View.UIController.ProcessData x) => x.Jco), this.gameObject), (JSONCommunicateObject x) =>
		{
			this.Play(x.GetValueToBoolean("AttackWin"), x.GetValueToBoolean("DamageWin"), x.GetValue("AttackAnima"), x.GetValue("DamageAnima"));
		}), this);
	}

	/// <summary>
	/// Resolves an anima reference by splitting it on '/'. A single segment such as "abc" is looked
	/// up as "abc/Anima/3". Exactly three segments go through Data.Manager to a data object and
	/// then to its card object. Any other count returns null.
	/// </summary>
	private static global::ObjectControllerBase GetCardObject(string path)
	{
		string[] array = path.Split(new char[]
		{
			'/'
		});
		string mineControllerType = SingletonMonoBehaviour<global::GameEngine>.Instance.GetControllerType("Mine").ToString();
		int num = array.Length;
		if (num == 1)
		{
			return SingletonMonoBehaviour<global::ObjectController>.Instance.GetCardObject(string.Format("{0}/Anima/3", global::System.Linq.Enumerable.First<string>(array)));
		}
		if (num != 3)
		{
			return null;
		}
		global::Core.Data.Object @object = global::Core.Utility.Singleton<global::Core.Data.Manager>.Instance.GetObject(path);
		return SingletonMonoBehaviour<global::ObjectController>.Instance.GetCardObject(@object);
	}

	/// <summary>
	/// Expects the attack object's "Element" value to be an Element, because its value is cast to
	/// int below. damageWin is inverted before it reaches AttackAsObservable.
	/// </summary>
	private void Play(bool attackWin, bool damageWin, string attack, string damage)
	{
		this.gameObject.SetActive(true);
		global::Core.Data.Object @object = global::Core.Utility.Singleton<global::Core.Data.Manager>.Instance.GetObject(attack);
		global::Core.Data.Value.Enum.Element element = @object.GetValue("Element") as global::Core.Data.Value.Enum.Element;
		int integer = @object.GetValue("EffectId").ValueToInteger();
		global::ObjectControllerBase cardObject = BattleSceneController.GetCardObject(attack);
		global::ObjectControllerBase cardObject2 = BattleSceneController.GetCardObject(damage);
		// Delay shifts each attack notification by 0.5 seconds, so the finish step runs only after
		// that pause.
		var source = global::UniRx.Observable.Delay<global::UniRx.Unit>(SingletonMonoBehaviour<global::ObjectController>.Instance.AttackAsObservable(cardObject, cardObject2, true, !damageWin, integer, (int)element.value), global::System.TimeSpan.FromSeconds(0.5));
		global::UniRx.ObservableExtensions.Subscribe<global::UniRx.Unit>(source, delegate(global::UniRx.Unit xs)
		{
			this.BattleSceneFieldFinish();
		});
	}

	/// <summary>
	/// UIController is notified before the object hides, so the process flow resumes as the scene
	/// closes.
	/// </summary>
	private void BattleSceneFieldFinish()
	{
		global::Assets.Revolve.Scripts.Battle.View.UIController.Instance.BattleSceneFinish();
		this.gameObject.SetActive(false);
	}
}
