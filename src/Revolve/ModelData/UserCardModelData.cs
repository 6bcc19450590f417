namespace Revolve.ModelData
{
	/// <summary>
	/// カード ModelData
	/// </summary>
	[global::System.Serializable(), Newtonsoft.Json.JsonObject("card")]
	public class UserCardModelData : global::Revolve.ModelData.Abstract.ModelDataAbstract
	{
		/// <summary>
		/// カードマスタID
		/// </summary>
		[Newtonsoft.Json.JsonProperty("card_master_id")]
		public string CardId;
		
		/// <summary>
		/// 枚数
		/// </summary>
		[Newtonsoft.Json.JsonProperty("num")]
		public int Num;
	}//public class UserCardModelData : Revolve.ModelData.Abstract.ModelDataAbstract
}//namespace Revolve.ModelData
