/*
 * Holds the player's card collection and the card list of the deck being edited, and passes each
 * to its list controller for display. OnDeckReset empties every slot, refreshes the deck view and
 * publishes the list on DeckChangeStream. OnDeckEnter refuses to save while any slot is empty;
 * otherwise it writes the list into the deck, replaces the matching deck in the shared
 * OutGameDataContainer list and closes the parent window. SetEditDeck must run before reset or
 * enter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Revolve.Scripts.Utility.Prefab;
using Revolve.Models;
using Revolve.Utility.MonoBehaviour;
using Revolve.DataContainer;
using LANLEDOR.TransitionSystem;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class DeckEditManager : MonoBehaviour
{
	[SerializeField] private GameObject cardDetailObject;
	[SerializeField] private CardIconListControlller userCardListController;
	[SerializeField] private DeckAreaCardListController deckCardListController;
	[SerializeField] private GameObject ParentWindow;

	private List<CardModel> userCardList = null;
	private List<CardModel> deckCardList = null;
	private DeckModel currnetEditDeck = null;
	/// <summary>
	/// Subscribers are only notified by OnDeckReset. Outside code sees it through DeckChangeStream
	/// as an observable.
	/// </summary>
	private UniRx.Subject<List<CardModel>> deckChangeStream = new UniRx.Subject<List<CardModel>>();


	/// <summary>カード一覧</summary>
	public List<CardModel> UserCardList
	{
		get{ return userCardList; }
	}

	/// <summary>デッキのカードリスト</summary>
	public List<CardModel> DeckCardList
	{
		get { return deckCardList; }
	}

	/// <summary>カードリスト変更通知ストリーム</summary>
	public System.IObservable<List<CardModel>> DeckChangeStream
	{
		get{ return deckChangeStream.AsObservable(); }
	}


	public void SetUserCardList(List<CardModel> userCardList)
	{
		this.userCardList = userCardList;
		this.userCardListController.SetCardList(this.userCardList);


	}


	public void SetEditDeck(DeckModel deck)
	{
		this.currnetEditDeck = deck;
		this.deckCardList = deck.ToCardList();
		this.deckCardListController.SetCardList(this.deckCardList);
	}


	public void OnDeckReset()
	{
		for (var i = 0; i < deckCardList.Count; i++)
		{
			// Slots are set to null instead of removed, so the list keeps its length and slot
			// positions.
			deckCardList[i] = null;
		}
		deckCardListController.SetCardList(deckCardList);

		deckChangeStream.OnNext(deckCardList);
	}

	public void OnDeckEnter()
	{
		// A deck with even one empty slot, for example right after OnDeckReset, is not saved, and
		// the window stays open.
		if (deckCardList.Contains(null))
		{
			return;
		}
		currnetEditDeck.SetCardList(deckCardList);
		List<DeckModel> changedDeckList = OutGameDataContainer.Instance.DeckList;
		// Every entry with the edited deck's ID is replaced. If none matches, the list is written
		// back unchanged.
		for (int i = 0; i < changedDeckList.Count; i++)
		{
			if (changedDeckList[i].ModelData.DeckId == currnetEditDeck.ModelData.DeckId)
			{
				changedDeckList[i] = currnetEditDeck;
			}
		}
		OutGameDataContainer.Instance.SetDeckList(changedDeckList);
		Window window = ParentWindow.GetComponent<Window>();
		window.closeWindow();
	}

	public void OnDispCardDetail(CardModel model)
	{
		// The popup is made active before it receives the card model.
		cardDetailObject.SetActive (true);
		CardDetailPopupController ctr = cardDetailObject.GetComponent<CardDetailPopupController> ();
		ctr.SetCardModel(model);
	}
}
