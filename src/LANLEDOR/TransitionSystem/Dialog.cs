/*
 * Backs a two-button dialog. setMessage writes into the Text on dialogMessageObject. Each button
 * handler runs its optional EventHandle callback first, then asks TransitionSystem.closeDialog to
 * close this object.
 */
namespace LANLEDOR.TransitionSystem
{
	using UnityEngine;
	using UnityEngine.UI;

	public class Dialog : MonoBehaviour
	{
		[SerializeField]
		private GameObject dialogMessageObject = null;
		private TransitionSystem.EventHandle onPositiveButtonImpl = null;
		private TransitionSystem.EventHandle onNegativeButtonImpl = null;

		[SerializeField]
		public Text PosituveButtonText = null;

		[SerializeField]
		public Text NegativeButtonText = null;

		public TransitionSystem.EventHandle OnPositiveButton { set { this.onPositiveButtonImpl = value; } }
		public TransitionSystem.EventHandle OnNegativeButton { set { this.onNegativeButtonImpl = value; } }

		// メッセージを設定
		public void setMessage( string message )
		{
			Text text = dialogMessageObject.GetComponent<Text>();
			// Skips silently when dialogMessageObject has no Text component.
			if ( text != null ) {
				text.text = message;
			}
		}

		// Positiveボタンが押された時に呼ばれる
		public void onPositiveButton()
		{
			if ( this.onPositiveButtonImpl != null ) {
				this.onPositiveButtonImpl();
			}
			TransitionSystem.closeDialog( this.gameObject );
		}

		// Negativeボタンが押された時に呼ばれる
		public void onNegativeButton()
		{
			if ( this.onNegativeButtonImpl != null ) {
				this.onNegativeButtonImpl();
			}
			TransitionSystem.closeDialog( this.gameObject );
		}
	}
}
