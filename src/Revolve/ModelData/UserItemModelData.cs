namespace Revolve.ModelData
{
	/// <summary>
	/// アイテムModelデータ
	/// </summary>
	[global::System.Serializable(), Newtonsoft.Json.JsonObject("item")]
	public class UserItemModelData : global::Revolve.ModelData.Abstract.ModelDataAbstract
	{
		/// <summary>
		/// アイテムID
		/// </summary>
		[Newtonsoft.Json.JsonProperty("item_id")]
		public string ItemId;
		
		/// <summary>
		/// 個数
		/// </summary>
		[Newtonsoft.Json.JsonProperty("num")]
		public int Num;
	}//public class UserItemModelData : Revolve.ModelData.Abstract.ModelDataAbstract
}//namespace Revolve.ModelData
