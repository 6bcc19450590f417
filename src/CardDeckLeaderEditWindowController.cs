/*
 * Opens the deck leader editor for the deck named by the transition argument "deck_id", or deck 1
 * when none is given. That deck, taken from the container's list, goes to the
 * CardDeckLeaderEditDataController on the parent.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using LANLEDOR.TransitionSystem;
using Revolve.DataContainer;
using Revolve.Models;
using Revolve.Utility.MonoBehaviour;

public class CardDeckLeaderEditWindowController
	: WindowControllerAbstract
{

	public override void onWindowCreate ()
	{
		Debug.Log ("CardDeckLeaderEditWindowController onWindowCreate");
	}

	public override void onWindowDestroy ()
	{
		Debug.Log ("CardDeckLeaderEditWindowController onWindowDestroy");
	}
	
	public override void onWindowOpen ()
	{
		var id = TransitionSystem.GetArgement ("deck_id");
		id = id ?? 1;
		var editDeckId = (int)id;

		var deckList = SingletonMonoBehaviour<OutGameDataContainer>.Instance.DeckList;

		var deckEditController = parent.GetComponent<CardDeckLeaderEditDataController> ();

		// The deck comes from the container's list without ModelListCopy. It is null when no deck
		// matches the id.
		var editDeck = deckList.FirstOrDefault (currentDeck => currentDeck.ModelData.DeckId == editDeckId);

		deckEditController.Open (editDeck);
	}
	
	public override void onWindowClose ()
	{
		Debug.Log ("CardDeckLeaderEditWindowController onWindowClose");
	}
	
	public override void onUpdate ()
	{
		//毎フレーム更新するなら
	}
}
