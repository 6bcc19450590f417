/*
 * Quest difficulty row bound by SQLite column, holding HP values, AI pattern, turn limits, a
 * continue flag and a play mode.
 */
namespace Revolve.ModelData
{
	/// <summary>
	/// クエスト難易度ModelData
	/// </summary>
	[global::System.Serializable()]
	public class QuestDifficultModelData : global::Revolve.ModelData.Abstract.ModelDataAbstract
	{
		[global::SQLiteTool.SQLColumnName("difficult_id")] public int DifficultId;
		/// <summary>
		/// Name reads the column difficult.
		/// </summary>
		[global::SQLiteTool.SQLColumnName("difficult")] public string Name;
		[global::SQLiteTool.SQLColumnName("hp")] public int Hp;
		[global::SQLiteTool.SQLColumnName("enemy_hp")] public int EnemyHp;
		[global::SQLiteTool.SQLColumnName("ai_pattern")] public string AiPattern;
		[global::SQLiteTool.SQLColumnName("limit_turn")] public int LimitTurn;
		/// <summary>
		/// ContinueFlag is a raw int.
		/// </summary>
		[global::SQLiteTool.SQLColumnName("continue_flag")] public int ContinueFlag;
		/// <summary>
		/// SpeedClearLimitTurn reads speed_clear_turn.
		/// </summary>
		[global::SQLiteTool.SQLColumnName("speed_clear_turn")] public int SpeedClearLimitTurn;
		[global::SQLiteTool.SQLColumnName("play_mode")] public int PlayMode;
	}//public class QuestDifficultModelData : Revolve.ModelData.Abstract.ModelDataAbstract
}//namespace Revolve.ModelData
