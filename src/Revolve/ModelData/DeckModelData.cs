/*
 * Deck record bound through Newtonsoft JSON keys rather than SQLite columns. DeckId reads the JSON
 * key id.
 */
namespace Revolve.ModelData
{
	/// <summary>
	/// デッキModelデータ
	/// </summary>
	[global::System.Serializable(), Newtonsoft.Json.JsonObject("deck")]
	public class DeckModelData : global::Revolve.ModelData.Abstract.ModelDataAbstract
	{
		[Newtonsoft.Json.JsonProperty("id")] public int DeckId;
		/// <summary>
		/// All card ids arrive as one string under the cards key, and this type does not split it.
		/// </summary>
		[Newtonsoft.Json.JsonProperty("cards")]
		public string CardIds;
		[Newtonsoft.Json.JsonProperty("deck_name")] public string Name;
		[Newtonsoft.Json.JsonProperty("leader_card_id")] public string LeaderCardId;
	}//public class DeckModelData : Revolve.ModelData.Abstract.ModelDataAbstract
}//namespace Revolve.ModelData
