/*
 * Feeds a tile list with a single item prefab path for each card index, holding only a reference
 * to the card list it is given.
 */
using System.Collections.Generic;
using Revolve.Models;
using LANLEDOR.List;
using UnityEngine;
using Object = System.Object;


public class DeckEditCardBox : MonoBehaviour {
	[SerializeField] private TileListLight tileList;

	private List<CardModel> cardList;
	[SerializeField] private CardDeckEditDataController deckEditController;


	private void Awake() {
		tileList.GetListItemName = index => {
			// Returns null, so no tile, until a list is set or for indices outside it.
			if (cardList == null) return null;
			if (0 <= index && index < cardList.Count) {
				return "DeckEdit/DeckEditUserCard/DeckEditUserCard";
			}

			return null;
		};

		// Tiles get no per-item setup or data here.
		tileList.ListItemInitialize = (i, o) => { };
		tileList.ListItemInjection = (index, o) => { };
	}

	public void SetCardList(List<CardModel> cardList) {
		this.cardList = cardList;
	}
}
