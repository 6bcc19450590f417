/*
 * Shows the player's paid and free stone counts beside their icons.
 */
using Revolve.DataContainer;
using Revolve.Utility.MonoBehaviour;
using LANLEDOR.TransitionSystem;
using UnityEngine;
using UnityEngine.UI;
using Revolve.Config;

public class StoneInfoDialog : TitleDialog
{
    [SerializeField]
    private ItemImageIcon paymentStoneIcon;

    [SerializeField]
    private ItemImageIcon freeStoneIcon;

    [SerializeField]
    private Text paymentStoneNumText;

    [SerializeField]
    private Text freeStoneNumText;

    private void Start()
    {
        // The icons are fixed and set once in Start; SetStoneInfo only writes the counts and can
        // be called any number of times.
        paymentStoneIcon.SetItem("gem_payment", "gem_payment");
        freeStoneIcon.SetItem("gem_free", "gem_free");
    }

    public void SetStoneInfo(int paymentStoneNum, int freeStoneNum)
    {
        paymentStoneNumText.text = paymentStoneNum.ToString();
        freeStoneNumText.text = freeStoneNum.ToString();
    }
}
