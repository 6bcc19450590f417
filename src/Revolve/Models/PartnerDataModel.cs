/*
 * Reads partner data rows by partner_id, or the whole table, and wraps them as partner models.
 */
using System.Collections.Generic;

using Revolve.ModelData;
using Revolve.Models.Abstract;

namespace Revolve.Models
{
	public class PartnerDataModel : ModelAbstract<PartnerDataModelData>
	{
        public const string TableName = "partner_data";

		public PartnerDataModel()
		{
		}

        public static PartnerDataModel GetPartner(string id)
        {
            var datas = DbModels.DbModel.SimpleSelect<PartnerDataModelData>(TableName, "partner_id", id);
			
			// An unknown partner_id does not return null. After logging, the first row of the
			// whole table is returned instead, so callers get some partner whenever the table has
			// rows.
			if (datas.Count <= 0)
			{
				UnityEngine.Debug.LogError ("Not Found PartnerDataModel partner_id = " + id);
                return DbModels.DbModel.SimpleSelectAll<PartnerDataModelData>(TableName)[0].ToModel<PartnerDataModel, PartnerDataModelData>();
			}

			var data = datas [0];

            return data.ToModel<PartnerDataModel, PartnerDataModelData> ();
        }

        public static List<PartnerDataModel> GetAllPartner()
        {
            var datas = DbModels.DbModel.SimpleSelectAll<PartnerDataModelData>(TableName);
			var list = new List<PartnerDataModel>();

            foreach (var data in datas)
            {
                list.Add(data.ToModel<PartnerDataModel, PartnerDataModelData>());
            }

            return list;
		}

        /// <summary>
        /// Returns the same fixed file name for every partner; no row data is read.
        /// </summary>
        public string GetBattleImage()
        {
            return "battleImage.png";
        }
	}
}
