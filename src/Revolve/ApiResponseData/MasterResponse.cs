/*
 * Holds the decoded master-data payload: a version string plus many named tables, each bound to a
 * JSON key by JsonProperty. Every table has the same shape: a dictionary from a row key to a
 * dictionary of column names to string values. Consumers therefore parse numbers and flags
 * themselves. The class is internal, so only code in the same assembly can use it.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Revolve.ApiResponseData
{
    internal class MasterResponse
    {
        /// <summary>
        /// The version is kept as a string, and nothing here compares or parses it.
        /// </summary>
        [JsonProperty("version")]               public string version;
        /// <summary>
        /// A lookup goes table, then row key, then column: card_master["k"]["c"] reads column c of
        /// row k. A missing key at either level throws KeyNotFoundException on indexer access. With
        /// Newtonsoft.Json, a table absent from the JSON leaves its field null, so check for null
        /// before indexing.
        /// </summary>
        [JsonProperty("card_master")]           public Dictionary<string, Dictionary<string,string >> card_master;
        [JsonProperty("sell_group_data")]       public Dictionary<string, Dictionary<string,string >> sell_group_data;
        [JsonProperty("story_quest")]           public Dictionary<string, Dictionary<string,string >> story_quest;
        [JsonProperty("partner_quest")]         public Dictionary<string, Dictionary<string,string >> partner_quest;
        [JsonProperty("event_quest")]           public Dictionary<string, Dictionary<string,string >> event_quest;
        [JsonProperty("daily_quest")]           public Dictionary<string, Dictionary<string,string >> daily_quest;
        [JsonProperty("ex_quest")]              public Dictionary<string, Dictionary<string,string >> ex_quest;
        [JsonProperty("scenario_quest")]        public Dictionary<string, Dictionary<string,string >> scenario_quest;
        [JsonProperty("quest_deck")]            public Dictionary<string, Dictionary<string,string >> quest_deck;
        [JsonProperty("cpu")]                   public Dictionary<string, Dictionary<string,string >> cpu;
        [JsonProperty("quest_difficult")]       public Dictionary<string, Dictionary<string,string >> quest_difficult;
        [JsonProperty("item_category_master")]  public Dictionary<string, Dictionary<string,string >> item_category_master;
        [JsonProperty("user_rank")]             public Dictionary<string, Dictionary<string,string >> user_rank;
        [JsonProperty("partner_data")]          public Dictionary<string, Dictionary<string,string >> partner_data;
        [JsonProperty("partner_reward")]        public Dictionary<string, Dictionary<string,string >> partner_reward;
        [JsonProperty("item")]                  public Dictionary<string, Dictionary<string,string >> item;
        [JsonProperty("costume_item")]          public Dictionary<string, Dictionary<string,string >> costume_item;
        [JsonProperty("title")]                 public Dictionary<string, Dictionary<string,string >> title;
        [JsonProperty("achieve_mission")]       public Dictionary<string, Dictionary<string,string >> achieve_mission;
        [JsonProperty("event_mission")]         public Dictionary<string, Dictionary<string,string >> event_mission;
        [JsonProperty("normal_mission")]        public Dictionary<string, Dictionary<string,string >> normal_mission;
        [JsonProperty("pack_master")]           public Dictionary<string, Dictionary<string,string >> pack_master;
        [JsonProperty("pack_schedule")]         public Dictionary<string, Dictionary<string,string >> pack_schedule;
        [JsonProperty("battle_rank")]           public Dictionary<string, Dictionary<string,string >> battle_rank;
        [JsonProperty("rank_match_schedule")]   public Dictionary<string, Dictionary<string,string >> rank_match_schedule;
        [JsonProperty("event_quest_schedule")]  public Dictionary<string, Dictionary<string,string >> event_quest_schedule;
        [JsonProperty("daily_quest_schedule")]  public Dictionary<string, Dictionary<string,string >> daily_quest_schedule;
        [JsonProperty("recipe")]                public Dictionary<string, Dictionary<string,string >> recipe;
        [JsonProperty("gold_type_master")]      public Dictionary<string, Dictionary<string,string >> gold_type_master;

        /// <summary>
        /// The same two-level layout continues here. Each field name matches its key text, so only
        /// a change to a JsonProperty string changes which key is read; renaming a field does not.
        /// </summary>
        [JsonProperty("battle_effect")]         public Dictionary<string, Dictionary<string,string >> battle_effect;
        [JsonProperty("anima_master")]          public Dictionary<string, Dictionary<string,string >> anima_master;
        [JsonProperty("triger_master")]         public Dictionary<string, Dictionary<string,string >> triger_master;
        [JsonProperty("display_category_master")] public Dictionary<string, Dictionary<string,string >> display_category_master;
        [JsonProperty("message_table")]         public Dictionary<string, Dictionary<string,string >> message_table;

        /// <summary>
        /// defines uses the same two-level layout as every other table, so its values are also
        /// reached through a row key and a column.
        /// </summary>
        [JsonProperty("banner_schedule")]         public Dictionary<string, Dictionary<string,string >> banner_schedule;
        [JsonProperty("defines")]                 public Dictionary<string, Dictionary<string,string >> defines;

        /// <summary>
        /// Read exactly like the other tables, with no special handling.
        /// </summary>
        [JsonProperty("exception_mission")]       public Dictionary<string, Dictionary<string,string >> exception_mission;

        /// <summary>
        /// This is the only field whose name differs from its key: the JSON key "shop_googleplay"
        /// fills shop. A payload that carries the table under another key leaves shop null.
        /// </summary>
        [JsonProperty("shop_googleplay")]           public Dictionary<string, Dictionary<string,string >> shop;
    }
}
