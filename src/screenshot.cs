using UniRx.Triggers;
using UnityEngine;
using UniRx;

/// <summary>
/// screenshot
/// z を押したら 長辺2048px のスクリーンショットを作る
/// </summary>
public class screenshot : MonoBehaviour {
	// Use this for initialization
	void Start () {
		this.UpdateAsObservable().Where(_ => Input.GetKeyDown(KeyCode.Z)).Subscribe(
			_ =>
			{
				// スクリーンショット
				float max = Mathf.Max(Screen.width , Screen.height);
				// Scale factor rounds to an integer, so the long side is only near 2048: 800 px
				// long side gives 3, which is 2400 px.
				int superSize = Mathf.RoundToInt(2048 / max);
				// Names carry the time to the second, so two presses within one second write the
				// same file.
				string fileName = string.Format("Screenshot-{0}.png", System.DateTime.Now.ToString("yyyy-MM-dd-HHmmss"));
				Application.CaptureScreenshot(fileName , superSize);
			}
		);
	}
}
