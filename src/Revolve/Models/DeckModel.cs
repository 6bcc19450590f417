/*
 * Keeps a deck as a comma-separated CardIds string in modelData plus a cached list of CardModel
 * objects, and keeps the two in step. ToCardList rebuilds the cache from the string whenever they
 * disagree. SetCardList and ToIdsString write the list back into the string.
 */
using System.Collections.Generic;
using System.Linq;
using Revolve.ModelData;

namespace Revolve.Models
{
    public class DeckModel : Abstract.ModelAbstract<DeckModelData>
    {
        List<CardModel> _cardList;

        public DeckModel()
        {
        }

        /// <summary>
        /// IdListを返す カードのリストが保持されていたらそちらを返す
        /// </summary>
        /// <returns></returns>
        public List<CardModel> ToCardList(CardModel.SortOption sortOption = CardModel.SortOption.eNone)
        {
            // The cache is reused only while its ids, joined in order, equal CardIds; a reordered
            // or changed string forces a reload from the database. With eNothing, the cached list
            // itself is returned.
            if (_cardList != null && CardListToIdsString(_cardList).Equals(modelData.CardIds) == true)
            {
                return CardModel.Sort(_cardList, sortOption);
            }
            _cardList = new List<CardModel>();
            // An empty CardIds still splits into one empty id, which Select logs as not found.
            var ids = modelData.CardIds.Split(new[] { ',' });

            foreach (var t in ids)
            {
                var card = new CardModel();
                card.Select(t);
                _cardList.Add(card);
            }
            return CardModel.Sort(_cardList, sortOption);
        }

        /// <summary>
        /// カードのリストからデッキ文字列を作る
        /// </summary>
        /// <returns></returns>
        public string ToIdsString()
        {
            if (_cardList == null || _cardList.Count <= 0)
            {
                modelData.CardIds = string.Empty;
                return modelData.CardIds;
            }
            var s = CardListToIdsString(_cardList);
            modelData.CardIds = s;
            return s;
        }

        public void SetCardList(List<CardModel> cardList)
        {
            _cardList = cardList;
            modelData.CardIds = ToIdsString();
        }

        public static string CardListToIdsString(List<CardModel> otherCardList)
        {
            if (otherCardList == null)
            {
                return string.Empty;
            }
            var ids = new string[otherCardList.Count];
            for (var i = 0; i < otherCardList.Count; i++)
            {
                ids[i] = otherCardList[i].ModelData.CardId;
            }
            // Uses the same comma that ToCardList splits on; for example, ids c1 and c2 become
            // c1,c2.
            return string.Join(",", ids);
        }

        public CardModel GetLeaderCard()
        {
            // Without a leader id, the first card is taken in the saved sort order, so the result
            // follows the player's sort setting.
            if (string.IsNullOrEmpty(modelData.LeaderCardId))
                return ToCardList()[0];

            return CardModel.GetCardModel(modelData.LeaderCardId);
        }

        public bool IsInMaintenanceCard()
        {
            var cardList = ToCardList();
            foreach (var card in cardList)
            {
                if (card.IsMaintenance())
                {
                    return true;
                }
            }
            return false;
        }
    }

}
