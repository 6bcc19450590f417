/*
 * Removes an effect object a set time after it is enabled. It waits DesotyTimer seconds once, then
 * hands the object back through its PrefabPoolObject if it has one, or destroys it otherwise.
 */
using UnityEngine;
using System;
using UniRx;
using Assets.Revolve.Scripts.Utility.Prefab;

namespace Assets.Revolve.Scripts.Battle.View
{
	public class EffectRemover : MonoBehaviour
	{
		public float DesotyTimer = 1f;
		// Use this for initialization
		void OnEnable ()
		{
			// Take(1) makes the interval fire only once, and TakeUntilDestroy drops the pending
			// timer if the object is destroyed first.
			Observable.Interval(TimeSpan.FromSeconds(DesotyTimer)).Take(1).TakeUntilDestroy(gameObject).Subscribe(_ => {
				var poolObject = GetComponent<PrefabPoolObject>();
				if (poolObject != null) {
					poolObject.SetInactiveObject();
				} else {
					Destroy(gameObject);
				}
			});
		}
	}
}
