/*
 * Single drop entry read through Newtonsoft JSON keys: a type, an item id and a count.
 */
namespace Revolve.ModelData
{
	/// <summary>
	/// ドロップ詳細ModelData
	/// </summary>
	[global::System.Serializable(), Newtonsoft.Json.JsonObject("drop_detail_data")]
	public class UserDropDetailModelData : global::Revolve.ModelData.Abstract.ModelDataAbstract
	{
		[Newtonsoft.Json.JsonProperty("drop_type")] public string DropType;
		[Newtonsoft.Json.JsonProperty("drop_item")]
		public string DropId;
		/// <summary>
		/// DropNum is a string, so callers must parse it before doing arithmetic.
		/// </summary>
		[Newtonsoft.Json.JsonProperty("drop_num")]
		public string DropNum;
	}//public class UserDropDetailModelData : Revolve.ModelData.Abstract.ModelDataAbstract
}//namespace Revolve.ModelData
