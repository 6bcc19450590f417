/*
 * Reads rows from the tips table as tips models, either the first row whose id column matches or
 * every row in table order. A missing id logs an error and returns null, while an empty table
 * yields an empty list.
 */
using System.Collections.Generic;

using Revolve.ModelData;
using Revolve.Models.Abstract;

namespace Revolve.Models
{
	public class MasterTipsModel : ModelAbstract<MasterTipsModelData>
    {
        public const string TableName = "tips";

		public MasterTipsModel()
		{
		}

        /// <summary>
        /// Only the first row with a matching id is used.
        /// </summary>
        public static MasterTipsModel GetModel(string id)
        {
            var datas = DbModels.DbModel.SimpleSelect<MasterTipsModelData>(TableName, "id", id);
            if (datas.Count <= 0)
            {
                UnityEngine.Debug.LogError ("Not Found MasterGoldTypeModel id = " + id);
                return null;
            }
            var data = datas [0];
            return data.ToModel<MasterTipsModel, MasterTipsModelData> ();
        }

        public static List<MasterTipsModel> GetAllModel()
        {
            var datas = DbModels.DbModel.SimpleSelectAll<MasterTipsModelData>(TableName);
			var list = new List<MasterTipsModel>();

            foreach (var data in datas)
            {
                list.Add(data.ToModel<MasterTipsModel, MasterTipsModelData>());
            }

            return list;
        }
	}
}
