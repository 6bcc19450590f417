/*
 * Represents a card the user owns, with a count, and resolves its master CardModel lazily. The
 * static Sort orders a list by a chosen option, with tie-breakers that end on CardId so the order
 * is fully determined. AddUserCard either adds to an existing entry's count or appends a new entry
 * and re-sorts. Sort and AddUserCard read master data through GetMaster on every key comparison,
 * which relies on the per-entry cache.
 */
using System.Collections.Generic;
using Revolve.Models.Abstract;
using UnityEngine;
using System.Linq;
using Revolve.ModelData;
using Revolve.DataContainer;
using Revolve.Utility.MonoBehaviour;

namespace Revolve.Models
{
    public class UserCardModel : ModelAbstract<UserCardModelData>
    {
        /// <summary>
        /// Per-entry cache of the master card, so repeated sort-key lookups do not query again.
        /// </summary>
        private CardModel _masterCardModel;

        public UserCardModel()
        {

        }

        public CardModel GetMaster()
        {
            // The cache holds only while the card ids match. On a mismatch the same instance is
            // reselected, not replaced.
            if (_masterCardModel != null && _masterCardModel.ModelData.CardId == this.ModelData.CardId) {
                return _masterCardModel;
            }

            _masterCardModel = _masterCardModel ?? new CardModel();
            _masterCardModel.Select(modelData.CardId);

            return _masterCardModel;
        }

        //ListSort
        public static List<UserCardModel> Sort(List<UserCardModel> userCardList, CardModel.SortOption option = CardModel.SortOption.eNone)
        {
            // Every sorting case returns a new list built by LINQ, and the input list is left
            // unchanged. eNothing returns the caller's list as it is.
            switch (option) {
                // Options that match no case fall through to the element ordering.
                default:
                case CardModel.SortOption.eElement:
                    // The order is element, then level ascending, then rarity descending, then
                    // card id. Example: two cards with the same element and level but rarity 3 and
                    // 5 put the rarity 5 card first.
                    return userCardList.OrderBy(x => x.GetMaster().ModelData.Element)
                                       .ThenBy(x => x.GetMaster().ModelData.Level)
                                       .ThenByDescending(x => x.GetMaster().ModelData.RarityId)
                                       .ThenBy(x => x.GetMaster().ModelData.CardId)
                                       .ToList();

                case CardModel.SortOption.eCost:
                    return userCardList.OrderBy(x => x.GetMaster().ModelData.Level)
                                       .ThenBy(x => x.GetMaster().ModelData.Element)
                                       .ThenByDescending(x => x.GetMaster().ModelData.RarityId)
                                       .ThenBy(x => x.GetMaster().ModelData.CardId)
                                       .ToList();

                case CardModel.SortOption.ePower:
                    // Higher power comes first. Ties are broken by element, level, rarity
                    // descending, then card id.
                    return userCardList.OrderByDescending(x => x.GetMaster().ModelData.Power)
                                       .ThenBy(x => x.GetMaster().ModelData.Element)
                                       .ThenBy(x => x.GetMaster().ModelData.Level)
                                       .ThenByDescending(x => x.GetMaster().ModelData.RarityId)
                                       .ThenBy(x => x.GetMaster().ModelData.CardId)
                                       .ToList();

                case CardModel.SortOption.eRarity:
                    // Higher rarity ids come first. Unlike the other cases, rarity does not appear
                    // again as a tie-breaker.
                    return userCardList.OrderByDescending(x => x.GetMaster().ModelData.RarityId)
                                       .ThenBy(x => x.GetMaster().ModelData.Element)
                                       .ThenBy(x => x.GetMaster().ModelData.Level)
                                       .ThenBy(x => x.GetMaster().ModelData.CardId)
                                       .ToList();

                case CardModel.SortOption.eRace:
                    return userCardList.OrderByDescending(x => x.GetMaster().ModelData.Race)
                                       .ThenBy(x => x.GetMaster().ModelData.Element)
                                       .ThenBy(x => x.GetMaster().ModelData.Level)
                                       .ThenByDescending(x => x.GetMaster().ModelData.RarityId)
                                       .ThenBy(x => x.GetMaster().ModelData.CardId)
                                       .ToList();

                case CardModel.SortOption.eHavingNum:
                    // The container is fetched once, and the owned count is queried for each
                    // entry's card id.
                    OutGameDataContainer outGameData = SingletonMonoBehaviour<OutGameDataContainer>.Instance;

                    //所持数量番号
                    return userCardList.OrderByDescending(x => outGameData.GetHaveCardNum(x.GetMaster().ModelData.CardId))
                                       .ThenBy(x => x.GetMaster().ModelData.Element)
                                       .ThenBy(x => x.GetMaster().ModelData.Level)
                                       .ThenByDescending(x => x.GetMaster().ModelData.RarityId)
                                       .ThenBy(x => x.GetMaster().ModelData.CardId)
                                       .ToList();

                case CardModel.SortOption.eNothing:
                    return userCardList;

                case CardModel.SortOption.eNone:
                    // eNone means "use the current global setting", so the list is sorted again
                    // with CardModel.CurrentSortOption.
                    return Sort(userCardList, CardModel.CurrentSortOption);
            }
        }

        //ListNewAdd
        public static List<UserCardModel> AddUserCard(List<UserCardModel> userCardList, string card_id, int num)
        {
            // Entries are matched by card id. Only the first match is updated.
            var target = userCardList.FirstOrDefault(x => x.ModelData.CardId == card_id);
            if (target != null) {
                // An existing entry is changed in place and the list is not re-sorted, because its
                // position keys do not depend on Num.
                target.ModelData.Num += num;

            } else {
                UserCardModelData data = new UserCardModelData{
                    CardId = card_id,
                    Num = num,
                };

                target = data.ToModel<UserCardModel, UserCardModelData>();
                userCardList.Add(target);
                // Sort returns a new list in most cases, so callers must use the returned list.
                // Example: adding ("A", 3) to a list holding A with 2 gives A with 5 in the same
                // list. Adding ("B", 1) appends B and returns a re-sorted list.
                userCardList = UserCardModel.Sort(userCardList);
            }

            return userCardList;
        }
    }//class 
}//namespace
