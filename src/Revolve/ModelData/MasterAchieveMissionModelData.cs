/*
 * Adds priority and open_mission columns to the shared mission base. Both bind by SQLite column
 * name.
 */
namespace Revolve.ModelData
{
	/// <summary>
	/// 達成ミッションModelデータ
	/// </summary>
	[global::System.Serializable()]
	public class MasterAchieveMissionModelData : global::Revolve.ModelData.Abstract.MasterMissionModelDataAbstract
	{
		[global::SQLiteTool.SQLColumnName("priority")] public int Priority;
		/// <summary>
		/// OpenMission stays a raw string.
		/// </summary>
		[global::SQLiteTool.SQLColumnName("open_mission")] public string OpenMission;
	}//public class MasterAchieveMissionModelData : Revolve.ModelData.Abstract.MasterMissionModelDataAbstract
}//namespace Revolve.ModelData
