namespace Revolve.ModelData
{
	/// <summary>
	/// 例外ミッションModelデータ
	/// </summary>
	[global::System.Serializable()]
	internal class MasterExceptionMissionModelData : global::Revolve.ModelData.Abstract.ModelDataAbstract
	{
		/// <summary>
		/// ミッションID
		/// </summary>
		[global::SQLiteTool.SQLColumnName("mission_id")] public string MissionId;
		
		/// <summary>
		/// フラグ名
		/// </summary>
		[global::SQLiteTool.SQLColumnName("flag_name")] public string FlagName;
	}//internal class MasterExceptionMissionModelData : Revolve.ModelData.Abstract.ModelDataAbstract
}//namespace Revolve.ModelData
