/*
 * Holds one card selected for sale, created with a count of zero. Sale totals come from the card's
 * master data: its sell group's per-unit price and craft points are multiplied by Num. A list of
 * these can be flattened into a "cardId:num" comma-separated string.
 */
using System.Collections.Generic;
using Revolve.Models.Abstract;
using Revolve.ModelData;

namespace Revolve.Models
{
    public class SellCardModel : ModelAbstract<SellCardModelData>
    {
        private CardModel _masterCardModel;

        public SellCardModel(string cardId)
        {
            SellCardModelData modelData = new SellCardModelData();
            modelData.CardId = cardId;
            modelData.Num = 0;
            this.modelData = modelData;
        }

        public CardModel GetCardModel()
        {
            // The cached master is reused only while its card id still matches. Otherwise the same
            // CardModel instance is reselected with the current id.
            if (_masterCardModel != null && _masterCardModel.ModelData.CardId == this.ModelData.CardId) {
                return _masterCardModel;
            }

            _masterCardModel = _masterCardModel ?? new CardModel();
            _masterCardModel.Select(modelData.CardId);

            return _masterCardModel;
        }

        public int GetSellPrice()
        {
            SellGroupModel sellGroupModel = GetCardModel().GetSellGroupModel();
            // Example: a unit price of 50 with Num 3 gives 150. A Num of 0 always gives 0.
            return sellGroupModel.ModelData.Price * modelData.Num;
        }

        public int GetSellCraftPoint()
        {
            SellGroupModel sellGroupModel = GetCardModel().GetSellGroupModel();
            return sellGroupModel.ModelData.ToCraftPoint * modelData.Num;
        }

        public static string ListToIdString(List<SellCardModel> sellCardList) {
            string result = string.Empty;

            // Despite its name, this is a counter, so a comma is added before every entry except
            // the first.
            var isFirst = 0;

            foreach (var target in sellCardList) {
                if (isFirst != 0) {
                    result += ",";
                }
                isFirst++;

                // Example: cards A with 2 and B with 1 give "A:2,B:1". An empty list gives an
                // empty string.
                result += target.modelData.CardId;
                result += ":";
                result += target.modelData.Num;
            }

            return result;
        }

    }//class 
}//namespace
