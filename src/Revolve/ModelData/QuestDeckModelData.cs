/*
 * Quest deck row bound by SQLite column. It has an integer id, a string deck id, a leader card and
 * exactly twenty card slots.
 */
namespace Revolve.ModelData
{
	public class QuestDeckModelData : global::Revolve.ModelData.Abstract.ModelDataAbstract
	{
		/// <summary>
		/// Id reads id, while QuestDeckId reads the separate deck_id column.
		/// </summary>
		[global::SQLiteTool.SQLColumnName("id")] public int Id;
		[global::SQLiteTool.SQLColumnName("deck_id")] public string QuestDeckId;
		/// <summary>
		/// LeaderCardId reads leader_card.
		/// </summary>
		[global::SQLiteTool.SQLColumnName("leader_card")] public string LeaderCardId;
		/// <summary>
		/// The slots run from card1 to card20 as separate string fields, so reading a whole deck
		/// means walking all twenty in turn. Adding a slot needs both a new field and a new column.
		/// </summary>
		[global::SQLiteTool.SQLColumnName("card1")] public string Card1;
		[global::SQLiteTool.SQLColumnName("card2")] public string Card2;
		[global::SQLiteTool.SQLColumnName("card3")] public string Card3;
		[global::SQLiteTool.SQLColumnName("card4")] public string Card4;
		[global::SQLiteTool.SQLColumnName("card5")] public string Card5;
		[global::SQLiteTool.SQLColumnName("card6")] public string Card6;
		[global::SQLiteTool.SQLColumnName("card7")] public string Card7;
		[global::SQLiteTool.SQLColumnName("card8")] public string Card8;
		[global::SQLiteTool.SQLColumnName("card9")] public string Card9;
		[global::SQLiteTool.SQLColumnName("card10")] public string Card10;
		[global::SQLiteTool.SQLColumnName("card11")] public string Card11;
		[global::SQLiteTool.SQLColumnName("card12")] public string Card12;
		[global::SQLiteTool.SQLColumnName("card13")] public string Card13;
		[global::SQLiteTool.SQLColumnName("card14")] public string Card14;
		[global::SQLiteTool.SQLColumnName("card15")] public string Card15;
		[global::SQLiteTool.SQLColumnName("card16")] public string Card16;
		[global::SQLiteTool.SQLColumnName("card17")] public string Card17;
		[global::SQLiteTool.SQLColumnName("card18")] public string Card18;
		[global::SQLiteTool.SQLColumnName("card19")] public string Card19;
		[global::SQLiteTool.SQLColumnName("card20")] public string Card20;
	}//public class QuestDeckModelData : Revolve.ModelData.Abstract.ModelDataAbstract
}//namespace Revolve.ModelData
