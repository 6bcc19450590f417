/*
 * Builds Resources-relative paths for card images, reward icons, avatar images and scenario icons,
 * and loads the card sprites with Resources.Load. Card paths prefer an image or background id,
 * falling back to the card id or element when that id is empty. GetItemResoucePath maps a reward
 * item to a path by its ReceiveManager category, reusing the card, avatar, costume, item and
 * scenario helpers; the avatar and costume helpers return fixed placeholder paths when a lookup
 * throws.
 */
using Revolve.Models;
namespace Revolve.Utility.Resource
{
    /// <summary>
    /// リソースの場所を一任するクラス
    /// </summary>
    public static class ResourcePathManager
    {
        /// <summary>
        /// Prefix shared by the reward icons; GetItemResoucePath and GetItemIcon write it out as
        /// literals instead.
        /// </summary>
        public const string CommonPath = "Common/Reward/";
        #region カードリソースID

        /// <summary>
        /// カードのサムネイル画像を取得する
        /// </summary>
        public static class CardResource
        {
            public static UnityEngine.Sprite GetCardThumbnailSmall(CardModel model)
            {
                // Resources.Load returns null when no sprite exists at the built path.
                return UnityEngine.Resources.Load<UnityEngine.Sprite>(GetCardThumbnailSmallPath(model));
            }

            public static string GetCardThumbnailSmallPath(CardModel model)
            {
                // An empty or null CardImageId falls back to CardId: CardId "c100" with no image
                // id gives "Card/ThumbSmall/c100_s", and image id "c100b" gives
                // "Card/ThumbSmall/c100b_s".
                var path = string.IsNullOrEmpty(model.ModelData.CardImageId) == true ?
                    string.Format("Card/ThumbSmall/{0}_s", model.ModelData.CardId) :
                    string.Format("Card/ThumbSmall/{0}_s", model.ModelData.CardImageId);
                return path;
            }
        }

        /// <summary>
        /// カード詳細表示用画像
        /// </summary>
        public static class CardDetailResource
        {
            /// <summary>
            /// Frames for rarities 1 to 4, looked up at rarity - 1.
            /// </summary>
            private static readonly string[] RarityFrameFiles = new string[]
            {
                "Card/UI/card_detail_flame_01_nomal_00",
                "Card/UI/card_detail_flame_02_rare_00",
                "Card/UI/card_detail_flame_03_veryrare_00",
                "Card/UI/card_detail_flame_04_legend_00"
            };
            /// <summary>
            /// Backgrounds for elements 1 to 6, looked up at Element - 1 in GetCardDetailBack.
            /// </summary>
            private static readonly string[] ElementBackFiles = new string[]
            {
                "Card/UI/card_detail_bg_attribute_01_00",
                "Card/UI/card_detail_bg_attribute_02_00",
                "Card/UI/card_detail_bg_attribute_03_00",
                "Card/UI/card_detail_bg_attribute_04_00",
                "Card/UI/card_detail_bg_attribute_05_00",
                "Card/UI/card_detail_bg_attribute_06_00"                
            };
            private static readonly string[] ElementIconFiles = new string[]
            {
                "Card/UI/card_detail_i_attribute_01_00",
                "Card/UI/card_detail_i_attribute_02_00",
                "Card/UI/card_detail_i_attribute_03_00",
                "Card/UI/card_detail_i_attribute_04_00",
                "Card/UI/card_detail_i_attribute_05_00",
                "Card/UI/card_detail_i_attribute_06_00"
            };
            /// <summary>
            /// Cost digits 0 to 5, indexed by the cost itself rather than cost - 1.
            /// </summary>
            private static readonly string[] CostIconFiles = new string[]
            {
                "Card/UI/card_detail_i_num_00",
                "Card/UI/card_detail_i_num_01",
                "Card/UI/card_detail_i_num_02",
                "Card/UI/card_detail_i_num_03",
                "Card/UI/card_detail_i_num_04",
                "Card/UI/card_detail_i_num_05"
            };
            private static readonly string[] RarityIconFiles = new string[]
            {
                "Card/UI/card_detail_i_rarelity_01_00",
                "Card/UI/card_detail_i_rarelity_02_00",
                "Card/UI/card_detail_i_rarelity_03_00",
                "Card/UI/card_detail_i_rarelity_04_00"
            };
            /// <summary>
            /// Rarity 1 maps to index 0; a rarity of 0 or above 4 throws IndexOutOfRangeException,
            /// and GetRarityIcon follows the same rule.
            /// </summary>
            public static UnityEngine.Sprite GetRarityFrame(int rarity)
            {
                return UnityEngine.Resources.Load<UnityEngine.Sprite>(RarityFrameFiles[rarity - 1]);
            }

