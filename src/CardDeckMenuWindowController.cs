/*
 * Loads the deck menu before the window is shown. preProcessing caches the
 * CardDeckMenuDataController from the parent and gives it the container's deck list.
 * isPreProcessing returns true until that controller reports IsComplete. onWindowOpen sets the
 * deck list again on the cached controller.
 */
using UnityEngine;
using UnityEngine.UI;
using LANLEDOR.TransitionSystem;
using Revolve.DataContainer;
using Revolve.Models;
using Revolve.Utility.MonoBehaviour;

public class CardDeckMenuWindowController
	: WindowControllerAbstract
{
	private CardDeckMenuDataController deckMenuController;
	private bool isComplete = false;

	public override void preProcessing ()
	{
		deckMenuController = parent.GetComponent<CardDeckMenuDataController> ();
		var deckList = SingletonMonoBehaviour<OutGameDataContainer>.Instance.DeckList;
		deckMenuController.SetDeckList (deckList);
	}

	public override bool isPreProcessing ()
	{
		// A null controller counts as not complete, so preprocessing keeps reporting true.
		isComplete = null != deckMenuController && deckMenuController.IsComplete;
		return ! isComplete;
	}

	public override void onWindowCreate ()
	{
		Debug.Log ("CardDeckMenuWindowController onWindowCreate");
	}

	public override void onWindowDestroy ()
	{
		Debug.Log ("CardDeckMenuWindowController onWindowDestroy");
	}
	
	/// <summary>
	/// Relies on preProcessing having run first; before that, deckMenuController is still null.
	/// </summary>
	public override void onWindowOpen ()
	{
		var deckList = SingletonMonoBehaviour<OutGameDataContainer>.Instance.DeckList;

		deckMenuController.SetDeckList (deckList);
	}
	
	public override void onWindowClose ()
	{
		Debug.Log ("CardDeckMenuWindowController onWindowClose");
	}
	
	public override void onUpdate ()
	{
		//毎フレーム更新するなら
	}
}
