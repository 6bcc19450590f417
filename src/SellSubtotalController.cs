/*
 * Shows "合計：" followed by 100 for each card in the sell area, recomputed from each list that
 * CardSellController publishes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Revolve.Models;
using UniRx;

public class SellSubtotalController : MonoBehaviour
{
    private const string prefixSubtotle = "合計：";

    [SerializeField]
    private CardSellController cardSellController;

    [SerializeField]
    private Text subtotalText;    
    
    void Start()
    {
        cardSellController.SellAreaCardListStream.Subscribe((List<Revolve.Models.CardModel> buyCardList) =>
        {
            // Three cards in the sell area give 300.
            int subtotal = buyCardList.Count * 100;

            subtotalText.text = prefixSubtotle + subtotal.ToString();
        });
    }

    void Update()
    {
        
    }
}
