/*
 * Battle rank row bound by SQLite column. Each rank carries its group, rank group, display name
 * and the points it needs.
 */
namespace Revolve.ModelData
{
	/// <summary>
	/// ランク別タテ階位モデルデータ
	/// </summary>
	[global::System.Serializable()]
	public class MasterBattleRankModelData : global::Revolve.ModelData.Abstract.ModelDataAbstract
	{
		[global::SQLiteTool.SQLColumnName("group_id")] public int GroupId;
		[global::SQLiteTool.SQLColumnName("rank")] public int Rank;
		/// <summary>
		/// RankGroup is a separate column from GroupId.
		/// </summary>
		[global::SQLiteTool.SQLColumnName("rank_group")] public int RankGroup;
		/// <summary>
		/// RankName reads the name column.
		/// </summary>
		[global::SQLiteTool.SQLColumnName("name")] public string RankName;
		[global::SQLiteTool.SQLColumnName("need_point")] public int NeedPoint;
	}//public class MasterBattleRankModelData : Revolve.ModelData.Abstract.ModelDataAbstract
}//namespace Revolve.ModelData
