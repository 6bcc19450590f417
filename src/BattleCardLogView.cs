/*
 * One card-log entry. It fills its texts and icon, slides in from the left, waits, unregisters
 * from BattleCardLog, slides back out and destroys itself. The owner calls MoveY to restack it
 * while it is shown.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Revolve.Utility;

public class BattleCardLogView : MonoBehaviour
{
	public Text TextName;
	public Text TextView;
	public Image Icon;
	private RectTransform _rectTransform;

	public RectTransform RectT
	{
		// The RectTransform is looked up on first use and then cached.
		get { return this._rectTransform ?? (this._rectTransform = this.GetComponent<RectTransform>()); }
	}

	public void Show(string nameText, string text, Sprite icon, float Y, float time = 1.0f)
	{
		StartCoroutine(ShowInfo(nameText, text, icon, Y, time));
	}

	IEnumerator ShowInfo(string nameText, string text, Sprite icon, float Y, float time)
	{
		TextName.text = nameText;
		TextView.text = text;
		if(Icon != null)
		{
			Icon.sprite = icon;
			if (icon == null)
			{
				Icon.enabled = false;
			}
		}
		// A time of -1 or less leaves the view in place, and it is never removed or destroyed.
		if (time <= -1.0f) yield break;

		// Starts one full width to the left of its anchor, so the slide moves it into view.
		RectT.anchoredPosition = new Vector2(-RectT.sizeDelta.x, Y);
		RectT.DOAnchorPosX(0.0f, 1f).SetEase(Ease.OutExpo);
		yield return new WaitForSeconds(1.0f);
		yield return new WaitForSeconds(time);
		// Unregistering before sliding out lets the remaining entries restack while this one
		// leaves.
		BattleCardLog.Instance.Remove(this);
		RectT.DOAnchorPosX(-RectT.sizeDelta.x, 1f).SetEase(Ease.OutExpo);
		yield return new WaitForSeconds(1.0f);

		GameObject.Destroy(gameObject);
	}

	public void MoveY(float Y, float time = 0.3f)
	{
		RectT.DOAnchorPosY(Y, time).SetEase(Ease.InOutSine);
	}
}
