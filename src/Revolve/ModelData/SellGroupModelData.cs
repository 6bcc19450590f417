/*
 * Sell group row bound by SQLite column, keyed by sell group and rarity, with a name, a price and
 * two point values.
 */
namespace Revolve.ModelData
{
	public class SellGroupModelData : global::Revolve.ModelData.Abstract.ModelDataAbstract
	{
		[global::SQLiteTool.SQLColumnName("sell_group")] public string SellGroup;
		[global::SQLiteTool.SQLColumnName("rarity")] public int Rarity;
		[global::SQLiteTool.SQLColumnName("name")] public string Name;
		[global::SQLiteTool.SQLColumnName("price")] public int Price;
		/// <summary>
		/// ToCraftPoint reads ether.
		/// </summary>
		[global::SQLiteTool.SQLColumnName("ether")] public int ToCraftPoint;
		/// <summary>
		/// NeedCraftPoint reads craft.
		/// </summary>
		[global::SQLiteTool.SQLColumnName("craft")] public int NeedCraftPoint;
	}//public class SellGroupModelData : Revolve.ModelData.Abstract.ModelDataAbstract
}//namespace Revolve.ModelData
