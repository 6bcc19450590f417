/*
 * Shows which stone type continuing will use and how many the player holds.
 */
using Revolve.Utility.MonoBehaviour;
using LANLEDOR.TransitionSystem;
using UnityEngine;
using UnityEngine.UI;
using Revolve.Config;

public class GameContinueDialog : TitleDialog {

    public enum UseStoneType
    {
        Free,
        Payment,
    }

	[SerializeField]
	private ItemImageIcon paymentStoneIcon;
	[SerializeField]
	private Text paymentStoneNumText;

    [SerializeField]
    private Text paymentStoneTitleText;

    public void SetStoneInfo(UseStoneType useStoneType, int paymentStoneNum)
    {
        // Each case picks the icon key and the stone name placed after the 現在の prefix; any other
        // value leaves the icon and title as they were.
        switch (useStoneType)
        {
            case UseStoneType.Free:
                paymentStoneIcon.SetItem("gem_free", "gem_free");
                paymentStoneTitleText.text = string.Format("現在の{0}", "夜光石");
                break;
            case UseStoneType.Payment:
                paymentStoneIcon.SetItem("gem_payment", "gem_payment");
                paymentStoneTitleText.text = string.Format("現在の{0}", "輝石");
                break;
        }
        // The count is written whatever the type.
        this.paymentStoneNumText.text = paymentStoneNum.ToString();
    }
}
