/*
 * Card alchemy recipe row: the card it produces, a gold cost, and up to four materials, each with
 * an amount, all bound by SQLite column name.
 */
namespace Revolve.ModelData
{
	/// <summary>
	/// カード錬成モデルデータ
	/// </summary>
	[global::System.Serializable()]
	public class MasterCardAlchemyModelData : global::Revolve.ModelData.Abstract.ModelDataAbstract
	{
		/// <summary>
		/// Id reads recipe_id, not id.
		/// </summary>
		[global::SQLiteTool.SQLColumnName("recipe_id")] public int Id;
		[global::SQLiteTool.SQLColumnName("evolve_card_id")] public string EvolveCardId;
		[global::SQLiteTool.SQLColumnName("gold")] public int Gold;
		/// <summary>
		/// Materials come as four fixed id/amount column pairs, and each amount belongs to the id
		/// with the same number. For example, MaterialAmount2 counts MaterialId2.
		/// </summary>
		[global::SQLiteTool.SQLColumnName("material_id1")] public string MaterialId1;
		[global::SQLiteTool.SQLColumnName("material_amount1")] public int MaterialAmount1;
		[global::SQLiteTool.SQLColumnName("material_id2")] public string MaterialId2;
		[global::SQLiteTool.SQLColumnName("material_amount2")] public int MaterialAmount2;
		[global::SQLiteTool.SQLColumnName("material_id3")] public string MaterialId3;
		[global::SQLiteTool.SQLColumnName("material_amount3")] public int MaterialAmount3;
		[global::SQLiteTool.SQLColumnName("material_id4")] public string MaterialId4;
		[global::SQLiteTool.SQLColumnName("material_amount4")] public int MaterialAmount4;
	}//public class MasterCardAlchemyModelData : Revolve.ModelData.Abstract.ModelDataAbstract
}//namespace Revolve.ModelData
