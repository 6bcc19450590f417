/*
 * Drives the battle deck selection window through its lifecycle hooks. Opening the window reads
 * the deck list from the OutGameDataContainer singleton, copies it, and passes the copy to the
 * CardDeckMenuDataController on the parent object. The other hooks only log or do nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using LANLEDOR.TransitionSystem;
using Revolve.DataContainer;
using Revolve.Models;
using Revolve.Utility.MonoBehaviour;

public abstract class GameWindowAbstract
	: WindowControllerAbstract
{

}

public class BattleDeckSelectWindowController
	: WindowControllerAbstract
{
	public override void onWindowCreate ()
	{
		Debug.Log ("BattleDeckSelectWindowController onWindowCreate");
	}

	public override void onWindowDestroy ()
	{
		Debug.Log ("BattleDeckSelectWindowController onWindowDestroy");
	}
	
	public override void onWindowOpen ()
	{
		var deckList = SingletonMonoBehaviour<OutGameDataContainer>.Instance.DeckList;
		//変更に備えてコピー
		deckList = ModelsUtility.ModelListCopy<DeckModel, Revolve.ModelData.DeckModelData> (deckList);
		
		// If the parent has no CardDeckMenuDataController, GetComponent returns null and
		// SetDeckList throws.
		var deckMenuController = parent.GetComponent<CardDeckMenuDataController> ();
		deckMenuController.SetDeckList (deckList);
	}
	
	public override void onWindowClose ()
	{
		Debug.Log ("BattleDeckSelectWindowController onWindowClose");
	}
	
	public override void onUpdate ()
	{
		//毎フレーム更新するなら
	}

}
