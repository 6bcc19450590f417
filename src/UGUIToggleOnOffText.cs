using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class UGUIToggleOnOffText : MonoBehaviour {

	private Toggle _toggle;
	/// <summary>
	/// The toggle.もし、ToggleがGameObjectについていない時は親をたどって取得します。
	/// </summary>
	/// <value>The toggle.IS Null</value>
	public Toggle toggle
	{
		// Searches the parents too, so this label can sit inside the Toggle's hierarchy.
		get { return _toggle ? _toggle : _toggle = GetComponentInParent<Toggle>(); }
	}

	private Text _text;
	/// <summary>
	/// The text.
	/// </summary>
	/// <value>The text.IS Null</value>
	public Text text
	{
		get { return _text ? _text : _text = GetComponent<Text>(); }
	}
	
	void OnEnable() {
		// Subscribes again on each enable; TakeUntilDisable ends it on disable, so subscriptions
		// do not pile up.
		toggle.OnValueChangedAsObservable ().TakeUntilDisable (this).Subscribe (x => {
			this.text.text = x ? "ON" : "OFF";
		}).AddTo (this);
	}
}
