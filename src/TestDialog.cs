using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Dialog class for confirmed by the user
/// </summary>
public class TestDialog : MonoBehaviour {

  // Event when you press the ok button delegate.
  public delegate void OnOkClickEvent();

  // Event when you press the ng button delegate.
  public delegate void OnNgClickEvent();

  // Text of the default dialog.
  [SerializeField]
  private Text messageText;

  // Event when you press the ok button.
  private OnOkClickEvent okEvent;

  // Event when you press the ng button.
  private OnNgClickEvent ngEvent;

  /// <summary>
  /// event of the ok button is pressed.
  /// </summary>
  public void OnOkClick() {
    // Without a handler the click is ignored and the dialog stays open. With one, the handler runs
    // and then the dialog destroys itself.
    if (okEvent == null) {
      return;
    }
    okEvent();
    Destroy(gameObject);
  }

  /// <summary>
  /// event of the ng button is pressed.
  /// </summary>
  public void OnNgClick() {
    // Same rule as OK: a null handler leaves the dialog open.
    if (ngEvent == null) {
      return;
    }
    ngEvent();
    Destroy(gameObject);
  }

  /// <summary>
  /// Initialize of dialog.
  /// </summary>
  public void InitDialog(
    string text, 
    OnOkClickEvent okEvent, 
    OnNgClickEvent ngEvent) {
    // Either handler may be null, which disables closing through that button.
    messageText.text = text;
    this.okEvent = okEvent;
    this.ngEvent = ngEvent;
  }
}
