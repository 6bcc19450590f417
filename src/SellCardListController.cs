/*
 * Places a card into the first empty CardSellAreaCard child and reports through SetIsBuyAreaMax
 * whether every slot was full. All slots are cleared when the controller sends its reset signal.
 * The children are collected once in Start, so SetSellModel needs Start to have run.
 */
using UnityEngine;
using Revolve.Models;
using UniRx;

public class SellCardListController : MonoBehaviour
{
    [SerializeField]
    private CardSellController cardSellController;

    private CardSellAreaCard[] sellCards;

    void Start()
    {
        sellCards = this.GetComponentsInChildren<CardSellAreaCard>();

        foreach (CardSellAreaCard sellCard in sellCards)
        {
            sellCard.SetCardSellController(cardSellController);
            sellCard.SetCardData(null, 0);
        }

        cardSellController.ResetStream.Subscribe((bool _) => { 
                
            Reset();
          
        });
    }

    public void SetSellModel(CardModel card)
    {
        // Slots are scanned in GetComponentsInChildren order. The flag becomes false when a slot
        // is found and true when none is empty.
        foreach (CardSellAreaCard sellCard in sellCards)
        {
            if (sellCard.IsEmpty)
            {
                sellCard.SetCardData(card, 0);

                sellCard.OnSelect();

                cardSellController.SetIsBuyAreaMax(false);

                return;
            }
        }

        cardSellController.SetIsBuyAreaMax(true);
    }

    public void Reset()
    {
        foreach (CardSellAreaCard sellCard in sellCards)
        {
            // Each slot is marked empty and its data is cleared, so SetSellModel can reuse it.
            sellCard.SetEmpty(true);
            sellCard.SetCardData(null, 0);
        }
    }
}
