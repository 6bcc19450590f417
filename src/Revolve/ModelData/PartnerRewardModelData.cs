/*
 * Partner reward exchange row bound by SQLite column. It places each reward in a group and line
 * with a priority, and describes the item, amount, medal cost, exchange limit and an availability
 * window.
 */
namespace Revolve.ModelData
{
	public class PartnerRewardModelData : global::Revolve.ModelData.Abstract.ModelDataAbstract
	{
		[global::SQLiteTool.SQLColumnName("exchange_id")] public string ExchangeId;
		[global::SQLiteTool.SQLColumnName("group_id")] public string GroupId;
		/// <summary>
		/// LineId and Priority are separate integer columns.
		/// </summary>
		[global::SQLiteTool.SQLColumnName("line_id")] public int LineId;
		[global::SQLiteTool.SQLColumnName("priority")] public int Priority;
		[global::SQLiteTool.SQLColumnName("item_name")] public string ItemName;
		[global::SQLiteTool.SQLColumnName("item_type")] public string ItemType;
		[global::SQLiteTool.SQLColumnName("item_id")] public string ItemId;
		[global::SQLiteTool.SQLColumnName("amount")] public int Amount;
		/// <summary>
		/// UseMedal and ExchangeLimit are ints read as they stand.
		/// </summary>
		[global::SQLiteTool.SQLColumnName("use_medal")] public int UseMedal;
		[global::SQLiteTool.SQLColumnName("exchange_limit")] public int ExchangeLimit;
		/// <summary>
		/// The window is a nullable DateTime pair declared here, because this type derives from the
		/// plain base, not the schedule base.
		/// </summary>
		[global::SQLiteTool.SQLColumnName("start_at")] public global::System.DateTime? StartAt;
		[global::SQLiteTool.SQLColumnName("end_at")] public global::System.DateTime? EndAt;
	}//public class PartnerRewardModelData : Revolve.ModelData.Abstract.ModelDataAbstract
}//namespace Revolve.ModelData
