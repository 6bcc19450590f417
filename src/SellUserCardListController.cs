/*
 * Takes the first non-null player card list from CardSellController, puts it into the inherited
 * cardList and reloads the list. IdList is emptied at each reload. SetData hands each
 * CardSellUserAreaCard the same controller.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using Revolve.Models;
using UniRx;

public class SellUserCardListController : CardIconListControlller
{
    [SerializeField]
    private CardSellController cardSellController;

    private List<int> IdList = new List<int>();
    
	override protected void ReloadInit()
    {
        this.IdList.Clear();
    }

    void Start()
    {
        // Take(1) means lists published later, after cards move to or from the sell area, cause no
        // reload here.
        this.cardSellController.UserCardListStream
            .Where(x => x != null)
            .Take(1)
            .Subscribe((List<CardModel> userCardList) => {

                cardList = userCardList;
                ReloadList();
        });
    }

    protected override GameObject CreatePrefab(int index)
    {
        return null;
    }

    protected override void SetData(GameObject obj, int index)
    {
        CardSellUserAreaCard cardSellUserAreaCard = obj.GetComponent<CardSellUserAreaCard>();

        var card = cardList[index];

        cardSellUserAreaCard.SetCardSellController(cardSellController);
    }
}
