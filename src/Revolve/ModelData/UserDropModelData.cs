/*
 * Groups drop entries read from JSON into three lists keyed normal, rare and gold, with every
 * entry of the detail type.
 */
namespace Revolve.ModelData
{
	[global::System.Serializable(), Newtonsoft.Json.JsonObject("drop_data")]
	public class UserDropModelData : global::Revolve.ModelData.Abstract.ModelDataAbstract
	{
		/// <summary>
		/// With Newtonsoft's defaults, a key missing from the JSON leaves its list null rather than
		/// empty.
		/// </summary>
		[Newtonsoft.Json.JsonProperty("normal")]
		public global::System.Collections.Generic.List<global::Revolve.ModelData.UserDropDetailModelData> NormalDrop;

		[Newtonsoft.Json.JsonProperty("rare")]
		public global::System.Collections.Generic.List<global::Revolve.ModelData.UserDropDetailModelData> RareDrop;

		[Newtonsoft.Json.JsonProperty("gold")]
		public global::System.Collections.Generic.List<global::Revolve.ModelData.UserDropDetailModelData> GoldDrop;
	}//public class UserDropModelData : Revolve.ModelData.Abstract.ModelDataAbstract
}//namespace Revolve.ModelData
