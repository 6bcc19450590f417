namespace Revolve.ModelData
{
	/// <summary>
	/// アイテムグループModelデータ
	/// </summary>
	[global::System.Serializable(), Newtonsoft.Json.JsonObject("items")]
	public class UserItemGroupModelData : global::Revolve.ModelData.Abstract.ModelDataAbstract
	{
		
		/// <summary>
		/// アイテムリスト
		/// </summary>
		[Newtonsoft.Json.JsonProperty("item")]
		public global::System.Collections.Generic.List<global::Revolve.ModelData.UserItemModelData> Item;
		
		/// <summary>
		/// コスチュームアイテムリスト
		/// </summary>
		[Newtonsoft.Json.JsonProperty("costume_item")]
		public global::System.Collections.Generic.List<global::Revolve.ModelData.UserItemModelData> CostumeItem;
	}//public class UserItemGroupModelData : Revolve.ModelData.Abstract.ModelDataAbstract
}//namespace Revolve.ModelData