            public static UnityEngine.Sprite GetRarityIcon(int rarity)
            {
                return UnityEngine.Resources.Load<UnityEngine.Sprite>(RarityIconFiles[rarity - 1]);
            }
            /// <summary>
            /// Elements 1 to 6 map to indexes 0 to 5; any other value throws
            /// IndexOutOfRangeException.
            /// </summary>
            public static UnityEngine.Sprite GetElementIcon(int elem)
            {
                return UnityEngine.Resources.Load<UnityEngine.Sprite>(ElementIconFiles[elem - 1]);
            }
            /// <summary>
            /// Cost 3 loads card_detail_i_num_03; a cost below 0 or above 5 throws.
            /// </summary>
            public static UnityEngine.Sprite GetCostIcon(int cost)
            {
                return UnityEngine.Resources.Load<UnityEngine.Sprite>(CostIconFiles[cost]);
            }
            public static UnityEngine.Sprite GetCardDetailBack(CardModel model)
            {
                // A non-empty CardBgId gives "Card/DetailBG/{id}_d_bg"; otherwise the element
                // picks the background, so Element 2 gives card_detail_bg_attribute_02_00, and an
                // Element outside 1 to 6 throws.
                var path = string.IsNullOrEmpty(model.ModelData.CardBgId) ?
                    ElementBackFiles[model.ModelData.Element - 1] :
                    string.Format("Card/DetailBG/{0}_d_bg", model.ModelData.CardBgId);

                return UnityEngine.Resources.Load<UnityEngine.Sprite>(path);
            }
            public static UnityEngine.Sprite GetCardDetailFront(CardModel model)
            {
                // Same id choice as the thumbnail path, but in Card/Detail with the suffix "_d".
                var path = string.IsNullOrEmpty(model.ModelData.CardImageId) == true ?
                    string.Format("Card/Detail/{0}_d", model.ModelData.CardId) :
                    string.Format("Card/Detail/{0}_d", model.ModelData.CardImageId);
                
                return UnityEngine.Resources.Load<UnityEngine.Sprite>(path);
            }
        }

        #endregion

        #region 報酬画像取得
        /// <summary>
        /// 報酬画像を取得
        /// </summary>
        /// <param name="itemId"></param>
        /// <returns></returns>
        public static string GetItemResoucePath(string itemId, string itemType = "")
        {
            // The card case looks the card model up by itemId and reuses the thumbnail path; gold,
            // ether, both gem kinds and title map to fixed icons, and any other category gets the
            // Empty icon.
            var itemCat = ReceiveManager.GetItemCategory(itemId);

            switch (itemCat)
            {
                case ReceiveManager.ItemCategories.card:
                    CardModel model = CardModel.GetCardModel(itemId);
                    return CardResource.GetCardThumbnailSmallPath(model);
                case ReceiveManager.ItemCategories.gold:
                    return "Common/Reward/Gold";
                case ReceiveManager.ItemCategories.partner:
                    return GetPartnerSmallIconResoucePath(itemId);
                case ReceiveManager.ItemCategories.costume:
                    return GetPartnerCostumeSmallIconResoucePath(itemId);
                case ReceiveManager.ItemCategories.item:
                    return GetItemIcon(itemId);
                case ReceiveManager.ItemCategories.ether:
                    return "Common/Reward/CraftPoint";
                case ReceiveManager.ItemCategories.gem_free:
                    return "Common/Reward/StoneFree";
                case ReceiveManager.ItemCategories.gem_payment:
                    return "Common/Reward/Stone";
                case ReceiveManager.ItemCategories.scenario:
                    return GetScenarioIconFromScenarioId(itemId);
                case ReceiveManager.ItemCategories.title:
                    return "Common/Reward/Title";
                default:
                    return "Common/Reward/Empty";
            }

        }
        #endregion

