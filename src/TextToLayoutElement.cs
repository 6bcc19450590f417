/*
 * Copies the Text's preferred width and/or height into the LayoutElement's minimums every frame,
 * in edit mode too.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Text側の大きさをLayoutElementに反映.
/// uGUIのLayoutElementより先にUpdateを通ることを想定してます。
/// 順序は実行順序で調節してください。
/// </summary>
[ExecuteInEditMode]
public class TextToLayoutElement
	: MonoBehaviour
{
	Text _text;
	LayoutElement _layoutElement;

	/// <summary>TextのPreferredWidthをMinWidthに反映</summary>
	[SerializeField]
	bool textToMinWidth = default(bool);

	/// <summary>TextのPreferredHeightをMinHeightに反映</summary>
	[SerializeField]
	bool textToMinHeight = default(bool);

	//　Textのプロパティ
	public Text text {
		get {
			// Unity's bool test treats a destroyed component as false, so the lookup runs again
			// instead of keeping a stale reference.
			return _text ? _text : (_text = GetComponent<Text> ());
		}
	}

	//　LayoutElementのプロパティ
	public LayoutElement layoutElement {
		get {
			return _layoutElement ? _layoutElement : (_layoutElement = GetComponent<LayoutElement> ());
		}
	}

	void Update()
	{
		if (textToMinWidth) {
			layoutElement.minWidth = text.preferredWidth;
		}
		if (textToMinHeight) {
			layoutElement.minHeight = text.preferredHeight;
		}
	}
}
