/*
 * Runs a window where the player picks a new leader card for one deck. Open fills a tile grid with
 * one LeaderEditCard per card in the deck, selects the tile holding the deck's current leader and
 * shows that card in the detail icon. A tap on a tile calls back into SetLeaderCard, which moves
 * the selection and records the chosen card ID. OnEnterButton sends the change to the server only
 * when a new, non-empty ID differs from the stored leader, and writes it into the deck model only
 * after the request succeeds. Open must run first, since the other methods rely on editDeck and
 * cardList.
 */
using UnityEngine;
using Assets.Revolve.Scripts.Utility.Prefab;
using Revolve.Models;
using UnityEngine.UI;
using LANLEDOR.List;
using LANLEDOR.TransitionSystem;
using System.Linq;
using System.Collections.Generic;
using Revolve.Utility.MonoBehaviour;
using Revolve.DataContainer;
using Revolve.ApiModels;
using Revolve.ApiResponseData;
using UniRx;

public class CardDeckLeaderEditDataController : MonoBehaviour
{

	[SerializeField] private PrefabLoader windowHeader;
	[SerializeField] private CardDetailIcon detailIcon;
	[SerializeField] private Text deckNameText;
	[SerializeField] private FlexibleTileContent contents;

	private DeckModel editDeck;
	private GameObject prefab = null;
	private List<CardModel> cardList = null;
	private LeaderEditCard selectLeaderCard = null;
	/// <summary>
	/// Stays null until the player taps a card other than the current leader, so OnEnterButton
	/// reads null as "no change".
	/// </summary>
	private string selectLeaderCardId = null;

	public void Open (DeckModel deck)
	{
		this.editDeck = deck;
		this.selectLeaderCard = null;
		this.selectLeaderCardId = null;
		this.deckNameText.text = this.editDeck.ModelData.Name;
		this.cardList = this.editDeck.ToCardList ();
		// Clears tiles from a previous Open so that reopening the window does not stack a second
		// set of cards.
		this.contents.DeleteChildren ();

		// The prefab is loaded on the first Open only and then reused by later calls.
		if (this.prefab == null) {
			this.prefab = TransitionSystemLoader.load<GameObject> ("Card/DeckLeaderEdit/LeaderEditCard");
		}

		/* リーダーカードを取り出しておく */
		var leaderCard = this.editDeck.GetLeaderCard ();

		/* リーダーカード選択中フラグ */
		bool isLeaderSelect = false;

		foreach (var card in this.cardList) {
			var instance = GameObject.Instantiate (this.prefab);
			var script = instance.GetComponent<LeaderEditCard> ();
			script.SetCard (card);
			script.SetDataController (this);

			

			// Each new tile is cleared before the leader check below can select it.
			script.OnUnSelect ();



			// The flag limits the selection to the first matching copy. For cards A, B, A with
			// leader A, only the tile at index 0 is selected.
			if (!isLeaderSelect && card.ModelData.CardId == leaderCard.ModelData.CardId) {
				script.OnSelect ();
				this.selectLeaderCard = script;
				isLeaderSelect = true;
			}

			this.contents.ItemList.Add (instance);
		}

		/* カードの詳細を見れるようアイコンを表示させる */
		this.detailIcon.SetCard (leaderCard);

		/* 横幅の調整 */
		this.contents.ReSize ();

		var header = windowHeader.GetScript<WindowHeaderManager> ();
		var window = this.GetComponent<Window> ();
		header.SetHeaderText ("エースカード変更", () => {
			window.asyncCloseWindow();
		});
	}

	/// <summary>
	/// リーダーカードをセットする
	/// </summary>
	/// <param name="leaderCard"> Leader card. </param>
	public void SetLeaderCard (LeaderEditCard leaderCard)
	{
		// Tapping the tile that is already selected changes nothing, so the recorded ID and the
		// detail icon stay as they are.
		if (leaderCard.IsSelect) {
			return;
		}

		// 既に選択されているカードを解除する
		if (this.selectLeaderCard != null) {
			this.selectLeaderCard.OnUnSelect ();
		}

		/* カードを変更 */
		this.selectLeaderCard = leaderCard;
		this.selectLeaderCard.OnSelect ();

		/* 値の変更処理 */
		this.SetLeaderCardId (this.selectLeaderCard.CardModel.ModelData.CardId);
	}

	/// <summary>
	/// リーダーカードIDをセットする
	/// </summary>
	/// <param name="leaderCardId">Leader card identifier.</param>
	private void SetLeaderCardId (string leaderCardId)
	{
		// A repeat of the same non-empty ID is skipped. A null or empty ID always passes, and
		// FirstOrDefault then gives null when no card matches.
		if (!string.IsNullOrEmpty (leaderCardId) && this.selectLeaderCardId == leaderCardId) {
			return;
		}

		this.selectLeaderCardId = leaderCardId;

		/* カードの詳細を見れるようアイコンを表示させる */
		var card = this.cardList.FirstOrDefault (x => x.ModelData.CardId == leaderCardId);
		this.detailIcon.SetCard (card);
	}


	/// <summary>
	///  決定ボタンを押した時 
	/// </summary>
	public void OnEnterButton ()
	{
		// With a stored leader "A", choosing "A" again or tapping nothing (null) just closes the
		// window without any request.
		if (this.selectLeaderCardId != this.editDeck.ModelData.LeaderCardId && !string.IsNullOrEmpty(this.selectLeaderCardId)) {
			/* リーダーカード変更 */
			var session = OutGameDataContainer.Instance.SessionModel;
			var header = session.GetHeaderData ();
			var result = false;
			var failed = false;

			// The deck ID and the chosen card ID travel as query parameters of a GET request.
			var param = "?deck_id=" + this.editDeck.ModelData.DeckId;
			param += "&card_id=" + this.selectLeaderCardId;

			// The callbacks only set flags. The blocking check below polls those flags until one
			// of them is set.
			Singleton<JsonApiModel>.Instance
				.GetRequest<SuccessResponse> ("deck/leader_card_change" + param, header)
				.Subscribe (res => {
					result = true;
				}, err => {
					failed = true;
				})
			;


			/* リクエスト成功してから */
			FrontWindowEffecter.BlockingUi (this, () => {
				// Returning false keeps the UI blocked until the response arrives; a failed
				// request releases it without changing the deck.
				if (failed) {
					return true;
				}

				// On success the new leader is written into the deck model, and only then is the
				// window closed.
				if (result) {
					/* デッキの値変更 */
					this.editDeck.ModelData.LeaderCardId = this.selectLeaderCardId;

					var window = this.gameObject.GetComponent<Window> ();
					window.asyncCloseWindow ();
					return true;
				}

				return false;
			});
		} else {
			var window = this.gameObject.GetComponent<Window> ();
			window.asyncCloseWindow ();
		}
	}
}
