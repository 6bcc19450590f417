using Newtonsoft.Json;
using Revolve.ModelData.Abstract;

namespace Revolve.ModelData
{
	/// <summary>
	/// ユーザークエストモデルデータクラス
	/// </summary>
	public class UserQuestModelData : ModelDataAbstract
	{
		#region Property
		/// <summary>クエストID</summary>
		[JsonProperty("quest_id")]
		public string QuestId;

		/// <summary>勝利回数</summary>
		[JsonProperty("win_count")]
		public int WinCount;

		/// <summary>敗戦回数</summary>
		[JsonProperty("lose_count")]
		public int LoseCount;
		#endregion
	}

	/// <summary>
	/// ユーザークエストモデルデータクラス
	/// </summary>
	[JsonObject("quests")]
	public class UserQuestsModelData : ModelDataAbstract
	{
		#region Properties
		/// <summary>ストーリークエスト</summary>
		[JsonProperty("story")]
		public System.Collections.Generic.List<UserQuestModelData> StoryQuests;

		/// <summary>パートナークエスト</summary>
		[JsonProperty("partner")]
		public System.Collections.Generic.List<UserQuestModelData> PartnerQuests;

		/// <summary>イベントクエスト</summary>
		[JsonProperty("event")]
		public System.Collections.Generic.List<UserQuestModelData> EventQuests;

		/// <summary>デイリークエスト</summary>
		[JsonProperty("daily")]
		public System.Collections.Generic.List<UserQuestModelData> DailyQuests;

		/// <summary>EXクエスト</summary>
		[JsonProperty("ex")]
		public System.Collections.Generic.List<UserQuestModelData> ExQuests;

		/// <summary>シナリオクエスト</summary>
		[JsonProperty("scenario")]
		public System.Collections.Generic.List<UserQuestModelData> ScenarioQuests;
		#endregion
	}
}
