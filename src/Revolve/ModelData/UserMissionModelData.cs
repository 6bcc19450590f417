namespace Revolve.ModelData
{
	/// <summary>
	/// ミッション ModelData
	/// </summary>
	[global::System.Serializable(), Newtonsoft.Json.JsonObject("mission")]
	public class UserMissionModelData : global::Revolve.ModelData.Abstract.ModelDataAbstract
	{
		/// <summary>
		/// ミッションID
		/// </summary>
		[Newtonsoft.Json.JsonProperty("mission_id")] public string MissionId;

		/// <summary>
		/// 進行状況
		/// </summary>
		[Newtonsoft.Json.JsonProperty("count")] public int ClearCount;

		/// <summary>
		/// 報酬受け取りステート
		/// 1: 未クリア
		/// 2: クリア済み・報酬未受け取り
		/// 3: 報酬受け取り済み
		/// </summary>
		[Newtonsoft.Json.JsonProperty("state")] public int State;
		
		/// <summary>
		/// 出現日時
		/// </summary>
		[Newtonsoft.Json.JsonProperty("open_at")] public global::System.DateTime? OpenAt;
	}//public class UserMissionModelData : Revolve.ModelData.Abstract.ModelDataAbstract
}//namespace Revolve.ModelData
