/*
 * Fills the right-hand tile list of the deck screen with one DeckListCard per card. Tile objects
 * are pooled across calls, and the leader mark is placed on the first card whose ID matches
 * leaderCardId.
 */
using UnityEngine;
using UnityEngine.UI;
using LANLEDOR.List;
using LANLEDOR.TransitionSystem;

using System.Collections.Generic;
using Revolve.Models;

/// <summary>
/// デッキ一覧画面にある画面右側の一覧
/// </summary>
public class CardDeckMenuList : MonoBehaviour
{

	[SerializeField] private TileList tileList;
	private GameObject cardPrefab;
	private List<GameObject> objectPool = new List<GameObject>();

	void Start ()
	{
	}

	void OnEnable ()
	{
	}

	/// <summary>
	/// カードリストをセットする
	/// </summary>
	/// <param name="cardList">リスト.</param>
	public void SetCardList (List<CardModel> cardList, string leaderCardId = "")
	{
		// The prefab is loaded on the first call only.
		if (this.cardPrefab == null) {
			this.cardPrefab = TransitionSystemLoader.load<GameObject> ("Card/Deck/DeckListCard");
		}
		var isLeaderEntry = false;
		for (int i = 0; i < cardList.Count; i++) {
			GameObject obj;
			// Tiles are pooled and reused across calls; the pool only grows, and tiles beyond
			// the current list are hidden.
			if (this.objectPool.Count <= i) {
				obj = Object.Instantiate (this.cardPrefab);
				tileList.AddItem (obj);
				this.objectPool.Add (obj);
			} else {
				obj = this.objectPool [i];
				obj.SetActive (true);
			}

			var card = obj.GetComponent<DeckListCard> ();
			card.SetCard (cardList [i]);
			card.SetLeader (false);
			// Only the first matching copy is marked as leader. The default empty leaderCardId
			// marks no card.
			if (!isLeaderEntry && !string.IsNullOrEmpty (leaderCardId) && cardList [i].ModelData.CardId == leaderCardId) {
				card.SetLeader (true);
				isLeaderEntry = true;
			}
		}
		// With a pool of 30 tiles and a 20-card list, tiles 20 to 29 are hidden but kept for later
		// calls.
		for (int i = cardList.Count; i < this.objectPool.Count; i++) {
			this.objectPool [i].SetActive (false);
		}
	}
}
