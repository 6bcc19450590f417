/*
 * Message row bound by SQLite column. It keys a title and a message body by window id, alongside
 * an integer id.
 */
namespace Revolve.ModelData
{
	/// <summary>
	/// WindowレスポンスModelデータ
	/// </summary>
	[global::System.Serializable()]
	public class MasterMessageTableModelData : global::Revolve.ModelData.Abstract.ModelDataAbstract
	{
		[global::SQLiteTool.SQLColumnName("id")] public int Id;
		/// <summary>
		/// WindowId is a string column, separate from the integer Id.
		/// </summary>
		[global::SQLiteTool.SQLColumnName("window_id")] public string WindowId;
		[global::SQLiteTool.SQLColumnName("title")] public string Title;
		[global::SQLiteTool.SQLColumnName("message")] public string Message;
	}//public class MasterMessageTableModelData : Revolve.ModelData.Abstract.ModelDataAbstract
}//namespace Revolve.ModelData
