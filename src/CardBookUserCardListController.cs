/*
 * Fills a card icon list with card book items. Each item gets its card and a reference back to
 * this controller, which also holds the player's owned cards and shows the detail popup.
 */
using System.Collections.Generic;
using System.Linq;
using Revolve.Models;
using UnityEngine;
using UniRx;

public class CardBookUserCardListController : CardIconListControlller
{
    [SerializeField]
    private GameObject cardDetailObject;

    private List<UserCardModel> userCardList;
    public List<UserCardModel> UserCardList => userCardList;

    private void Start()
    {
        // Reloads only once, the first time the inherited cardList becomes non-null. Later changes
        // to cardList do not trigger this.
        this.ObserveEveryValueChanged(_ => cardList)
            .Where(x => x != null)
            .Take(1)
            .Subscribe(userCardList =>
        {
            this.cardList = userCardList;
            this.ReloadList();
        });
    }

    protected override void SetData(GameObject obj, int index)
    {
        var item = obj.GetComponent<CardBookUserCard>();
        var card = cardList[index];
        item.SetCardData(card);
        item.SetCardBookController(this);
    }

    public void OnDispCardDetail(CardModel model)
    {
        // The popup is activated before its model is set.
        cardDetailObject.SetActive(true);
        cardDetailObject.GetComponent<CardDetailPopupController>().SetCardModel(model);
    }

    public void SetUserCardList(List<UserCardModel> userCardList)
    {
        this.userCardList = userCardList;
    }
}
