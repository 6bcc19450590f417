namespace Revolve.ModelData
{
	/// <summary>
	/// マスタデイリークエストモデルデータ
	/// </summary>
	[global::System.Serializable()]
	public class MasterDailyQuestModelData : global::Revolve.ModelData.Abstract.QuestModelDataAbstract
	{
	}//public class MasterDailyQuestModelData : Revolve.ModelData.Abstract.QuestModelDataAbstract
}//namespace Revolve.ModelData
