/*
 * Every frame, including in edit mode, copies another Text's string into the Text on this object,
 * so the two stay in step.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
[ExecuteInEditMode]
public class CopyUIText : MonoBehaviour {

	[SerializeField]
	private Text originalText = null;

	Text _text;

	public Text text
	{
		get { return _text ? _text : (_text = GetComponent<Text>()); }
	}

	void Update()
	{
		if (text != null && originalText != null)
		{
			text.text = originalText.text;
		}
	}
}
