/*
 * Shows a deck's summary and builds one tile per card from a loaded prefab, flagging the leader
 * card.
 */
using System.Collections.Generic;
using Revolve.ApiModels;
using Revolve.Models;
using LANLEDOR.List;
using LANLEDOR.TransitionSystem;
using UnityEngine;

/// <summary>
/// デッキの内容を表示するプレビューダイアログ
/// </summary>
public class DeckPreviewDialog : Dialog
{
    [SerializeField]
    DeckInfoController deckInfo;


    /// <summary>
    /// デッキのタイルの表示リスト
    /// </summary>
    [SerializeField]
    TileList deckTileList;


    /// <summary>
    /// デッキ情報をセットする
    /// </summary>
    /// <param name="deckCardList">デッキのカードリスト</param>
    /// <param name="leaderCardId">リーダーカードのID</param>
    public void SetDeckCardList(List<CardModel> deckCardList, string leaderCardId)
    {
        this.deckInfo.SetDeckInfo(string.Empty, deckCardList);

        var prefab = TransitionSystemLoader.load<GameObject>(
            "Card/Deck/DeckListCard"
            );

        // Only the first card whose id matches leaderCardId is flagged. Later copies of the same
        // card stay ordinary, and an empty id flags none.
        bool isLeader = false;
        foreach (CardModel card in deckCardList)
        {
            var item = Instantiate(prefab);
            var deckCard = item.GetComponent<DeckListCard>();
            deckCard.SetCard(card);
            // Cleared explicitly so each tile starts as a non-leader before the match check.
            deckCard.SetLeader(false);

            if ( !isLeader && !string.IsNullOrEmpty(leaderCardId) && card.ModelData.CardId == leaderCardId )
            {
                deckCard.SetLeader(true);
                isLeader = true;
            }
            deckTileList.AddItem(item);
        }

        // Runs once after all tiles are added, so the scroll area fits the final count.
        deckTileList.ResizeScrollArea();
    }
}
