/*
 * Partner row bound by SQLite column. It carries the partner's name, default costume, reward
 * group, medal image, battle voice name and an availability flag.
 */
namespace Revolve.ModelData
{
	/// <summary>
	/// パートナーデータModelデータ
	/// </summary>
	[global::System.Serializable()]
	public class PartnerDataModelData : global::Revolve.ModelData.Abstract.ModelDataAbstract
	{
		[global::SQLiteTool.SQLColumnName("partner_id")] public string PartnerId;
		[global::SQLiteTool.SQLColumnName("name")] public string Name;
		[global::SQLiteTool.SQLColumnName("default_costume_id")] public string DefaultCostumeId;
		/// <summary>
		/// RewardGroup is a string.
		/// </summary>
		[global::SQLiteTool.SQLColumnName("reward_group")] public string RewardGroup;
		[global::SQLiteTool.SQLColumnName("medal_image")] public string MedalImage;
		[global::SQLiteTool.SQLColumnName("battle_voice_name")] public string BattleVoiceName;
		/// <summary>
		/// AvailableFlag is kept as a raw int and is not converted to bool.
		/// </summary>
		[global::SQLiteTool.SQLColumnName("available_flag")] public int AvailableFlag;
	}//public class PartnerDataModelData : Revolve.ModelData.Abstract.ModelDataAbstract
}//namespace Revolve.ModelData
