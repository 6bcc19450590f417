namespace Revolve.ModelData
{
	/// <summary>
	/// マスタストーリークエストModelデータ
	/// </summary>
	[global::System.Serializable()]
	public class StoryQuestModelData : global::Revolve.ModelData.Abstract.QuestModelDataAbstract
	{
		
	}//public class StoryQuestModelData : Revolve.ModelData.Abstract.QuestModelDataAbstract
}//namespace Revolve.ModelData
