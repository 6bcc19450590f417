namespace Revolve.ModelData
{
	/// <summary>
	/// セッション情報 ModelData
	/// </summary>
	[global::System.Serializable(), Newtonsoft.Json.JsonObject("session_data")]
	public class SessionModelData : global::Revolve.ModelData.Abstract.ModelDataAbstract
	{
		/// <summary>
		/// ユーザID
		/// </summary>
		[Newtonsoft.Json.JsonProperty("user_id")]
		public int UserId;
		
		/// <summary>
		/// ログインID
		/// </summary>
		[Newtonsoft.Json.JsonProperty("login_id")]
		public int LoginId;
		
		/// <summary>
		/// 端末タイプ
		/// </summary>
		[Newtonsoft.Json.JsonProperty("device_type")] public int DeviceType;
		
		/// <summary>
		/// セッションの有効期限
		/// </summary>
		[Newtonsoft.Json.JsonProperty("expire_at")]
		public int ExpireAt;

		/// <summary>
		/// セッションID
		/// </summary>
		[Newtonsoft.Json.JsonProperty("session_id")]
		public string SessionId;
	}
}
