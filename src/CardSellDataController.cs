/*
 * Runs the card sell screen, which has a tile list of the player's cards, fixed sell-area slots
 * and a price subtotal. Tapping a card tile first selects it. Tapping the selected tile again adds
 * one copy to sellCardList, after checks against the owned count and the copies used in decks.
 * Each change to sellCardList is pushed through SellCardChangeStream, which the slots, the tiles
 * and the subtotal all follow. OnSell asks for confirmation and sends the card ids to "card/sell".
 * On success it takes the cards away, adds gold and reloads the window.
 */
using System.Linq;
using LANLEDOR.List;
using LANLEDOR.TransitionSystem;
using Revolve.Models;
using System.Collections.Generic;
using UniRx;
using System;
using Revolve.ApiModels;
using Revolve.ApiResponseData;
using Revolve.DataContainer;
using Revolve.Utility.Resource;
using HTTP;
using Revolve.Utility;
using UnityEngine;
using UnityEngine.UI;
using Prefab = Assets.Revolve.Scripts.Utility.Prefab;
using Assets.Revolve.Scripts.Utility.Prefab;

public class CardSellDataController : UnityEngine.MonoBehaviour
{
	[SerializeField]
	protected TileListLight userCardTileList;

	[SerializeField]
	protected SellAreaCard[] sellAreaCards;

	[SerializeField]
	protected Text SubtotalText;

	[SerializeField]
	protected PrefabLoader windowHeader;

	/// <summary>
	/// Player cards in the current sort order. The list stays null until SetUserCardList runs, and
	/// the tile callbacks treat null as no items.
	/// </summary>
	protected List<UserCardModel> userCardList;

	protected UserCardModel selectUserCardModel;

	/// <summary>
	/// The tile that shows the selected card. ListItemInjection reassigns it when tiles are
	/// recycled for other indexes.
	/// </summary>
	protected SellUserCard selectUserCard;

	private List<DeckModel> deckList;

	/// <summary>
	/// Holds one entry per card id, with ModelData.Num as the number of copies to sell.
	/// OnSellAreaCardTap removes an entry when its count reaches zero.
	/// </summary>
	protected List<SellCardModel> sellCardList = new List<SellCardModel>();
	public List<SellCardModel> SellCardList
	{
		get { return sellCardList; }
	}

	/// <summary>
	/// Emits the live sellCardList itself, so every subscriber shares that one list object.
	/// </summary>
	protected Subject<List<SellCardModel>> sellCardChangeStream = new Subject<List<SellCardModel>>();
	public IObservable<List<SellCardModel>> SellCardChangeStream
	{
		get { return sellCardChangeStream.AsObservable(); }
	}

	protected CardModel.SortOption NowSort = CardModel.SortOption.eHavingNum;

	/// <summary>
	/// Maps each card id to the largest number of its copies in any single deck. Counts are not
	/// added across decks.
	/// </summary>
	private Dictionary<string, int> useDeckCard = new Dictionary<string, int>();
	public Dictionary<string, int> UseDeckCard
	{
		get { return useDeckCard; }
	}
    public void SetUserCardList(List<UserCardModel> userCardList)
    {
		// The list is sorted before it is stored, but the tile list is not redrawn here.
		userCardList = UserCardModel.Sort(userCardList, NowSort);
		this.userCardList = userCardList;

    }

