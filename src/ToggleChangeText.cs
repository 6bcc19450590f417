/*
 * Cross-fades two texts by the shared timer's value, so every instance fades in step.
 */
using UnityEngine;

public class ToggleChangeText : MonoBehaviour {
	[SerializeField] private UnityEngine.UI.Text fromText;
	[SerializeField] private UnityEngine.UI.Text toText;

	// Use this for initialization
	void Start () {
	}

	private void OnEnable()
	{
	}

	// Update is called once per frame
	void Update () {
		ToggleChangeTextTimer timer = ToggleChangeTextTimer.Instance;
		// Without a timer instance, the texts keep their current colors.
		if ( timer == null ) {
			return;
		}

		float tg = timer.GetNowTimeValue();

		// At value 0.3, fromText gets alpha 0.7 and toText gets 0.3.
		fromText.color = new Color( fromText.color.r, fromText.color.g, fromText.color.b, 1 - tg );
		toText.color = new Color( fromText.color.r, fromText.color.g, fromText.color.b, tg );
	}
}
