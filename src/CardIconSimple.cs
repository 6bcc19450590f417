/*
 * Selectable card icon that draws a card in one of four display modes: the default mode shows cost
 * and power, while the rarity, owned-count and race modes hide them and show a text label instead.
 * SetCard stores the model and calls ChangeModeType, and every mode there reloads the small
 * thumbnail, showing the shared placeholder first and applying the loaded sprite only if its name
 * contains the card's image id. A long tap opens the card detail dialog through CardDetailAction.
 * Drag and pointer-up events are handled here and then passed on to matching handlers found by
 * DoParentEventSystemHandler from this transform.
 */
using UnityEngine;
using UnityEngine.UI;
using Revolve.Utility.Resource;
using Revolve.Utility;
using Revolve.Models;
using Revolve.ModelData;
using Revolve.DataContainer;
using UniRx.Triggers;
using UnityEngine.Events;
using LANLEDOR.TransitionSystem;
using UniRx;

public class CardIconSimple : SelectableObject
{
    //CardModeType
    public class CardModeType
    {
        public const int Default = 0;
        public const int Rarity = 1;
        public const int HavingNum = 2;
        public const int Race = 3;
    }

    /// <summary>
    /// Maps a list sort option to the mode that displays that sort key, e.g. sorting by rarity
    /// makes icons show rarity text; any other option gives Default.
    /// </summary>
    public static int SortToModeType(CardModel.SortOption option)
    {
        switch (option)
        {
            case CardModel.SortOption.eRarity:
                return CardModeType.Rarity;

            case CardModel.SortOption.eRace:
                return CardModeType.Race;

            case CardModel.SortOption.eHavingNum:
                return CardModeType.HavingNum;

            default:
                return CardModeType.Default;
        }
    }

    /// <summary>
    /// Shared by all CardIconSimple instances and separate from CardIconBase.DummySprite, since
    /// neither class derives from the other.
    /// </summary>
    public static Sprite DummySprite = null;

    protected int cardModeType = CardModeType.Default;

    // カードのThumbImage(スモール)
    [SerializeField]
    protected Image cardImage;

    // カードコストのImage
    [SerializeField]
    protected Image costImage;

    // カードパワーのText
    [SerializeField]
    protected Text powerText;

    //モード別に制御するOther
    [SerializeField]
    protected Text otherText;

    // カードコストのSprite(1〜4)
    [SerializeField]
    protected Sprite[] costSprite;

    // カードモデル
    protected CardModel cardModel;

    private bool isSystemDetailOpen;

    public CardModel CardModel
    {
        get { return this.cardModel; }
    }

    /// <summary>
    /// The null check means only the first icon to wake supplies the placeholder; later icons with
    /// a different inspector sprite do not replace it.
    /// </summary>
    void Awake()
    {
        if (CardIconSimple.DummySprite == null)
        {
            CardIconSimple.DummySprite = cardImage.sprite;
        }
    }

    /// <summary>
    /// Hides the base Start rather than overriding it and forwards to it; DeckListCard declares its
    /// own Start with new and reaches this one through base.Start().
    /// </summary>
    public void Start()
    {
        base.Start();
    }

    /// <summary>
    /// Left empty so a plain tap does nothing on this class; CardDetailIcon overrides it to open
    /// the detail dialog.
    /// </summary>
    public override void OnTap()
    {
        //オーバーライド用
    }

    /// <summary>
    /// Restores an empty default look: placeholder image, cost shown with costSprite[0], power
    /// shown but blank, other text hidden.
    /// </summary>
    public virtual void ResetCard()
    {
        cardImage.sprite = DummySprite;

        this.costImage.gameObject.SetActive(true);
        costImage.sprite = costSprite[0];
        otherText.gameObject.SetActive(false);
        powerText.gameObject.SetActive(true);
        powerText.text = string.Empty;
    }

    public override void OnLongTap()
    {
        OpenDetailDialog();
    }

    /// <summary>
    /// Virtual so subclasses can choose how the dialog opens; DeckListCard opens it on the system
    /// layer.
    /// </summary>
    public virtual void OpenDetailDialog()
    {
        //デフォルトモードでカードの詳細のダイアログを開く
        CardDetailAction.OpenCardDetail(cardModel);
    }
    
    /// <summary>
    /// The model is stored before ChangeModeType runs because every mode reads cardModel; type
    /// defaults to 0, the Default mode.
    /// </summary>
    public virtual void SetCard(CardModel card, int type = 0)
    {
        cardModel = card;
		ChangeModeType(type);
    }

