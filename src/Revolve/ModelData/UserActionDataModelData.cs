namespace Revolve.ModelData
{
	/// <summary>
	/// アクション データ
	/// </summary>
	[global::System.Serializable(), Newtonsoft.Json.JsonObject("action_data")]
	public class UserActionDataModelData : global::Revolve.ModelData.Abstract.ModelDataAbstract
	{
		/// <summary>
		/// プレイ回数
		/// </summary>
		[Newtonsoft.Json.JsonProperty("play_count")] public int PlayCount;

		/// <summary>
		/// 勝利回数
		/// </summary>
		[Newtonsoft.Json.JsonProperty("win_count")] public int WinCount;
		
		/// <summary>
		/// 無限コンテニュー以外の勝利回数
		/// </summary>
		[Newtonsoft.Json.JsonProperty("no_continue_count")] public int NoContinueCount;

		/// <summary>
		/// フリーバトルプレイ回数
		/// </summary>
		[Newtonsoft.Json.JsonProperty("free_play_count")] public int FreePlayCount;

		/// <summary>
		/// フリーバトル勝利回数
		/// </summary>
		[Newtonsoft.Json.JsonProperty("free_win_count")] public int FreeWinCount;
		
		/// <summary>
		/// フリーバトル連勝
		/// </summary>
		[Newtonsoft.Json.JsonProperty("free_succession")] public int FreeSuccession;

		/// <summary>
		/// フリーバトル最高連勝
		/// </summary>
		[Newtonsoft.Json.JsonProperty("highest_free_succession")] public int HighestFreeSuccession;

		/// <summary>
		/// ランクマッチ―プレイ回数
		/// </summary>
		[Newtonsoft.Json.JsonProperty("rank_play_count")] public int RankPlayCount;

		/// <summary>
		/// ランクマッチ勝利回数
		/// </summary>
		[Newtonsoft.Json.JsonProperty("rank_win_count")] public int RankWinCount;

		/// <summary>
		/// ランクマッチ連勝
		/// </summary>
		[Newtonsoft.Json.JsonProperty("rank_succession")] public int RankSuccession;

		/// <summary>
		/// ランクマッチ最高連勝
		/// </summary>
		[Newtonsoft.Json.JsonProperty("highest_rank_succession")] public int HighestRankSuccession;
		
		/// <summary>
		/// 最高ランク
		/// </summary>
		[Newtonsoft.Json.JsonProperty("highest_rank")] public int HighestRank;

		/// <summary>
		/// ログイン回数
		/// </summary>
		[Newtonsoft.Json.JsonProperty("login_count")] public int LoginCount;
		
		/// <summary>
		/// 連続ログイン回数
		/// </summary>
		[Newtonsoft.Json.JsonProperty("login_succession")] public int LoginSuccession;

		/// <summary>
		/// 累計ゴールド獲得
		/// </summary>
		[Newtonsoft.Json.JsonProperty("total_gold")] public int TotalGold;

		/// <summary>
		/// カード進化回数
		/// </summary>
		[Newtonsoft.Json.JsonProperty("card_evolution")] public int CardEvolution;

		/// <summary>
		/// カード錬成回数
		/// </summary>
		[Newtonsoft.Json.JsonProperty("card_create")] public int CardCreate;

		/// <summary>
		/// デッキ編成利用フラグ
		/// </summary>
		[Newtonsoft.Json.JsonProperty("deck_change_flag")] public int DeckChangeFlag;

		/// <summary>
		/// カード売却機能利用フラグ
		/// </summary>
		[Newtonsoft.Json.JsonProperty("card_sell_flag")] public int CardSellFlag;

		/// <summary>
		/// カード分解機能利用フラグ
		/// </summary>
		[Newtonsoft.Json.JsonProperty("card_analysis_flag")] public int CardAnalysisFlag;
	}//public class UserActionDataModelData : Revolve.ModelData.Abstract.ModelDataAbstract
}//namespace Revolve.ModelData
