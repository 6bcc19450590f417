namespace Revolve.ModelData
{
	/// <summary>
	/// シナリオクエストModelデータ
	/// </summary>
	[global::System.Serializable()]
	public class ScenarioQuestModelData : global::Revolve.ModelData.Abstract.QuestModelDataAbstract
	{
		/// <summary>
		/// Adds a partner id to the shared quest fields.
		/// </summary>
		[global::SQLiteTool.SQLColumnName("partner_id")] public string PartnerId;
	}//public class ScenarioQuestModelData : Revolve.ModelData.Abstract.QuestModelDataAbstract
}//namespace Revolve.ModelData
