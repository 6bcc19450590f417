/*
 * Singleton clock that loops over animationTime and exposes its progress shaped by a curve.
 */
using UnityEngine;

public class ToggleChangeTextTimer : Revolve.Utility.MonoBehaviour.SingletonMonoBehaviour<ToggleChangeTextTimer> {
	[SerializeField] private float animationTime;
	[SerializeField] private AnimationCurve animationCurve;

	private float workTime;

	private void OnEnable()
	{
		workTime = 0;
	}

	void Update () {
		workTime += Time.deltaTime;

		if ( animationTime < workTime ) {
			workTime = 0;
		}
	}

	public float GetNowTimeValue() {
		// For example, animationTime 2 and workTime 0.5 give 0.25 before the curve is applied.
		float tg = workTime / animationTime;

		tg = animationCurve.Evaluate(tg);

		return tg;
	}
}
