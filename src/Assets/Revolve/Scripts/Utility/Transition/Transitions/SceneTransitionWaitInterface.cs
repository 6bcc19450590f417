namespace Assets.Revolve.Scripts.Utility.Transition.Transitions
{
	/// <summary>
	/// Contract used by FadeSceneTransition for the wait screen shown during a load: WaitStart when
	/// the screen is covered, UpdateProgress with 0..1 while loading, WaitEnd before the fade-in.
	/// </summary>
	public interface SceneTransitionWaitInterface
	{
		void UpdateProgress(float value);
		void WaitStart();
		void WaitEnd();
	}
}
