namespace Revolve.ModelData
{
	/// <summary>
	/// マスタエクストラクエストModelデータ
	/// </summary>
	[global::System.Serializable()]
	public class MasterExQuestModelData : global::Revolve.ModelData.Abstract.QuestModelDataAbstract
	{
	}//public class MasterExQuestModelData : Revolve.ModelData.Abstract.QuestModelDataAbstract
}//namespace Revolve.ModelData
