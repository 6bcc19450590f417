/*
 * Declares the columns of a quest master row, each tied to its column by SQLColumnName. Some C#
 * names differ from their columns, such as QuestUserDeckId for user_deck_id, CpuCostumeId for
 * cpu_costume and FirstClearRewardNum for first_clear_amount. Cloning and ToModel come from
 * ModelDataAbstract.
 */
using SQLiteTool;

namespace Revolve.ModelData.Abstract
{
	public abstract class QuestModelDataAbstract : ModelDataAbstract
	{
		[SQLColumnName("quest_id")]
		public string QuestId;

		[SQLColumnName("chapter_id")]
		public int ChapterId;

		[SQLColumnName("quest_no")]
		public string QuestNo;

		[SQLColumnName("name")]
		public string Name;

		[SQLColumnName("sort_number")]
		public int SortNumber;

		[SQLColumnName("difficult_id")]
		public int DifficultId;

		/// <summary>
		/// The user and enemy deck ids are held as strings, while ChapterId, SortNumber and
		/// DifficultId are ints.
		/// </summary>
		[SQLColumnName("user_deck_id")]
		public string QuestUserDeckId;

		[SQLColumnName("enemy_deck_id")]
		public string QuestEnemyDeckId;

		[SQLColumnName("cpu_id")]
		public string CpuId;

		[SQLColumnName("cpu_costume")]
		public string CpuCostumeId;

		[SQLColumnName("start_adv")]
		public string StartAdv;

		[SQLColumnName("end_adv")]
		public string EndAdv;

		[SQLColumnName("open_quest")]
		public string OpenQuest;

		[SQLColumnName("battle_bg")]
		public string BattleBg;

		[SQLColumnName("battle_bgm")]
		public string BattleBgm;

		[SQLColumnName("first_clear_reward")]
		public string FirstClearReward;

		[SQLColumnName("first_clear_amount")]
		public int FirstClearRewardNum;

		[SQLColumnName("main_reward")]
		public string MainReward;

		[SQLColumnName("user_shuffle")]
		public int UserShuffle;

		[SQLColumnName("enemy_shuffle")]
		public int EnemyShuffle;
	}
}
