/*
 * Lifecycle hooks for the card menu window: create, destroy and close only write log messages, and
 * opening reads the card data from the shared out-game container.
 */
using Rev = Revolve.DataContainer.OutGameDataContainer;
using UnityEngine;
using LANLEDOR.TransitionSystem;
using Revolve;
using UniRx;

public class CardMenuWindowController : WindowControllerAbstract
{

    public override void onWindowCreate()
    {
        Debug.Log("CardMenuWindowController onWindowCreate");
    }

    public override void onWindowDestroy()
    {
        Debug.Log("CardMenuWindowController onWindowDestroy");
    }

    public override void onWindowOpen()
    {
        // Both lists come from the same OutGameDataContainer singleton instance and are read again
        // each time the window opens.
        var userCardList = Revolve.Utility.MonoBehaviour.SingletonMonoBehaviour<Revolve.DataContainer.OutGameDataContainer>.Instance.UserCardList;
        var deck = Revolve.Utility.MonoBehaviour.SingletonMonoBehaviour<Revolve.DataContainer.OutGameDataContainer>.Instance.DeckList;
    }

    public override void onWindowClose()
    {
        Debug.Log("CardMenuWindowController onWindowClose");
    }

    public override void onUpdate()
    {
    }
}
