/*
 * Loads every row of the "shop" table and turns each row into a ShopModel, in the order the query
 * returns them.
 */
using System.Collections.Generic;
using Revolve.Models.Abstract;
using Revolve.DbModels;
using Revolve.ModelData;

namespace Revolve.Models
{
    public class ShopModel : ModelAbstract<ShopModelData>
    {
        public const string TableName = "shop";

        public ShopModel()
        {
            
        }

        /// <summary>
        /// Each call queries again and returns new model instances.
        /// </summary>
        public static List<ShopModel> GetAll() {
            List<ShopModelData> list = DbModel.SimpleSelectAll<ShopModelData>(TableName);

            List<ShopModel> result = new List<ShopModel>();

            foreach (var target in list) {
                result.Add(target.ToModel<ShopModel, ShopModelData>());
            }

            return result;
        }
    }//class 
}//namespace
