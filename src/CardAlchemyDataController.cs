/*
 * Drives the card evolution window. It keeps only the player's cards that are the first material
 * of some recipe, shows them in a tile list, and shows the recipe for whichever card is selected.
 * InitAlchemyList must run first, since it loads the recipe list, the player's cards and items,
 * and the per-deck card counts that every later check reads. A tap changes the selection and
 * redraws the recipe area. OnAlchemy checks materials and gold and sends the evolution request; on
 * success it subtracts the materials and gold from the shared OutGameDataContainer, adds the new
 * card and reopens the window.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Assets;
using Assets.Revolve.Scripts.Utility.Prefab;
using HTTP;
using Revolve;
using Revolve.ApiModels;
using Revolve.ApiResponseData;
using Revolve.DataContainer;
using Revolve.Models;
using Revolve.ModelData;
using Revolve.Utility.MonoBehaviour;
using LANLEDOR.List;
using LANLEDOR.TransitionSystem;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;


public class CardAlchemyDataController : MonoBehaviour
{
    [SerializeField]
    private PrefabLoader windowHeader;

    private List<UserCardModel> userCardList;

    /// <summary>
    /// Item id to owned count, taken from the shared container in InitAlchemyList; an id missing
    /// here counts as not owned in CheckMaterial.
    /// </summary>
    private Dictionary<string,int> userItemMap;

    /// <summary>
    /// 現在取得している合成データ一覧（合成元カードで絞り込まれる）
    /// </summary>
    private List<MasterCardAlchemyModel> alchemyList;

    /// <summary>
    /// 選択しているカード進化データ
    /// </summary>
    private MasterCardAlchemyModel selectAlchemy;

    /// <summary>
    /// Card id to the number of copies held by decks; CheckMaterial subtracts these from what the
    /// player owns, and the same map is passed to the recipe area.
    /// </summary>
    private Dictionary<string, int> usedDeckCard = new Dictionary<string, int>();

    public Dictionary<string, int> UsedDeckCard
    {
        get { return usedDeckCard; }
    }


    /// <summary>
    /// Backing list for the tile list; it stays null until InitAlchemyList, and the tile callbacks
    /// produce nothing while it is null.
    /// </summary>
    private List<UserCardModel> alchemyBaseUserCardList;

    [SerializeField]
    private TileListLight alchemyUserCardTileList;

    [SerializeField]
    private AlchemyAreaController alchemyAreaController;

    /// <summary>
    /// Tile currently drawn as selected; set by TapUserCard, or by the tile injection when a redraw
    /// reaches the selected card id.
    /// </summary>
    private AlchemyUserCard selectUserCard;

    public AlchemyUserCard SelectUserCard
    {
        get { return selectUserCard; }
    }

    private UserCardModel selectUserCardModel;

    /// <summary>
    /// Used by the sort dialog and for each tile's display mode; the initial order of the list
    /// comes from CardModel.CurrentSortOption instead.
    /// </summary>
    private CardModel.SortOption NowSort = CardModel.SortOption.eHavingNum;

    public UserCardModel SelectUserCardModel
    {
        get { return selectUserCardModel; }
    }

    private void SetAlchemyList(List<MasterCardAlchemyModel> alchemyList)
    {
        this.alchemyList = alchemyList;
    }

    //デッキをみて使用カードを決める
    public void SetDeckList()
    {
        // For each card id the stored value ends up as the largest count found in any single deck,
        // not the sum: three copies in one deck and two in another give 3.
        var deckList = SingletonMonoBehaviour<OutGameDataContainer>.Instance.DeckList;
        usedDeckCard.Clear();
        foreach (var deck in deckList)
        {
            var cardList = deck.ToCardList();
            var currentCardId = string.Empty;

            foreach (var card in cardList)
            {
                // A run of the same id in a row is counted once; a later non-adjacent repeat is
                // counted again and yields the same count.
                if (currentCardId != card.ModelData.CardId)
                {
                    int count = cardList.Count(x => x.ModelData.CardId == card.ModelData.CardId);

                    if (usedDeckCard.ContainsKey(card.ModelData.CardId))
                    {
                        var num = usedDeckCard[card.ModelData.CardId];

                        //デッキにあるカード数よりも数が少なければ上書き
                        if (num <= count)
                        {
                            usedDeckCard[card.ModelData.CardId] = count;
                        }
                    }
                    else
                    {
                        usedDeckCard[card.ModelData.CardId] = count;
                    }

                    currentCardId = card.ModelData.CardId;
                }
            }
        }
    }

    /// <summary>
    /// Must be called before any tap or alchemy call. The deck counts are rebuilt first so the
    /// recipe area drawn at the end sees current values.
    /// </summary>
    public void InitAlchemyList(List<MasterCardAlchemyModel> alchemyList)
    {
        SetAlchemyList(alchemyList);

        userCardList = SingletonMonoBehaviour<OutGameDataContainer>.Instance.UserCardList;
        userItemMap = SingletonMonoBehaviour<OutGameDataContainer>.Instance.UserItems;

        SetDeckList();

        //ユーザが持ってる進化元カードのみのリスト
        var alchemyBaseIdList = alchemyList.Select(alchemyCard => alchemyCard.ModelData.MaterialId1);
        // A card stays only if its id is MaterialId1 of some recipe; the other material slots do
        // not qualify a card.
        alchemyBaseUserCardList = userCardList.Where(userCard => alchemyBaseIdList.Contains(userCard.ModelData.CardId)).ToList();
        alchemyBaseUserCardList = UserCardModel.Sort(alchemyBaseUserCardList, CardModel.CurrentSortOption);

        // With no qualifying card a dialog is shown and its button closes the window; nothing is
        // selected, so selectAlchemy stays unset.
        if (alchemyBaseUserCardList.Count <= 0)
        {
            //メッセージ：進化できるカードを所持していません
            TransitionSystem.openDialog("Dialog/SingleButtonDialog", R_M.Msg("2_3_5"));
            TransitionSystem.bindDialogPositiveButton(() =>
            {
                gameObject.GetComponent<Window>().asyncCloseWindow();
            });

            return;
        }

        // The first card after sorting becomes the default selection, and its recipe is drawn at
        // once.
        selectUserCardModel = alchemyBaseUserCardList[0];

        DrawAlchemyData(selectUserCardModel.ModelData.CardId);
    }

    private void Awake()
    {
        // All three tile callbacks treat a null list or an index outside it as no tile.
        alchemyUserCardTileList.GetListItemName = (int index) =>
        {
            if (alchemyBaseUserCardList == null)
            {
                return null;
            }

            if (0 <= index && index < alchemyBaseUserCardList.Count)
            {
                return "Card/Alchemy/AlchemyUserCard";
            }

            return null;
        };

        alchemyUserCardTileList.ListItemInitialize =
            (int index, GameObject gameObject) =>
            {
                if (alchemyBaseUserCardList == null)
                {
                    return;
                }

                if (0 <= index && index < alchemyBaseUserCardList.Count)
                {
                    var card = gameObject.GetComponent<AlchemyUserCard>();
                    card.ResetCard();
                }
            };

        alchemyUserCardTileList.ListItemInjection =
            (int index, GameObject gameObject) =>
            {
                if (alchemyBaseUserCardList == null)
                {
                    return;
                }

                if (0 <= index && index < alchemyBaseUserCardList.Count)
                {
                    var card = gameObject.GetComponent<AlchemyUserCard>();
                    card.SetDataController(this);
                    card.SetUserCardModel(alchemyBaseUserCardList[index], CardIconSimple.SortToModeType(NowSort));

                    // Selection is matched by card id, not by tile object, so after a redraw or
                    // re-sort whichever tile now holds the selected card is highlighted and stored
                    // in selectUserCard.
                    if (SelectUserCardModel != null && selectUserCardModel.ModelData.CardId == alchemyBaseUserCardList[index].ModelData.CardId)
                    {
                        card.OnSelect();
                        selectUserCard = card;
                    }
                    else
                    {
                        card.OnUnSelect();
                    }
                }
            };
    }

    private void Start()
    {
        var windowHeaderManager = windowHeader.GetScript<WindowHeaderManager>();
        Window window = gameObject.GetComponent<Window>();

        // Back closes the window. The sort button opens the dialog preset with NowSort; confirming
        // stores the choice, re-sorts the list and redraws the tiles, which pick up the new
        // display mode.
        windowHeaderManager.SetHeaderText_Sort("カード進化", "戻る", () =>
        {
            window.asyncCloseWindow();
        }, () =>
        {
            var sortDialog = TransitionSystem.openDialog<CardSortDialog>("Dialog/CardSortDialog");
            sortDialog.SetSortOption(NowSort);
            TransitionSystem.bindDialogPositiveButton(() =>
            {
                var sortOption = sortDialog.SortOption;
                NowSort = sortOption;
                alchemyBaseUserCardList = UserCardModel.Sort(alchemyBaseUserCardList, NowSort);
                alchemyUserCardTileList.ReDraw();
            });
        });
    }

    // Update is called once per frame
    void Update()
    {
    }

    //カードがタップされたら
    public void TapUserCard(AlchemyUserCard userCard)
    {
        if (selectUserCard != null)
        {
            // Tapping the card id that is already selected does nothing, so the recipe area is not
            // redrawn.
            if (selectUserCard.UserCard.ModelData.CardId == userCard.UserCard.ModelData.CardId)
            {
                return;
            }

            selectUserCard.OnUnSelect();
            userCard.OnSelect();
            selectUserCard = userCard;
            selectUserCardModel = userCard.UserCard;
            DrawAlchemyData(selectUserCardModel.ModelData.CardId);
        }
        else
        {
            // With no earlier selection there is nothing to unselect; the rest matches the branch
            // above.
            userCard.OnSelect();
            selectUserCard = userCard;
            selectUserCardModel = userCard.UserCard;
            DrawAlchemyData(selectUserCardModel.ModelData.CardId);
        }
    }

    public void DrawAlchemyData(string cardId)
    {
        // Only the first recipe whose MaterialId1 equals cardId is used; that result, null
        // included, becomes selectAlchemy and is passed to the area controller with the deck
        // counts.
        var alchemyModel = alchemyList.FirstOrDefault(alchemy => alchemy.ModelData.MaterialId1 == cardId);

        if (alchemyModel == null)
        {
            Debug.LogError("進化先が不明");
        }

        selectAlchemy = alchemyModel;

        alchemyAreaController.SetAlchemyData(alchemyModel,usedDeckCard);
    }

    public void OnAlchemy()
    {
        // When CanAlchemy fails it has already shown its own dialog, so nothing else happens here.
        if (CanAlchemy())
        {
            //メッセージ：進化しますか
            TransitionSystem.openDialog("Dialog/TwoButtonDialog", R_M.Msg("2_3_2"));
            TransitionSystem.bindDialogPositiveButton(() =>
            {
                //進化処理を変える

                //通信完了まで
                var sessionModel = SingletonMonoBehaviour<OutGameDataContainer>.Instance.SessionModel;
                Headers headers = sessionModel.GetHeaderData();
                var jsonApi = new JsonApiModel();
                bool isSuccess = false;
                bool isFailed = false;
                // The request names the recipe by its Id as a query parameter.
                var param = "?recipe_id=" + selectAlchemy.ModelData.Id;

                // isSuccess is read by the blocking callback below, so the UI stays blocked until
                // the response arrives.
                jsonApi.GetRequest<SuccessResponse>("card/evolution" + param, headers, null).Subscribe(res =>
                {
                    // Local data is changed before isSuccess is set, so the blocking callback sees
                    // success only after gold, materials and the new card have been applied.
                    Evolution();
                    isSuccess = true;
                }, ex =>
                {
                    isFailed = true;
                });

                // The callback returns true once a result is in. On success it recomputes the
                // container, plays a sound and opens the completion dialog, whose button reloads
                // CardAlchemyWindow; on failure it returns true with no dialog; while the request
                // is pending it returns false.
                FrontWindowEffecter.BlockingUi(this, () =>
                {
                    if (isSuccess)
                    {
                        //次画面に遷移
                        //DataContainerの再演算
                        SingletonMonoBehaviour<OutGameDataContainer>.Instance.ChangeUserModel();
                        SingletonMonoBehaviour<CRISoundPlayer>.Instance.PlaySe(CRISoundPlayer.SeTypeEnum.SE_05);

                        TransitionSystem.openDialog("Dialog/SingleButtonDialog", R_M.Msg("2_3_3"), true);
                        TransitionSystem.bindDialogPositiveButton(() =>
                        {
                            gameObject.GetComponent<Window>().asyncReplaceWindow("CardAlchemyWindow", true);
                        }, true);

                        return true;
                    }

                    return isFailed;
                });
            });
        }
    }


    private bool CanAlchemy()
    {
        // An empty material id counts as met. Example: a recipe needing card A x1 and card B x2,
        // with slots 3 and 4 empty, passes only if both CheckMaterial calls succeed.
        var material1 = string.IsNullOrEmpty(selectAlchemy.ModelData.MaterialId1) ? true :  CheckMaterial(selectAlchemy.ModelData.MaterialId1, selectAlchemy.ModelData.MaterialAmount1);
        var material2 = string.IsNullOrEmpty(selectAlchemy.ModelData.MaterialId2) ? true : CheckMaterial(selectAlchemy.ModelData.MaterialId2, selectAlchemy.ModelData.MaterialAmount2);
        var material3 = string.IsNullOrEmpty(selectAlchemy.ModelData.MaterialId3) ? true : CheckMaterial(selectAlchemy.ModelData.MaterialId3, selectAlchemy.ModelData.MaterialAmount3);
        var material4 = string.IsNullOrEmpty(selectAlchemy.ModelData.MaterialId4) ? true : CheckMaterial(selectAlchemy.ModelData.MaterialId4, selectAlchemy.ModelData.MaterialAmount4);

        if (!(material1 && material2 && material3 && material4))
        {
            //メッセージ：素材が足りません
            TransitionSystem.openDialog("Dialog/SingleButtonDialog", R_M.Msg("2_3_1"));
            return false;
        }

        //今回はゴールドチェックもいらないんだけど一応実装しておく
        var userModel = SingletonMonoBehaviour<OutGameDataContainer>.Instance.UserModel;
        // Gold is checked only after materials, so a player short on both sees just the material
        // message.
        if (userModel.ModelData.Gold < selectAlchemy.ModelData.Gold)
        {
            //メッセージ：ゴールドが足りません
            TransitionSystem.openDialog("Dialog/SingleButtonDialog", R_M.Msg("2_3_4"));
            return false;
        }

        return true;
    }

    /// <summary>
    /// Ids containing "card" are looked up as cards, any other id as an item. For both, the
    /// available count is owned minus deck-held: owning 5 with 3 in a deck and needing 3 fails,
    /// because 3 &gt; 2.
    /// </summary>
    private bool CheckMaterial(string materialId,int amount)
    {
        //カードチェック
        if (materialId.Contains("card"))
        {
            var userCard = userCardList.FirstOrDefault(userCard2 => userCard2.ModelData.CardId == materialId);

            int HaveNum = 0;
            // A card the player does not own counts as 0 owned.
            if (userCard != null)
            {
                HaveNum = userCard.ModelData.Num;
            }

            int usedNum = usedDeckCard.ContainsKey(materialId) ? usedDeckCard[materialId] : 0;
            //素材の条件を満たしていなかったら
            if (amount > HaveNum - usedNum)
            {
                return false;
            }
        }
        else
        {
            //アイテム
            if (userItemMap.ContainsKey(materialId))
            {
                var HaveNum = userItemMap[materialId];
                int usedNum = 0;

                if(usedDeckCard.ContainsKey(materialId))
                {
                    usedNum = usedDeckCard[materialId];
                }

                if(amount > HaveNum - usedNum)
                {
                    return false;
                }
            }
            else
            {
                // An item id not in the map fails whatever the amount.
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Applies the recipe to the shared local data: subtracts its gold, removes each non-empty
    /// material through SubMaterial, then adds one copy of EvolveCardId.
    /// </summary>
    private void Evolution()
    {
        //資金を減らす
        SingletonMonoBehaviour<OutGameDataContainer>.Instance.UserModel.ModelData.Gold -= selectAlchemy.ModelData.Gold;

        if (!string.IsNullOrEmpty(selectAlchemy.ModelData.MaterialId1))
        {
            SubMaterial(selectAlchemy.ModelData.MaterialId1, selectAlchemy.ModelData.MaterialAmount1);
        }

        if (!string.IsNullOrEmpty(selectAlchemy.ModelData.MaterialId2))
        {
            SubMaterial(selectAlchemy.ModelData.MaterialId2, selectAlchemy.ModelData.MaterialAmount2);
        }

        if (!string.IsNullOrEmpty(selectAlchemy.ModelData.MaterialId3))
        {
            SubMaterial(selectAlchemy.ModelData.MaterialId3, selectAlchemy.ModelData.MaterialAmount3);
        }

        if (!string.IsNullOrEmpty(selectAlchemy.ModelData.MaterialId4))
        {
            SubMaterial(selectAlchemy.ModelData.MaterialId4, selectAlchemy.ModelData.MaterialAmount4);
        }

        //創られたカードを増やす
        SingletonMonoBehaviour<OutGameDataContainer>.Instance.AddCard(selectAlchemy.ModelData.EvolveCardId, 1);
    }

    /// <summary>
    /// Routes ids by the same "card" substring rule as CheckMaterial, so checking and subtracting
    /// treat each id the same way.
    /// </summary>
    private void SubMaterial(string materialId,int amount)
    {
        //カードチェック
        if (materialId.Contains("card"))
        {
            SingletonMonoBehaviour<OutGameDataContainer>.Instance.SubCard(materialId, amount);
        }
        else
        {
            SingletonMonoBehaviour<OutGameDataContainer>.Instance.SubItem(materialId, amount);
        }
    }
}
