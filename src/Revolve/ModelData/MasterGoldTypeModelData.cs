/*
 * Gold type row bound by SQLite column. It carries an integer id, a name, an integer amount, an
 * image path and a description.
 */
namespace Revolve.ModelData
{
	/// <summary>
	/// ゴールドタイプModelデータ
	/// </summary>
	[global::System.Serializable()]
	public class MasterGoldTypeModelData : global::Revolve.ModelData.Abstract.ModelDataAbstract
	{
		[global::SQLiteTool.SQLColumnName("id")] public int Id;
		[global::SQLiteTool.SQLColumnName("name")] public string Name;
		[global::SQLiteTool.SQLColumnName("amount")] public int Amount;
		[global::SQLiteTool.SQLColumnName("image_path")] public string ImagePath;
		[global::SQLiteTool.SQLColumnName("description")] public string Description;
	}//public class MasterGoldTypeModelData : Revolve.ModelData.Abstract.ModelDataAbstract
}//namespace Revolve.ModelData