    /// <summary>
    /// Plays the fade on the first DigitalFadeIn found on this object or its children; without one,
    /// the loaded sprite just appears.
    /// </summary>
    private void StartFadeIn()
    {
        DigitalFadeIn digitalFadeIn = this.gameObject.GetComponentInChildren<DigitalFadeIn>();
        if (digitalFadeIn != null)
        {
            digitalFadeIn.StartFadeIn();
        }
    }

    /// <summary>
    /// Each case reloads the thumbnail and sets the visibility of cost, power and other text
    /// itself, so calling this again on an already drawn icon rebuilds its look for the new mode.
    /// An unknown type draws the default layout, but cardModeType still keeps the number passed in.
    /// </summary>
    public virtual void ChangeModeType(int type)
    {
        cardModeType = type;

        switch (type)
        {
            //■通常
            case CardModeType.Default:
            default:
                {
                    //カードイメージを読み込む
                    //アセットバンドルからカードのThumbImage(スモール)を取得
                    cardImage.sprite = DummySprite;
                    // TakeUntilDestroy ends the subscription when this icon is destroyed, so a
                    // load that finishes afterwards does not touch it.
                    AssetBundleHelper.Card.LoadThumbSmallAsObservable(cardModel)
                        .TakeUntilDestroy(this).Subscribe(a =>
                        {
								if (cardImage != null)
								{   //読み込むごとに別のを上書きするので、ちゃんと読み込んだのかを確認・・・
									// An icon can be given another card before an earlier load
									// finishes; this check drops a sprite whose name lacks the
									// current card's image id, e.g. a late sprite for id 12
									// arriving after the icon switched to id 34.
									if(a.name.IndexOf(cardModel.ModelData.CardImageId.ToString()) >= 0)
									{
										cardImage.sprite = a;
									}
								}
								// The fade starts on every load callback, including when the name
								// check rejected the sprite.
								StartFadeIn();	//Add Fade OnLoad Card
                        });

					// Default mode shows cost and power and hides the other-mode text, so an icon
					// moved here from another mode is drawn correctly.
					costImage.gameObject.SetActive(true);
					powerText.gameObject.SetActive(true);
					otherText.gameObject.SetActive(false);
					// Level is used directly as the index into costSprite, so the array needs an
					// entry for every level a card can have.
					costImage.sprite = this.costSprite[cardModel.ModelData.Level];
					powerText.text = cardModel.ModelData.Power.ToString();
                }
                break;

            //■カードコンファーム用 レアリティ
            case CardModeType.Rarity:
                {
                    //カードイメージを読み込む
                    //アセットバンドルからカードのThumbImage(スモール)を取得
                    cardImage.sprite = DummySprite;
                    AssetBundleHelper.Card.LoadThumbSmallAsObservable(cardModel)
                        .TakeUntilDestroy(this).Subscribe(a =>
                        {
							if(cardImage != null)
							{	//読み込むごとに別のを上書きするので、ちゃんと読み込んだのかを確認・・・
								if(a.name.IndexOf(cardModel.ModelData.CardImageId.ToString()) >= 0)
								{
										cardImage.sprite = a;
								}
							}
								StartFadeIn();	//Add Fade OnLoad Card
                        });
                    costImage.gameObject.SetActive(false);
                    powerText.gameObject.SetActive(false);
                    otherText.gameObject.SetActive(true);
                    // The label comes from the display-category master under the card_rarity key,
                    // looked up by the rarity id as a string.
                    var rarityModel = MasterDisplayCategoryModel.GetModel(
                        "card_rarity", cardModel.ModelData.RarityId.ToString());
                    otherText.text = rarityModel.ModelData.DisplayName;
                }

                break;

            //■カードコンファーム用、カード所持数
            case CardModeType.HavingNum:
                {
                    //カードイメージを読み込む
                    //アセットバンドルからカードのThumbImage(スモール)を取得
                    cardImage.sprite = DummySprite;
                    AssetBundleHelper.Card.LoadThumbSmallAsObservable(cardModel)
                        .TakeUntilDestroy(this).Subscribe(a =>
                        {
							if(cardImage != null)
							{	//読み込むごとに別のを上書きするので、ちゃんと読み込んだのかを確認・・・
								if(a.name.IndexOf(cardModel.ModelData.CardImageId.ToString()) >= 0)
								{
										cardImage.sprite = a;
								}
							}
								StartFadeIn();	//Add Fade OnLoad Card
                        });

                    this.costImage.sprite = this.costSprite[cardModel.ModelData.Level];
                    costImage.gameObject.SetActive(false);
                    powerText.gameObject.SetActive(false);
                    otherText.gameObject.SetActive(true);

                    // カード入手数を取得
                    UserCardModel userCardModel;
                    OutGameDataContainer ogdc = OutGameDataContainer.Instance;
                    // Owned counts are looked up by CardImageId in the user's card map; a card
                    // missing from the map gets a temporary model with Num 0, so the label reads
                    // ×0.
                    if (ogdc.UserCardMap.ContainsKey(cardModel.ModelData.CardImageId))
                    {
                        userCardModel = ogdc.UserCardMap[cardModel.ModelData.CardImageId];
                    }
                    else
                    {
                        UserCardModelData u = new UserCardModelData();
                        u.CardId = cardModel.ModelData.CardImageId;
                        u.Num = 0;
                        userCardModel = u.ToModel<UserCardModel, UserCardModelData>();
                    }

                    // An owned count of 3 shows as ×3.
                    otherText.text = string.Format("×{0}", userCardModel.ModelData.Num);
                }
                break;


            case CardModeType.Race:
                {
                    //カードイメージを読み込む
                    //アセットバンドルからカードのThumbImage(スモール)を取得
                    cardImage.sprite = DummySprite;
                    AssetBundleHelper.Card.LoadThumbSmallAsObservable(cardModel)
                        .TakeUntilDestroy(this).Subscribe(a =>
                        {
							if(cardImage != null)
							{	//読み込むごとに別のを上書きするので、ちゃんと読み込んだのかを確認・・・
								if(a.name.IndexOf(cardModel.ModelData.CardImageId.ToString()) >= 0)
								{
										cardImage.sprite = a;
								}
							}
								StartFadeIn();	//Add Fade OnLoad Card
                        });
                    costImage.gameObject.SetActive(false);
                    powerText.gameObject.SetActive(false);
                    otherText.gameObject.SetActive(true);

                    // Race text uses the same master lookup under the card_race key that
                    // CardDetailIcon uses.
                    var raceModel = MasterDisplayCategoryModel.GetModel("card_race", cardModel.ModelData.Race.ToString());

                    otherText.text = raceModel.ModelData.DisplayName;
                }
                break;
        }
    }

