/*
 * Shows a two-choice popup with a title, message and two button labels, and reports the user's
 * choice as an observable. PopupSetupAsObservable fills in the texts, scales the window open, and
 * races the OK button, the NG button and Cancel with Amb, so whichever fires first wins. That
 * choice is emitted once: true for OK, false for NG or Cancel. It then starts the closing tween,
 * which destroys the window, and plays a confirm or reject sound effect.
 */
using UnityEngine;
using UnityEngine.UI;

using UniRx;
using System;
using DG.Tweening;

public class BattlePopWindow : MonoBehaviour
{
	/// <summary>
	/// Duration in seconds of both the open and close scale tweens.
	/// </summary>
	private const float windowScaleSpeed = 0.1f;

	[SerializeField]
	private Text titleText;
	[SerializeField]
	private Text messageText;
	[SerializeField]
	public Button ngButton;
	[SerializeField]
	private Text ngButtonText;
	[SerializeField]
	public Button okButton;
	[SerializeField]
	private Text okButtonText;

	[SerializeField]
	private Transform windowRoot;

	/// <summary>
	/// Not buffered, so a Cancel call before the returned observable is subscribed produces no
	/// result.
	/// </summary>
	private Subject<Unit> cancelClickSubject = new Subject<Unit>();

	/// <summary>
	/// 2値選択ウィンドウを生成する
	/// </summary>
	/// <param name="title">タイトル名</param>
	/// <param name="message">メッセージ</param>
	public IObservable<bool> PopupSetupAsObservable(string title, string message, string okText = "OK", string ngText = "キャンセル")
	{
		titleText.text = title;
		messageText.text = message;
		okButtonText.text = okText;
		ngButtonText.text = ngText;

		Open();

		// Amb follows only the first source to emit and drops the other two, so a later click
		// cannot produce a second answer.
		return Observable.Amb(
				okButton.OnClickAsObservable()
					.Take(1)
					.Select(_ => true),
				ngButton.OnClickAsObservable()
					.Take(1)
					.Select(_ => false),
				cancelClickSubject
					.Take(1)
					.Select(_ => false)
			)
			.TakeUntilDestroy(this.gameObject)
			.Do(_ => Close())
			.Do(x => Revolve.Utility.MonoBehaviour.SingletonMonoBehaviour<Assets.CRISoundPlayer>.Instance.PlaySe(x ? Assets.CRISoundPlayer.SeTypeEnum.SE_SYS_OK : Assets.CRISoundPlayer.SeTypeEnum.SE_SYS_NO))
			.Take(1);
	}

	private void Open()
	{
		// Starting from zero scale makes every opening grow in from nothing, whatever scale the
		// window had before.
		windowRoot.localScale = Vector3.zero;

		windowRoot.DOScale(Vector3.one, windowScaleSpeed);

	}

	private void Close()
	{
		Debug.Log("Close");

		// The object is destroyed only when the shrink finishes, so the window stays visible
		// during the 0.1 second animation.
		windowRoot.DOScale(Vector3.zero, windowScaleSpeed)
			.OnComplete(() => Destroy(this.gameObject));
	}

	public void Cancel()
	{
		cancelClickSubject.OnNext(Unit.Default);
		cancelClickSubject.OnCompleted();
		// The subject is completed and dropped, so this acts as a one-time close.
		cancelClickSubject = null;
	}
}
