/*
 * Event mission row on the mission base, with priority, open_mission, and its own start and end
 * columns.
 */
namespace Revolve.ModelData
{
	/// <summary>
	/// イベントミッションModelデータ
	/// </summary>
	[global::System.Serializable()]
	public class MasterEventMissionModelData : global::Revolve.ModelData.Abstract.MasterMissionModelDataAbstract
	{
		[global::SQLiteTool.SQLColumnName("priority")] public int Priority;
		[global::SQLiteTool.SQLColumnName("open_mission")] public string OpenMission;
		/// <summary>
		/// These start and end times are declared here as DateTime? rather than inherited strings,
		/// so either one can hold no time.
		/// </summary>
		[global::SQLiteTool.SQLColumnName("start_at")] public global::System.DateTime? StartAt;
		[global::SQLiteTool.SQLColumnName("end_at")] public global::System.DateTime? EndAt;
	}//public class MasterEventMissionModelData : Revolve.ModelData.Abstract.MasterMissionModelDataAbstract
}//namespace Revolve.ModelData
