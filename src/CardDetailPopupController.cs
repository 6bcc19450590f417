using UnityEngine;

/// <summary>
/// Destroys itself on click; the card setup comes from CardIcon.
/// </summary>
public class CardDetailPopupController : CardIcon {
  public void OnClick()
  {
    Destroy(this.gameObject);
  }
}
