/*
 * Shows one sell-area slot, linked to an entry in the controller's sellCardList by a 1-based
 * sellCardIndex. On each sell change it shows that entry, or an empty frame with taps turned off
 * when the list is too short. A tap removes one copy through the controller, and a long tap opens
 * card details. Display mode 2 draws a small thumbnail with the count to sell.
 */
using System.Linq;
using System.Collections.Generic;
using Revolve.Models;
using UniRx;
using Revolve.Utility.Resource;
using UnityEngine;

public class SellAreaCard : CardIconSimple
{
    [SerializeField]
    private int sellCardIndex;

    [SerializeField]
    private GameObject emptyFrame;

    [SerializeField]
    private GameObject cardObject;

    private SellCardModel sellCardModel;

    public SellCardModel SellCardModel
    {
        get { return sellCardModel; }
    }

    protected CardSellDataController dataController;

    /// <summary>
    /// Starts as true while the slot is still empty, and is later set by each sell change.
    /// </summary>
    protected bool canTap = true;

    void Start()
    {    
        base.Start();
        
		cardObject.SetActive(false);
		emptyFrame.SetActive(true);
	}

    public override void OnTap()
    {    
        if (canTap)
        {
            dataController.OnSellAreaCardTap(this);
        }
    }

    public override void OnLongTap()
    {
        // sellCardModel keeps its last entry after the slot empties, so canTap is what blocks
        // details for an empty slot.
        if (!canTap || sellCardModel == null)
        {
            return;
        }
        CardDetailAction.OpenCardDetail(sellCardModel.GetCardModel(), null, false);
    }

    public void SetDataController(CardSellDataController controller)
    {
        this.dataController = controller;
        dataController.SellCardChangeStream.Subscribe((List<SellCardModel> sellCardList) =>{
            // A sellCardIndex no greater than Count means index minus one is a valid position for
            // any index of 1 or more.
            if (sellCardIndex <= sellCardList.Count)
            {
                this.SetSellCardModel(sellCardList[sellCardIndex - 1]);
            }
            else
            {
                cardObject.SetActive(false);
                emptyFrame.SetActive(true);

                canTap = false;
            }
        });
    }

    public void SetSellCardModel(SellCardModel sellCard)
    {
        cardObject.SetActive(true);
        emptyFrame.SetActive(false);

        canTap = true;
        
        this.sellCardModel = sellCard;

        CardModel card = this.sellCardModel.GetCardModel();

        // Mode 2 is the branch that ChangeModeType overrides below.
        SetCard(card, 2);
    }

    public override void ChangeModeType(int type)
    {    
        if (type == 2)
        {
            // TakeUntilDisable drops the load if the slot is disabled first, so a late sprite does
            // not land on a hidden slot.
            AssetBundleHelper.Card.LoadThumbSmallAsObservable(cardModel)
            .TakeUntilDisable(this)
            .Subscribe((Sprite sprite) => {
                this.cardImage.sprite = sprite;
            });

            // The cost sprite is chosen by card Level and then hidden.
            costImage.sprite = costSprite[this.cardModel.ModelData.Level];
            costImage.gameObject.SetActive(false);

			this.powerText.gameObject.SetActive(false);
			this.otherText.gameObject.SetActive(true);

			// Shows the number of copies queued for sale, for example "×2".
			this.otherText.text = string.Format("×{0}", sellCardModel.ModelData.Num); 
		}
        else
        {
            base.ChangeModeType(type);
        }


    }
}
