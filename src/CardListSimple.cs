/*
 * Feeds card models into a TileListLight. Awake installs callbacks that name each item's prefab
 * and pass each card to its CardIconSimple, while SetCardList swaps in the list those callbacks
 * read.
 */
using UnityEngine;
using LANLEDOR.List;
using System.Collections.Generic;
using System;
using Revolve.Models;

public class CardListSimple : MonoBehaviour {
	[SerializeField]
	private TileListLight cardTileList;

	private List<CardModel> userCardList;
	public List<CardModel> UserCardList {
		get { return userCardList; }
	}

	void Awake(){
		// With no list yet, or an index outside it, the item name is null.
		cardTileList.GetListItemName     = (index) => {
			if (userCardList == null)
				return null;
			if (0 <= index && index < userCardList.Count)
				return "card/CardIconSimple";
			return null;
		};
		cardTileList.ListItemInitialize  = (i, gameObject) => {
		};
		cardTileList.ListItemInjection   = (index, gameObject) => {
			if (userCardList == null)
				return;
			if (0 <= index && index < userCardList.Count) {
				var component = gameObject.GetComponent<CardIconSimple> ();
				component.SetCard (userCardList [index], 0);
			}
		};
	}

	/// <summary>
	/// Only stores the reference; nothing here tells the tile list to rebuild.
	/// </summary>
	public void SetCardList(List<CardModel> cardList){
		userCardList = cardList;
	}
}
