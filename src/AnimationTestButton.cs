/*
 * Toggle button that plays the open and close animations of a MyPageDuelButton, tinting itself red
 * while open and white while closed.
 */
using UnityEngine;
using UnityEngine.UI;

public class AnimationTestButton : MonoBehaviour {

  private bool isOpen;

  [SerializeField]
  private MyPageDuelButton duelButton;

  [SerializeField]
  private Text text;

  [SerializeField]
  private Image buttonImage;


  void Start() {
  
  }
  
  void Update() {
  
  }

  public void OnClick() {
    if (isOpen) {
      duelButton.PlayClose();
      buttonImage.color = Color.white;
      text.text = "Opne";
    } else {
      duelButton.PlayOpen();
      buttonImage.color = Color.red;
      text.text = "Close";
    }
    // The flag is flipped after the call, so isOpen names the state the animation just moved to.
    isOpen = !isOpen;
  }
}
