/*
 * Shows a partner card with the owned partner's name, medal count and bust-shot image, and passes
 * taps on to whatever callback the owner assigned to OnTapFunc. Awake caches the Image and Text
 * components, so SetParameter must run after Awake.
 */
using Revolve.Models;
using Revolve.Utility.Resource;
using UnityEngine;
using UnityEngine.UI;

public class PartnerStatusController : MonoBehaviour
{
    [SerializeField]
    private GameObject PartnerImageObject;
    private Image PartnerImage;

    [SerializeField]
    private GameObject PartnerNameObject;
    private Text PartnerName;

    [SerializeField]
    private GameObject MedalAmountObject;
    private Text MedalAmount;
    
    private UserPartnerModel UserPartner;
    private System.Action<PartnerRewardModel> DoExchange;
    public System.Action OnTapFunc;

    private void Awake()
    {
        PartnerImage = PartnerImageObject.GetComponent<Image>();
        PartnerName = PartnerNameObject.GetComponent<Text>();
        MedalAmount = MedalAmountObject.GetComponent<Text>();
    }

    /// <summary>
    /// ユーザーが持っているパートナーの情報登録メソッド
    /// </summary>
    /// <param name="userPartner"></param>
    public void SetParameter(UserPartnerModel userPartner)
    {
        UserPartner = userPartner;
        PartnerDataModel partner;

        // If the partner lookup or filling the fields throws, for example for an unknown partner
        // id, the card falls back to a placeholder name, zero medals and no image, so it still
        // renders.
        try
        {
            partner = PartnerDataModel.GetPartner(userPartner.ModelData.PartnerId);
            PartnerName.text = partner.ModelData.Name;
            MedalAmount.text = userPartner.ModelData.Medal.ToString();
            StartCoroutine(AssetBundleHelper.Partner.LoadOutgameBustshot(userPartner.ModelData.PartnerId, userPartner.ModelData.CostumeId, s => PartnerImage.sprite = s));
        }
        catch
        {
            PartnerName.text = "未知のキャラクター";
            MedalAmount.text = "0";
            PartnerImage.sprite = null;
        }
    }

    public void OnTap()
    {
        // OnTapFunc is optional; when none is assigned, the tap does nothing.
        if (OnTapFunc != null)
        {
            OnTapFunc();
        }        
    }
}
