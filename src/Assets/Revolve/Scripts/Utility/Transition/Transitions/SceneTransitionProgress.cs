/*
 * Acts as a transition panel with a progress bar and percentage text. Start makes the text
 * brightness pulse and sets up a per-frame tween that moves the displayed progress toward the
 * latest value given to UpdateProgress. When a tween finishes, the panel tells the transition
 * controller that progress display has caught up. The panel's own alpha, its bar images and its
 * text fade together through Reset and AnimationAsEnumerable.
 */
using Revolve.Utility;
using System;
using System.Collections;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Revolve.Scripts.Utility.Transition.Transitions
{
	[RequireComponent(typeof(Image))]
	public class SceneTransitionProgress : SceneTransitionBase, SceneTransitionWaitInterface
	{
		private Image _image;

		public Slider ProgresSlider;
		public Text ProgressText;
		public Image[] BarImages;
		/// <summary>
		/// Holds the target progress in 0..1. Each new distinct value restarts the display tween
		/// from whatever value is currently shown.
		/// </summary>
		FloatReactiveProperty progressProperty = new FloatReactiveProperty(0f);

		public Image Image
		{
			get
			{
				return _image ? _image : (_image = GetComponent<Image>());
			}
		}

		public override string Name
		{
			get { return "Progress"; }
		}


		private float lastvalue;

		void Start()
		{
			float time = 0f;
			// vec is the direction of the pulse: -1 counts time down and 1 counts it up, so the
			// brightness ping-pongs between MinFieldAlpha and MaxFieldAlpha over timeOut seconds
			// each way.
			float vec = -1;
			float timeOut = 1f;
			var MaxFieldAlpha = 0.5f;
			var MinFieldAlpha = 0f;

			this.UpdateAsObservable().Subscribe(_ =>
			{
				time += Time.deltaTime * vec;
				// If time goes below 0 the pulse turns upward, and at timeOut it turns downward.
				// The value is clamped so t stays within 0..1.
				if (time < 0f)
				{
					time = 0f;
					vec = 1f;
				}
				else if(time >= timeOut)
				{
					time = timeOut;
					vec = -1f;
				}

				var t = time / timeOut;
				var dif = (MaxFieldAlpha - MinFieldAlpha);
				// For example, with t = 0.5 the RGB value is 0 + 0.5 * 0.5 = 0.25. The text's own
				// alpha channel is left untouched.
				var alpha = MinFieldAlpha + (t * dif);
				var color = ProgressText.color;
				color.r = alpha;
				color.g = alpha;
				color.b = alpha;
				ProgressText.color = color;
			});

			SetProgress();
		}

		void SetProgress()
		{
			float time = 0f;
			float timeOut = 0.3f;
			float now = 0f;
			float start = 0f;
			float to = now - progressProperty.Value;
			this.UpdateAsObservable().Subscribe(_ =>
			{
				// Each frame moves the tween forward. Once it reaches 0.3 s it stays clamped there
				// and reports UpdateProgressEnd again on every following frame.
				time += Time.deltaTime;
				if (time >= timeOut)
				{
					time = timeOut;
					FadeSceneTransition.Instance.UpdateProgressEnd();
				}


				var t = time / timeOut;
				// For example, with start 0.2, to 0.6 and t 0.5, now is 0.5 and the text reads
				// "50.00%".
				now = start + to * t;
				ProgressText.text = string.Format("{0:00.00}%",now * 100);
				ProgresSlider.value = now;
			});

			progressProperty.DistinctUntilChanged().Subscribe(x =>
			{
				// A new target restarts the tween from the value shown right now, so the bar never
				// jumps backward to an older start.
				start = now;
				to = x - now;
				time = 0f;
			});
		}

		public override void AnimationEnd(float value)
		{
			Image.CrossFadeAlpha(value, 0, false);
		}

		public override void Reset(FadeSceneTransition.MoveType type)
		{
			// Sets the target back to 0, so the bar tweens down from its last shown value.
			UpdateProgress(0f);
			Image.color = new Color(1f,1f,1f,1f);
			lastvalue = (type == FadeSceneTransition.MoveType.In) ? 1 : 0;
			Image.CrossFadeAlpha(lastvalue, 0, false);
			UpdateAlpha();
		}

		public override IEnumerator AnimationAsEnumerable(float value)
		{
			float alpha = Mathf.LerpAngle(lastvalue, value, 0.5f);
			Image.CrossFadeAlpha(alpha, 0, false);
			lastvalue = value;
			UpdateAlpha();
			yield break;
		}

		void UpdateAlpha()
		{
			foreach (var image in BarImages)
			{
				// The text alpha is set together with each bar image, so all of them follow
				// lastvalue.
				image.CrossFadeAlpha(lastvalue, 0, false);
				ProgressText.CrossFadeAlpha(lastvalue, 0, false);
			}
		}
		public void UpdateProgress(float value)
		{
			progressProperty.Value = value;
		}



		public void WaitStart()
		{
		}

		public void WaitEnd()
		{
		}
	}
}
