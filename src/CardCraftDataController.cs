/*
 * Drives the card crafting screen. A tile list shows the master cards it is given, and tapping one
 * selects it and shows its craft cost, the player's owned count and its per-deck limit. The craft
 * button spends craft points to add one copy. SetUserCardList has to run before SetAllCardMaster,
 * because SetAllCardMaster selects the first sorted card and draws its data from the user card
 * list. A successful craft updates the shared container, rebuilds the owned-ID list, pushes it
 * through HaveCardChangeStream and redraws the panel.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using LANLEDOR;
using LANLEDOR.TransitionSystem;
using LANLEDOR.List;
using System.Linq;

using Revolve.Models;
using Revolve.Utility.MonoBehaviour;
using Revolve.DataContainer;
using Revolve.ApiResponseData;
using HTTP;
using Revolve.ApiModels;
using Assets;
using Assets.Revolve.Scripts.Utility.Prefab;
using UniRx;
using System;

public class CardCraftDataController : MonoBehaviour {

    [SerializeField]
    private TileListLight boxCardList;

    private List<CardModel> allCardMaster;

	/// <summary>
	/// Holds each owned card ID once. The property hands out this same list instance, which
	/// SetUserCardList clears and refills in place, so holders of it see later changes.
	/// </summary>
	private List<string> haveCardIdList = new List<string>();
	public List<string> HaveCardIdList{ get { return haveCardIdList; } }

	/// <summary>
	/// Emits the owned-ID list after each successful craft. Being a Subject, it gives nothing to
	/// subscribers that join later.
	/// </summary>
	protected Subject<List<string>> haveCardChangeStream = new Subject<List<string>> ();
	public IObservable<List<string>> HaveCardChangeStream { get { return haveCardChangeStream.AsObservable ();} }
	
	//ユーザーのカード
    private List<UserCardModel> userCardList;

    private CardModel.SortOption NowSort = CardModel.SortOption.eHavingNum;

    /// <summary>
    /// The tile script currently showing the selected card. It can be null while
    /// selectCraftCardModel is set, because SetAllCardMaster chooses the model before any tile is
    /// drawn.
    /// </summary>
    private CardCraftCard selectCraftCard;

    private CardModel selectCraftCardModel;

    [SerializeField]
    private Text needCraftPoint;

    [SerializeField]
    private Text cardHaveNum;

    [SerializeField]
    private Text deckMaxNum;

    [SerializeField]
    private PrefabLoader windowHeader;

    private void Awake(){
        // Returns a prefab path only for indices inside allCardMaster, so the list shows nothing
        // until SetAllCardMaster has run.
        boxCardList.GetListItemName = (int index) => {
            if (allCardMaster == null){
                return null;
            }
            if (0 <= index && index < allCardMaster.Count){
                return "Card/Craft/CraftCard";
            }
            return null;
        };
        boxCardList.ListItemInitialize = (int index, GameObject gameObject) => {
            if (allCardMaster == null){
                return;
            }
            if (0 <= index && index < allCardMaster.Count){
                CardCraftCard script = gameObject.GetComponent<CardCraftCard>();
                script.ResetCard();
            }
        };
        // Tiles only appear after SetAllCardMaster, so selectCraftCardModel is already set here.
        // Matching by card ID rather than by script lets a redrawn or reused tile take back the
        // selected look and become selectCraftCard.
        boxCardList.ListItemInjection = (int index, GameObject gameObject) => {
            if (allCardMaster == null){
                return;
            }
            if (0 <= index && index < allCardMaster.Count){
                CardCraftCard script = gameObject.GetComponent<CardCraftCard>();
                script.SetCard(allCardMaster[index],CardIconSimple.SortToModeType(NowSort));
                script.SetDataController(this);

                //既に選んでいたカードIDと表示してるカード名が一緒だったら、選択状態に持って行く
                if (selectCraftCardModel.ModelData.CardId == script.CardModel.ModelData.CardId){
                    script.OnSelect();
                    selectCraftCard = script;
                    
                }else{
                    script.OnUnSelect();
                }
            }
        };
    }

	// Use this for initialization
	void Start () {
        WindowHeaderManager windowHeaderManager = windowHeader.GetScript<WindowHeaderManager>();
        Window window = GetComponent<Window>();

        windowHeaderManager.SetHeaderText_Sort ("カード作成", "戻る", delegate {
            TransitionSystem transitionSystem = TransitionSystem.getInstance (transform.parent.name);
            transitionSystem.back ();

        }, delegate {
                                
            CardSortDialog sortDialog = TransitionSystem.openDialog<CardSortDialog>("Dialog/CardSortDialog");
            sortDialog.SetSortOption(NowSort);
            TransitionSystem.bindDialogPositiveButton(
                delegate(){
                                
                    // On confirm the chosen order is stored, allCardMaster is re-sorted and the
                    // list redrawn, and the injection callback marks the selected card again by
                    // its ID.
                    CardModel.SortOption nextSort = sortDialog.SortOption;
                    NowSort = nextSort;
                    allCardMaster = CardModel.Sort(allCardMaster, NowSort);
                    boxCardList.ReDraw();
                                
                }, false
            );

        });
	}

    /// <summary>
    /// Tiles call this when tapped. A card with the same ID as the current selection does nothing;
    /// otherwise the old tile is unselected, the new one selected and the panel redrawn. When no
    /// tile is stored yet, only the new tile is marked.
    /// </summary>
    public void TapCraftCard(CardCraftCard craftCard){
        
        if (selectCraftCard != null){
            if(selectCraftCardModel.ModelData.CardId == craftCard.CardModel.ModelData.CardId){
                return;
            }
            selectCraftCard.OnUnSelect();
            craftCard.OnSelect();
            selectCraftCard = craftCard;
            selectCraftCardModel = craftCard.CardModel;

            this.DrawCraftData(selectCraftCardModel);
        }else{
            craftCard.OnSelect();
            selectCraftCard = craftCard;
            selectCraftCardModel = craftCard.CardModel;

            this.DrawCraftData(selectCraftCardModel);
        }
    }

    /// <summary>
    /// Fills the three panel texts for the given card. The owned count falls back to 0 when the
    /// user has no entry with that card ID. userCardList must be set first, since FirstOrDefault
    /// throws on a null source.
    /// </summary>
    public void DrawCraftData(CardModel craftCard){

        SellGroupModel sellGroupModel = craftCard.GetSellGroupModel();

        needCraftPoint.text = sellGroupModel.ModelData.NeedCraftPoint.ToString();

        UserCardModel ucm = userCardList.FirstOrDefault(x => x.ModelData.CardId == craftCard.ModelData.CardId);
        int haveNum = 0;
        if (ucm != null){
            haveNum = ucm.ModelData.Num;
        }
        cardHaveNum.text = haveNum.ToString();

        int Num = craftCard.ModelData.CardLimitInDeck;
        deckMaxNum.text = Num.ToString();
    }

	// Update is called once per frame
	void Update () {
	
	}

    /// <summary>
    /// Sorts the master list with the current order and selects its first card, so the list must
    /// hold at least one card.
    /// </summary>
    public void SetAllCardMaster(List<CardModel> cardList){

        allCardMaster = CardModel.Sort(cardList, NowSort);

        selectCraftCardModel = allCardMaster[0];
        //選ばれているカードのデータをセットするしておく
        this.DrawCraftData(selectCraftCardModel);
    }

    /// <summary>
    /// Keeps the given list and rebuilds haveCardIdList with each card ID once; entries with IDs A,
    /// A, B give [A, B].
    /// </summary>
    public void SetUserCardList(List<UserCardModel> userCardList){
		haveCardIdList.Clear();
		this.userCardList = userCardList;

		foreach(UserCardModel card in userCardList){
			if (haveCardIdList.Contains(card.ModelData.CardId)){
				continue;
			}else{
				haveCardIdList.Add(card.ModelData.CardId);
			}
		}
    }

    /// <summary>
    /// Asks for confirmation first. After OK, too few craft points shows a message and stops, for
    /// example 80 points against a cost of 100. If the user already owns at least the card's
    /// per-deck limit, a second confirmation must be accepted before the request goes out;
    /// otherwise it is sent directly.
    /// </summary>
    public void OnCraftButton(){
        TransitionSystem.openDialog("Dialog/TwoButtonDialog", R_M.Msg("2_5_2", string.Empty), false);
        TransitionSystem.bindDialogPositiveButton(
            delegate(){
                SellGroupModel sellGroupModel = selectCraftCardModel.GetSellGroupModel();
                UserModel userModel = OutGameDataContainer.Instance.UserModel;

                if (userModel.ModelData.CraftPoint < sellGroupModel.ModelData.NeedCraftPoint){
                    TransitionSystem.openDialog("Dialog/SingleButtonDialog", R_M.Msg("2_5_1", string.Empty), true);
                    return;
                }

                //マックスで持っているかの確認
                UserCardModel ucm = userCardList.FirstOrDefault(x => x.ModelData.CardId == selectCraftCardModel.ModelData.CardId);

                if (ucm != null && ucm.ModelData.Num >= ucm.GetMaster().ModelData.CardLimitInDeck){
                    //マックス持っている場合は、その旨の警告を出し、OKだったらそのまま交換
                    TransitionSystem.openDialog("Dialog/TwoButtonDialog", R_M.Msg("2_5_4", string.Empty), true);
                    TransitionSystem.bindDialogPositiveButton(
                        delegate(){
                            CraftApiAccess();
                    }, true);

                }else{
                    CraftApiAccess();
                }
            }, false);
    }

    /// <summary>
    /// Sends the craft to the server; the local state is updated, and the success dialog and sound
    /// appear, only once the response sets the flag.
    /// </summary>
    private void CraftApiAccess(){

        SessionModel sessionModel = OutGameDataContainer.Instance.SessionModel;

        Headers headers = sessionModel.GetHeaderData();
        JsonApiModel api = new JsonApiModel();
        // The subscription callbacks set these flags and the blocking callback below reads them,
        // which is how the request outcome reaches the UI.
        bool isSucceed = false;
        bool isFailed = false;

        string getString = "?card_id=" + selectCraftCardModel.ModelData.CardId;

		api.GetRequest<CardCraftResponse>("card/creating" + getString, headers, null).Subscribe(
			(CardCraftResponse res) => {
                Craft();
                isSucceed = true;
            },
			(System.Exception ex) => {
                // On error only this flag is set, so no local data changes and no message appears.
                isFailed = true;
            });

        // The UI stays blocked until the callback returns true, that is until the request has
        // succeeded or failed.
        FrontWindowEffecter.BlockingUi(this, delegate {
            if (isFailed){
                return true;
            }
            if (isSucceed){
                Revolve.Utility.MonoBehaviour.SingletonMonoBehaviour<CRISoundPlayer>.Instance.PlaySe (CRISoundPlayer.SeTypeEnum.SE_05);
                TransitionSystem.openDialog("Dialog/SingleButtonDialog", R_M.Msg("2_5_3", string.Empty), true);
                return true;
            }
            return false;
        });
	                
    }

    /// <summary>
    /// Applies a confirmed craft to local data. The owned cards are read back from the container
    /// after AddCard so the new count is seen. Then the cost is subtracted, so 300 craft points
    /// minus a cost of 100 leaves 200. SetUserCardList rebuilds the owned IDs before they are
    /// emitted and the panel redrawn.
    /// </summary>
    private void Craft(){

        OutGameDataContainer container = OutGameDataContainer.Instance;

        //カードの所持数を増やす
        container.AddCard(selectCraftCardModel.ModelData.CardId, 1);

        userCardList = container.UserCardList;

        //カードの必要ポイントを見て、所持クラフトポイントからその必要ポイント分を減らす。
        SellGroupModel sellGroupModel = selectCraftCardModel.GetSellGroupModel();

        container.UserModel.ModelData.CraftPoint -= sellGroupModel.ModelData.NeedCraftPoint;
        container.ChangeUserModel();

        //userCardListにカードの所持数をセットする
        this.SetUserCardList(userCardList);

        haveCardChangeStream.OnNext(haveCardIdList);

        this.DrawCraftData(selectCraftCardModel);
    }
}
