using Revolve.ModelData.Abstract;
using SQLiteTool;


namespace Revolve.ModelData
{
	//内部データ
	/// <summary>
	/// ユーザーランク情報データ
	/// </summary>
	public class UserRankModelData : ModelDataAbstract
	{
		#region Property
		/// <summary>ユーザー個人ID</summary>
		[SQLColumnName("id")]
		public string Id;
		/// <summary>ユーザーランク</summary>
		[SQLColumnName("rank")]
		public int Rank;
		/// <summary>ユーザー累計経験値</summary>
		[SQLColumnName("total_exp")]
		public int TotalExp;
		/// <summary>最大フォロー数</summary>
		[SQLColumnName("follow_num")]
		public int MaxFollowNum;
		/// <summary>最大デッキ数</summary>
		[SQLColumnName("deck_num")]
		public int MaxDeckNum;
		#endregion
	}
}
