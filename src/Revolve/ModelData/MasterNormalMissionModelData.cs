namespace Revolve.ModelData
{
	/// <summary>
	/// ノーマルミッションModelデータ
	/// </summary>
	[global::System.Serializable()]
	public class MasterNormalMissionModelData : global::Revolve.ModelData.Abstract.MasterMissionModelDataAbstract
	{
	}//public class MasterNormalMissionModelData : Revolve.ModelData.Abstract.MasterMissionModelDataAbstract
}//namespace Revolve.ModelData
