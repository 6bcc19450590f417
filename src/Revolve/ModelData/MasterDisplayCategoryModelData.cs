/*
 * Display category row bound by SQLite column. It keeps the category name, the category id and a
 * display name as separate strings.
 */
namespace Revolve.ModelData
{
	/// <summary>
	/// マスタ表示カテゴリーModelデータ
	/// </summary>
	[global::System.Serializable()]
	public class MasterDisplayCategoryModelData : global::Revolve.ModelData.Abstract.ModelDataAbstract
	{
		[global::SQLiteTool.SQLColumnName("category_name")] public string CategoryName;
		[global::SQLiteTool.SQLColumnName("category_id")] public string CategoryId;
		[global::SQLiteTool.SQLColumnName("display_name")] public string DisplayName;
	}//public class MasterDisplayCategoryModelData : Revolve.ModelData.Abstract.ModelDataAbstract
}//namespace Revolve.ModelData
