/*
 * Builds a costume picker for the user's current partner. On Awake it lays out a fixed grid of
 * icons, fills the first slots with the partner's costumes that the user owns, and marks the
 * partner's current costume as selected. Clicking an unselected icon selects it. Clicking the
 * selected icon or the return button closes the dialog one frame later and passes the selected id
 * to the callback given through SetCallBack, which therefore must be set before any close.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LANLEDOR.TransitionSystem;
using Revolve.DataContainer;
using Revolve.Models;

public class CostumeSelectDialogController : MonoBehaviour
{
    [SerializeField] private GameObject SimpleIconPrefab;
    [SerializeField] private GameObject ReturnButtonObject;
    private Button ReturnButton;
    [SerializeField] private GameObject IconAnchor;
    [SerializeField] private GameObject TargetNameObject;
    private Text TargetName;

    /// <summary>
    /// Holds only the controllers for filled slots, so IconList[i] matches CostumeList[i];
    /// SelectCostume relies on this pairing.
    /// </summary>
    private List<SimpleIconController> IconList;
    private List<CostumeItemModel> CostumeList;

    System.Action<string> CallBack;

    string ActiveCostumeId;

    void Awake()
    {
        IconList = new List<SimpleIconController>();

        var partnerId = OutGameDataContainer.Instance.UserModel.ModelData.PartnerId;
        var costumeItemList = CostumeItemModel.GetPartnerCostume(partnerId);

        // Keeps only costumes whose item id is a key in UserCostumeItems, in the order
        // GetPartnerCostume returns them.
        var hasCostumeList = costumeItemList.FindAll(x => OutGameDataContainer.Instance.UserCostumeItems.ContainsKey(x.ModelData.ItemId));
        CostumeList = hasCostumeList;

        // The grid is 3 rows by 4 columns, 12 slots; owned costumes beyond the twelfth get no icon
        // and are not in IconList.
        for (var iy = 0; iy < 3; ++iy)
        {
            for (var ix = 0; ix < 4; ++ix)
            {
                var iconObject = (GameObject)Instantiate(SimpleIconPrefab, Vector3.zero, Quaternion.identity);
                iconObject.transform.parent = IconAnchor.transform;
                iconObject.transform.localScale = new Vector3(0.5f, 0.5f, 1f);
                // Icons are 128 units apart with rows going downward; for example ix=2, iy=1 gives
                // (256, -128).
                iconObject.transform.localPosition = new Vector3(ix * 128f, -iy * 128f, 0f);
                var iconController = iconObject.GetComponent<SimpleIconController>();
                // Row-major slot index; for example iy=1, ix=2 gives 6.
                var idx = iy * 4 + ix;
                if (idx < hasCostumeList.Count)
                {
                    IconList.Add(iconController);
                    iconController.SetIcon(hasCostumeList[idx].ModelData.ItemId, true, (costumeId) =>
                    {
                        // A second click on the already selected icon confirms the choice and
                        // closes.
                        if (ActiveCostumeId == costumeId)
                        {
                            StartCoroutine(CloseDialog());
                        }
                        else
                        {
                            SelectCostume(costumeId);
                        }
                    });
                }
                else
                {
                    // Empty slots get a blank icon with no click handler and are not added to
                    // IconList.
                    iconController.SetIcon(string.Empty, false, null);
                }
            }
        }

        // TargetName has to be set before SelectCostume below writes to it.
        TargetName = TargetNameObject.GetComponent<Text>();

        var partner = OutGameDataContainer.Instance.GetUserPartner(partnerId);
        // If this id matches no owned costume, no frame is shown and the name text stays
        // unchanged, but ActiveCostumeId still holds the id.
        SelectCostume(partner.ModelData.CostumeId);

        ReturnButton = ReturnButtonObject.GetComponent<Button>();
        ReturnButton.onClick.AddListener(() => StartCoroutine(CloseDialog()));
    }

    IEnumerator CloseDialog()
    {
        yield return null;

        CallBack(ActiveCostumeId);

        TransitionSystem.closeDialog(this.gameObject);
    }

    public void SetCallBack(System.Action<string> callback)
    {
        CallBack = callback;
    }

    void SelectCostume(string costumeId)
    {
        ActiveCostumeId = costumeId;
        for (int i = 0; i < CostumeList.Count; i++)
        {
            if (CostumeList[i].ModelData.ItemId == costumeId)
            {
                TargetName.text = CostumeList[i].ModelData.Name;
                IconList[i].SetSelectFrame(true);
            }
            else
            {
                IconList[i].SetSelectFrame(false);
            }
        }
    }
}
