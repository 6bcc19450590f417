using UnityEngine;
using UnityEngine.UI;
using LANLEDOR.TransitionSystem;
using UniRx;

/// <summary>
/// Icons at the bottom of the Mypage screen.
/// </summary>
public class GlovalNaviButtonActive : MonoBehaviour {

	/// <summary>
	/// On the transition UI.
	/// </summary>
	public string windowName;

	// Sprite in the off state.
	public Sprite offImage;

	// Icon image for control
	public Image iconImage;

	// Icon image sprite.
	private Sprite iconSprite;

	// Off the icon in the state of image.
	public Sprite iconOffImage;

	void Start() {
		Button btn = GetComponent<Button>();
		Image img = GetComponent<Image>();
		// The original sprites are captured before any swap so they can be restored.
		Sprite defaultSprite = img.sprite;
		iconSprite = iconImage.sprite;
		// Get an instance of the main transition.
		TransitionSystem ts = TransitionSystem.getInstance("MainTransition");

		// While the main transition reports windowName as overlapped, the button is disabled and
		// both images show their off sprites. Otherwise the captured originals return.
		this.ObserveEveryValueChanged(_ => ts.overlapped(windowName, false))
			.Subscribe(isSameWindow => {
			if (isSameWindow) {
				btn.enabled = false;
				img.sprite = offImage;
				iconImage.sprite = iconOffImage;
			}
			else {
				btn.enabled = true;
				img.sprite = defaultSprite;
				iconImage.sprite = iconSprite;
			}
		});
	}

	void Update() {}
}
