/*
 * Dialog wrapping one input field, letting callers set and read its text.
 */
using LANLEDOR.TransitionSystem;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 入力系ダイアログ
/// </summary>
public class InputFieldDialog : Dialog {

	[SerializeField]
	private InputField inputField;


	public void SetInputValue(string text)
	{
		this.inputField.text = text;
	}

	public string GetInputValue()
	{
		return this.inputField.text;
	}
}
