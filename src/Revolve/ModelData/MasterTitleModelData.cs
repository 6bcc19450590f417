namespace Revolve.ModelData
{
	/// <summary>
	/// マスター称号Modelデータ
	/// </summary>
	[global::System.Serializable()]
	public class MasterTitleModelData : global::Revolve.ModelData.Abstract.ModelDataAbstract
	{
		/// <summary>
		/// String title id and its display text.
		/// </summary>
		[global::SQLiteTool.SQLColumnName("title_id")] public string TitleId;
		[global::SQLiteTool.SQLColumnName("title")] public string Title;
	}//public class MasterTitleModelData : Revolve.ModelData.Abstract.ModelDataAbstract
}//namespace Revolve.ModelData
