using UnityEngine;

/// <summary>
/// Hides itself on click, so the list can show it again; the card setup comes from CardIcon.
/// </summary>
public class CardDetailPopupController : CardIcon {
  public void OnClick()
  {
    this.gameObject.SetActive(false);
  }
}
