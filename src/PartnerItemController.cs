/*
 * Drives one goods slot. SetParameter stores the owned partner, its exchange record, the partner
 * data, the reward and an exchange callback, then fills icons, price, counts, sold-out state and
 * deadline. Tapping the exchange button runs CheckExchange: on any error it shows a single-button
 * dialog, otherwise it hands the reward back through the callback. Awake caches the UI components
 * from the serialized objects, so it has to run before SetParameter.
 */
using Revolve.DataContainer;
using Revolve.Models;
using Revolve.Utility.MonoBehaviour;
using Revolve.Utility.Resource;
using System;
using LANLEDOR.TransitionSystem;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class PartnerItemController : MonoBehaviour
{
    [SerializeField]
    GameObject NewIconObject;

    [SerializeField]
    GameObject SoldOutTextObject;

    [SerializeField]
    GameObject ItemIconObject;
    Image ItemIcon;

    [SerializeField]
    GameObject MedalIconObject;
    Image MedalIcon;

    [SerializeField]
    GameObject ExchangeButtonObject;
    Button ExchangeButton;

    [SerializeField]
    GameObject ItemNameObject;
    Text ItemName;

    [SerializeField]
    GameObject PriceTextObject;
    Text PriceText;

    [SerializeField]
    GameObject CountTypeTextObject;
    Text CountTypeText;

    [SerializeField]
    GameObject CountTextObject;
    Text CountText;

    [SerializeField]
    GameObject ScheduleTextObject;
    Text ScheduleText;

    UserPartnerModel UserPartner;
    UserExchangeModel UserExchange;
    PartnerDataModel PartnerModel;
    PartnerRewardModel ItemModel;
    /// <summary>
    /// Set from SetParameter. It receives the reward this slot shows when the exchange passes every
    /// check.
    /// </summary>
    Action<PartnerRewardModel> DoExchange;

    /// <summary>
    /// Possible outcomes of CheckExchange. None means the exchange may proceed.
    /// </summary>
    enum ErrorType
    {
        None,
        MedalShortage,
        ExchangeLimit,
        Expiration,
    }

    private void Awake()
    {
        this.ItemIcon = this.ItemIconObject.GetComponent<Image>();
        this.MedalIcon = this.MedalIconObject.GetComponent<Image>();
        this.ExchangeButton = this.ExchangeButtonObject.GetComponent<Button>();
        this.ItemName = this.ItemNameObject.GetComponent<Text>();
        this.PriceText = this.PriceTextObject.GetComponent<Text>();
        this.CountTypeText = this.CountTypeTextObject.GetComponent<Text>();
        this.CountText = this.CountTextObject.GetComponent<Text>();
        this.ScheduleText = this.ScheduleTextObject.GetComponent<Text>();
    }

    public void SetParameter(UserPartnerModel userPartner, UserExchangeModel userExchange, PartnerDataModel partner, PartnerRewardModel item, Action<PartnerRewardModel> callback)
    {
        this.UserPartner = userPartner;
        this.UserExchange = userExchange;
        this.PartnerModel = partner;
        this.ItemModel = item;
        this.DoExchange = callback;

        try {
            var exchangeCount = 0;
            if (userExchange != null) {
                exchangeCount = userExchange.ModelData.Count;
            }
            // The NEW badge shows while the reward has never been exchanged, including when there
            // is no exchange record at all.
            this.NewIconObject.SetActive(exchangeCount == 0);

            // Both sprites load in coroutines on this object, so the icons appear after the text
            // fields are filled.
            this.StartCoroutine(AssetBundleHelper.LoadFlexible(userPartner.ModelData.PartnerId, item.ModelData.ItemId, (s) => {
                this.ItemIcon.sprite = s;
            }));
            this.StartCoroutine(AssetBundleHelper.Partner.LoadMedal(userPartner.ModelData.PartnerId, (s) => {
                this.MedalIcon.sprite = s;
            }));

            if (item.ModelData.ItemName != null) {
                this.ItemName.text = item.ModelData.ItemName;
            }
            this.PriceText.text = item.ModelData.UseMedal.ToString();

            // An ExchangeLimit of 0 gets no limit display. Card rewards show how many of that card
            // the user owns, for example "3枚". Other types hide both count texts.
            if (item.ModelData.ExchangeLimit == 0) {
                if(item.ModelData.ItemType == "card") {
                    var card = SingletonMonoBehaviour<OutGameDataContainer>.Instance.UserCardList.Find(mdoel => mdoel.ModelData.CardId == item.ModelData.ItemId);
                    var cardNum = card == null ? 0 : card.ModelData.Num;
                    this.CountTypeText.text = "所持数";
                    this.CountText.text = cardNum.ToString() + "枚";
                } else {
                    this.CountTypeTextObject.SetActive(false);
                    this.CountTextObject.SetActive(false);
                }
                this.SoldOutTextObject.SetActive(false);
            } else {
                // With a limit, the text shows used over limit, for example "2/5". Sold out
                // appears only when the count equals the limit exactly.
                this.CountTypeText.text = "交換上限";
                this.CountText.text = exchangeCount + "/" + item.ModelData.ExchangeLimit;
                this.SoldOutTextObject.SetActive(exchangeCount == item.ModelData.ExchangeLimit);
            }

            // The deadline shows as the EndAt local time. Rewards without an EndAt hide the
            // schedule line.
            if (item.ModelData.EndAt.HasValue) {
                this.ScheduleText.text = "期間:" + item.ModelData.EndAt.Value.ToString("yyyy/MM/dd HH:mm") + " まで";
            } else {
                this.ScheduleTextObject.SetActive(false);
            }

            this.ExchangeButton.onClick.AddListener(() => {
                var error = this.CheckExchange();
                switch (error) {
                    case ErrorType.MedalShortage:
                        TransitionSystem.openDialog("Dialog/SingleButtonDialog", R_M.Msg("1_1_2", string.Empty), false);
                        break;
                    case ErrorType.ExchangeLimit:
                        TransitionSystem.openDialog("Dialog/SingleButtonDialog", R_M.Msg("1_1_3", string.Empty), false);
                        break;
                    case ErrorType.Expiration:
                        TransitionSystem.openDialog("Dialog/SingleButtonDialog", "購入期限を過ぎております。", false);
                        break;
                    default:
                        this.DoExchange(this.ItemModel);
                        break;
                }
            });
        } catch {

        }
    }

    /// <summary>
    /// Checks run in a fixed order, and only the first failure is reported. For example, with 5
    /// medals against a cost of 10 on an expired reward, the result is MedalShortage.
    /// </summary>
    ErrorType CheckExchange()
    {
        var ret = ErrorType.None;

        if (this.UserPartner.ModelData.Medal < this.ItemModel.ModelData.UseMedal) {
            return ErrorType.MedalShortage;
        }

        // This check runs only when an exchange record exists, and it compares the count with the
        // limit for equality.
        if (this.UserExchange != null && this.UserExchange.ModelData.Count == this.ItemModel.ModelData.ExchangeLimit) {
            return ErrorType.ExchangeLimit;
        }

        // Expiry is checked against the local clock at tap time. A reward can therefore pass the
        // window's filter when the window opens and still fail here later.
        if (this.ItemModel.ModelData.EndAt.HasValue && this.ItemModel.ModelData.EndAt.Value < System.DateTime.Now) {
            return ErrorType.Expiration;
        }

        return ret;
    }
}
