/*
 * Rank match schedule row on the plain schedule base. It links a rank match id to a battle rank
 * group.
 */
namespace Revolve.ModelData
{
	/// <summary>
	/// マスターランクマッチModelデータ
	/// </summary>
	[global::System.Serializable()]
	public class MasterRankMatchScheduleModelData : global::Revolve.ModelData.Abstract.ScheduleModelDataAbstract
	{
		[global::SQLiteTool.SQLColumnName("rank_match_id")] public string RankMatchId;
		/// <summary>
		/// BattleRankGroupId is an int and reads battle_rank_group_id.
		/// </summary>
		[global::SQLiteTool.SQLColumnName("battle_rank_group_id")] public int BattleRankGroupId;
	}//public class MasterRankMatchScheduleModelData : Revolve.ModelData.Abstract.ScheduleModelDataAbstract
}//namespace Revolve.ModelData
