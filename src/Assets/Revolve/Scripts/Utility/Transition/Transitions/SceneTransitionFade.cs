/*
 * Fades a full-screen Image by setting its alpha directly. Reset picks the starting alpha from the
 * direction, and then each step sets the alpha halfway between the previous target and the new
 * one.
 */
using Revolve.Utility;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Revolve.Scripts.Utility.Transition.Transitions
{
	[RequireComponent(typeof(Image))]
	public class SceneTransitionFade : SceneTransitionBase
	{
		private Image _image;

		public Image Image
		{
			get
			{
				return _image ? _image : (_image = GetComponent<Image>());
			} 
		}

		public override string Name
		{
			get { return TransitionName; }
		}


		public string TransitionName = "Fade";
		public Color DefaultColor = Color.white;

		private float lastvalue;
		public override void Reset(FadeSceneTransition.MoveType type)
		{
			Image.color = DefaultColor;
			// An In graphic starts fully opaque (1) and is faded to 0 by the controller, while an
			// Out graphic starts transparent (0) and is driven to 1.
			lastvalue = (type == FadeSceneTransition.MoveType.In) ? 1 : 0;
			Image.CrossFadeAlpha(lastvalue,0,false);
		}

		public override IEnumerator AnimationAsEnumerable(float value)
		{
			// The alpha goes halfway toward the new target, for example from lastvalue 0.4 to
			// value 0.6 it gives 0.5. For values in 0..1, LerpAngle behaves like an ordinary lerp.
			float alpha = Mathf.LerpAngle(lastvalue, value, 0.5f);
			Image.CrossFadeAlpha(alpha, 0, false);
			lastvalue = value;
			yield break;
		}

		public override void AnimationEnd(float value)
		{
			// A zero duration makes CrossFadeAlpha apply the alpha at once, so the final value
			// lands exactly even if the last step fell short.
			Image.CrossFadeAlpha(value, 0, false);
		}
	}
}
