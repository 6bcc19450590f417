using System;
using System.Collections.Generic;

namespace Revolve.Utility.Resource
{
    /// <summary>
    /// リソース(アセット)名を管理するクラス
    /// </summary>
    public class ResourceNameManager
    {
        /// <summary>報酬アイテムカテゴリ名マップ</summary>
        private static Dictionary<string, int> rewardCategoryMap;

        /// <summary>
        /// itemIDからリソース名を取得する
        /// </summary>
        /// <param name="itemId">itemID</param>
        /// <param name="itemType">リソースタイプ</param>
        /// <returns>リソース名</returns>
        public static string GetItemName(string itemId, string itemType = "")
        {
			var target = itemType;
			// With no type given, the prefix before the first underscore (the first two parts for
			// gems) picks the branch, e.g. "gold_10" selects "gold".
			if (string.IsNullOrEmpty (itemType)) {
				var words = itemId.Split ('_');
				target = words [0];
				if (target == "gem" && words.Length > 1) {
					target = target + "_" + words [1];
				}
			}
			switch (target) {
			case "card":
				var card = Revolve.Models.CardModel.GetCardModel (itemId);
				return card.ModelData.Name;
			case "partner":
				var partner = Revolve.Models.PartnerDataModel.GetPartner (itemId);
				return partner.ModelData.Name;
			case "gold":
			case "ether":
			// These currency types look up their display name by the type string itself, not by
			// itemId.
			case "gem_free":
			case "gem_payment":
				var rcm = GetRewardCategoryModel (target);
				return rcm.ModelData.DisplayName;
			// Unknown types return the literal "Nothing", never null.
			default:
				return "Nothing";
			}
        }

		/// <summary>
		/// 報酬カテゴリーモデルを得る
		/// </summary>
		/// <returns>報酬カテゴリーモデル</returns>
		/// <param name="itemType">報酬種別</param>
		public static Models.RewardCategoryModel GetRewardCategoryModel(string itemType = "")
		{
			return Models.RewardCategoryModel.GetRewardCategoryModel (itemType);
		}
    }
}
