/*
 * Keeps two card lists, the player's cards and the cards put into a sell area, and moves single
 * cards between them by card id. After each move it publishes fresh copies of both lists through
 * reactive properties. It also holds the selected card id, a sell-area-full flag that other code
 * sets, and a reset signal, and it opens a card detail popup. SetUserCardList must run before
 * AddSellCard or RemoveSellCard, because userCardList stays null until then.
 */
using System.Linq;
using LANLEDOR.List;
using Revolve.Models;
using System.Collections.Generic;
using UniRx;
using System;

public class CardSellController : UnityEngine.MonoBehaviour
{
	[UnityEngine.SerializeField]
	private UnityEngine.GameObject cardDetailObject;

	/// <summary>
	/// Stays null until SetUserCardList runs. UserCardList returns this live list, not a copy.
	/// </summary>
	private List<Revolve.Models.CardModel> userCardList;
	public List<Revolve.Models.CardModel> UserCardList
	{
		get { return userCardList; }
	}

	private List<Revolve.Models.CardModel> sellAreaCardList = new List<Revolve.Models.CardModel>();
	public List<Revolve.Models.CardModel> SellAreaCardList
	{
		get { return sellAreaCardList; }
    }

	private ReactiveProperty<List<Revolve.Models.CardModel>> userCardListStream = new ReactiveProperty<List<Revolve.Models.CardModel>>();
	public ReadOnlyReactiveProperty<List<Revolve.Models.CardModel>> UserCardListStream
	{
		// Each access builds a new read-only wrapper over the same reactive property.
		get { return userCardListStream.ToReadOnlyReactiveProperty(); }
	}

	private ReactiveProperty<List<Revolve.Models.CardModel>> sellAreaCardListStream = new ReactiveProperty<List<Revolve.Models.CardModel>>();
	public ReadOnlyReactiveProperty<List<Revolve.Models.CardModel>> SellAreaCardListStream
	{
		get { return sellAreaCardListStream.ToReadOnlyReactiveProperty(); }
	}

	private Subject<bool> resetStream = new Subject<bool>();
	public IObservable<bool> ResetStream
	{
		get { return resetStream.AsObservable(); }
	}

	/// <summary>
	/// Kept apart from the stream so that SetUserCardList can publish the last chosen id again
	/// after the lists are rebuilt.
	/// </summary>
	private int selectCardId;

	private ReactiveProperty<int> selectCardIdStream = new ReactiveProperty<int>();
	public ReadOnlyReactiveProperty<int> SelectCardIdStream
	{
		get { return selectCardIdStream.ToReadOnlyReactiveProperty(); }
	}
    
	/// <summary>
	/// Only SetIsBuyAreaMax writes this; nothing in this class reads it.
	/// </summary>
	private bool isBuyAreaMax;
	public bool IsBuyAreaMax
	{
		get { return isBuyAreaMax; }
    }

	public void SetIsBuyAreaMax(bool isBuyMax)
    {
		isBuyAreaMax = isBuyMax;
    }

    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void SetUserCardList(List<CardModel> CardList)
    {
		// The incoming list is copied, so later moves never change the caller's list. Every card
		// starts back in the user list because the sell area is cleared. For example, three cards
		// in gives a user list of 3 and an empty sell area.
		userCardList = new List<CardModel>(CardList);
		sellAreaCardList.Clear();

		NoticeListStream();

		// An empty card list leaves the selected id unpublished.
		if (0 < CardList.Count)
		{
			selectCardIdStream.Value = selectCardId;
		}
    }

	public void NoticeReset()
    {
		resetStream.OnNext(true);
    }

	public void AddSellCard(CardModel card)
    {
		// Cards match by CardId, not by reference. If several entries share an id, only the first
		// one moves. An unknown id returns without any notification.
		CardModel targetCard = userCardList.FirstOrDefault((CardModel userCard) => { return card.ModelData.CardId == userCard.ModelData.CardId; });

		if (targetCard == null)
		{
			return;
		}

		userCardList.Remove(targetCard);

		sellAreaCardList.Add(targetCard);

		NoticeListStream();
	}

	public void RemoveSellCard(CardModel card)
	{
		// Mirror of AddSellCard: the first sell-area entry with the same CardId goes back to the
		// user list.
		CardModel sellCard = sellAreaCardList.FirstOrDefault((CardModel sellAreaCard) => { return card.ModelData.CardId == sellAreaCard.ModelData.CardId; });

		if (sellCard == null)
		{
			return;
		}

		sellAreaCardList.Remove(sellCard);

		userCardList.Add(sellCard);

		NoticeListStream();
	}

	private void NoticeListStream()
	{
		// Fresh copies are published on every change, so each notification carries a new list
		// reference and subscribers never hold the internal lists.
		userCardListStream.Value = new List<CardModel>(userCardList);
		sellAreaCardListStream.Value = new List<CardModel>(sellAreaCardList);
	}

	public void SetSelectCardId(int cardId)
    {
		selectCardId = cardId;
		selectCardIdStream.Value = cardId;
	}

	public void OnDispCardDetail(CardModel model)
	{
		// The popup object is activated first, and it must carry a CardDetailPopupController.
		cardDetailObject.SetActive(true);
		cardDetailObject.GetComponent<CardDetailPopupController>().SetCardModel(model);
	}
}
