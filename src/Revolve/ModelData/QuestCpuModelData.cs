/*
 * Quest CPU opponent row bound by SQLite column, holding a string id, a name, an image and a
 * voice.
 */
namespace Revolve.ModelData
{
	/// <summary>
	/// クエストCPUModelデータ
	/// </summary>
	[global::System.Serializable()]
	public class QuestCpuModelData : global::Revolve.ModelData.Abstract.ModelDataAbstract
	{
		[global::SQLiteTool.SQLColumnName("cpu_id")] public string CpuId;
		[global::SQLiteTool.SQLColumnName("name")] public string Name;
		[global::SQLiteTool.SQLColumnName("image")] public string Image;
		[global::SQLiteTool.SQLColumnName("voice")] public string Voice;
	}//public class QuestCpuModelData : Revolve.ModelData.Abstract.ModelDataAbstract
}//namespace Revolve.ModelData
