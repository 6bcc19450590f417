/*
 * Extends the tips wait screen with a progress bar. The bar uses the same 0.3-second tween as the
 * progress transition: each new progress value restarts the tween from the value now shown, and
 * the end of the tween is reported to the transition controller.
 */
using Revolve.Utility;
using System;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Revolve.Scripts.Utility.Transition.Transitions
{
	public class SceneTransitionTipsProgress : SceneTransitionTips
	{
		public Slider ProgresSlider;
		public Text ProgressText;
		private FloatReactiveProperty progressProperty = new FloatReactiveProperty(0f);

		void Start()
		{
			// The tween subscription is set up before the object is hidden. Update callbacks only
			// fire while the object is active, so the bar moves only after WaitStart activates the
			// object.
			SetProgress();
			gameObject.SetActive(false);

		}


		public override void UpdateProgress(float value)
		{
			progressProperty.Value = value;
		}

		void SetProgress()
		{
			float time = 0f;
			float timeOut = 0.3f;
			float now = 0f;
			float start = 0f;
			// Both now and the initial target are 0 here, so the bar starts at 0 until a value
			// arrives.
			float to = now - progressProperty.Value;
			this.UpdateAsObservable().Subscribe(_ =>
			{
				time += Time.deltaTime;
				if (time >= timeOut)
				{
					time = timeOut;
					FadeSceneTransition.Instance.UpdateProgressEnd();
				}

				var t = time / timeOut;
				now = start + to * t;
				// For example, now = 0.5 is shown as "050%", with three whole digits and no
				// decimals.
				ProgressText.text = string.Format("{0:000}%",now * 100);
				ProgresSlider.value = now;
			});

			progressProperty.DistinctUntilChanged().Subscribe(x =>
			{
				start = now;
				to = x - now;
				time = 0f;
			});
		}
	}
}
