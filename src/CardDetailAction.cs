/*
 * Opens the card detail view in three ways, each creating the CardDetail prefab from Resources and
 * handing it the card model. The first two also open a tap-area dialog whose button closes both
 * the detail and the dialog, then runs the optional onClose callback. Only OpenCardDetail refuses
 * to open while a dialog already exists, and only the last two return the controller to the
 * caller.
 */
using UnityEngine;
using UnityEngine.UI;
using Revolve.Models;
using LANLEDOR.TransitionSystem;
using Revolve.Utility.Resource;

public static class CardDetailAction
{
    public static void OpenCardDetail(CardModel cardModel, System.Action onClose = null, bool isSystem = false)
    {
        // If a dialog already exists on the chosen layer (system or normal), nothing is created,
        // so repeated taps cannot stack detail views.
        if (TransitionSystem.GetDialogObject(isSystem) != null)
            return;

        GameObject cardDetailDialog = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("TransitionSystem/Window/Card/CardDetail"));
        CardDetailController controller = cardDetailDialog.GetComponent<CardDetailController>();
        controller.SetCardModel(cardModel);
			
		TransitionSystem.openDialog("Dialog/TapAreaDialog", string.Empty, isSystem);
		// The dialog is looked up right after being opened on the same isSystem layer, so the
		// listener is attached to the tap area just created.
		var tapButton = TransitionSystem.GetDialogObject(isSystem).GetComponent<Button>();
		tapButton.onClick.AddListener (() => {
			// Taps do nothing while IsPlaying() returns false; the detail and the dialog are
			// closed only on a tap when it returns true.
			if (!controller.IsPlaying ()) {
				return;
			}
			controller.CloseDetail ();
			TransitionSystem.closeDialog (isSystem);
			if (onClose != null) {
				onClose ();
			}
		});
	}

    public static CardDetailController OpenCardDetailFirst(CardModel cardModel, System.Action onClose = null, bool isSystem = false)
    {
        GameObject cardDetailDialog = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("TransitionSystem/Window/Card/CardDetail"));
        CardDetailController controller = cardDetailDialog.GetComponent<CardDetailController>();
        controller.SetCardModel(cardModel);

        TransitionSystem.openDialog("Dialog/TapAreaDialog", string.Empty, isSystem);
        var tapButton = TransitionSystem.GetDialogObject(isSystem).GetComponent<Button>();
        tapButton.onClick.AddListener(() =>
        {
            if (!controller.IsPlaying())
            {
                return;
            }
            controller.CloseDetail();
            TransitionSystem.closeDialog(isSystem);
            if (onClose != null)
            {
                onClose();
            }
        });

        return controller;
    }

    public static CardDetailController OpenCardDetailNoButton(CardModel cardModel)
    {
        GameObject cardDetailDialog = UnityEngine.Object.Instantiate(Resources.Load<GameObject>("TransitionSystem/Window/Card/CardDetail"));
        CardDetailController controller = cardDetailDialog.GetComponent<CardDetailController>();
        controller.SetCardModel(cardModel);

        return controller;
    }
}
