/*
 * Runs the deck building screen. The user's cards fill a tile list, and the edited deck's cards
 * live in deckCardList. A tap selects a card and a second tap on it acts: a user card adds a copy
 * to the deck and a deck card is removed. Selecting in one area clears the other area's selection.
 * Each deck change goes through DeckChangeStream, which updates the count text. Saving checks the
 * deck, writes it into the shared deck list and sends it to the server, restoring the old IDs if
 * the request fails.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

using LANLEDOR.List;
using LANLEDOR.TransitionSystem;

using Revolve.Models;
using Revolve.Utility.MonoBehaviour;
using Revolve.DataContainer;
using HTTP;
using Revolve.ApiModels;
using Revolve.ApiResponseData;
using Assets;
using System.Linq;
using UniRx;
using System;
using Assets.Revolve.Scripts.Utility.Prefab;

/// <summary>
/// デッキ編集
/// </summary>
public class CardDeckEditDataController : MonoBehaviour {
    
    /// <summary>
    /// Exact card count a deck needs before it can be saved, also shown as the maximum in the count
    /// text.
    /// </summary>
    private const int MaxDeckNum = 20;

    [SerializeField]
    private TileListLight userCardTileList;

    private DeckUserCard selectUserCard;
    private UserCardModel selectUserCardModel;


    private DeckAreaCard selectDeckCard;

    [SerializeField]
    private DeckAreaCardListController deckCardListController;

    private List<CardModel> deckCardList;
    private DeckModel editDeck;
    
    //ベースとなるユーザーカード
    private List<UserCardModel> userCardList;

    [SerializeField]
    private DeckInfoController deckInfo;
    
    //ユーザー最大デッキ所持数に関するテキスト
    [SerializeField]
    private Text maxDeckText;
    [SerializeField]
    private Text nowDeckNumText;
    
    /// <summary>
    /// Set on each add, remove or reset and on a failed save, and cleared when a save is sent.
    /// </summary>
    public bool IsDirty = false;

    //デッキが変更した時に伝えるストリーム
    private Subject<List<CardModel>> deckChangeStream = new Subject<List<CardModel>> ();
    public IObservable<List<CardModel>> DeckChangeStream { get { return deckChangeStream.AsObservable ();} }

    // 右上のヘッダープレハブ
    [SerializeField]
    private PrefabLoader windowHeader;

    #region コンポーネント化

    public List<CardModel> DeckCardList{ get { return deckCardList; } }
    public List<UserCardModel> UserCardList{ get { return userCardList; } }
    #endregion

    #region リスト
    private void Awake(){
        userCardTileList.GetListItemName = (int index) => {
            if (userCardList == null){
                return null;
            }
            if (0 <= index && index < userCardList.Count){
                return "Card/Deck/DeckUserCard";
            }
            return null;
        };
        userCardTileList.ListItemInitialize = (int index, GameObject gameObject) => {
            if (userCardList == null){
                return;
            }
            if (0 <= index && index < userCardList.Count){
                DeckUserCard script = gameObject.GetComponent<DeckUserCard>();
                script.ResetCard();
            }
        };
        // Tiles are matched to the selection by card ID, and the matching tile becomes
        // selectUserCard, so the stored reference follows whichever tile object now shows that
        // card. Nothing is marked again while selectUserCard is null.
        userCardTileList.ListItemInjection = (int index, GameObject gameObject) => {
            if (userCardList == null){
                return;
            }
            if (0 <= index && index < userCardList.Count){
                DeckUserCard script = gameObject.GetComponent<DeckUserCard>();
                script.SetUserCardModel(userCardList[index], CardIconSimple.SortToModeType(CardModel.CurrentSortOption));
                script.SetDataController(this);
                if (selectUserCard != null && selectUserCardModel.ModelData.CardId == userCardList[index].ModelData.CardId){
                    selectUserCard = script;
                    script.OnSelect();
                }else{
                    script.OnUnSelect();
                }
            }
        };
    }
    #endregion

    #region 編集対象のデッキを設定
    /// <summary>
    /// Loads the deck's cards with sort option eNone. The count text is also set directly because a
    /// Subject does not replay values, so the subscription made in Start misses this emission when
    /// this runs first.
    /// </summary>
    public void SetEditDeck(Revolve.Models.DeckModel deck){
        editDeck = deck;

        deckCardList = editDeck.ToCardList(CardModel.SortOption.eNone);
        
        
        deckInfo.SetDeckInfo("", deckCardList);
        deckChangeStream.OnNext(deckCardList);
        
        nowDeckNumText.text = deckCardList.Count.ToString();
    }
    #endregion
    
    #region ユーザーの所持カードを設定
    /// <summary>
    /// Only stores the list. The tile list shows it on its next draw, and the sort dialog in Start
    /// re-sorts it.
    /// </summary>
    public void SetUserCardList(List<UserCardModel> cardList){
        userCardList = cardList;
    }
    #endregion


    #region デッキにカードを追加
    /// <summary>
    /// Adds a copy of the card unless the list already holds 30 or more, in which case a message
    /// appears and nothing changes. After adding, the list is re-sorted, the deck info and stream
    /// are updated and the deck area scrolls to the new card.
    /// </summary>
    private void DeckCardAdd(CardModel card){
        if (30 <= deckCardList.Count){
            TransitionSystem.openDialog("Dialog/SingleButtonDialog", R_M.Msg("2_1_3_1", ""), false);
        }else{
            IsDirty = true;
            deckCardList.Add(card);
            deckCardList = CardModel.Sort(deckCardList, CardModel.SortOption.eNone);

            deckInfo.SetDeckInfo("", deckCardList);
            deckChangeStream.OnNext(deckCardList);

            deckCardListController.MoveScroll(card);
        }
    }
    #endregion
    
    #region デッキからカードを削除
    /// <summary>
    /// List.Remove drops only the first matching entry, so each call takes away one copy.
    /// </summary>
    private void DeckCardRemove(CardModel card){
        //0枚以下になってたら、処理を打ち切る。
        if (deckCardList.Count < 0){
            Debug.LogError("デッキ0枚以下になっている");
            return;
        }
        IsDirty = true;
        deckCardList.Remove(card);
        deckCardList = CardModel.Sort(deckCardList, CardModel.SortOption.eNone);

        deckInfo.SetDeckInfo("", deckCardList);
        deckChangeStream.OnNext(deckCardList);
    }
    #endregion
    
    #region デッキに入っているカードを、交換する。
    /// <summary>
    /// Swaps one card for another, re-sorts, emits the new list and scrolls to the added card.
    /// </summary>
    private void DeckCardChange(CardModel from, CardModel to){
        deckCardList.Remove(from);
        deckCardList.Add(to);
        deckCardList = CardModel.Sort(deckCardList, CardModel.SortOption.eNone);

        deckChangeStream.OnNext(deckCardList);
        deckCardListController.MoveScroll(to);
    }

    #endregion

    #region デッキ編集画面

    //デッキのカード領域のクリック処理
    public void OnDeckCardTap(DeckAreaCard deckCard){
        // A deck tap while a user card is selected only moves the selection to the deck card;
        // nothing is removed. The stored tile is unselected only when it still holds the selected
        // model, so a tile now showing another card keeps its state.
        if (selectUserCardModel != null){
            if (selectUserCard.UserCard == selectUserCardModel){
                selectUserCard.OnUnSelect();
            }
            selectUserCard = null;
            selectUserCardModel = null;
            
            selectDeckCard = deckCard;
            selectDeckCard.OnSelect();
            return;

        }else{

            if (selectDeckCard != null){
                // A second tap on the same deck card removes it and clears the selection; tapping
                // another deck card moves the selection.
                if (selectDeckCard == deckCard){
                    //同じカードだったら削除してselectを開放
                    selectDeckCard.OnUnSelect();
                    this.DeckCardRemove(selectDeckCard.CardModel);
                    selectDeckCard = null;
                }else{
                    selectDeckCard.OnUnSelect();
                    deckCard.OnSelect();
                    selectDeckCard = deckCard;
                }
            }else{
                selectDeckCard = deckCard;
                selectDeckCard.OnSelect();
            }
            return;
        }
    }

    //ユーザーカードのクリック処理
    public void OnUserCardTap(DeckUserCard userCard){

        //現在デッキのカードを選んでいたら、下記の実行で帰ってもらう。
        if (selectDeckCard != null){
            selectDeckCard.OnUnSelect();
            selectDeckCard = null;
            selectUserCard = userCard;
            selectUserCardModel = userCard.UserCard;
            selectUserCard.OnSelect();
            return;
        }

        // A second tap on the selected card adds a fresh master copy to the deck and keeps the
        // selection, so each further tap adds one more copy.
        if (selectUserCardModel != null){
            //2回目押されてたらデッキ追加
            if (selectUserCardModel == userCard.UserCard){
                DeckCardAdd(selectUserCardModel.GetMaster());
                return;
            }else{
                if (selectUserCard.UserCard == selectUserCardModel){
                    selectUserCard.OnUnSelect();
                }
                userCard.OnSelect();
                selectUserCard = userCard;
                selectUserCardModel = userCard.UserCard;
                return;
            }
            
        }else{
            selectUserCard = userCard;
            selectUserCardModel = userCard.UserCard;
            selectUserCard.OnSelect();
            return;
        }
    }

    // Use this for initialization
    void Start () {
        // Shows the limit as the denominator, for example "/20".
        maxDeckText.text = "/" + MaxDeckNum.ToString();
        
        // Colors the count white at exactly MaxDeckNum and red above it. Below it the color stays
        // as it was, so going from 21 to 20 turns red then white.
        DeckChangeStream.Subscribe(deckCardList => {
            int num = deckCardList.Count;

            nowDeckNumText.text = num.ToString();

            if (num == MaxDeckNum){
                nowDeckNumText.color = Color.white;
            }else if (MaxDeckNum < num){
                nowDeckNumText.color = Color.red;
            }
        });
        
        WindowHeaderManager windowHeaderManager = windowHeader.GetScript<WindowHeaderManager>();
        Window window = GetComponent<Window>();
        
        windowHeaderManager.SetHeaderText_Sort("デッキビルド", "戻る", delegate {
            window.asyncCloseWindow(string.Empty);
        }, delegate {

            // The choice is stored in CardModel.CurrentSortOption, which the tile injection reads,
            // and both lists are redrawn after the user cards are re-sorted.
            CardSortDialog sortDialog = TransitionSystem.openDialog<CardSortDialog>("Dialog/CardSortDialog");
            sortDialog.SetSortOption(CardModel.CurrentSortOption);
            TransitionSystem.bindDialogPositiveButton(
                delegate(){

                    CardModel.SortOption nextSort = sortDialog.SortOption;
                    CardModel.CurrentSortOption = nextSort;
                    userCardList = UserCardModel.Sort(userCardList, nextSort);
                    userCardTileList.ReDraw();

                    deckCardListController.ReDraw();

                }, false
            );

        });
    }

    #endregion

    #region レスト押し
    public void OnDeckRest(){
        TransitionSystem.openDialog("Dialog/TwoButtonDialog", R_M.Msg("2_1_1_1", ""), false);
        TransitionSystem.bindDialogPositiveButton(
            delegate(){
                DeckReset();
            }, false);
    }

    /// <summary>
    /// Empties the same list object in place and emits it, leaving a count of zero.
    /// </summary>
    private void DeckReset(){
        IsDirty = true;
        deckCardList.Clear();
        deckInfo.SetDeckInfo("", deckCardList);
        deckChangeStream.OnNext(deckCardList);
    }
    #endregion

    #region 決定押し
    public void OnDeckEnter(){
        TransitionSystem.openDialog("Dialog/TwoButtonDialog", R_M.Msg("2_1_2_1",""), false);
        TransitionSystem.bindDialogPositiveButton(
            delegate(){
               DeckEnter();
            }, false);
    }
    
    /// <summary>
    /// Saves only a deck of exactly MaxDeckNum cards with no card under maintenance, and each
    /// failed check shows its own message. With 20 cards present, index 0 always exists, so a
    /// leader missing from the deck is replaced by the first card's ID.
    /// </summary>
    private void DeckEnter(){
        if (deckCardList.Count < MaxDeckNum){
            TransitionSystem.openDialog("Dialog/SingleButtonDialog", R_M.Msg ("2_1_2_2", ""), true);
        }else if(MaxDeckNum < deckCardList.Count){
            TransitionSystem.openDialog("Dialog/SingleButtonDialog", R_M.Msg ("2_1_2_3", ""), true);
        }else{

            CardModel maintenanceCard = deckCardList.FirstOrDefault(x => x.IsMaintenance());
            if (maintenanceCard != null){
                TransitionSystem.openDialog("Dialog/SingleButtonDialog", R_M.Msg("2_1_3_2", ""), true);
                return;
            }
            
            CardModel leaderCard = deckCardList.FirstOrDefault(x => x.ModelData.CardId == editDeck.ModelData.LeaderCardId);
            // The stored IDs are captured before any change so a failed request can restore them.
            string savedCardIds = editDeck.ModelData.CardIds, savedLeaderCardId = editDeck.ModelData.LeaderCardId;

            if (leaderCard == null){
                //Leaderなかったら最初のカードにリーダーセットする。
                editDeck.ModelData.LeaderCardId = deckCardList[0].ModelData.CardId;
            }

            // The list is re-sorted by element before it is written into the deck.
            deckCardList = CardModel.Sort(deckCardList, CardModel.SortOption.eElement);

            editDeck.SetCardList(deckCardList);

            List<DeckModel> deckList = OutGameDataContainer.Instance.DeckList;
            // Replaces each entry in the shared deck list whose DeckId matches the edited deck,
            // then hands the list back to the container.
            for(int i = 0;i < deckList.Count;i++){
                if(deckList[i].ModelData.DeckId == editDeck.ModelData.DeckId){
                    deckList[i] = editDeck;
                }
            }

            OutGameDataContainer.Instance.SetDeckList(deckList);

            // Cleared before the request; the failure branch below sets it again.
            IsDirty = false;
            //ユーザーのデータをAPIで送る

            SessionModel sessionModel = OutGameDataContainer.Instance.SessionModel;
            Headers headers = sessionModel.GetHeaderData();
            bool isSucceed = false;
            bool isFailed = false;
            
            // Deck ID, card IDs and leader ID all travel as query parameters of a GET request.
            string getString = "?deck_id=" + editDeck.ModelData.DeckId + "&card_ids=" + editDeck.ToIdsString() + "&leader_card_id=" + editDeck.ModelData.LeaderCardId;
            
            Revolve.Utility.MonoBehaviour.Singleton<JsonApiModel>.Instance.GetRequest<DeckNameEditResponse>("deck/edit" + getString, headers, null).Subscribe(
                (DeckNameEditResponse res) => {
                    isSucceed = true;
                },
                ex => {
                    isFailed = true;
                });

            // The window closes only after the request succeeds; until then the UI stays blocked.
            // A failed request puts the deck back as the server has it, releases the block and keeps
            // the window open.
            FrontWindowEffecter.BlockingUi(this, delegate {
                if (isSucceed){
                    OutGameDataContainer container = OutGameDataContainer.Instance;
                    Window window = gameObject.GetComponent<Window>();
                    window.asyncCloseWindow(string.Empty);
                    return true;
                }
                if (isFailed){
                    editDeck.ModelData.CardIds = savedCardIds;
                    editDeck.ModelData.LeaderCardId = savedLeaderCardId;
                    IsDirty = true;
                    return true;
                }
                return false;
            });

            
        }
    }
    
    
    #endregion

}
