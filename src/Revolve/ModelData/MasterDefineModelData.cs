namespace Revolve.ModelData
{
	/// <summary>
	/// マスタ定義 ModelData
	/// 不定グループのModelDataを扱えるだけのものMasterから生成するわけではないため
	/// MasterSQLiteInterfaceやMasterReaderの読み込み対象ではない
	/// </summary>
	[global::System.Serializable()]
	internal class MasterDefineModelData : global::Revolve.ModelData.Abstract.ModelDataAbstract
	{
		/// <summary>
		/// Id and free-form data string, so one row type can hold values for any group.
		/// </summary>
		[global::SQLiteTool.SQLColumnName("id")] public int DefineId;
		[global::SQLiteTool.SQLColumnName("data")] public string DefineData;
	}//internal class MasterDefineModelData : Revolve.ModelData.Abstract.ModelDataAbstract
}//namespace Revolve.ModelData
