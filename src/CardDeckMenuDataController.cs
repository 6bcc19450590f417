/*
 * Backs the deck list menu. It keeps the deck list, shows the deck under the slider in
 * DeckInfoController, and opens the leader-edit or deck-edit windows after passing the selected
 * deck ID through TransitionSystem.SetArgument. SetDeckList picks the starting index: on the first
 * call it is the current deck's position, on later calls the slider's present index. Start waits
 * for the slider's IsStartEnd to turn true, slides to that index and then sets IsComplete. Shuffle
 * is a standalone generic helper.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;

using Assets.Revolve.Scripts.Utility.Prefab;
using LANLEDOR.TransitionSystem;
using Revolve.Models;
using Revolve.Utility.MonoBehaviour;
using Revolve.DataContainer;

using UniRx;
using Revolve.ApiModels;
using Revolve.ApiResponseData;

public class CardDeckMenuDataController : MonoBehaviour
{

	private List<DeckModel> deckList = null;
	[SerializeField] private CardDeckMenuSlide deckSlide;
	[SerializeField] private DeckInfoController deckInfo;
	[SerializeField] private PrefabLoader windowHeader;

	private bool isComplete = false;
	private int moveDeckIndex = 0;

	/// <summary>
	/// Tells the first SetDeckList call apart from later refreshes, so only the first one jumps to
	/// the current deck.
	/// </summary>
	private bool isAleadyOpen = false;

	/// <summary>
	/// デッキ一覧
	/// </summary>
	/// <value>The deck list.</value>
	public List<DeckModel> DeckList {
		get { return deckList; }
	}

	/// <summary>
	/// デッキ一覧側のスライダー
	/// </summary>
	/// <value>The deck slide.</value>
	public CardDeckMenuSlide DeckSlide {
		get { return deckSlide; }
	}

	/// <summary>
	/// Gets a value indicating whether this instance is complete.
	/// </summary>
	/// <value><c>true</c> if this instance is complete; otherwise, <c>false</c>.</value>
	[SerializeField]
	public bool IsComplete {
		get { return isComplete; }
	}

	/// <summary>
	/// デッキリストをセットする
	/// </summary>
	/// <param name="deckList">Deck list.</param>
	public void SetDeckList (List<DeckModel> deckList) {
		this.deckList = deckList;
		this.deckSlide.SetDeckList (deckList);

		var deckId = OutGameDataContainer.Instance.CurrentDeckId;
		var index = 0;
		if (isAleadyOpen) {
			index = deckSlide.GetIndex ();
		} else {
			// The loop does not break, so the last deck with a matching ID wins. With no match,
			// index stays 0.
			for (int i = 0; i < deckList.Count; i++) {
				if (deckList [i].ModelData.DeckId == deckId) {
					index = i;
				}
			}
			isAleadyOpen = true;
		}
		moveDeckIndex = index;



		if (this.deckList != null) {
			this.deckInfo.SetDeckInfo (this.deckList [index].ModelData.DeckId, this.deckList [index].ModelData.Name, this.deckList [index].ToCardList ());
		}
	}

	// Use this for initialization
	void Start ()
	{
		this.ObserveEveryValueChanged (_ => deckSlide.GetIndex ())
		    .Where (_ => deckList != null)
		    .Subscribe (
				index => {
					// Uses the slider index directly as a position in deckList.
					this.deckInfo.SetDeckInfo (this.deckList [index].ModelData.DeckId, this.deckList [index].ModelData.Name, this.deckList [index].ToCardList ());
				}
			);

		this.ObserveEveryValueChanged (_ => deckSlide.IsStartEnd ())
		    .Subscribe (a => {
				if (a) {
					// Runs each time IsStartEnd turns true. It moves to the index chosen in
					// SetDeckList and marks the controller complete once the slide finishes.
					this.deckSlide.MoveSlide (moveDeckIndex, () => {
						isComplete = true;
					});
				}
			});

		var header = windowHeader.GetScript<WindowHeaderManager> ();
		var window = this.GetComponent<Window> ();

		header.SetHeaderText ("デッキ", "戻る", () => {
			TransitionSystem transition = TransitionSystem.getInstance (transform.parent.name);
			transition.back ();
		} , "A設定", () => {
			// Uses the deck under the slider when the header's second button is pressed.
			var deck_id = this.deckList [this.deckSlide.GetIndex ()].ModelData.DeckId;
			TransitionSystem.SetArgument ("deck_id", deck_id);
			window.asyncOpenWindow ("CardDeckLeaderEditWindow");
		});
	}

	/// <summary>
	/// 編集ボタンを押したとき	
	/// </summary>
	public void OnEditButton ()
	{
		var deck_id = this.deckList [this.deckSlide.GetIndex ()].ModelData.DeckId;
		TransitionSystem.SetArgument ("deck_id", deck_id);
		base.gameObject.GetComponent<Window> ().asyncOpenWindow ("CardDeckEditWindow");
	}

	/// <summary>
	/// 戦闘デッキ決定ボタンを押したとき
	/// </summary>
	public void OnBattleSelect ()
	{
		// Stores the deck under the slider as the current battle deck, then closes the window.
		var deckId = deckList [this.deckSlide.GetIndex ()].ModelData.DeckId;
		OutGameDataContainer.Instance.SetCurrentDeckId (deckId);
		base.gameObject.GetComponent<Window> ().asyncCloseWindow ();
		
	}


	public static T[] Shuffle<T> (IEnumerable<T> src) {
		var arr = src.ToArray ();
		// A Fisher–Yates shuffle over a copy made by ToArray, so src itself is not reordered.
		// Range(0, i + 1) allows j == i. For 3 items, i = 2 draws j from 0..2 and i = 1 draws j
		// from 0..1. Inputs with 0 or 1 items come back as they are.
		for (int i = arr.Length - 1; i >= 1; --i) {
			int j = UnityEngine.Random.Range (0, i + 1);
			var tmp = arr [i];
			arr [i] = arr [j];
			arr [j] = tmp;
		}
		return arr;
	}
}
