/*
 * Costume item row bound by column name, with a string item id, target, display name and partner
 * image id.
 */
namespace Revolve.ModelData
{
	/// <summary>
	/// コスチュームアイテムModelデータ
	/// </summary>
	[global::System.Serializable()]
	public class CostumeItemModelData : global::Revolve.ModelData.Abstract.ModelDataAbstract
	{
		[global::SQLiteTool.SQLColumnName("item_id")] public string ItemId;
		/// <summary>
		/// Target is kept as a raw string and is not parsed here.
		/// </summary>
		[global::SQLiteTool.SQLColumnName("target")] public string Target;
		[global::SQLiteTool.SQLColumnName("name")] public string Name;
		[global::SQLiteTool.SQLColumnName("partner_image_id")] public string PartnerImageId;
	}//public class CostumeItemModelData : Revolve.ModelData.Abstract.ModelDataAbstract
}//namespace Revolve.ModelData
