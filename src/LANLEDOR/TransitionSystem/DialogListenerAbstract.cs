/*
 * Base for dialog listeners. setParent stores the owning window controller, and both button
 * handlers only log a warning until a subclass overrides them.
 */
namespace LANLEDOR.TransitionSystem
{
	using UnityEngine;

	public abstract class DialogListenerAbstract
	{
		protected WindowControllerAbstract parent;

		protected DialogListenerAbstract()
		{
		}

		// 親WindowのController
		public virtual void setParent( WindowControllerAbstract parent )
		{
			this.parent = parent;
		}
		// Positiveボタンが押された
		public virtual void onPositiveButton()
		{
			Debug.LogWarning( "DialogResultListener onPositiveButton called" );
		}

		// Negativeボタンが押された
		public virtual void onNegativeButton()
		{
			Debug.LogWarning( "DialogResultListener onNegativeButton called" );
		}
	}
}
