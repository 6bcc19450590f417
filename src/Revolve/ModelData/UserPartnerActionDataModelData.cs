using UnityEngine;
using Revolve.ModelData.Abstract;
using Newtonsoft.Json;

namespace Revolve.ModelData
{
	//内部データ
	/// <summary>
	/// ユーザー挙動データ
	/// </summary>
	[JsonObject("partneraction_data")]
	public class UserPartnerActionDataModelData : ModelDataAbstract
	{
		#region Property
		/// <summary>/// パートナーID /// </summary>
		[JsonProperty("partner_id")]
		public string PartnerId;

		/// <summary> ストーリーパートナーとして使用された回数 </summary>
		[JsonProperty("story_use_count")]
		public int StoryUseCount;

		/// <summary>/// ストーリーパートナーとして使用され、クエストに勝利した回数 /// </summary>
		[JsonProperty("story_win_count")]
		public int StoryWinCount;

		/// <summary>///　パートナーとして使用された回数 /// </summary>
		[JsonProperty("partner_use_count")]
		public int PartnerUseCount;

		/// <summary>///　パートナーとして使用され、クエストに勝利した回数 /// </summary>
		[JsonProperty("partner_win_count")]
		public int PartnerWinCount;

		/// <summary>///　デイリーパートナーとして使用された回数 /// </summary>
		[JsonProperty("daily_use_count")]
		public int DailyUseCount;

		/// <summary>///　デイリーパートナーとして使用され、クエストに勝利した回数 /// </summary>
		[JsonProperty("daily_win_count")]
		public int DailyWinCount;

		/// <summary>///　イベントパートナーとして使用された回数 /// </summary>
		[JsonProperty("event_use_count")]
		public int EventUseCount;

		/// <summary>///　イベントパートナーとして使用され、クエストに勝利した回数 /// </summary>
		[JsonProperty("event_win_count")]
		public int EventWinCount;

		/// <summary>///　限界パートナーとして使用された回数 /// </summary>
		[JsonProperty("ex_use_count")]
		public int ExUseCount;

		/// <summary>///　限界パートナーとして使用され、クエストに勝利した回数 /// </summary>
		[JsonProperty("ex_win_count")]
		public int ExWinCount;

		/// <summary>///　フリークエストパートナーとして使用された回数 /// </summary>
		[JsonProperty("free_use_count")]
		public int FreeUseCount;

		/// <summary>///　フリークエストパートナーとして使用され、クエストに勝利した回数 /// </summary>
		[JsonProperty("free_win_count")]
		public int FreeWinCount;

		/// <summary>///　ランクマッチパートナーとして使用された回数 /// </summary>
		[JsonProperty("rank_use_count")]
		public int RankUseCount;

		/// <summary>///　ランクマッチパートナーとして使用され、勝利した回数 /// </summary>
		[JsonProperty("rank_win_count")]
		public int RankWinCount;
		#endregion
		
		#region Method
		/// <summary>
		/// A parameterless constructor is kept for JSON deserialization.
		/// </summary>
		public UserPartnerActionDataModelData ()
		{
		}
		#endregion
	}
}
