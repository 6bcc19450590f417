/*
 * Master item row bound by SQLite column, holding a string item id, a name and a description.
 */
namespace Revolve.ModelData
{
	/// <summary>
	/// マスタアイテムModelデータ
	/// </summary>
	[global::System.Serializable()]
	public class MasterItemModelData : global::Revolve.ModelData.Abstract.ModelDataAbstract
	{
		[global::SQLiteTool.SQLColumnName("item_id")] public string ItemId;
		[global::SQLiteTool.SQLColumnName("name")] public string Name;
		[global::SQLiteTool.SQLColumnName("description")] public string Description;
	}//public class MasterItemModelData : Revolve.ModelData.Abstract.ModelDataAbstract
}//namespace Revolve.ModelData
