/*
 * Feeds a list of decks to a slide view through two callbacks: one picks the deck prefab for an
 * index, the other fills a spawned view with that deck's cards. Index, start-end state and moves
 * are passed straight through to the slide view.
 */
using System;
using System.Collections.Generic;
using Revolve.Models;
using UnityEngine;
using UnityEngine.UI;

public class CardDeckMenuSlide : MonoBehaviour
{
	[SerializeField] private LANLEDOR.SlideView.SlideView slideView;

	[SerializeField] private GameObject deckPrefab;

	private List<DeckModel> deckList;

	private void OnEnable()
	{
	}

	private void OnDisable()
	{
		deckList = null;
	}

	private void Update()
	{
	}

	public void SetDeckList(List<DeckModel> deckList)
	{
		this.deckList = deckList;
		// Indexes outside 0..Count-1 get no prefab; with 3 decks, i = -1 or i = 3 returns null.
		slideView.GetViewPrefab = i =>
		{
			if (deckList == null)
			{
				return null;
			}
			if (0 <= i && i < deckList.Count)
			{
				return deckPrefab;
			}
			return null;
		};
		slideView.SetViewObject = (i, gameObject) =>
		{
			if (deckList == null)
			{
				return;
			}
			if (0 <= i && i < deckList.Count)
			{
				Debug.Log(deckList[i]);
				// Cards are passed unsorted, along with the leader card's id.
				gameObject.GetComponent<CardDeckMenuList>().SetCardList(deckList[i].ToCardList(CardModel.SortOption.eNone), deckList[i].GetLeaderCard().ModelData.CardId);
			}
		};
		if (slideView.CenterObject != null)
		{
			// Redraws the current index only once a center view exists.
			slideView.ReloadView(GetIndex(), slideView.CenterObject);
		}
	}

	public int GetIndex()
	{
		return slideView.DisplayIndex;
	}

	public bool IsStartEnd()
	{
		return slideView.IsStartEnd;
	}

	public void MoveSlide(int index, LANLEDOR.SlideView.SlideView.DelegateOnEvent OnMoveEnd)
	{
		slideView.OnEndSkip = OnMoveEnd;
		slideView.SlideIndex(index);
	}
}
