namespace Revolve.ModelData
{
	/// <summary>
	/// 受領済みミッションデータ
	/// </summary>
	[global::System.Serializable(), Newtonsoft.Json.JsonObject("mission")]
	public class UserReceivedMissionModelData : global::Revolve.ModelData.Abstract.ModelDataAbstract
	{
		/// <summary>
		/// ミッションID
		/// </summary>
		[Newtonsoft.Json.JsonProperty("mission_id")]
		public string MissionId;
	}//public class UserReceivedMissionModelData : Revolve.ModelData.Abstract.ModelDataAbstract
}//namespace Revolve.ModelData
