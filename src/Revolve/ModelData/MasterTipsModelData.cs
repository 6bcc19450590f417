namespace Revolve.ModelData
{
	/// <summary>
	/// チップスModelデータ
	/// </summary>
	[global::System.Serializable()]
	public class MasterTipsModelData : global::Revolve.ModelData.Abstract.ModelDataAbstract
	{
		/// <summary>
		/// Id has no column attribute, so loading by column name leaves it at 0.
		/// </summary>
		public int Id;
		[global::SQLiteTool.SQLColumnName("title")]
		public string Title;
		[global::SQLiteTool.SQLColumnName("description")]
		public string Description;
	}//public class MasterTipsModelData : Revolve.ModelData.Abstract.ModelDataAbstract
}//namespace Revolve.ModelData