	public void SetDeckList(List<DeckModel> deckList)
    {
		this.deckList = deckList;

		useDeckCard.Clear();

		foreach (DeckModel deck in deckList)
        {
			// The lastCardId check skips repeats only when copies of an id sit next to each other.
			// A repeat that is not skipped recounts the same total, so the result does not change.
			List<CardModel> cardList = deck.ToCardList(CardModel.SortOption.eNone);

			string lastCardId = string.Empty;

			foreach (CardModel card in cardList)
            {
				if (lastCardId != card.ModelData.CardId)
                {
					// For example, if deck A holds card X twice and deck B holds it three times,
					// the final entry for X is 3.
					int num = cardList.Count((CardModel x) => { return x.ModelData.CardId == card.ModelData.CardId; });

					if (useDeckCard.ContainsKey(card.ModelData.CardId))
                    {
						int useNum = useDeckCard[card.ModelData.CardId];

                        // Keeps the larger count. On equal counts the write does nothing harmful.
                        if (useNum <= num)
                        {
							useDeckCard[card.ModelData.CardId] = num;
						}
					}
                    else
                    {
						useDeckCard[card.ModelData.CardId] = num;
					}

					lastCardId = card.ModelData.CardId;
				}
            }
		}
    }

	public void OnSellUserCardTap(SellUserCard sellUserCard)
    {
		// There are three paths. With nothing selected, the tap selects. A tap on another card
		// moves the selection. A tap on the selected card tries to add one more copy for sale.
		if (selectUserCardModel != null)
        {
			string cardId = sellUserCard.UserCard.ModelData.CardId;

			if (selectUserCardModel.ModelData.CardId == cardId)
            {
				SellCardModel sellCard = sellCardList.FirstOrDefault((SellCardModel x) => { return x.ModelData.CardId == cardId; });

				// Copies left after this sale may not drop below the deck usage. For example, with
				// 4 owned, 3 in a deck and 1 already queued, sellNum is 2 and remainNum is 2,
				// which is less than 3, so a dialog opens and nothing is added.
				if (useDeckCard.ContainsKey(sellUserCard.UserCard.ModelData.CardId))
                {
					int num = useDeckCard[sellUserCard.UserCard.ModelData.CardId];

					int sellNum = 1;

					if (sellCard != null)
                    {
						sellNum = sellCard.ModelData.Num + 1;
					}

					int remainNum = sellUserCard.UserCard.ModelData.Num - sellNum;

					if (remainNum < num)
                    {
						TransitionSystem.openDialog("Dialog/SingleButtonDialog", R_M.Msg("2_2_1", string.Empty), false);
						return;
					}
                }

				// Stops the queued count from going past the owned count.
				if (sellCard != null && sellUserCard.UserCard.ModelData.Num <= sellCard.ModelData.Num)
                {
					return;
				}

				if (sellCard != null)
                {
					sellCard.ModelData.Num++;
				}
                else
                {
					// The slot limit is checked only when a new entry is needed. Adding a copy to
					// an existing entry takes no new slot.
					if (this.IsSellMax())
                    {
						return;
                    }

					sellCard = new SellCardModel(cardId);

					sellCard.ModelData.Num = 1;

					sellCardList.Add(sellCard);
				}

				sellCardChangeStream.OnNext(sellCardList);					
            }
            else
            {
				// The old tile is unselected before the selection points at the tapped tile.
				selectUserCard.OnUnSelect();
			
				selectUserCard = sellUserCard;
				selectUserCardModel = sellUserCard.UserCard;
				selectUserCard.OnSelect();				
            }
        }
        else
        {
			selectUserCard = sellUserCard;
			selectUserCardModel = sellUserCard.UserCard;
			selectUserCard.OnSelect();		
        }		
    }

	/// <summary>
	/// カードが売却スロット上限かどうかの確認
	/// </summary>
	/// <returns>true : 満タン, false : 余裕有り</returns>
	protected virtual bool IsSellMax()
    {
        // Allows five entries at most. It shows a dialog and returns true when the list is full.
        if (5 <= sellCardList.Count)
        {
			TransitionSystem.openDialog("Dialog/SingleButtonDialog", R_M.Msg("2_4_2", string.Empty), false);
			return true;
		}

		return false;
	}

