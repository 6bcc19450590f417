/*
 * A dialog that shows up to 12 partners in a 3×4 grid, lets the user select one and returns the
 * selected id through a callback when closed. The list holds every partner flagged available plus
 * every owned partner, without duplicates and sorted. Owned partners show their name when
 * selected, and others show "？？？". The opener must call SetCallBack before the dialog closes,
 * because CloseDialog calls it with no null check.
 */
using Revolve.DataContainer;
using Revolve.Models;
using Revolve.ModelData;
using Revolve.Utility.MonoBehaviour;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using LANLEDOR.TransitionSystem;
using UnityEngine;
using UnityEngine.UI;

public class PartnerSelectDialogController : MonoBehaviour
{
    [SerializeField]
    GameObject SimpleIconPrefab;

    [SerializeField]
    GameObject ReturnButtonObject;
    Button ReturnButton;

    [SerializeField]
    GameObject IconAnchor;

    [SerializeField]
    GameObject TargetNameObject;
    Text TargetName;

    List<SimpleIconController> IconList;
    string ActivePartnerId;
    Action<string> CallBack;
    List<string> PartnerList;
    List<string> UsePartnerList;

    private void Awake()
    {
        this.IconList = new List<SimpleIconController>();
        // Partners with AvailableFlag 1 are merged with owned ones through Union, so an owned
        // partner still appears after it stops being available.
        this.PartnerList = PartnerDataModel.GetAllPartner().FindAll(x => x.ModelData.AvailableFlag == 1).Select(x => x.ModelData.PartnerId).ToList();
        this.UsePartnerList = new List<string>(SingletonMonoBehaviour<OutGameDataContainer>.Instance.UserPartners.Keys);
        this.PartnerList = this.PartnerList.Union(this.UsePartnerList).ToList();
        this.PartnerList.Sort();

        // Icons are laid out at 128-unit spacing at half scale. Index i * 4 + j maps row i and
        // column j, so index 5 sits at (128, -128). Partners after the twelfth are not shown.
        for (var i = 0; i < 3; i++) {
            for (var j = 0; j < 4; j++) {
                var icon = (GameObject)Instantiate(this.SimpleIconPrefab, Vector3.zero, Quaternion.identity);
                icon.transform.parent = this.IconAnchor.transform;
                icon.transform.localScale = new Vector3(0.5f, 0.5f, 1f);
                icon.transform.localPosition = new Vector3(j * 128, -i * 128, 0);

                var iconController = icon.GetComponent<SimpleIconController>();
                var index = i * 4 + j;
                // Only filled cells go into IconList, so IconList[k] matches PartnerList[k] for
                // the first 12 entries.
                if (index < this.PartnerList.Count) {
                    this.IconList.Add(iconController);
                    if (this.UsePartnerList.Contains(this.PartnerList[index])) {
                        // Owned and unowned icons differ only in the second SetIcon argument. In
                        // both, tapping the already selected icon closes the dialog, and tapping
                        // another icon only selects it.
                        iconController.SetIcon(this.PartnerList[index], true, (partnerId) => {
                            if (this.ActivePartnerId == partnerId) {
                                this.StartCoroutine(this.CloseDialog());
                            } else {
                                this.SelectPartner(partnerId);
                            }
                        });
                    } else {
                        iconController.SetIcon(this.PartnerList[index], false, (partnerId) => {
                            if (this.ActivePartnerId == partnerId) {
                                this.StartCoroutine(this.CloseDialog());
                            } else {
                                this.SelectPartner(partnerId);
                            }
                        });
                    }
                } else {
                    iconController.SetIcon(string.Empty, false, null);
                }
            }
        }

        this.TargetName = this.TargetNameObject.GetComponent<Text>();
        // The dialog opens with the user's current partner selected. Closing straight away
        // therefore returns that id, which ChangePartner ignores.
        this.SelectPartner(SingletonMonoBehaviour<OutGameDataContainer>.Instance.UserModel.ModelData.PartnerId);

        this.ReturnButton = this.ReturnButtonObject.GetComponent<Button>();
        this.ReturnButton.onClick.AddListener(() => {
            this.StartCoroutine(this.CloseDialog());
        });
    }

    /// <summary>
    /// Waits one frame, then reports the selected id to the callback before the dialog object is
    /// closed.
    /// </summary>
    IEnumerator CloseDialog()
    {
        yield return null;
        this.CallBack(this.ActivePartnerId);
        TransitionSystem.closeDialog(this.gameObject);
    }

    public void SetCallBack(Action<string> callback)
    {
        this.CallBack = callback;
    }

    void SelectPartner(string partnerId)
    {
        this.ActivePartnerId = partnerId;
        // The frame loop stops at the smaller of 12 and the list size, which matches the number of
        // entries in IconList.
        for (var i = 0; i < Mathf.Min(12, this.PartnerList.Count); i++) {
            this.IconList[i].SetSelectFrame(this.PartnerList[i] == partnerId);
        }

        if(this.UsePartnerList.Contains(partnerId)) {
            var model = PartnerDataModel.GetPartner(this.ActivePartnerId);
            this.TargetName.text = model.ModelData.Name;
        } else {
            this.TargetName.text = "？？？";
        }
    }
}
