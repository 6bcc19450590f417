// Game server stand-in: one player's state, kept in memory while the server runs, and the master tables it reads.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public class Deck
    {
        public int Id;
        public string Cards = string.Empty;
        public string Name;
        public string Leader = string.Empty;
    }

    public class Present
    {
        public int Id;
        public string Title, Category, ItemId, Description;
        public int Num, State, Lock;
        public DateTime CreatedAt, Deadline;
    }

    public class NormalMission
    {
        public string MissionId;
        public int State;
        public DateTime? OpenAt;
    }

    public class QuestRecord
    {
        public int Win, Lose;
    }

    public class Account
    {
        public int UserId, LoginId, TutorialState;
        public string PlayerId, PassCode, Uuid, Name, TitleId, MainCardId, PartnerId, Session, TakeoverCode;
        public bool TakeoverUsed;
        public int GemFree, Gem, Gold, Exp, Rank = 1, Ether;
        public DateTime LoginAt, MonthlyAt;
        public int MonthlyPayment;
        public List<string> Titles = new List<string>();
        public List<Deck> Decks = new List<Deck>();
        public Dictionary<string, int> Cards = new Dictionary<string, int>();
        public Dictionary<string, int> Items = new Dictionary<string, int>();
        public Dictionary<string, int> Costumes = new Dictionary<string, int>();
        /// <summary>partner id → (medal, costume id)</summary>
        public Dictionary<string, KeyValuePair<int, string>> Partners = new Dictionary<string, KeyValuePair<int, string>>();
        public Dictionary<string, int> Exchanges = new Dictionary<string, int>();
        /// <summary>quest kind (story, partner, event, daily, ex, scenario) → quest id → record</summary>
        public Dictionary<string, Dictionary<string, QuestRecord>> Quests = Api.QuestKinds.ToDictionary(x => x, x => new Dictionary<string, QuestRecord>());
        public HashSet<string> ReceivedMissions = new HashSet<string>();
        public List<NormalMission> NormalMissions = new List<NormalMission>();
        /// <summary>The counters of action_data, by their JSON keys.</summary>
        public Dictionary<string, int> Action = Api.ActionKeys.ToDictionary(x => x, x => 0);
        /// <summary>partner id → counters of partneraction_data, by their JSON keys.</summary>
        public Dictionary<string, Dictionary<string, int>> PartnerAction = new Dictionary<string, Dictionary<string, int>>();
        public Dictionary<string, int> RankPoints = new Dictionary<string, int>();
        public List<Present> Presents = new List<Present>();
        public Dictionary<string, DateTime> HalfPackUsed = new Dictionary<string, DateTime>();
        public HashSet<int> Follows = new HashSet<int>();
        public List<string> StockExQuests = new List<string>();
        public HashSet<string> Transactions = new HashSet<string>();
        /// <summary>The quest being played: id, partner and the drops handed out at its start.</summary>
        public string PlayingQuest, PlayingPartner;
        public bool PlayingContinued;
        public List<JObject> PlayingDrops = new List<JObject>();

        public Dictionary<string, int> PartnerCounters(string partnerId)
        {
            Dictionary<string, int> counters;
            if (!PartnerAction.TryGetValue(partnerId ?? string.Empty, out counters))
            {
                counters = Api.PartnerActionKeys.ToDictionary(x => x, x => 0);
                PartnerAction[partnerId ?? string.Empty] = counters;
            }
            return counters;
        }
    }

    /// <summary>The master tables of data/master: one JSON file per table, rows keyed by id, each row column → string.</summary>
    public class Master
    {
        public readonly Dictionary<string, Dictionary<string, Dictionary<string, string>>> Tables = new Dictionary<string, Dictionary<string, Dictionary<string, string>>>();
        /// <summary>Changes whenever a master file changes.</summary>
        public readonly string Version;

        public Master(string dir)
        {
            var hash = new StringBuilder();
            foreach (var file in Directory.GetFiles(dir, "*.json").OrderBy(x => x, StringComparer.Ordinal))
            {
                var text = File.ReadAllText(file);
                Tables[Path.GetFileNameWithoutExtension(file)] = JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, string>>>(text);
                hash.Append(Path.GetFileName(file)).Append(text);
            }
            using (var sha = SHA1.Create())
            {
                Version = BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(hash.ToString()))).Replace("-", "").Substring(0, 10).ToLowerInvariant();
            }
        }

        public IEnumerable<Dictionary<string, string>> Rows(string table)
        {
            Dictionary<string, Dictionary<string, string>> rows;
            return Tables.TryGetValue(table, out rows) ? rows.Values : Enumerable.Empty<Dictionary<string, string>>();
        }

        public Dictionary<string, string> Row(string table, string column, string value)
        {
            return Rows(table).FirstOrDefault(r => Get(r, column) == value);
        }

        public static string Get(Dictionary<string, string> row, string column)
        {
            string value;
            return row != null && row.TryGetValue(column, out value) ? value : null;
        }

        public static int Int(Dictionary<string, string> row, string column)
        {
            int value;
            return int.TryParse(Get(row, column), out value) ? value : 0;
        }
    }
}