        #region アバターID
        /// <summary>
        /// アバターのリソースIDを取得
        /// </summary>
        /// <param name="partnerId"></param>
        /// <returns></returns>
        public static string GetPartnerMedalResoucePath(string partnerId)
        {
            try
            {
                // Example: "partner_01" gives "Avatar/partner_01/medal".
                return string.Format("Avatar/{0}/medal", partnerId);
            }
            catch
            {
                return "Avatar/partner_00/medal";
            }
        }

        public static string GetPartnerFullResoucePath(string partnerId, string costumeId)
        {

            try
            {
                // Any exception from the costume lookup or GetCostumeNumber, including a null
                // costume, returns the dummy full image. Partner "p1" with costume number 2 gives
                // "Avatar/p1/p1_2_001_f".
                CostumeItemModel costume = CostumeItemModel.GetCostume(costumeId);
                return string.Format("Avatar/{0}/{0}_{1}_001_f", partnerId, costume.GetCostumeNumber());
            }
            catch
            {
                return "Avatar/partner_00/dummy_f";
            }
        }



        public static string GetPartnerBustShotResoucePath(string partnerId, string costumeId)
        {

            try
            {
                // Same lookup as the full image, with the suffix "_bs" and the dummy bust shot as
                // fallback.
                CostumeItemModel costume = CostumeItemModel.GetCostume(costumeId);
                return string.Format("Avatar/{0}/{0}_{1}_bs", partnerId, costume.GetCostumeNumber());
            }
            catch
            {
                return "Avatar/partner_00/dummy_b";
            }
        }

        public static string GetPartnerSmallIconResoucePath(string partnerId)
        {
            try
            {
                // The partner id fills both the folder and the file name, so "p1" gives
                // "Avatar/p1/p1_s".
                return string.Format("Avatar/{0}/{1}_s", partnerId, partnerId);
            }
            catch
            {
                return "Avatar/partner_00/medal";
            }
        }

        #endregion


        #region 所持アイテムパス

        /// <summary>
        /// 所持アイテムのパスを返す
        /// </summary>
        /// <param name="itemId"></param>
        /// <returns></returns>
        public static string GetItemIcon(string itemId)
        {
            // The asset is not checked for existence; item "x1" gives "Common/Reward/item/x1".
            return string.Format("Common/Reward/item/{0}", itemId);
        }

        #endregion
        /// <summary>
        /// 衣装のリソースパスを返す
        /// </summary>
        /// <param name="costumeId"></param>
        /// <returns></returns>
        public static string GetPartnerCostumeSmallIconResoucePath(string costumeId)
        {
            try
            {
                // The file name is the costume id itself; if the lookup throws or returns null,
                // the placeholder medal path is returned.
                var costume = CostumeItemModel.GetCostume(costumeId);
                // costumeからtargetを取得し、ResourceIDを参照する
                return string.Format("Avatar/{0}/{1}", costume.ModelData.Target, costumeId);
            }
            catch
            {
                return "Avatar/partner_00/medal";
            }
        }

        #region シナリオパス

        /// <summary>
        /// シナリオのアイコンのパスを返す
        /// </summary>
        /// <param name="scenarioId"></param>
        /// <returns></returns>
        public static string GetScenarioIconFromScenarioId(string scenarioId)
        {
            // Unlike the avatar helpers this has no try/catch, so an exception from the quest
            // lookup, or a null quest, reaches the caller, including callers of
            // GetItemResoucePath. Partner "p1" gives "Avatar/p1/p1_i".
            var scenario = ScenarioQuestModel.GetQuest(scenarioId);
            var partnerId = scenario.ModelData.PartnerId;
            return string.Format("Avatar/{0}/{0}_i", partnerId);
        }

        #endregion
    }
}