    /// <summary>
    /// Each drag and pointer-up handler first runs the SelectableObject behaviour, then hands the
    /// same event data to handlers of that interface found by DoParentEventSystemHandler from this
    /// transform, so those handlers still receive events that this icon takes.
    /// </summary>
    public override void OnBeginDrag(UnityEngine.EventSystems.PointerEventData eventData)
    {
        base.OnBeginDrag(eventData);

        Revolve.Utility.GuiImput.FindInterface.DoParentEventSystemHandler<UnityEngine.EventSystems.IBeginDragHandler>(this.transform, parent =>
        {
            parent.OnBeginDrag(eventData);
        });
    }

    public override void OnDrag(UnityEngine.EventSystems.PointerEventData eventData)
    {
        base.OnDrag(eventData);

        Revolve.Utility.GuiImput.FindInterface.DoParentEventSystemHandler<UnityEngine.EventSystems.IDragHandler>(this.transform, parent =>
        {
            parent.OnDrag(eventData);
        });
    }

    public override void OnEndDrag(UnityEngine.EventSystems.PointerEventData eventData)
    {
        base.OnEndDrag(eventData);

        Revolve.Utility.GuiImput.FindInterface.DoParentEventSystemHandler<UnityEngine.EventSystems.IEndDragHandler>(this.transform, parent =>
        {
            parent.OnEndDrag(eventData);
        });
    }

    /// <summary>
    /// The potential-drag step is forwarded as well, so a forwarded handler gets its drag
    /// initialization before OnBeginDrag arrives.
    /// </summary>
    public override void OnInitializePotentialDrag(UnityEngine.EventSystems.PointerEventData eventData)
    {
        base.OnInitializePotentialDrag(eventData);

        Revolve.Utility.GuiImput.FindInterface.DoParentEventSystemHandler<UnityEngine.EventSystems.IInitializePotentialDragHandler>(this.transform, parent =>
        {
            parent.OnInitializePotentialDrag(eventData);
        });
    }

    public override void OnPointerUp(UnityEngine.EventSystems.PointerEventData eventData)
    {
        base.OnPointerUp(eventData);

        Revolve.Utility.GuiImput.FindInterface.DoParentEventSystemHandler<UnityEngine.EventSystems.IPointerUpHandler>(this.transform, parent =>
        {
            parent.OnPointerUp(eventData);
        });
    }
}
