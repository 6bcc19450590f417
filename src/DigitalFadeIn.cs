/*
 * Plays a fade-in in which a full-size overlay of flickering random glyphs fades out while this
 * object's CanvasGroup fades in. Awake creates the overlay next to this object, and Standby hides
 * both. DigitalFadeInStart then crossfades them over EffectTime, rebuilding the glyph text every
 * frame. OnEnable starts the effect automatically when StartOnEnable is set; otherwise StartFadeIn
 * starts it. RunCorutine holds the running coroutine so that a restart can stop it first.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

[RequireComponent(typeof(CanvasGroup))]
public class DigitalFadeIn : MonoBehaviour {

	GameObject	DigitalTextObject;
	CanvasGroup	MainObjectGroup;

	[SerializeField]
	float		TextOffset = 24f;
	[SerializeField]
	int			TextLength = 256;
	[SerializeField]
	float		EffectTime = 0.8f;

	Coroutine	RunCorutine;

	[SerializeField]
	bool StartOnEnable = true;

    /// <summary>
    /// True while DigitalFadeInStart is running; the coroutine clears RunCorutine when it finishes.
    /// </summary>
    public bool EffectEnable
    {
        get { return RunCorutine != null; }
    }

	public void Awake () {
		// Places the overlay under the same parent, stretched to the parent's rect minus
		// TextOffset on every side. The parent must have a RectTransform, or the casts throw.
		if (DigitalTextObject == null) {

			float MainObjectWidth = ((RectTransform)transform.parent).rect.width;
			float MainObjectHeight = ((RectTransform)transform.parent).rect.height;
			
			DigitalTextObject = Instantiate(LANLEDOR.TransitionSystem.TransitionSystemLoader.load<GameObject>("Common/DigitalText"));
			DigitalTextObject.transform.SetParent(transform.parent);
			DigitalTextObject.transform.localScale = Vector3.one;
			DigitalTextObject.transform.localPosition = new Vector3 (0, 0, 0);
			((RectTransform)DigitalTextObject.transform).offsetMin = new Vector2(TextOffset, TextOffset);
			((RectTransform)DigitalTextObject.transform).offsetMax = new Vector2(-TextOffset, -TextOffset);			
		}
	}

	public void OnEnable () {
		// Both groups start hidden, so when StartOnEnable is false the object stays invisible
		// until StartFadeIn is called.
		Standby ();
		if (StartOnEnable) {
			if (RunCorutine != null) StopCoroutine (RunCorutine);
			RunCorutine = StartCoroutine (DigitalFadeInStart());
		}
	}

	public void Standby () {
		CanvasGroup DigitalTextGroup = DigitalTextObject.GetComponent<CanvasGroup> ();
		CanvasGroup MainObjectGroup = gameObject.GetComponent<CanvasGroup> ();
		DigitalTextGroup.alpha = 0f;
		MainObjectGroup.alpha = 0f;
	}

	public void StartFadeIn () {
		// Stopping the running fade first keeps two coroutines from writing the alphas at once;
		// the new run starts again from rate 0.
		if (RunCorutine != null) StopCoroutine (RunCorutine);
		RunCorutine = StartCoroutine (DigitalFadeInStart());
	}

	IEnumerator DigitalFadeInStart () {
		Text DigitalText = DigitalTextObject.GetComponent<Text> ();
		CanvasGroup DigitalTextGroup = DigitalTextObject.GetComponent<CanvasGroup> ();
		CanvasGroup MainObjectGroup = gameObject.GetComponent<CanvasGroup> ();

		float time = 0f;
		// The crossfade is linear in time. With EffectTime 0.8, at time 0.2 the rate is 0.25, so
		// the glyphs sit at alpha 0.75 and the main object at 0.25. Time advances after the yield,
		// so the first frame shows rate 0.
		while (time < EffectTime) {
			string[] digitalWords = {"□", "■", "・", "　", "□", "■", "・", "　","Ｒ","Ｅ","Ｖ","Ｏ","Ｌ" };
			string text = string.Empty;
			// Builds a new string of TextLength random glyphs each frame, which produces the
			// flicker.
			for(int i=0; i < TextLength ; i++){
				int n = UnityEngine.Random.Range(0,digitalWords.Length-1);
				text += digitalWords[n];
			}
			DigitalText.text = text;
			var rate = time / EffectTime;
			DigitalTextGroup.alpha = 1f - rate;
			MainObjectGroup.alpha = rate;
			yield return null;
			time += Time.deltaTime;
		}

		// The loop stops before the rate reaches 1, so the final alphas are set explicitly.
		DigitalTextGroup.alpha = 0f;
		MainObjectGroup.alpha = 1f;

		RunCorutine = null;
	}
}
