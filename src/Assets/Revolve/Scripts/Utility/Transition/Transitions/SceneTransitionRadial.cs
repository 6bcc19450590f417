/*
 * Reveals or covers the screen with a radial fill of the Image. Reset chooses the fill direction
 * and the starting amount, and each step sets fillAmount halfway between the previous target and
 * the new one.
 */
using Revolve.Utility;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Revolve.Scripts.Utility.Transition.Transitions
{
	[RequireComponent(typeof(Image))]
	public class SceneTransitionRadial : SceneTransitionBase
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
			get { return "Radial"; }
		}


		private float lastvalue;
		public override void Reset(FadeSceneTransition.MoveType type)
		{
			// An Out graphic fills clockwise from empty (0). An In graphic starts full (1) and is
			// emptied counterclockwise as the controller drives it toward 0.
			Image.fillClockwise = (type == FadeSceneTransition.MoveType.Out);
			Image.fillAmount = (type == FadeSceneTransition.MoveType.Out) ? 0 : 1;
			lastvalue = Image.fillAmount;
		}

		public override IEnumerator AnimationAsEnumerable(float value)
		{
			// For example, going from lastvalue 0.4 to value 0.6 sets fillAmount to 0.5.
			// AnimationEnd then sets the exact final amount.
			Image.fillAmount = Mathf.LerpAngle(lastvalue, value, 0.5f);
			lastvalue = value;
			yield break;
		}

		public override void AnimationEnd(float value)
		{
			Image.fillAmount = value;
		}
	}
}
