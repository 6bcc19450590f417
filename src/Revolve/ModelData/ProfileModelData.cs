/*
 * Player profile record read through Newtonsoft JSON keys. It carries ids for title, main card,
 * partner and costume, plus rank, login time and state. The nested enum names follow
 * relationships.
 */
namespace Revolve.ModelData
{
	/// <summary>
	/// プロフィールデータModelデータ
	/// </summary>
	[global::System.Serializable(), Newtonsoft.Json.JsonObject("profile")]
	public class ProfileModelData : global::Revolve.ModelData.Abstract.ModelDataAbstract
	{
		[Newtonsoft.Json.JsonProperty("player_id")] public string PlayerId;
		[Newtonsoft.Json.JsonProperty("name")] public string Name;
		[Newtonsoft.Json.JsonProperty("title_id")] public string TitleId;
		[Newtonsoft.Json.JsonProperty("main_card_id")] public string MainCardId;
		[Newtonsoft.Json.JsonProperty("partner_id")] public string PartnerId;
		[Newtonsoft.Json.JsonProperty("costume_id")] public string CostumeId;
		[Newtonsoft.Json.JsonProperty("rank")] public int Rank;
		/// <summary>
		/// LoginAt is kept as a string, not a DateTime.
		/// </summary>
		[Newtonsoft.Json.JsonProperty("login_at")] public string LoginAt;
		[Newtonsoft.Json.JsonProperty("state")] public int State;
		
		/// <summary>
		/// BattleRank reads rank_match_rank, a separate value from Rank above.
		/// </summary>
		[Newtonsoft.Json.JsonProperty("rank_match_rank")] public int BattleRank;
		
		/// <summary>
		/// フォローの種類
		/// </summary>
		public enum eFollowState
		{
			/// <summary>
			/// Values run from 0 to 3. No field in this class is typed eFollowState, so callers
			/// must map ints to it themselves.
			/// </summary>
			eNone = 0, //フォローしていない
			eFollow = 1, //相手をフォローしている
			eEachFollow = 2, //相手とお互いフォローし合っている
			eFollower = 3, //相手からフォローされている
		}//public enum eFollowState
	}//public class ProfileModelData : Revolve.ModelData.Abstract.ModelDataAbstract
}//namespace Revolve.ModelData
