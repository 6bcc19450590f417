/*
 * When the window opens, it reads the user's cards and decks from the OutGameDataContainer
 * singleton, keeps only cards whose sell group price is above zero, and hands both lists to the
 * CardSellDataController on the parent object. The other lifecycle hooks only write log messages
 * or do nothing.
 */
using System.Linq;
using Revolve.DataContainer;
using Revolve.Models;
using Revolve.Utility.MonoBehaviour;
using LANLEDOR.TransitionSystem;
using UnityEngine;

// 所有カード売却画面
public class CardSellWindowController : WindowControllerAbstract
{
    #region Implementation of WindowControllerAbstract

    public override void onWindowCreate()
    {
        Debug.Log($"{nameof(CardSellWindowController)} onWindowCreate");
    }

    public override void onWindowDestroy()
    {
        Debug.Log($"{nameof(CardSellWindowController)} onWindowDestroy");
    }

    public override void onWindowOpen()
    {
        var outGameDataContainer = SingletonMonoBehaviour<OutGameDataContainer>.Instance;

        var cardList = outGameDataContainer.UserCardList;
        // A card whose sell group price is 0 or below is left out, so a price of 0 drops the card
        // and a price of 1 keeps it.
        var cardList2 = cardList.Where(x => x.GetMaster().GetSellGroupModel().ModelData.Price > 0).ToList();
        var cardSellDataController = parent.GetComponent<CardSellDataController>();
        cardSellDataController.SetDeckList(outGameDataContainer.DeckList);
        cardSellDataController.SetUserCardList(cardList2);
    }

    public override void onWindowClose()
    {
        Debug.Log($"{nameof(CardSellWindowController)} onWindowClose");
    }

    public override void onUpdate()
    {
    }

    #endregion
}
