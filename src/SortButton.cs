/*
 * Keeps one sort button in step with a CardSortDialog. The button whose option matches the
 * dialog's current option shows the active sprite and is disabled, and tapping any other button
 * sets the dialog's option.
 */
using Revolve.Models;
using LANLEDOR.TransitionSystem;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// ソートボタンのコントロールクラス
/// </summary>
public class SortButton : MonoBehaviour {
	#region Nested
	public const int NormalSprite = 0;
	public const int ActiveSprite = 1;
	#endregion

	#region SerializedField
	/// <summary>ソートでのカードのあれこれ</summary>
	[SerializeField]
	private CardModel.SortOption option;
	/// <summary>ソート管轄ダイアログ</summary>
	[SerializeField]
	private CardSortDialog dialog;
	/// <summary>ボタンの実態</summary>
	[SerializeField]
	private Image buttonImage;
	[SerializeField]
	private Button button;
	/// <summary>普通のほうと選択状態のときのスプライト</summary>
	[SerializeField]
	private Sprite[] buttonSprite;
	#endregion

	#region Public Method
	public void Start() {
		// Applies the current option first, then follows every change the dialog reports.
		ChangeOption(dialog.SortOption);
		dialog.SortOptionChangeAsObservable()
			.Subscribe(x => {
				ChangeOption(x);
			});
	}

	public void OnTap() {
		if(dialog.SortOption == option) {
			// 何もしない
			return;
		}
		dialog.SetSortOption(option);
	}
	#endregion

	#region PrivateMethod
	public void ChangeOption(CardModel.SortOption option) {
		if(this.option == option) {
			// buttonSprite needs entries at indices 0 and 1.
			buttonImage.sprite = buttonSprite[ActiveSprite];
			button.interactable = false;
		} else {
			buttonImage.sprite = buttonSprite[NormalSprite];
			button.interactable = true;
		}
	}
	#endregion
}
