/*
 * Loads card rows from the card_master table into CardModel instances and orders card lists for
 * display. Lookups by card_id either fill the current instance (Select) or build a new one
 * (GetCardModel). GetAllModel returns every row whose available column is '1', optionally sorted.
 * Sort picks one of several LINQ orderings, each ending with CardId as the last tie-breaker, and
 * its eNone case falls back to the option saved through PlayerPrefsManager via CurrentSortOption.
 * The other instance methods map the loaded data onto CardData, a sell-group model and an icon
 * path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Revolve.Card;
using Revolve.DataContainer;
using Revolve.DbModels;
using Revolve.DbModels.Abstract;
using Revolve.ModelData;
using Revolve.Utility;
using Revolve.Utility.MonoBehaviour;
using UnityEngine;

namespace Revolve.Models
{
    public class CardModel : Abstract.ModelAbstract<CardModelData>
    {
        public const string TableName = "card_master";

        /// <summary>
        /// CurrentSortOption persists these values as ints, so reordering or renumbering members
        /// changes what an already saved preference means.
        /// </summary>
        public enum SortOption
        {
            eElement = 0,
            ePower = 1,
            eCost = 2,
            eRarity = 3,
            eRace = 4,
            eHavingNum = 5,
            eNothing = 6,
            eNone = 7
        }

        readonly DbCardModel dbCard = new DbCardModel();

        /// <summary>
        /// Stored as an int, so a stored number outside the enum still casts, and Sort's default
        /// branch then orders it like eElement; for example, a saved 9 sorts by element.
        /// </summary>
        public static SortOption CurrentSortOption
        {
            get
            {
                var num = PlayerPrefsManager.CardSortOption;
                return (SortOption) num;
            }
            set { PlayerPrefsManager.SetCardSortOption((int) value); }
        }

        /// <summary>
        /// Fills this instance from the first row matching cardId; when nothing matches it only
        /// logs, leaving any earlier modelData in place.
        /// </summary>
        public void Select(string cardId)
        {
            var list = DbModel.SimpleSelect<CardModelData>(TableName, "card_id", cardId);

            if (list.Count <= 0)
            {
                Debug.LogError("Not Found Card card_id = " + cardId);
                return;
            }

            var card = list[0];
            modelData = card;
        }

        /// <summary>
        /// Any Maintenance value above zero counts as under maintenance; zero or negative does not.
        /// </summary>
        public bool IsMaintenance()
        {
            return 0 < modelData.Maintenance;
        }

        public static List<CardModel> GetAllModel(bool isSort = false,
            SortOption sortOption = SortOption.eNone)
        {
            var query = string.Format("SELECT * from {0} WHERE available = '1';", TableName);
            var list = DbModelAbstract.Get<CardModelData>(query);

            // A null query result is returned to the caller as null rather than as an empty list.
            if (list == null)
            {
                Debug.LogError(string.Format("SELECT * from {0} WHERE available = 1;", TableName));
                return null;
            }

            var models = new List<CardModel>();
            foreach (var data in list)
            {
                models.Add(data.ToModel<CardModel, CardModelData>());
            }
            // Without isSort the rows stay in query order; with isSort and the default eNone, the
            // saved preference decides the order.
            return isSort ? Sort(models, sortOption) : models;
        }

        /// <summary>
        /// Deprecate:: SimpleSelectで特定の条件時にlist用意すべき
        /// </summary>
        /// <param name="cardId"></param>
        /// <returns></returns>
        public static CardModel GetCardModel(string cardId)
        {
            // Unlike Select, this builds a new model and returns null when no row matches; extra
            // matching rows are ignored.
            var list = DbModel.SimpleSelect<CardModelData>(TableName, "card_id", cardId);

            if (list.Count <= 0)
            {
                Debug.LogError("Not Found Card card_id = " + cardId);
                return null;
            }
            var card = list[0];
            return card.ToModel<CardModel, CardModelData>();
        }

        /// <summary>
        /// Get Card Icon Image resource path
        /// Needs card_image_id  When change 'card_id'  
        /// </summary>
        /// <returns></returns>
        public string GetIconResoucePath()
        {
            // The path is derived from CardId, not from CardImageId.
            return Utility.Resource.ResourcePathManager.GetItemResoucePath(modelData.CardId);
        }

        public CardData ToCommonCardData()
        {
            // ChgCost and Level both take modelData.Level, Reality takes RarityId, and
            // AntiBattleDestruction, AtkCost and AttackPriority are always 0 here.
            var cardData = new CardData
            {
                AnimaDesc = modelData.AnimaDesc,
                AnimaSkill = modelData.AnimaSkill,
                AntiBattleDestruction = 0,
                AtkCost = 0,
                AtkCount = modelData.AttackCount,
                AttackPriority = 0,
                ChgCost = modelData.Level,
                Element = modelData.Element,
                GimmickDesc = modelData.GimmicDesc,
                GimmicSkill = modelData.GimmicSkill,
                Id = modelData.CardId,
                ImageId = modelData.CardImageId,
                Level = modelData.Level,
                Name = modelData.Name,
                Power = modelData.Power,
                Race = modelData.Race,
                Reach = modelData.Reach,
                Reality = modelData.RarityId,
                EffectId = modelData.EffectId,
                AnimaTiming = modelData.AnimaTiming,
                GimmickTiming = modelData.GimmicTiming,
                SilhouetteColor = modelData.SilhouetteColor
            };

            return cardData;
        }

        public SellGroupModel GetSellGroupModel()
        {
            // With no sell group or a non-positive rarity, a model with fixed values is built
            // locally and returned after an error log, so this branch never yields null.
            if (string.IsNullOrEmpty(modelData.SellGroup) || modelData.RarityId <= 0)
            {
                var errordata = new SellGroupModelData()
                {
                    Name = string.Empty,
                    NeedCraftPoint = 12345,
                    ToCraftPoint = 12345,
                    Price = 200
                }.ToModel<SellGroupModel, SellGroupModelData>();
                Debug.LogError("CardMode::GetSellGroupModel SellGroup or RarityId is invalid data");
                return errordata;
            }

            // The lookup is keyed by both the sell group and the rarity.
            return SellGroupModel.GetSellGroupModelFist(modelData.SellGroup, modelData.RarityId);
        }

        /// <summary>
        /// Each branch except eNothing returns a new list from ToList, so the input list is not
        /// reordered; eNothing returns the same instance. Ending every chain with CardId keeps the
        /// order the same between calls for distinct ids.
        /// </summary>
        public static List<CardModel> Sort(List<CardModel> cardList, SortOption option = SortOption.eNone)
        {
            switch (option)
            {
                case SortOption.eElement:
                default:
                    // For element order, cards with equal Element are ranked by lower Level first,
                    // then higher RarityId, then CardId.
                    return cardList.OrderBy(x => x.ModelData.Element)
                        .ThenBy(x => x.ModelData.Level)
                        .ThenByDescending(x => x.ModelData.RarityId)
                        .ThenBy(x => x.ModelData.CardId)
                        .ToList();
                case SortOption.eCost:
                    return cardList.OrderBy(x => x.ModelData.Level)
                        .ThenBy(x => x.ModelData.Element)
                        .ThenByDescending(x => x.ModelData.RarityId)
                        .ThenBy(x => x.ModelData.CardId)
                        .ToList();
                case SortOption.ePower:
                    return cardList.OrderByDescending(x => x.ModelData.Power)
                        .ThenBy(x => x.ModelData.Element)
                        .ThenBy(x => x.ModelData.Level)
                        .ThenByDescending(x => x.ModelData.RarityId)
                        .ThenBy(x => x.ModelData.CardId)
                        .ToList();
                case SortOption.eRarity:
                    return cardList.OrderByDescending(x => x.ModelData.RarityId)
                        .ThenBy(x => x.ModelData.Element)
                        .ThenBy(x => x.ModelData.Level)
                        .ThenBy(x => x.ModelData.CardId)
                        .ToList();
                case SortOption.eRace:
                    return cardList.OrderByDescending(x => x.ModelData.Race)
                        .ThenBy(x => x.ModelData.Element)
                        .ThenBy(x => x.ModelData.Level)
                        .ThenByDescending(x => x.ModelData.RarityId)
                        .ThenBy(x => x.ModelData.CardId)
                        .ToList();
                case SortOption.eHavingNum:
                    // Owned counts come from the OutGameDataContainer singleton, so the order
                    // reflects the counts held there at sort time.
                    var outGameData = SingletonMonoBehaviour<OutGameDataContainer>.Instance;

                    return cardList.OrderByDescending(
                        x => outGameData.GetHaveCardNum(x.ModelData.CardId))
                        .ThenBy(x => x.ModelData.Element)
                        .ThenBy(x => x.ModelData.Level)
                        .ThenByDescending(x => x.ModelData.RarityId)
                        .ThenBy(x => x.ModelData.CardId)
                        .ToList();
                case SortOption.eNothing:
                    return cardList;
                case SortOption.eNone:
                    // Recurses with the saved option; a saved eNone is treated as element order.
                    var saved = CurrentSortOption;
                    return Sort(cardList, saved == SortOption.eNone ? SortOption.eElement : saved);
            }
        }
    }
}
