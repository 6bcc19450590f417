/*
 * A player card tile on the sell screen. It forwards taps to CardSellDataController and toggles
 * its select frame. On every sell change it sets its frames again: a check frame when the card is
 * queued, a deck frame when a deck uses it, and a gray-out when nothing is left to sell. In mode 2
 * it also shows the remaining count.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using LANLEDOR.TransitionSystem;
using Revolve.Models;
using Revolve.Utility.Resource;
using UniRx;
using Revolve.Utility;
using UnityEngine.UI;

public class SellUserCard : UserCardIconSimple
{
    [SerializeField]
    protected GameObject selectFrame;

    [SerializeField]
    protected GameObject grayOutFrame;

    [SerializeField]
    private GameObject checkFrame;

    [SerializeField]
    private GameObject cardInDeckFrame;

    protected bool isSelect;
    public bool IsSelect
    {
        get { return isSelect; }
    }

    protected CardSellDataController dataController;

    /// <summary>
    /// UpdateState sets this. It stays true for deck-blocked cards so the controller can explain
    /// the block.
    /// </summary>
    protected bool canTap = true;

    void Start()
    {
        base.Start();

        selectFrame.SetActive(false);
        grayOutFrame.SetActive(false);
        checkFrame.SetActive(false);
        cardInDeckFrame.SetActive(false);
    }

    public override void OnTap()
    {
        if (canTap)
        {
            dataController.OnSellUserCardTap(this);
        }
    }
    
    public virtual void OnSelect()
    {
        isSelect = true;
        selectFrame.SetActive(true);
    }

    public virtual void OnUnSelect()
    {
        isSelect = false;
        selectFrame.SetActive(false);
    }

    public override void OnLongTap()
    {
        base.OnLongTap();
    }
    
    public void SetDataController(CardSellDataController controller)
    {
        dataController = controller;

        dataController.SellCardChangeStream.Subscribe((List<SellCardModel> sellCardList) =>
        {
            this.UpdateState(sellCardList);            
        });

        // Applies the current list at once, because the Subject stream sends only later changes.
        this.UpdateState(dataController.SellCardList);
    }

    private void UpdateState(List<SellCardModel> sellCardList)
    {
        SellCardModel sellCard = sellCardList.FirstOrDefault((SellCardModel x) => { return x.ModelData.CardId == userCard.ModelData.CardId; });

        int sellNum = 0;
        if (sellCard != null)
        {
            sellNum = sellCard.ModelData.Num;
            this.OnVisibleCheckFrame();
        }
        else
        {
            this.OnInVisibleCheckFrame();
        }

        if (cardModeType == 2)
        {
            // Shows the owned count minus the queued count. With 5 owned and 2 queued, it shows
            // "×3".
            otherText.text = otherText.text = string.Format("×{0}", userCard.ModelData.Num - sellNum);;
        }
        
        if (dataController.UseDeckCard.ContainsKey(userCard.ModelData.CardId))
        {
            this.cardInDeckFrame.SetActive(true);

            int deckNum = dataController.UseDeckCard[userCard.ModelData.CardId];

            // Deck-blocked cards are grayed but still tappable, so a tap reaches the controller's
            // deck dialog. For example, with 3 owned, 2 in a deck and 1 queued, the tile is grayed
            // and can still be tapped.
            if (userCard.ModelData.Num <= sellNum + deckNum)
            {
                grayOutFrame.SetActive(true);
                canTap = true;
                return;
            }
        }
        else
        {
            this.cardInDeckFrame.SetActive(false);
        }

        // Cards used in no deck gray out and stop taking taps once every copy is queued.
        if (userCard.ModelData.Num <= sellNum)
        {
            grayOutFrame.SetActive(true);
            canTap = false;
        }
        else
        {
            grayOutFrame.SetActive(false);
            canTap = true;
        }
    }

    public void OnCardInDeck()
    {
        cardInDeckFrame.SetActive(true);
    }

    public void OnNotCardInDeck()
    {
        cardInDeckFrame.SetActive(false);
    }

    public void OnVisibleCheckFrame()
    {
        checkFrame.SetActive(true);
    }

    public void OnInVisibleCheckFrame()
    {
        checkFrame.SetActive(false);
    }
}
