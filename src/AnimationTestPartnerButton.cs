/*
 * Button that forwards clicks to a partner panel's arrow and mirrors the panel's isHide flag in
 * its own label and colour.
 */
using UnityEngine;
using UnityEngine.UI;

public class AnimationTestPartnerButton : MonoBehaviour {

  [SerializeField]
  private MyPagePartnerDataButtonController partnerButton;

  [SerializeField]
  private Text text;

  [SerializeField]
  private Image buttonImage;


  void Start() {
  
  }
  
  /// <summary>
  /// Polled every frame rather than on click, so the look also follows changes made elsewhere.
  /// </summary>
  void Update() {
    if (partnerButton.isHide) {
      buttonImage.color = Color.white;
      text.text = "Opne";
    } else {
      buttonImage.color = Color.red;
      text.text = "Close";
    }
  }

  public void OnClick() {
    partnerButton.OnArrowClick();
  }
}
