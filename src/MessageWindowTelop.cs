/*
 * Slides a telop panel between two anchored positions and holds its text. SetMove takes the
 * panel's current anchored position as the start and stores the target. Each frame, Update adds
 * the frame time, maps elapsed time over duration through the animation curve and lerps the
 * position. InTelop and OutTelop are SetMove aimed at InPosition or OutPosition. Once elapsed time
 * reaches the duration, Update clears the state and IsMove turns false.
 */
using UnityEngine;
using Utage;

public class MessageWindowTelop : MonoBehaviour {
	[SerializeField]
	private UguiNovelText messageText;		// テロップテキスト

	[SerializeField]
	private RectTransform messageTelop;		// テロップ

	[SerializeField]
	private AnimationCurve moveAnimationCurve;	// 表示アニメーションカーブ

	private float workTime;		// 作業
	private float moveTime;		// 移動時間

	private bool isMove;		// 移動中

	private Vector2 prevPos = Vector2.zero;	// 元の位置

	private Vector2 nextPos = Vector2.zero;	// 移動先

	public Vector2 InPosition = Vector2.zero;
	public Vector2 OutPosition = new Vector2( -400f, 0f );

	/// <summary>
	/// 移動中かどうか
	/// </summary>
	public bool IsMove {
		get { return isMove; }
	}

	/// <summary>
	/// 座標を設定する
	/// </summary>
	/// <param name="pos">移動先</param>
	/// <param name="time">時間</param>
	public void SetMove(Vector2 pos, float time = 0.5f) {
		workTime = 0f;
		moveTime = time;
		isMove = true;
		// Starting from the current position lets a new move begin mid-slide without a jump.
		prevPos = ((RectTransform)messageTelop.transform).anchoredPosition;
		nextPos = pos;
	}

	/// <summary>
	/// メッセージを設定する
	/// </summary>
	/// <param name="message">message</param>
	public void SetMessage(string message) {
		messageText.text = message;
	}

	/// <summary>
	/// 表示する
	/// </summary>
	/// <param name="time">Time.</param>
	public void InTelop( float time = 0.5f ) {
		SetMove( InPosition, time );
	}

	/// <summary>
	/// 非表示にする
	/// </summary>
	/// <param name="time">Time.</param>
	public void OutTelop( float time = 0.5f ) {
		SetMove( OutPosition, time );
	}

	public void Update() {
		if ( !IsMove ) {
			return;
		}

		// The check runs before this frame's time is added, so a duration of 0 ends on the first
		// frame without moving. Example: with moveTime 0.5 and workTime 0.48, a 0.033 s frame
		// gives rate about 1.03, which is applied, and the next frame ends the move.
		if ( moveTime <= workTime ) {
			workTime = 0;
			moveTime = 0;
			isMove = false;
			nextPos = prevPos = Vector2.zero;
			return;
		}

		workTime += Time.deltaTime;

		var rate = ( workTime / moveTime );
		var time = moveAnimationCurve.Evaluate( rate );

		((RectTransform)messageTelop.transform).anchoredPosition = Vector2.Lerp( prevPos, nextPos, time );
	}
}
