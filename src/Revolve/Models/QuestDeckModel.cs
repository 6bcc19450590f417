/*
 * Wraps a fixed quest deck row holding twenty card ids plus an optional leader id. ToCardList
 * resolves the twenty cards once, caches the list, and returns it sorted on each call.
 * GetLeaderCard and IsInMaintenanceCard both build on that list, so whichever of them runs first
 * fills the cache.
 */
using System.Collections.Generic;

using Revolve.ModelData;
using Revolve.Models.Abstract;

namespace Revolve.Models
{
	public class QuestDeckModel : ModelAbstract<QuestDeckModelData>
    {
        public const string TableName = "quest_deck";

        /// <summary>
        /// Built once from Card1 to Card20 in that order and then reused, so a later change to
        /// modelData is not reflected.
        /// </summary>
        List<CardModel> _cardList;

        public QuestDeckModel()
		{
		}

        public List<CardModel> ToCardList(CardModel.SortOption sortOption = CardModel.SortOption.eElement)
        {
            // The cached list goes to CardModel.Sort with the requested option on every call, so
            // each caller can choose its own order.
            if (this._cardList != null) 
            {
                return CardModel.Sort(this._cardList, sortOption); 
			}

            // Every slot is looked up and added, so the list holds twenty entries, one per Card
            // field.
            this._cardList = new List<CardModel>();

			this._cardList.Add (CardModel.GetCardModel (this.modelData.Card1));
			this._cardList.Add (CardModel.GetCardModel (this.modelData.Card2));
			this._cardList.Add (CardModel.GetCardModel (this.modelData.Card3));
			this._cardList.Add (CardModel.GetCardModel (this.modelData.Card4));
			this._cardList.Add (CardModel.GetCardModel (this.modelData.Card5));
            
			this._cardList.Add (CardModel.GetCardModel (this.modelData.Card6));
			this._cardList.Add (CardModel.GetCardModel (this.modelData.Card7));
			this._cardList.Add (CardModel.GetCardModel (this.modelData.Card8));
			this._cardList.Add (CardModel.GetCardModel (this.modelData.Card9));
			this._cardList.Add (CardModel.GetCardModel (this.modelData.Card10));
            

			this._cardList.Add (CardModel.GetCardModel (this.modelData.Card11));
			this._cardList.Add (CardModel.GetCardModel (this.modelData.Card12));
			this._cardList.Add (CardModel.GetCardModel (this.modelData.Card13));
			this._cardList.Add (CardModel.GetCardModel (this.modelData.Card14));
			this._cardList.Add (CardModel.GetCardModel (this.modelData.Card15));
            

			this._cardList.Add (CardModel.GetCardModel (this.modelData.Card16));
			this._cardList.Add (CardModel.GetCardModel (this.modelData.Card17));
			this._cardList.Add (CardModel.GetCardModel (this.modelData.Card18));
			this._cardList.Add (CardModel.GetCardModel (this.modelData.Card19));
			this._cardList.Add (CardModel.GetCardModel (this.modelData.Card20));


            return CardModel.Sort(this._cardList, sortOption);
        }

        public static QuestDeckModel GetQuestDeckModel (string id)
        {
            var datas = DbModels.DbModel.SimpleSelect<QuestDeckModelData>(TableName, "deck_id", id);
            if (datas.Count <= 0)
            {
                UnityEngine.Debug.LogError ("Not Found QuestDeck deck_id = " + id);
                return null;
            }
            var data = datas [0];
            return data.ToModel<QuestDeckModel, QuestDeckModelData> ();
        }

        public CardModel GetLeaderCard()
        {
            // Without a leader id, the leader is the first card after the default eElement sort,
            // which need not be Card1.
            if (string.IsNullOrEmpty(modelData.LeaderCardId))
            {
                // デフォルトのリーダ設定がなければ先頭のカードをリーダーに
                return this.ToCardList()[0];
            }
            
            return CardModel.GetCardModel(modelData.LeaderCardId);
        }

        public bool IsInMaintenanceCard()
        {
            // Returns true as soon as any card reports maintenance, and false only after every
            // card has been checked.
            var cardList = this.ToCardList();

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
