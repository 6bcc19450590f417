/*
 * Prepares the deck edit window and guards its closing. On open it reads the deck id from the
 * transition argument "deck_id", defaulting to 1, and finds that deck in a copy of the container's
 * deck list. It passes that deck and the sorted user card list to the CardDeckEditDataController
 * on the parent. CanClose allows closing at once unless that controller is dirty. In that case it
 * opens a discard dialog once and returns eWait until a button sets eClose or eCansel.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;
using LANLEDOR.TransitionSystem;
using Revolve.DataContainer;
using Revolve.Models;
using Revolve.Utility.MonoBehaviour;

public class CardDeckEditWindowController
	: WindowControllerAbstract
{
	private int		editDeckId;
	private List<DeckModel> deckList;
	/// <summary>
	/// Set while the discard dialog is open, so that repeated CanClose calls do not open a second
	/// one.
	/// </summary>
	private bool isWait = false;

	private TransitionSystem.CloseState state = TransitionSystem.CloseState.eWait;

	public override void onWindowCreate ()
	{
		Debug.Log ("CardDeckEditWindowController onWindowCreate");
	}
	
	public override void onWindowDestroy ()
	{
		Debug.Log ("CardDeckEditWindowController onWindowDestroy");
	}
	
	public override void onWindowOpen ()
	{
		// Clears the dialog flags so a reopened window does not carry an answer from an earlier
		// close attempt.
		state = TransitionSystem.CloseState.eWait;
		isWait = false;
		var id = TransitionSystem.GetArgement ("deck_id");
		id = id ?? 1;
		editDeckId = (int)id;
		
		deckList = SingletonMonoBehaviour<OutGameDataContainer>.Instance.DeckList;
		deckList = ModelsUtility.ModelListCopy<DeckModel, Revolve.ModelData.DeckModelData> (deckList);
		
		// FirstOrDefault gives null when no deck has this id, and that null is passed on to
		// SetEditDeck.
		var editDeck = deckList.FirstOrDefault (currentDeck => currentDeck.ModelData.DeckId == editDeckId);
		
		var userCardList = SingletonMonoBehaviour<OutGameDataContainer>.Instance.UserCardList;
		userCardList = UserCardModel.Sort (userCardList, CardModel.SortOption.eNone);
		var deckEditController = parent.GetComponent<CardDeckEditDataController> ();
		deckEditController.SetEditDeck (editDeck);
		deckEditController.SetUserCardList (userCardList);
	}
	
	public override void onWindowClose ()
	{
		Debug.Log ("CardDeckEditWindowController onWindowClose");
	}
	
	public override void onUpdate ()
	{
		//毎フレーム更新するなら
	}

	public override TransitionSystem.CloseState CanClose ()
	{
		var deckEditDataController = parent.GetComponent<CardDeckEditDataController> ();
		if (null != deckEditDataController && deckEditDataController.IsDirty)
		{
			if (!isWait)
			{
				isWait = true;
				TransitionSystem.openDialog(
					"Dialog/TwoButtonDialog",
					R_M.Msg("2_1_2_4", "デッキの変更を破棄しますか？")
					,true
					);
				TransitionSystem.bindDialogPositiveButton(
					() =>
					{
						deckEditDataController.IsDirty = false;
						state = TransitionSystem.CloseState.eClose;
					}
					,true
					);
				TransitionSystem.bindDialogNegativeButton(
					() =>
					{
						state = TransitionSystem.CloseState.eCansel;
					}
					,true
					);
			}
			// A cancel is reported only once. State and isWait are then reset, so the next
			// CanClose call while still dirty asks again.
			if (state == TransitionSystem.CloseState.eCansel)
			{
				state = TransitionSystem.CloseState.eWait;
				isWait = false;
				return TransitionSystem.CloseState.eCansel;
			}
			return state;
		}
		return TransitionSystem.CloseState.eClose;
	}

}