	public void OnSellAreaCardTap(SellAreaCard sellAreaCard)
	{
		// Takes away one copy. A removed entry shifts later entries down by one, so each slot
		// after it then shows the entry that followed.
		SellCardModel sellCard = sellCardList.FirstOrDefault((SellCardModel x) => { return x.ModelData.CardId == sellAreaCard.SellCardModel.ModelData.CardId; });

		if (sellCard == null)
        {
			return;
        }

		sellCard.ModelData.Num--;

        if (sellCard.ModelData.Num <= 0)
        {
			sellCardList.Remove(sellCard);
        }

		sellCardChangeStream.OnNext(sellCardList);
	}

	#region view, constructor
	void Awake()
	{
		// Hands the tile list its callbacks for the prefab name, for resetting a reused tile and
		// for filling it with data. Indexes outside userCardList return no item.
		userCardTileList.GetListItemName = (int index) =>
		{
			if (userCardList == null)
			{
				return null;
			}

			if (0 <= index && index < userCardList.Count)
			{
				return "Card/Sell/SellUserCard";
			}

			return null;
		};

		userCardTileList.ListItemInitialize = (int index, GameObject gameObject) =>
		{
			if (userCardList == null)
			{
				return;
			}

			if (0 <= index && index < userCardList.Count)
			{
				SellUserCard sellUserCard = gameObject.GetComponent<SellUserCard>();
            
				sellUserCard.ResetCard();
			}
		};

		userCardTileList.ListItemInjection = (int index, GameObject gameObject) =>
		{
			if (userCardList == null)
			{
				return;
			}

			if (0 <= index && index < userCardList.Count)
			{
				SellUserCard sellUserCard = gameObject.GetComponent<SellUserCard>();

				// Tiles always use the eHavingNum display mode, whatever NowSort is.
				sellUserCard.SetUserCardModel(userCardList[index], CardIconSimple.SortToModeType(CardModel.SortOption.eHavingNum));

				// Taps on the tile come back here, and the tile follows later sell changes.
				sellUserCard.SetDataController(this);

				// Recycled tiles get the selection again by card id, and selectUserCard moves to
				// whichever tile now shows the selected card.
				if (selectUserCardModel != null && selectUserCardModel.ModelData.CardId == userCardList[index].ModelData.CardId)
                {
					selectUserCard = sellUserCard;
					sellUserCard.OnSelect();
				}
                else
                {
					sellUserCard.OnUnSelect();
				}


				// The check frame marks cards that already have an entry in the sell list.
				SellCardModel sellCard = sellCardList.FirstOrDefault((SellCardModel x) => { return x.ModelData.CardId == userCardList[index].ModelData.CardId; });				

                if (sellCard != null)
                {
					sellUserCard.OnVisibleCheckFrame();
                }
                else
                {
					sellUserCard.OnInVisibleCheckFrame();
				}
			}
		};		
	}
    #endregion

	private void Start()
	{
		// The slots are wired before the subtotal subscription, so they receive every later sell
		// change.
		foreach (SellAreaCard sellAreaCard in sellAreaCards)
        {
			sellAreaCard.SetDataController(this);
        }

		// Rebuilds the whole subtotal from GetSellPrice of each entry at each change. An empty
		// list shows 0.
		sellCardChangeStream.Subscribe((List<SellCardModel> sellModelList) =>
		{
			int subtotal = 0;

			if (0 < sellModelList.Count)
			{
				foreach (SellCardModel sellModel in sellModelList)
				{
					subtotal += sellModel.GetSellPrice();
				}
			}

			SubtotalText.text = subtotal.ToString();
		});

		SubtotalText.text = "0";

		WindowHeaderManager windowHeaderManager = windowHeader.GetScript<WindowHeaderManager>();
		Window window = GetComponent<LANLEDOR.TransitionSystem.Window>();

		windowHeaderManager.SetHeaderText_Sort("Aコイン変換", "戻る", () =>
		{
			// The back button uses the transition system named after the parent object.
			TransitionSystem transitionSystem = TransitionSystem.getInstance(transform.parent.name);
			transitionSystem.back();
			
		}, () =>
		{
			// ソートダイアログの表示
			CardSortDialog sortDialog = TransitionSystem.openDialog<CardSortDialog>("Dialog/CardSortDialog");

			// 現在のソート条件を反映
			sortDialog.SetSortOption(NowSort);

			// On confirm, the new sort is stored, the list is sorted again and the tiles are
			// redrawn. The selection survives because tiles match it by card id.
			TransitionSystem.bindDialogPositiveButton(() =>
			{
				// 設定されたカードソート条件を取得
				CardModel.SortOption sortOption = sortDialog.SortOption;

				// ソート条件を更新
				this.NowSort = sortOption;

				userCardList = UserCardModel.Sort(userCardList, NowSort);
				
				userCardTileList.ReDraw();
			});

		});
	}

