/*
 * Routes send-message commands by name to a telop component. TelopIn and TelopOut start a slide
 * whose duration is read from Arg2, Telop replaces the text with Arg2, and any other name is only
 * logged. OnWait sets IsWait to the telop's IsMove for the two slide commands, so the command
 * waits while the slide runs, and to false for any other name. The telop is the serialized
 * reference, or else the first MessageWindowTelop found in the scene.
 */
using UnityEngine;
using Utage;
using System.ComponentModel.Design;
using System.Collections.Generic;
using System.Globalization;

public class RecieveMessage : MonoBehaviour {
	public const string WindowMessageTelopInCommand 		= "TelopIn";
	public const string WindowMessageTelopOutCommand 		= "TelopOut";
	public const string WindowMessageTelopSetMessagaeCommand = "Telop";

	[SerializeField]
	private MessageWindowTelop _telop;

	// テロップ
	private MessageWindowTelop telop {
		get{
			// When the field is unset, FindObjectOfType runs on every access, since the found
			// object is not stored back.
			return _telop ?? GameObject.FindObjectOfType<MessageWindowTelop>();
		}
	}

	/// <summary>
	/// 受信処理
	/// </summary>
	/// <param name="command">Command.</param>
	private void OnDoCommand( AdvCommandSendMessage command ) {
		// Names are matched case-sensitively against the constants above.
		switch (command.Name) {
		case WindowMessageTelopInCommand:
			TelopIn (command);
			break;
		case WindowMessageTelopOutCommand:
			TelopOut (command);
			break;
		case WindowMessageTelopSetMessagaeCommand:
			TelopSetMessage (command);
			break;
		default:
			Debug.Log ("Unknown Message:" + command.Name);
			break;
		}
	}

	private void OnWait( AdvCommandSendMessage command ) {
		switch (command.Name) {
		case WindowMessageTelopInCommand:
		case WindowMessageTelopOutCommand:
			// Reads the live state, so the command keeps waiting until Update finishes the slide.
			command.IsWait = telop.IsMove;
			break;
		default:
			command.IsWait = false;
			break;
		}
	}

	/// <summary>
	/// テロッを表示
	/// </summary>
	/// <param name="command">Command.</param>
	private void TelopIn (AdvCommandSendMessage command) {
		float time;
		// Arg2 holds the duration in seconds, parsed with the invariant culture; a missing
		// or unparsable value falls back to 0.5.
		if( !float.TryParse( command.Arg2, NumberStyles.Float, CultureInfo.InvariantCulture, out time ) ) {
			time = 0.5f;
		}

		telop.InTelop ( time );
	}

	/// <summary>
	/// テロップを退避
	/// </summary>
	/// <param name="command">Command.</param>
	private void TelopOut (AdvCommandSendMessage command) {
		float time;
		// With the invariant culture, "1.5" reads as 1.5 seconds on every locale.
		if( !float.TryParse( command.Arg2, NumberStyles.Float, CultureInfo.InvariantCulture, out time ) ) {
			time = 0.5f;
		}
		telop.OutTelop ( time );
	}

	private void TelopSetMessage (AdvCommandSendMessage command) {
		// A missing or empty Arg2 leaves the current text as it is rather than clearing it.
		if( !string.IsNullOrEmpty( command.Arg2 ) ) {
			telop.SetMessage ( command.Arg2 );
		}
	}

	float rotSpped = 0f;

	private static Dictionary<string,int> add1line;

	private static Dictionary<string,int> remove2line;

}
