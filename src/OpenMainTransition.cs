/*
 * On start, advances the main transition to the window name stored in OutGameDataContainer.
 */
using UnityEngine;
using LANLEDOR.TransitionSystem;
using Revolve.Utility;
using Revolve.DataContainer;

public class OpenMainTransition : MonoBehaviour {

  [SerializeField]
  private TransitionSystem mainTransition;

  void Update() {

  }

	void Start () {

    if (mainTransition != null) {
      string windowName = OutGameDataContainer.Instance.GetOpenWindowName();
      // With no stored name, or with no transition assigned, the screen stays on its default
      // window.
      if (string.IsNullOrEmpty(windowName)) {
        return;
      }
      mainTransition.advance(windowName, false);
    }
	}
}
