/*
 * Shows the deck being edited as a horizontal row of card objects, redrawn whenever the deck edit
 * controller publishes a new card list. Each redraw pulls the current items back into a queue and
 * reuses them before instantiating more from a prefab loaded on first need. The content container
 * orders items through the OnListSort callback set here, and the scroll view's element count and
 * snap target are reset after every draw. The scroll bar and arrows appear only for more than five
 * cards, and the arrows then follow the scroll position, polled every frame.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Revolve.Models;
using LANLEDOR;
using LANLEDOR.TransitionSystem;
using UnityEngine;
using UniRx;
using Object = UnityEngine.Object;

public class DeckAreaCardListController : MonoBehaviour {
	/// <summary>
	/// Normalized distance from the left end within which the left arrow is hidden; the right end
	/// uses a literal 0.95.
	/// </summary>
	private const float Buffer = 0.05f;
	private GameObject prefab;

	[SerializeField] private CardDeckEditDataController deckEditController;
	[SerializeField] private FixedScrollRect deckScroll;
	[SerializeField] private FlexibleContent deckContent;

	[SerializeField] private GameObject deckScrollBar;
	[SerializeField] private GameObject arrowLeft;
	[SerializeField] private GameObject arrowRight;

	private List<GameObject> deckCardObject = new List<GameObject>();
	private readonly Queue<GameObject> deckCardObjectPool = new Queue<GameObject>();

	private void Start() {
		deckEditController.DeckChangeStream.Subscribe(deckCardList => {
			SetCardList(deckCardList);
			if (deckCardList.Count <= 5) {
				deckScrollBar.SetActive(false);
				arrowLeft.SetActive(false);
				arrowRight.SetActive(false);
			} else {
				deckScrollBar.SetActive(true);
				arrowLeft.SetActive(true);
				arrowRight.SetActive(true);
			}
		});

		// The subscription only reacts to later changes, so the current deck is drawn once here.
		SetCardList(deckEditController.DeckCardList);

		// Sorts the models, then rebuilds the object list by distinct card id in that sorted
		// order, so every object sharing an id stays adjacent.
		deckContent.OnListSort = (objectList) => {
			var modelList =
				objectList.Select(x => x.GetComponent<DeckAreaCard>().CardModel).ToList();

			modelList = CardModel.Sort(modelList,
				CardModel.SortOption.eNone);
			var idList = modelList.Select(x => x.ModelData.CardId).Distinct();

			var sortedList = new List<GameObject>();
			foreach (var id in idList) {
				var cardObject = objectList.Where(x => x.GetComponent<DeckAreaCard>().CardModel.ModelData.CardId == id).ToArray();
				foreach (var gameObject in cardObject) sortedList.Add(gameObject);
			}

			return sortedList;
		};

		this.ObserveEveryValueChanged(_ => deckScroll.normalizedPosition, UniRx.FrameCountType.Update).Subscribe(position => {
			// Arrows are only toggled while the scroll bar is shown, i.e. when the deck has more
			// than five cards.
			if (deckScrollBar.active) {
				if (position.x <= Buffer) {
					arrowLeft.SetActive(false);
				} else {
					arrowLeft.SetActive(true);
				}

				if (0.95f <= position.x) {
					arrowRight.SetActive(false);
				} else {
					arrowRight.SetActive(true);
				}
			}
		});
	}

	public void SetCardList(List<CardModel> cardList) {
		DrawList(cardList);
	}

	private void DrawList(List<CardModel> cardList) {
		// Each item already shown is hidden and queued, then reused in queue order before any new
		// instance is made.
		deckCardObjectPool.Clear();
		if (0 < deckContent.ItemList.Count) {
			foreach (var gameObject in deckContent.ItemList) {
				gameObject.SetActive(false);
				deckCardObjectPool.Enqueue(gameObject);
			}

			deckContent.ItemList.Clear();
		}

		foreach (var card in cardList) {
			var cardObject = CreateOrReuse(card);
			deckContent.ItemList.Add(cardObject);
		}

		deckContent.ReSize();
		deckScroll.HorizontalElementCount = deckContent.ItemList.Count;
		// The element count must be updated before the snap position is found for the new length.
		deckScroll.TargetPosition = deckScroll.FindSnapPosition();
	}

	private GameObject CreateOrReuse(CardModel card) {
		GameObject element;
		if (0 < deckCardObjectPool.Count) {
			element = deckCardObjectPool.Dequeue();
			element.SetActive(true);
		} else {
			if (prefab == null) {
				prefab = TransitionSystemLoader.load<GameObject>("Card/Deck/DeckAreaCard");
			}

			element = Object.Instantiate(prefab);
		}

		var areaCard = element.GetComponent<DeckAreaCard>();
		areaCard.SetCard(card);
		areaCard.SetDataController(deckEditController);

		return element;
	}

	/// <summary>
	/// Counts up to the first card with the same id and adds one more, clamped to the deck size.
	/// With 10 cards and 5 in view, a match at the 8th gives index 9 and position (9-5)/(10-5)=0.8;
	/// a match at the 3rd gives index 4, below 5, so position 0.
	/// </summary>
	public void MoveScroll(CardModel card) {
		var deckList = deckEditController.DeckCardList;
		var index = 0;
		foreach (var deck in deckList) {
			index++;
			if (card.ModelData.CardId == deck.ModelData.CardId) {
				index++;
				break;
			}
		}

		if (deckList.Count <= index) {
			index = deckList.Count;
		}

		float pos;
		// Position 0 also covers decks that fit entirely in view, which avoids a zero or negative
		// divisor.
		if (index < deckScroll.HorizontalViewElementCount || deckScroll.HorizontalElementCount <= deckScroll.HorizontalViewElementCount) {
			pos = 0;
		} else {
			pos = (float) (index - deckScroll.HorizontalViewElementCount) / (deckScroll.HorizontalElementCount - deckScroll.HorizontalViewElementCount);
		}

		deckScroll.TargetPosition = new Vector2(pos, deckScroll.TargetPosition.y);
	}

	public void ReDraw() {
		deckContent.ReSize();
	}
}
