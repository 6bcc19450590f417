/*
 * Pack row bound by SQLite column, holding several price variants, an amount, an image, a detail
 * link, a flag and a description.
 */
namespace Revolve.ModelData
{
	/// <summary>
	/// マスターパックModelデータ
	/// </summary>
	[global::System.Serializable()]
	public class MasterPackModelData : global::Revolve.ModelData.Abstract.ModelDataAbstract
	{
		[global::SQLiteTool.SQLColumnName("pack_id")] public string PackId;
		[global::SQLiteTool.SQLColumnName("name")] public string Name;
		[global::SQLiteTool.SQLColumnName("price")] public int Price;
		[global::SQLiteTool.SQLColumnName("half_price")] public int HalfPrice;
		[global::SQLiteTool.SQLColumnName("box_price")] public int BoxPrice;
		/// <summary>
		/// Amount is stored as a string, unlike the integer price columns.
		/// </summary>
		[global::SQLiteTool.SQLColumnName("amount")] public string Amount;
		/// <summary>
		/// The image and urlDetail field names are lowercase, unlike the other fields.
		/// </summary>
		[global::SQLiteTool.SQLColumnName("image")] public string image;
		[global::SQLiteTool.SQLColumnName("url_detail")] public string urlDetail;
		/// <summary>
		/// DiscountFlag reads the column named flag.
		/// </summary>
		[global::SQLiteTool.SQLColumnName("flag")] public int DiscountFlag;
		[global::SQLiteTool.SQLColumnName("description")]
		public string Description;
	}//public class MasterPackModelData : Revolve.ModelData.Abstract.ModelDataAbstract
}//namespace Revolve.ModelData
