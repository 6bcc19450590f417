/*
 * Reads rows of the pack master table and wraps them as pack models, either one row by pack_id or
 * every row in table order.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Revolve.ModelData;
using Revolve.Models.Abstract;

namespace Revolve.Models
{
	public class MasterPackModel : ModelAbstract<MasterPackModelData>
	{
        public const string TableName = "pack_master";

        public MasterPackModel()
        {
        }

        /// <summary>
        /// Takes the first row whose pack_id equals id; a missing pack logs an error and returns
        /// null.
        /// </summary>
        public static MasterPackModel GetModel(string id)
        {
            var datas = DbModels.DbModel.SimpleSelect<MasterPackModelData>(TableName, "pack_id", id);
            if (datas.Count <= 0)
            {
                UnityEngine.Debug.LogError ("Not Found Title title_id = " + id);
                return null;
            }
            var data = datas [0];
            return data.ToModel<MasterPackModel, MasterPackModelData> ();
        }

        /// <summary>
        /// An empty table gives an empty list without logging.
        /// </summary>
        public static List<MasterPackModel> GetAllModel()
        {
            var datas = DbModels.DbModel.SimpleSelectAll<MasterPackModelData>(TableName);
			var list = new List<MasterPackModel>();

            foreach (var data in datas)
            {
                list.Add(data.ToModel<MasterPackModel, MasterPackModelData>());
            }

            return list;
        }
	}
}
