/*
 * Reward entry read through Newtonsoft JSON keys: an item id, a type string and a count.
 */
namespace Revolve.ModelData
{
	/// <summary>
	/// 報酬ModelData
	/// </summary>
	[global::System.Serializable(), Newtonsoft.Json.JsonObject("reward_data")]
	public class RewadModelData : global::Revolve.ModelData.Abstract.ModelDataAbstract
	{
		/// <summary>
		/// Id reads the JSON key item.
		/// </summary>
		[Newtonsoft.Json.JsonProperty("item")] public string Id;
		[Newtonsoft.Json.JsonProperty("type")] public string Type;
		[Newtonsoft.Json.JsonProperty("num")] public int Num;
	}//public class RewadModelData : Revolve.ModelData.Abstract.ModelDataAbstract
}//namespace Revolve.ModelData
