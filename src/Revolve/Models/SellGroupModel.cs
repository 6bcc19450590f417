/*
 * Fetches the sell group row for a group id and rarity from "sell_group_data". Results are cached
 * in a static map keyed "groupId_rarity", so each combination is queried once per process.
 */
using System.Collections.Generic;
using Revolve.Models.Abstract;
using Revolve.ModelData;
using Revolve.DbModels.Abstract;
using UnityEngine;

namespace Revolve.Models
{
    public class SellGroupModel : ModelAbstract<SellGroupModelData>
    {
        public const string TableName = "sell_group_data";

        /// <summary>
        /// The map is public and static and shared by every caller. An entry stays until something
        /// removes it.
        /// </summary>
        public static Dictionary<string, SellGroupModel> masterMap = new Dictionary<string, SellGroupModel>();

        public SellGroupModel()
        {
            
        }

        public static SellGroupModel GetSellGroupModelFist(string sellGroupId, int rarity)
        {
            // Example: group "g1" with rarity 2 uses the key "g1_2".
            if (masterMap.ContainsKey(sellGroupId + "_" + rarity)) {
                return masterMap[sellGroupId + "_" + rarity];
            }

            var columnName = "sell_group";
            var columnName2 = "rarity";
            // Single quotes are doubled so the id stays inside the SQL string literal. A null id
            // is queried as an empty string.
            var escapedSellGroupId = (sellGroupId ?? string.Empty).Replace("'", "''");

            string query = string.Format("SELECT * from {0} where {1} = '{2}' AND {3} = '{4}';", TableName, columnName, escapedSellGroupId, columnName2, rarity);
            List<SellGroupModelData> list = DbModelAbstract.Get<SellGroupModelData>(query);

            // Failed lookups are not cached, so the same key is queried again on the next call.
            if (list == null) {
                Debug.LogError(string.Format("SELECT * from {0} where {1} = '{2}' AND {3} = '{4}';", TableName, columnName, escapedSellGroupId, columnName2, rarity));
                return null;
            }

            var sellGroupModel = list[0].ToModel<SellGroupModel, SellGroupModelData>();
            masterMap[sellGroupId + "_" + rarity] = sellGroupModel;
            return sellGroupModel;
        }
    }//class 
}//namespace
