namespace Revolve.ModelData
{
	/// <summary>
	/// マスタパックスケジュールModelデータ
	/// </summary>
	[global::System.Serializable()]
	public class MasterPackScheduleModelData : global::Revolve.ModelData.Abstract.ScheduleModelDataAbstract
	{
		/// <summary>
		/// Links a pack by id to the start and end window it inherits.
		/// </summary>
		[global::SQLiteTool.SQLColumnName("name")] public string Name;
		[global::SQLiteTool.SQLColumnName("pack_id")] public string PackId;
	}//public class MasterPackScheduleModelData : Revolve.ModelData.Abstract.ScheduleModelDataAbstract
}//namespace Revolve.ModelData
