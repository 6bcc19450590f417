namespace Revolve.ModelData
{
	/// <summary>
	/// マスタイベントクエストModelデータ
	/// </summary>
	[global::System.Serializable()]
	public class MasterEventQuestModelData : global::Revolve.ModelData.Abstract.QuestModelDataAbstract
	{
	}//public class MasterEventQuestModelData : Revolve.ModelData.Abstract.QuestModelDataAbstract
}//namespace Revolve.ModelData
