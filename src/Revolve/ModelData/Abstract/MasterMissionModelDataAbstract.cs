/*
 * Declares the columns of a mission master row: the mission, its target and required amount, the
 * reward and its amount, a description, a link window and a tracking id. Each field is tied to the
 * column named in its SQLColumnName attribute, and cloning and model wrapping come from
 * ModelDataAbstract.
 */
using SQLiteTool;

namespace Revolve.ModelData.Abstract
{
	public abstract class MasterMissionModelDataAbstract : ModelDataAbstract
	{
		/// <summary>ミッションID</summary>
		[SQLColumnName("mission_id")]
		public string MissionId;

		/// <summary>カテゴリ</summary>
		[SQLColumnName("category")]
		public string Category;

		/// <summary>ターゲット</summary>
		[SQLColumnName("target")]
		public string Target;

		/// <summary>必要数</summary>
		[SQLColumnName("amount")]
		public int Amount;

		/// <summary>報酬ID</summary>
		[SQLColumnName("reward_id")]
		public string RewardId;

		/// <summary>報酬数</summary>
		[SQLColumnName("reward_amount")]
		public int RewardAmount;

		/// <summary>説明文</summary>
		[SQLColumnName("description")]
		public string Description;

		/// <summary>リンクウィンドウ</summary>
		[SQLColumnName("link_window")]
		public string LinkWindow;

		/// <summary>AppFlyerトラッキングID</summary>
		[SQLColumnName("appsflyer")]
		public int AppsFlyer;
	}
}
