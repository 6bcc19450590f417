/*
 * On open, it takes the user's cards from the OutGameDataContainer singleton, keeps those whose
 * sell group ToCraftPoint is above zero, and passes them with the deck list to the
 * CardSellDataController on the parent object, the same controller type the sell window fills. The
 * other lifecycle hooks only log or do nothing.
 */
using System.Linq;
using Revolve.DataContainer;
using Revolve.Models;
using Revolve.Utility.MonoBehaviour;
using LANLEDOR.TransitionSystem;
using UnityEngine;

// 所有カード開花の欠片変換
public class CardToCraftPointWindowController : WindowControllerAbstract
{
    #region Implementation of WindowControllerAbstract

    public override void onWindowCreate()
    {
        Debug.Log($"{nameof(CardToCraftPointWindowController)} onWindowCreate");
    }

    public override void onWindowDestroy()
    {
        Debug.Log($"{nameof(CardToCraftPointWindowController)} onWindowDestroy");
    }

    public override void onWindowOpen()
    {
        var outGameDataContainer = SingletonMonoBehaviour<OutGameDataContainer>.Instance;

        var cardList = outGameDataContainer.UserCardList;
        // The filter reads ToCraftPoint rather than Price, so a card with 0 craft points is
        // dropped even when it has a sale price.
        var cardList2 = cardList.Where(x => x.GetMaster().GetSellGroupModel().ModelData.ToCraftPoint > 0).ToList();
        var cardSellDataController = parent.GetComponent<CardSellDataController>();
        cardSellDataController.SetDeckList(outGameDataContainer.DeckList);
        cardSellDataController.SetUserCardList(cardList2);
    }

    public override void onWindowClose()
    {
        Debug.Log($"{nameof(CardToCraftPointWindowController)} onWindowClose");
    }

    public override void onUpdate()
    {
    }

    #endregion
}
