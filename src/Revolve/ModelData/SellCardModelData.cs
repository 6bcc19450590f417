namespace Revolve.ModelData
{
	/// <summary>
	/// 売却カードModelデータ
	/// </summary>
	[global::System.Serializable()]
	public class SellCardModelData : global::Revolve.ModelData.Abstract.ModelDataAbstract
	{
		/// <summary>
		/// No source attributes, so this is built in code, not loaded.
		/// </summary>
		public string CardId;
		public int Num;
	}//public class SellCardModelData : Revolve.ModelData.Abstract.ModelDataAbstract
}//namespace Revolve.ModelData
