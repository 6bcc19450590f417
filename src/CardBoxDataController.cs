/*
 * Shows every master card in a tile list and grays out the ones the player does not own.
 * SetAllCardMaster and SetUserCardList supply the data, and until the master list is set the tile
 * callbacks produce nothing. The sort dialog writes the shared CardModel.CurrentSortOption, which
 * also sets each tile's display mode and is the initial sort read by the alchemy window.
 */
using System.Collections.Generic;
using Assets.Revolve.Scripts.Utility.Prefab;
using Revolve.Models;
using LANLEDOR.List;
using LANLEDOR.TransitionSystem;
using UnityEngine;

public class CardBoxDataController : MonoBehaviour
{
    [SerializeField]
    private TileListLight boxCardList;

    [SerializeField]
    private PrefabLoader windowHeader;

    private List<CardModel> allCardMaster;

    private List<UserCardModel> userCardList;

    /// <summary>
    /// Distinct ids of owned cards, used to choose each tile's gray frame.
    /// </summary>
    private List<string> haveCardIdList = new List<string>();

    private void Awake()
    {
        boxCardList.GetListItemName = (int index) =>
        {
            if (allCardMaster == null)
            {
                return null;
            }

            if (0 <= index && index < allCardMaster.Count)
            {
                return "Card/CardBox/BoxUserCard";
            }

            return null;
        };

        boxCardList.ListItemInitialize =
            (int index, GameObject gameObject) =>
            {
                if (allCardMaster == null)
                {
                    return;
                }

                if (0 <= index && index < allCardMaster.Count)
                {
                    var card = gameObject.GetComponent<CardBoxUserCard>();
                    card.ResetCard();
                }
            };

        boxCardList.ListItemInjection =
            (int index, GameObject gameObject) =>
            {
                if (allCardMaster == null)
                {
                    return;
                }

                if (0 <= index && index < allCardMaster.Count)
                {
                    var card = gameObject.GetComponent<CardBoxUserCard>();
                    card.SetCard(allCardMaster[index], CardIconSimple.SortToModeType(CardModel.CurrentSortOption));
                    card.SetDataController(this);

                    //所持していないカードはグレーアウト
                    if (haveCardIdList.Contains(allCardMaster[index].ModelData.CardId))
                    {
                        card.InVisibleGrayFrame();
                    }
                    else
                    {
                        card.VisibleGrayFrame();
                    }
                }
            };
    }

    private void Start()
    {
        var windowHeaderManager = windowHeader.GetScript<WindowHeaderManager>();
        Window window = GetComponent<Window>();

        windowHeaderManager.SetHeaderText_Sort("カードリスト", "戻る", () =>
        {
            // Back goes through the TransitionSystem instance named after this object's parent
            // rather than closing the window.
            var transitionSystem = TransitionSystem.getInstance(transform.parent.name);
            transitionSystem.back();
        }, () =>
        {
            var sortDialog = TransitionSystem.openDialog<CardSortDialog>("Dialog/CardSortDialog");
            sortDialog.SetSortOption(CardModel.CurrentSortOption);
            TransitionSystem.bindDialogPositiveButton(() =>
            {
                var sortOption = sortDialog.SortOption;
                CardModel.CurrentSortOption = sortOption;
                allCardMaster = CardModel.Sort(allCardMaster, CardModel.SortOption.eNone);
                boxCardList.ReDraw();
            });
        });
    }

    void Update()
    {
    }

    public void SetAllCardMaster(List<CardModel> cardList)
    {
        allCardMaster = cardList;
    }

    public void SetUserCardList(List<UserCardModel> userCardList)
    {
        this.userCardList = userCardList;

        // Several entries for the same card id add it only once.
        foreach (var userCard in userCardList)
        {
            if (!haveCardIdList.Contains(userCard.ModelData.CardId))
            {
                haveCardIdList.Add(userCard.ModelData.CardId);
            }
        }
    }
}
