namespace Revolve.ModelData
{
	/// <summary>
	/// 報酬カテゴリー ModelData
	/// </summary>
	[global::System.Serializable()]
	public class RewardCategoryModelData : global::Revolve.ModelData.Abstract.ModelDataAbstract
	{
		/// <summary>
		/// Name is the internal name, and DisplayName reads disp_name.
		/// </summary>
		[global::SQLiteTool.SQLColumnName("id")] public int Id;
		[global::SQLiteTool.SQLColumnName("name")] public string Name;
		[global::SQLiteTool.SQLColumnName("disp_name")] public string DisplayName;
	}//public class RewardCategoryModelData : Revolve.ModelData.Abstract.ModelDataAbstract
}//namespace Revolve.ModelData
