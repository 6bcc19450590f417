/*
 * Sets the contract that each transition graphic follows: it resets for a direction, takes one
 * step toward a value per frame, and then snaps to its final value.
 */
using Revolve.Utility;
using System.Collections;
using UnityEngine;

namespace Assets.Revolve.Scripts.Utility.Transition.Transitions
{
	public abstract class SceneTransitionBase : MonoBehaviour
	{
		public abstract string Name { get; }
		public abstract void Reset(FadeSceneTransition.MoveType type);
		public abstract IEnumerator AnimationAsEnumerable(float value);

		public abstract void AnimationEnd(float value);
	}
}
