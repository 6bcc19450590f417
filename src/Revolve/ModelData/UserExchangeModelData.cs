namespace Revolve.ModelData
{
	/// <summary>
	/// 交換 ModelData
	/// </summary>
	[global::System.Serializable(), Newtonsoft.Json.JsonObject("exchange_data")]
	public class UserExchangeModelData : global::Revolve.ModelData.Abstract.ModelDataAbstract
	{
		/// <summary>
		/// 報酬タイプ
		/// </summary>
		[Newtonsoft.Json.JsonProperty("category")]
		public string Category;
		
		/// <summary>
		/// 報酬ID
		/// </summary>
		[Newtonsoft.Json.JsonProperty("exchange_id")]
		public string ExchangeId;
		
		/// <summary>
		/// 交換回数
		/// </summary>
		[Newtonsoft.Json.JsonProperty("count")]
		public int Count;
	}//public class UserExchangeModelData : Revolve.ModelData.Abstract.ModelDataAbstract
}//namespace Revolve.ModelData