	public virtual void OnReset()
    {
		// Notifies after clearing so the slots, tiles and subtotal all return to empty. The
		// selected card stays selected.
		this.SellCardList.Clear();
		sellCardChangeStream.OnNext(this.SellCardList);
    }

	public virtual void OnSell()
    {
		// With nothing queued, only an info dialog opens and no request is sent.
		if (sellCardList.Count <= 0)
        {
			TransitionSystem.openDialog("Dialog/SingleButtonDialog", R_M.Msg("2_2_1_2", string.Empty), true);

			return;
        }

		TransitionSystem.openDialog("Dialog/TwoButtonDialog", R_M.Msg("2_2_1_1", string.Empty), false);

		TransitionSystem.bindDialogPositiveButton(() =>
		{
			// Coins and card counts are changed locally only after the request succeeds, and the
			// request never reads the response body.
			SessionModel sessionModel = OutGameDataContainer.Instance.SessionModel;
			Headers headers = sessionModel.GetHeaderData();

			JsonApiModel jsonApiModel = new JsonApiModel();

			// The request callbacks set these flags, and the blocking callback below reads them.
			bool sellResult = false;
			bool sellFailed = false;

			// The query is built from sellCardList before Sell(), which does not clear that list,
			// so the same cards are sent.
			string cards = "?cards=" + SellCardModel.ListToIdString(sellCardList);

			jsonApiModel.GetRequest<CardSellResponse>("card/sell" + cards, headers).Subscribe(res =>
			{
				Sell();
				sellResult = true;
			}, (System.Exception err) =>
			{
				sellFailed = true;
			});

			// Returns true once either flag is set. On success it plays a sound, shows a dialog
			// and replaces this window with a new CardSellWindow.
			FrontWindowEffecter.BlockingUi(this, () =>
			{
				if (sellResult)
				{
					Revolve.Utility.MonoBehaviour.SingletonMonoBehaviour<Assets.CRISoundPlayer>.Instance.PlaySe(Assets.CRISoundPlayer.SeTypeEnum.SE_05);

					TransitionSystem.openDialog("Dialog/SingleButtonDialog", R_M.Msg("2_2_1_3", string.Empty), true);

					this.gameObject.GetComponent<Window>().asyncReplaceWindow("CardSellWindow", true);
					return true;
				}

				if (sellFailed)
				{
					return true;
				}

				return false;
			});
		});
	}

	/// <summary>
	/// Adds up GetSellPrice over all entries and removes each entry's Num copies through SubCard.
	/// The total goes into the user's gold, and ChangeUserModel is then called. sellCardList itself
	/// is not cleared here.
	/// </summary>
	private void Sell()
    {
		int getGold = 0;
		OutGameDataContainer outGameData = OutGameDataContainer.Instance;

		foreach (SellCardModel sellCard in sellCardList)
		{
			getGold += sellCard.GetSellPrice();

			outGameData.SubCard(sellCard.ModelData.CardId, sellCard.ModelData.Num);
		}

		userCardList = UserCardModel.Sort(userCardList, NowSort);				
		outGameData.UserModel.ModelData.Gold += getGold;

		outGameData.ChangeUserModel();			
    }
}
