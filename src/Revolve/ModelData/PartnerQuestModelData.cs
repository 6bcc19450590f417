namespace Revolve.ModelData
{
	/// <summary>
	/// パートナークエストModelデータ
	/// </summary>
	[global::System.Serializable()]
	public class PartnerQuestModelData : global::Revolve.ModelData.Abstract.QuestModelDataAbstract
	{
		/// <summary>
		/// Adds a partner group key to the shared quest fields.
		/// </summary>
		[global::SQLiteTool.SQLColumnName("partner_group")] public string PartnerGroup;
	}//public class PartnerQuestModelData : Revolve.ModelData.Abstract.QuestModelDataAbstract
}//namespace Revolve.ModelData
