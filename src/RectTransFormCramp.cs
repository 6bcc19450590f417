/*
 * Animates a RectTransform's anchored position, and optionally its local scale, from start to end
 * values along an animation curve. MoveCramp snaps to the start position, picks the duration and
 * arms the animation. The MoveAndScaleCramp overloads set up the scale range and then call it.
 * Update advances the clock and lerps by the curve's value at elapsed over duration. When the
 * duration is reached, it snaps to the end values and stops.
 */
using UnityEngine;

[RequireComponent(typeof(RectTransform))]
public class RectTransFormCramp : MonoBehaviour {
	public AnimationCurve moveAnimationCurve;
	public float moveTime;

	bool isStart=false;
	bool isScale=false;
	Vector2 initScale;
	Vector2 endScale;

	Vector2 initPosition;
	Vector2 endPosition;

	float maxTime;
	float countTime;

	RectTransform rectTransForm_;
	RectTransform rectTransForm
	{
		get{ return rectTransForm_ ?? (rectTransForm_ = (RectTransform)transform); }
	}

	//   動かす目標と移動時間を設定するメソッド
	public void MoveCramp( Vector2 initPos, Vector2 endPos, float time = 0 ){
		rectTransForm.anchoredPosition = initPosition = initPos;

		endPosition = endPos;

		// A time of 0 falls back to the inspector's moveTime, so MoveCramp(a, b) with moveTime 0.3
		// runs for 0.3 s.
		if (time != 0) {
			maxTime = time;								// 引数で時間が入れられたらそちらを使う
		} else {
			maxTime = moveTime;
		}

		countTime = 0;
		isStart = true;

	}
	public void MoveAndScaleCramp( Vector2 initPos, Vector2 endPos, Vector2 endScale , float time = 0){

		isScale = true;
		// This overload scales from whatever localScale is current.
		initScale = rectTransForm.localScale;
		this.endScale = endScale;
		MoveCramp (initPos, endPos, time);
	}
	public void MoveAndScaleCramp( Vector2 initPos, Vector2 endPos, Vector2 initScale, Vector2 endScale , float time = 0){

		isScale = true;
		this.initScale = initScale;
		rectTransForm.localScale = initScale;
		this.endScale = endScale;
		MoveCramp (initPos, endPos, time);
	}

	void Update () {
		if( !isStart ){ return;}
		countTime += Time.deltaTime;

		// Snapping here lands exactly on the targets, even when elapsed time overshoots the
		// duration.
		if (maxTime <= countTime) {
			rectTransForm.anchoredPosition = endPosition;
			if (isScale) {
					rectTransForm.localScale = endScale;
			
			}
			isStart = false;
			// Clearing the flag keeps a later plain MoveCramp from touching the scale.
			isScale = false;

			return;
		}

		var rate = (countTime / maxTime);
		var time = moveAnimationCurve.Evaluate( rate );
		rectTransForm.anchoredPosition = Vector2.Lerp (initPosition, endPosition, time);
		if (isScale) {
			rectTransForm.localScale = Vector2.Lerp (initScale, endScale, time);
		}
	}
}
