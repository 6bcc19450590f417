/*
 * Dialog that lets callers enable or disable its single button.
 */
using LANLEDOR.TransitionSystem;
using UnityEngine;
using UnityEngine.UI;

public class SearchDialog : Dialog {
	[SerializeField]
    Button button;
    public void SetInteractable(bool interact) {
        button.interactable = interact;
    }
}
