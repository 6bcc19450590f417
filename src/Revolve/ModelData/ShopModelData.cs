/*
 * Shop entry row bound by SQLite column, holding a purchase id, name, price and two gem counts.
 */
namespace Revolve.ModelData
{
	/// <summary>
	/// ショップ情報
	/// </summary>
	[global::System.Serializable()]
	public class ShopModelData : global::Revolve.ModelData.Abstract.ModelDataAbstract
	{
		[global::SQLiteTool.SQLColumnName("purchase_id")] public string purchaseId;
		[global::SQLiteTool.SQLColumnName("name")] public string name;
		[global::SQLiteTool.SQLColumnName("price")] public int price;
		/// <summary>
		/// The Stone fields read the gem_payment and gem_free columns, splitting gems into paid and
		/// free counts.
		/// </summary>
		[global::SQLiteTool.SQLColumnName("gem_payment")] public int StonePayment;
		[global::SQLiteTool.SQLColumnName("gem_free")] public int StoneFree;
	} //public class ShopModelData : Revolve.ModelData.Abstract.ModelDataAbstract
}//namespace Revolve.ModelData
