/*
 * Loops a frame pulse: each cycle, the image fades from opaque to transparent while growing from
 * normal size toward endScale.
 */
using UnityEngine;

/// <summary>
/// フレーム画像のアルファ値を変更するスクリプト
/// </summary>
public class SelectFrameAlpha : MonoBehaviour
{
#region inspector field
	/// <summary> フレームとなる画像 </summary>
	[SerializeField] private UnityEngine.UI.Image frameImage;

	/// <summary>

	/// アニメーションに掛かるTime
	/// </summary>
	[SerializeField] private float animationTime;

	/// <summary> 拡大する最大スケール値 </summary>
	[SerializeField] private Vector2 endScale;
#endregion

#region private variable
	/// <summary> アニメーションの経過時間カウント </summary>
	private float countTime;

#endregion

#region unity function
	private void OnEnable()
	{
		countTime = 0;
	}

#endregion

#region override function

	void Update () {
		// 経過時間とアニメーションの時間を比較
		this.countTime += Time.deltaTime;

		// 経過時間が規定を超えたらリセット
		if ( this.animationTime <= this.countTime ) {
			// Resetting on reaching animationTime keeps countTime below it, so the ratio stays
			// above 0 and at most 1.
			this.countTime = 0;
		}

		// アルファ値の割合
		float alphaRatio = (animationTime - countTime) / animationTime;

		Color color = frameImage.color;
		frameImage.color = new Color(color.r, color.g, color.b, alphaRatio);

		// With animationTime 1 and countTime 0.25, the ratio is 0.75: alpha is 0.75 and the scale
		// is a quarter of the way from one to endScale.
		this.transform.localScale = Vector2.Lerp(endScale, Vector2.one, alphaRatio);
	}

#endregion
}
