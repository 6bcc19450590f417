/*
 * Holds one card row, bound to a SQLite table by column name. Every field carries only a
 * SQLColumnName attribute, so the whole row-to-field binding rests on those column strings. If a
 * field is serialized through Newtonsoft instead, the library falls back to the C# field names.
 * Identity, art, naming, battle stats, skill text and availability values sit side by side as
 * plain public fields with no logic.
 */
namespace Revolve.ModelData
{
	/// <summary>
	/// カードModelデータ
	/// </summary>
	[global::System.Serializable()]
	public class CardModelData : global::Revolve.ModelData.Abstract.ModelDataAbstract
	{
		/// <summary>
		/// Id is the integer id column, and CardId below is a separate string card_id column, so
		/// the two are not interchangeable.
		/// </summary>
		[global::SQLiteTool.SQLColumnName("id")] public int Id;
		[global::SQLiteTool.SQLColumnName("card_id")] public string CardId;
		[global::SQLiteTool.SQLColumnName("card_image_id")] public string CardImageId;
		[global::SQLiteTool.SQLColumnName("card_bg_id")] public string CardBgId;
		[global::SQLiteTool.SQLColumnName("silhouette_color")] public string SilhouetteColor;
		[global::SQLiteTool.SQLColumnName("image_id")] public string ImageId;
		[global::SQLiteTool.SQLColumnName("name")] public string Name;
		[global::SQLiteTool.SQLColumnName("rich_name")] public string RichName;
		[global::SQLiteTool.SQLColumnName("rich_ruby")] public string RichRuby;
		[global::SQLiteTool.SQLColumnName("pack_group_id")] public string PackGroupId;
		[global::SQLiteTool.SQLColumnName("race")] public int Race;
		[global::SQLiteTool.SQLColumnName("element")] public int Element;
		/// <summary>
		/// The field name differs from its column: SortId reads sort_number. Renaming either side
		/// silently breaks the binding.
		/// </summary>
		[global::SQLiteTool.SQLColumnName("sort_number")] public int SortId;
		[global::SQLiteTool.SQLColumnName("sell_group")] public string SellGroup;
		/// <summary>
		/// RarityId reads the integer rarity column.
		/// </summary>
		[global::SQLiteTool.SQLColumnName("rarity")] public int RarityId;
		[global::SQLiteTool.SQLColumnName("level")] public int Level;
		[global::SQLiteTool.SQLColumnName("power")] public int Power;
		[global::SQLiteTool.SQLColumnName("reach")] public int Reach;
		/// <summary>
		/// AttackCount reads atk_count.
		/// </summary>
		[global::SQLiteTool.SQLColumnName("atk_count")] public int AttackCount;
		[global::SQLiteTool.SQLColumnName("skill_id")] public int SkillId;
		[global::SQLiteTool.SQLColumnName("anima_skill")] public string AnimaSkill;
		[global::SQLiteTool.SQLColumnName("anima_timing")] public string AnimaTiming;
		[global::SQLiteTool.SQLColumnName("anima_desc")] public string AnimaDesc;
		[global::SQLiteTool.SQLColumnName("gimmic_skill")] public string GimmicSkill;
		[global::SQLiteTool.SQLColumnName("gimmic_timing")] public string GimmicTiming;
		[global::SQLiteTool.SQLColumnName("gimmic_desc")] public string GimmicDesc;
		[global::SQLiteTool.SQLColumnName("is_price")] public int IsPrice;
		/// <summary>
		/// CardLimitInDeck reads the card_limit column.
		/// </summary>
		[global::SQLiteTool.SQLColumnName("card_limit")] public int CardLimitInDeck;
		[global::SQLiteTool.SQLColumnName("available")] public int Available;
		[global::SQLiteTool.SQLColumnName("maintenance")] public int Maintenance;
		[global::SQLiteTool.SQLColumnName("description")]
		public string Description;
		/// <summary>
		/// EffectId reads the ef_id column.
		/// </summary>
		[global::SQLiteTool.SQLColumnName("ef_id")]
		public int EffectId;
	}//public class CardModelData : Revolve.ModelData.Abstract.ModelDataAbstract
}//namespace Revolve.ModelData
