/*
 * Fills one slot of the partner ranking; index picks the same position in the icon list and the
 * count text list, so it must be valid for both.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using Revolve.DataContainer;

public class PartnerRankingController : MonoBehaviour {

    [SerializeField]
    private List<ItemImageIcon> partnerImageList;
    [SerializeField]
    private List<Text> partnerCountList;

    public void SetPartnerData(int index, string partnerId, string countText)
    {
        partnerImageList[index].SetItem(partnerId, string.Empty);
        partnerCountList[index].text = countText;
    }
}
