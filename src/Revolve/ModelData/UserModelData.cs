/*
 * Holds the player's account status as read from JSON: each public field is filled from the
 * snake_case key in its JsonProperty attribute, and any key missing from the payload leaves the
 * field at 0 or null. Stone is computed rather than stored, so it always matches the two stored
 * ring fields.
 */
using UnityEngine;
using Revolve.ModelData.Abstract;
using Newtonsoft.Json;

namespace Revolve.ModelData
{
	/// <summary>
	/// ユーザーステータスデータ
	/// </summary>
	[JsonObject("user")]
	public class UserModelData : ModelDataAbstract
	{
		#region Property
		/// <summary>ユーザーID</summary>
		[JsonProperty("user_id")]
		public int Uid;
		
		/// <summary>プレイヤーIDコード</summary>
		[JsonProperty("player_id")]
		public string PlayerId;
		
		/// <summary>パートナーID</summary>
		[JsonProperty("partner_id")]
		public string PartnerId;

		/// <summary>名前</summary>
		[JsonProperty("name")]
		public string Name;
		
		/// <summary>称号ID</summary>
		[JsonProperty("title_id")]
		public string TitleId;
		
		/// <summary>メインのカードID</summary>
		[JsonProperty("main_card_id")]
		public string MainCardId;

		/// <summary>無償リング</summary>
		[JsonProperty("gem_free")]
		public int StoneFree;
		
		/// <summary>有償リング</summary>
		[JsonProperty("gem")]
		public int StonePayment;
		
		/// <summary>ゴールド</summary>
		[JsonProperty("gold")]
		public int Gold;
		
		/// <summary>経験値</summary>
		[JsonProperty("exp")]
		public int Exp;
		
		/// <summary>ランク</summary>
		[JsonProperty("rank")]
		public int Rank;
		
		/// <summary>エーテル</summary>
		[JsonProperty("ether")]
		public int CraftPoint;
		
		/// <summary>フォロー数</summary>
		[JsonProperty("follow_count")]
		public int FollowCount;
		
		/// <summary>フォロワー数</summary>
		[JsonProperty("follower_count")]
		public int FollowerCount;
		
		/// <summary>保持可能デッキ数</summary>
		[JsonProperty("max_deck")]
		public int MaxDeckNum;
		
		/// <summary>保持可能フォロー数</summary>
		[JsonProperty("max_follow")]
		public int MaxFollowNum;
		
		/// <summary>保持無償リング+有償リングを返す</summary>
		public int Stone
		{
			// Adds free and paid rings with plain int addition, so StoneFree 100 and StonePayment
			// 50 give 150.
			get{ return StoneFree+StonePayment; }
		}
		#endregion
		
		#region Method
		/// <summary>
		/// The constructor does nothing, so every field starts at its default until deserialization
		/// or the caller sets it.
		/// </summary>
		public UserModelData ()
		{
		}
		#endregion
	}
}
