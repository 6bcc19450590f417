namespace Revolve.ModelData
{
	/// <summary>
	/// ドロップエフェクト ModelData
	/// </summary>
	[global::System.Serializable(), Newtonsoft.Json.JsonObject("drop_data")]
	public class UserDropEffectModelData : global::Revolve.ModelData.Abstract.ModelDataAbstract
	{
		/// <summary>
		/// ドロップ発生まで残り回数
		/// </summary>
		[Newtonsoft.Json.JsonProperty("drop_hp")] public int DropHp;

		/// <summary>
		/// ドロップデータ
		/// </summary>
		[Newtonsoft.Json.JsonProperty("drop_data")] public global::Revolve.ModelData.UserDropModelData DropData;
	}//public class UserDropEffectModelData : Revolve.ModelData.Abstract.ModelDataAbstract
}//namespace Revolve.ModelData
