// Game server stand-in: the game API. Each endpoint the client calls (UriMapper) answers with the JSON shape of
// the reply class the client decodes, from the accounts kept in memory and the master tables of data/master.
// Errors answer with a non-200 status and {code, message, transition} (0 = back to the title, 1 = my page).
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public class ApiError : Exception
    {
        public readonly int Status, Transition;
        public readonly string Code;

        public ApiError(int status, string code, string message, int transition) : base(message)
        {
            Status = status;
            Code = code;
            Transition = transition;
        }
    }

    public class Reply
    {
        public int Status = 200;
        public object Body;
    }

    public class Api
    {
        public static readonly string[] QuestKinds = { "story", "partner", "event", "daily", "ex", "scenario" };
        public static readonly string[] ActionKeys = { "play_count", "win_count", "no_continue_count", "free_play_count", "free_win_count", "free_succession", "highest_free_succession", "rank_play_count", "rank_win_count", "rank_succession", "highest_rank_succession", "highest_rank", "login_count", "login_succession", "total_gold", "card_evolution", "card_create", "deck_change_flag", "card_sell_flag", "card_analysis_flag" };
        public static readonly string[] PartnerActionKeys = { "story_use_count", "story_win_count", "partner_use_count", "partner_win_count", "daily_use_count", "daily_win_count", "event_use_count", "event_win_count", "ex_use_count", "ex_win_count", "free_use_count", "free_win_count", "rank_use_count", "rank_win_count" };
        const string TimeFormat = "yyyy-MM-dd HH:mm:ss";
        const int NormalMissionRestartHours = 13;

        readonly Server server;
        readonly object gate = new object();
        readonly Dictionary<string, Func<Account, Dictionary<string, string>, NameValueCollection, object>> routes;
        readonly List<Account> accounts = new List<Account>();
        readonly Dictionary<string, JObject> battles = new Dictionary<string, JObject>();
        readonly Random random = new Random(1);
        int presentSerial;
        Master master;

        public string MasterVersion { get { return Master.Version; } }

        public Master Master
        {
            get { return master ?? (master = new Master(Path.Combine(server.DataDir, "master"))); }
        }

        public Api(Server server)
        {
            this.server = server;
            routes = new Dictionary<string, Func<Account, Dictionary<string, string>, NameValueCollection, object>>
            {
                { "account/create", (a, p, h) => AccountCreate(p) },
                { "account/login", (a, p, h) => AccountLogin(p) },
                { "account/takeover", (a, p, h) => AccountTakeover(p) },
                { "account/tutorial_state", (a, p, h) => { a.TutorialState = IntParam(p, "tutorial_state"); return Success(); } },
                { "master/master", (a, p, h) => h["X-Master-Version"] == Master.Version ? (object)new { version = Master.Version } : MasterAll() },
                { "main/main", (a, p, h) => Profile(a, false) },
                { "main/interval", (a, p, h) => Profile(a, true) },
                { "user/card_list", (a, p, h) => new { cards = CardList(a) } },
                { "card/list", (a, p, h) => new { cards = CardList(a) } },
                { "deck/list", (a, p, h) => new { decks = a.Decks.Select(DeckJson) } },
                { "user/title_change", (a, p, h) => TitleChange(a, p) },
                { "user/name_change", (a, p, h) => NameChange(a, p) },
                { "user/present_list", (a, p, h) => new { list = a.Presents.Where(x => x.State != 4 && x.Id > IntParam(p, "present_id")).Select(PresentJson) } },
                { "user/present_receipt", (a, p, h) => PresentReceive(a, p) },
                { "user/present_delete", (a, p, h) => PresentDelete(a, p) },
                { "user/present_lock", (a, p, h) => PresentLock(a, p) },
                { "user/information_list", (a, p, h) => new { list = Information().Where(x => (int)x["information_id"] > IntParam(p, "information_id")) } },
                { "user/menu", (a, p, h) => History(a) },
                { "user/get_takeover_code", (a, p, h) => TakeoverCode(a) },
                { "deck/edit", (a, p, h) => DeckEdit(a, p) },
                { "deck/name_change", (a, p, h) => DeckNameChange(a, p) },
                { "deck/leader_card_change", (a, p, h) => LeaderChange(a, p) },
                { "card/sell", (a, p, h) => CardConvert(a, p, "price", "card_sell_flag") },
                { "card/analysis", (a, p, h) => CardConvert(a, p, "ether", "card_analysis_flag") },
                { "card/creating", (a, p, h) => CardCraft(a, p) },
                { "card/evolution", (a, p, h) => CardEvolution(a, p) },
                { "mission/receive", (a, p, h) => MissionReceive(a, p) },
                { "quest/quest_start", (a, p, h) => QuestStart(a, p) },
                { "quest/quest_continue", (a, p, h) => QuestContinue(a, p) },
                { "quest/quest_finish", (a, p, h) => QuestFinish(a, p) },
                { "friend/follow_search", (a, p, h) => FollowSearch(a, p) },
                { "friend/follow_list", (a, p, h) => new { follow_list = Follows(a).Select(x => ProfileJson(a, x)) } },
                { "friend/follower_list", (a, p, h) => new { follower_list = Followers(a).Select(x => ProfileJson(a, x)), follower_count = Followers(a).Count() } },
                { "friend/mutual_follower_list", (a, p, h) => new { mutual_follower_list = Follows(a).Intersect(Followers(a)).Select(x => ProfileJson(a, x)) } },
                { "friend/follow_request", (a, p, h) => FollowRequest(a, p) },
                { "friend/follow_delete", (a, p, h) => { a.Follows.Remove(FindPlayer(Param(p, "request_player_id")).UserId); return Success(); } },
                { "room/create_room", (a, p, h) => new { room_id = random.Next(10000, 100000).ToString() } },
                { "room/host_start", (a, p, h) => RoomStart(a, p, true) },
                { "room/guest_start", (a, p, h) => RoomStart(a, p, false) },
                { "room/multi_result", (a, p, h) => RoomEnd(a, p) },
                { "partner/partner_change", (a, p, h) => PartnerChange(a, p) },
                { "partner/costume_change", (a, p, h) => CostumeChange(a, p) },
                { "partner/medal_change", (a, p, h) => MedalChange(a, p) },
                { "shop/pack", (a, p, h) => ShopPack(a, p) },
                { "shop/purchase", (a, p, h) => ShopPurchase(a, p) },
            };
        }

        public Reply Handle(string endpoint, Dictionary<string, string> param, NameValueCollection headers)
        {
            lock (gate)
            {
                try
                {
                    Func<Account, Dictionary<string, string>, NameValueCollection, object> route;
                    if (!routes.TryGetValue(endpoint, out route)) throw new ApiError(404, "404", "存在しないAPIです。", 0);
                    Account account = null;
                    if (!endpoint.StartsWith("account/") || endpoint == "account/tutorial_state")
                    {
                        var session = headers["X-SESSION-ID"];
                        account = accounts.FirstOrDefault(x => x.Session != null && x.Session == session);
                        if (account == null) throw new ApiError(401, "401", "セッションが切れました。タイトルに戻ります。", 0);
                    }
                    return new Reply { Body = route(account, param, headers) };
                }
                catch (ApiError e)
                {
                    return new Reply { Status = e.Status, Body = new { code = e.Code, message = e.Message, transition = e.Transition } };
                }
            }
        }

        // ---- helpers ----

        static object Success() { return new { success = true }; }

        static string Param(Dictionary<string, string> p, string key)
        {
            string value;
            if (!p.TryGetValue(key, out value)) throw new ApiError(400, "400", "パラメータが不足しています。(" + key + ")", 1);
            return value;
        }

        static int IntParam(Dictionary<string, string> p, string key)
        {
            int value;
            if (!int.TryParse(Param(p, key), out value)) throw new ApiError(400, "400", "パラメータが不正です。(" + key + ")", 1);
            return value;
        }

        static ApiError Fail(string code, string message) { return new ApiError(400, code, message, 1); }

        static string Time(DateTime time) { return time.ToString(TimeFormat); }

        static void Add(Dictionary<string, int> map, string key, int amount)
        {
            int have;
            map.TryGetValue(key, out have);
            map[key] = have + amount;
        }

        string NewSession(Account a)
        {
            a.Session = Guid.NewGuid().ToString("N");
            return a.Session;
        }

        object SessionJson(Account a)
        {
            return new { user_id = a.UserId, login_id = a.LoginId, device_type = 1, expire_at = 0, session_id = a.Session };
        }

        JObject ReadData(string file)
        {
            return JObject.Parse(File.ReadAllText(Path.Combine(server.DataDir, file)));
        }

        IEnumerable<JObject> Information()
        {
            return ((JArray)ReadData("information.json")["list"]).Cast<JObject>();
        }

        Account FindPlayer(string playerId)
        {
            var found = accounts.FirstOrDefault(x => x.PlayerId == playerId);
            if (found == null) throw Fail("player_not_found", "ユーザーが見つかりません。");
            return found;
        }

        Dictionary<string, string> RankRow(int rank)
        {
            return Master.Row("user_rank", "rank", rank.ToString());
        }

        /// <summary>Credits an item the way the client's ReceiveManager files it: by the id's prefix.</summary>
        void Credit(Account a, string id, int amount)
        {
            if (id == "gold") a.Gold += amount;
            else if (id == "ether") a.Ether += amount;
            else if (id == "gem_payment") a.Gem += amount;
            else if (id == "gem_free") a.GemFree += amount;
            else if (id.StartsWith("medal"))
            {
                KeyValuePair<int, string> partner;
                if (a.Partners.TryGetValue(a.PartnerId, out partner)) a.Partners[a.PartnerId] = new KeyValuePair<int, string>(partner.Key + amount, partner.Value);
            }
            else if (id.StartsWith("card")) Add(a.Cards, id, amount);
            else if (id.StartsWith("partner"))
            {
                if (!a.Partners.ContainsKey(id)) a.Partners[id] = new KeyValuePair<int, string>(0, Master.Get(Master.Row("partner_data", "partner_id", id), "default_costume_id"));
            }
            else if (id.StartsWith("costume")) Add(a.Costumes, id, amount);
            else if (id.StartsWith("scenario"))
            {
                if (!a.Quests["scenario"].ContainsKey(id)) a.Quests["scenario"][id] = new QuestRecord();
            }
            else if (id.StartsWith("item")) Add(a.Items, id, amount);
            else if (id.StartsWith("title"))
            {
                if (!a.Titles.Contains(id)) a.Titles.Add(id);
            }
        }

        static string Category(string id)
        {
            foreach (var exact in new[] { "gold", "ether", "gem_payment", "gem_free" })
                if (id == exact) return exact;
            foreach (var prefix in new[] { "medal", "card", "partner", "costume", "scenario", "item", "title" })
                if (id.StartsWith(prefix)) return prefix;
            return "unknown";
        }

        /// <summary>Takes exp and raises the rank by the user_rank table; new decks come with a higher deck count.</summary>
        List<object> AddExp(Account a, int exp)
        {
            a.Exp += exp;
            var rank = Master.Rows("user_rank").Where(r => Master.Int(r, "total_exp") <= a.Exp).Select(r => Master.Int(r, "rank")).DefaultIfEmpty(1).Max();
            a.Rank = Math.Max(a.Rank, rank);
            var added = new List<object>();
            while (a.Decks.Count < Master.Int(RankRow(a.Rank), "deck_num"))
            {
                var deck = new Deck { Id = a.Decks.Max(x => x.Id) + 1, Name = "デッキ" + (a.Decks.Count + 1) };
                var first = a.Decks[0];
                deck.Cards = first.Cards;
                deck.Leader = first.Leader;
                a.Decks.Add(deck);
                added.Add(DeckJson(deck));
            }
            return added;
        }

        // ---- account ----

        object AccountCreate(Dictionary<string, string> p)
        {
            var name = Param(p, "name");
            if (string.IsNullOrEmpty(name)) throw new ApiError(400, "400", "名前を入力してください。", 0);
            var template = ReadData("account.json");
            var a = new Account
            {
                UserId = accounts.Count + 1,
                Uuid = Param(p, "uuid"),
                Name = name,
                PassCode = Guid.NewGuid().ToString("N").Substring(0, 16),
                GemFree = (int)template["gem_free"],
                Gem = (int)template["gem"],
                Gold = (int)template["gold"],
                Ether = (int)template["ether"],
                PartnerId = (string)template["partner_id"],
                TitleId = (string)template["title_id"],
                MainCardId = (string)template["main_card_id"],
                TutorialState = (int?)template["tutorial_state"] ?? 0,
                MonthlyAt = DateTime.Now,
            };
            a.LoginId = a.UserId;
            a.PlayerId = (100000000 + a.UserId * 7919).ToString();
            a.Titles.AddRange(template["titles"].Values<string>());
            foreach (var pair in (JObject)template["cards"]) a.Cards[pair.Key] = (int)pair.Value;
            foreach (var pair in (JObject)template["items"]) a.Items[pair.Key] = (int)pair.Value;
            foreach (var pair in (JObject)template["costume_item"]) a.Costumes[pair.Key] = (int)pair.Value;
            foreach (var id in template["partners"].Values<string>()) Credit(a, id, 1);
            Credit(a, "medal", (int?)template["medal"] ?? 0);
            foreach (JObject deck in template["decks"])
                a.Decks.Add(new Deck { Id = (int)deck["id"], Cards = (string)deck["cards"], Name = (string)deck["deck_name"], Leader = (string)deck["leader_card_id"] });
            foreach (JObject present in template["presents"])
            {
                GivePresent(a, (string)present["title"], (string)present["item_id"], (int)present["num"], (string)present["description"]);
                a.Presents[a.Presents.Count - 1].CreatedAt -= TimeSpan.FromHours((int?)present["hours_ago"] ?? 0);
            }
            var slots = (int)template["normal_mission_slots"];
            foreach (var row in Master.Rows("normal_mission").Take(slots))
                a.NormalMissions.Add(new NormalMission { MissionId = Master.Get(row, "mission_id"), State = 1 });
            accounts.Add(a);
            Login(a);
            return new { pass_code = a.PassCode, session_data = SessionJson(a), success = true };
        }

        void Login(Account a)
        {
            NewSession(a);
            var today = DateTime.Now.Date;
            if (a.LoginAt.Date != today)
            {
                a.Action["login_succession"] = a.LoginAt.Date == today.AddDays(-1) ? a.Action["login_succession"] + 1 : 1;
                a.Action["login_count"]++;
            }
            a.LoginAt = DateTime.Now;
        }

        public void GivePresent(Account a, string title, string itemId, int num, string description)
        {
            a.Presents.Add(new Present
            {
                Id = ++presentSerial, Title = title, Category = Category(itemId), ItemId = itemId, Num = num,
                Description = description, CreatedAt = DateTime.Now, Deadline = DateTime.Now.AddDays(30),
            });
        }

        object AccountLogin(Dictionary<string, string> p)
        {
            var loginId = Param(p, "login_id");
            var a = accounts.FirstOrDefault(x => x.LoginId.ToString() == loginId && x.PassCode == Param(p, "pass_code"));
            if (a == null) throw new ApiError(401, "login_failed", "ログインに失敗しました。", 0);
            Login(a);
            var versions = ReadData(Path.Combine("android", "ini.json")).Properties().Select(x => x.Name).Where(x => !x.Contains("x"));
            var high = versions.OrderByDescending(x => new Version(x)).FirstOrDefault() ?? string.Empty;
            return new { session_data = SessionJson(a), tutorial_state = a.TutorialState, high_version = high };
        }

        object TakeoverCode(Account a)
        {
            a.TakeoverCode = Guid.NewGuid().ToString("N").Substring(0, 8).ToUpperInvariant();
            a.TakeoverUsed = false;
            return new { player_id = a.PlayerId, takeover_code = a.TakeoverCode };
        }

        object AccountTakeover(Dictionary<string, string> p)
        {
            var a = accounts.FirstOrDefault(x => x.PlayerId == Param(p, "player_id") && x.TakeoverCode != null && x.TakeoverCode == Param(p, "takeover_code"));
            if (a == null) return new { state = 2 };
            if (a.TakeoverUsed) return new { state = 1 };
            a.TakeoverUsed = true;
            a.Uuid = Param(p, "uuid");
            a.PassCode = Guid.NewGuid().ToString("N").Substring(0, 16);
            Login(a);
            return new { state = 0, pass_code = a.PassCode, session_data = SessionJson(a) };
        }

        // ---- master ----

        object MasterAll()
        {
            var reply = new JObject { { "version", Master.Version } };
            foreach (var table in Master.Tables) reply[table.Key] = JObject.FromObject(table.Value);
            return reply;
        }

        // ---- main ----

        object UserJson(Account a)
        {
            var rank = RankRow(a.Rank);
            return new
            {
                user_id = a.UserId, player_id = a.PlayerId, partner_id = a.PartnerId, name = a.Name, title_id = a.TitleId,
                main_card_id = a.MainCardId, gem_free = a.GemFree, gem = a.Gem, gold = a.Gold, exp = a.Exp, rank = a.Rank,
                ether = a.Ether, follow_count = a.Follows.Count, follower_count = Followers(a).Count(),
                max_deck = Master.Int(rank, "deck_num"), max_follow = Master.Int(rank, "follow_num"),
            };
        }

        static object DeckJson(Deck d)
        {
            return new { id = d.Id, cards = d.Cards, deck_name = d.Name, leader_card_id = d.Leader };
        }

        static IEnumerable<object> CardList(Account a)
        {
            return a.Cards.Where(x => x.Value > 0).Select(x => new { card_master_id = x.Key, num = x.Value });
        }

        static object PresentJson(Present x)
        {
            return new
            {
                present_id = x.Id.ToString(), title = x.Title, category = x.Category, item_id = x.ItemId, num = x.Num, state = x.State,
                lock_flag = x.Lock, description = x.Description, receipt_deadline = Time(x.Deadline), created_at = Time(x.CreatedAt),
            };
        }

        JObject Profile(Account a, bool interval)
        {
            var received = a.ReceivedMissions;
            var reply = JObject.FromObject(new
            {
                user = UserJson(a),
                titles = a.Titles.Select(x => new { title_id = x }),
                decks = a.Decks.Select(DeckJson),
                cards = CardList(a),
                quests = QuestKinds.ToDictionary(k => k, k => a.Quests[k].Select(x => new { quest_id = x.Key, win_count = x.Value.Win, lose_count = x.Value.Lose })),
                exchange_data = a.Exchanges.Select(x => new { category = "partner", exchange_id = x.Key, count = x.Value }),
                partner_data = a.Partners.Select(x => new { partner_id = x.Key, medal = x.Value.Key, costume_id = x.Value.Value }),
                items = new
                {
                    item = a.Items.Select(x => new { item_id = x.Key, num = x.Value }),
                    costume_item = a.Costumes.Select(x => new { item_id = x.Key, num = x.Value }),
                },
                achieve_mission = Master.Rows("achieve_mission").Select(r => Master.Get(r, "mission_id")).Where(received.Contains).Select(x => new { mission_id = x }),
                event_mission = Master.Rows("event_mission").Select(r => Master.Get(r, "mission_id")).Where(received.Contains).Select(x => new { mission_id = x }),
                // Every scheduled rank match, from 0 points until the player has some.
                rank_match_data = Master.Rows("rank_match_schedule").Select(r => Master.Get(r, "rank_match_id")).Union(a.RankPoints.Keys)
                    .Select(id => { int point; a.RankPoints.TryGetValue(id, out point); return new { rank_match_id = id, point = point, rank = BattleRank(id, point) }; }),
                present_list = a.Presents.Where(x => x.State != 4).Select(PresentJson),
                information_list = Information(),
                ex_stock_quest_list = a.StockExQuests.Select(x => new { quest_id = x }),
                management_pack_list = a.HalfPackUsed.Select(x => new { pack_id = x.Key, update_at = Time(x.Value) }),
                monthly_payment_data = new { monthly_at = Time(a.MonthlyAt), monthly_payment = a.MonthlyPayment },
            });
            if (!interval) return reply;
            RefreshNormalMissions(a);
            reply["normal_mission"] = JArray.FromObject(a.NormalMissions.Select(x =>
            {
                var row = x.MissionId == null ? null : Master.Row("normal_mission", "mission_id", x.MissionId);
                var count = row == null ? 0 : MissionCount(a, row);
                var state = x.State == 1 && row != null && count >= Master.Int(row, "amount") ? 2 : x.State;
                return new { mission_id = x.MissionId, count = count, state = state, open_at = x.OpenAt.HasValue ? Time(x.OpenAt.Value) : null };
            }));
            reply["action_data"] = JObject.FromObject(a.Action);
            reply["partneraction_data"] = JArray.FromObject(a.PartnerAction.Select(x =>
            {
                var o = JObject.FromObject(x.Value);
                o.AddFirst(new JProperty("partner_id", x.Key));
                return o;
            }));
            reply["present_count"] = a.Presents.Count(x => x.State == 0);
            reply["information_id"] = Information().Select(x => (string)x["information_id"]).LastOrDefault() ?? "0";
            return reply;
        }

        /// <summary>The rank of a rank match by its points: the highest battle_rank row of the match's group reached.</summary>
        string BattleRank(string rankMatchId, int point)
        {
            var group = Master.Get(Master.Row("rank_match_schedule", "rank_match_id", rankMatchId), "battle_rank_group_id");
            return Master.Rows("battle_rank").Where(r => Master.Get(r, "group_id") == group && Master.Int(r, "need_point") <= point)
                .Select(r => Master.Int(r, "rank")).DefaultIfEmpty(1).Max().ToString();
        }

        object History(Account a)
        {
            var act = a.Action;
            // The rank in the rank match running now, and the points still needed for the next rank of its group.
            DateTime start, end;
            var rankMatch = Master.Get(Master.Rows("rank_match_schedule").FirstOrDefault(r => DateTime.TryParse(Master.Get(r, "start_at"), out start)
                && DateTime.TryParse(Master.Get(r, "end_at"), out end) && start <= DateTime.Now && DateTime.Now <= end), "rank_match_id");
            int point;
            a.RankPoints.TryGetValue(rankMatch ?? string.Empty, out point);
            var rank = rankMatch == null ? 0 : int.Parse(BattleRank(rankMatch, point));
            var group = Master.Get(Master.Row("rank_match_schedule", "rank_match_id", rankMatch), "battle_rank_group_id");
            var next = Master.Rows("battle_rank").Where(r => Master.Get(r, "group_id") == group && Master.Int(r, "rank") == rank + 1).FirstOrDefault();
            return new
            {
                arena_rank = rank,
                arena_next_exp = next == null ? 0 : Master.Int(next, "need_point") - point, arena_highest_rank = act["highest_rank"], follower_num = Followers(a).Count(),
                mutual_follower_num = Follows(a).Intersect(Followers(a)).Count(), login_succession = act["login_succession"],
                login_count = act["login_count"], total_gold = act["total_gold"], exp = a.Exp, total_play_count = act["play_count"],
                total_win_count = act["win_count"], no_continue_count = act["no_continue_count"], free_win_count = act["free_win_count"],
                free_succession = act["free_succession"], highest_free_succession = act["highest_free_succession"],
                rank_win_count = act["rank_win_count"], rank_succession = act["rank_succession"],
                highest_rank_succession = act["highest_rank_succession"], card_evolution = act["card_evolution"], card_create = act["card_create"],
                partner_use_data = a.PartnerAction.Select(x => new { partner_id = x.Key, use_count = x.Value.Where(c => c.Key.EndsWith("_use_count")).Sum(c => c.Value) }),
            };
        }

        // ---- user ----

        object TitleChange(Account a, Dictionary<string, string> p)
        {
            var title = Param(p, "title_id");
            if (!a.Titles.Contains(title)) throw Fail("title_not_owned", "その称号は持っていません。");
            a.TitleId = title;
            return Success();
        }

        object NameChange(Account a, Dictionary<string, string> p)
        {
            var name = Param(p, "name");
            if (name.Trim().Length == 0 || name.Length > 10) return new { success = false };
            a.Name = name;
            return Success();
        }

        IEnumerable<Present> FindPresents(Account a, Dictionary<string, string> p, string key)
        {
            var ids = Param(p, key).Split(',');
            var found = a.Presents.Where(x => ids.Contains(x.Id.ToString()) && x.State != 4).ToList();
            if (found.Count != ids.Length) throw Fail("present_not_found", "プレゼントが見つかりません。");
            return found;
        }

        object PresentReceive(Account a, Dictionary<string, string> p)
        {
            var presents = FindPresents(a, p, "present_ids").ToList();
            if (presents.Any(x => x.State != 0)) throw Fail("present_received", "受け取り済みのプレゼントです。");
            if (presents.Any(x => x.Deadline < DateTime.Now)) throw Fail("present_expired", "受け取り期限が過ぎています。");
            foreach (var x in presents)
            {
                Credit(a, x.ItemId, x.Num);
                x.State = 1;
            }
            return Success();
        }

        object PresentDelete(Account a, Dictionary<string, string> p)
        {
            var presents = FindPresents(a, p, "present_ids").ToList();
            if (presents.Any(x => x.Lock == 1)) throw Fail("present_locked", "保護中のプレゼントは削除できません。");
            foreach (var x in presents) x.State = 4;
            return Success();
        }

        object PresentLock(Account a, Dictionary<string, string> p)
        {
            foreach (var x in FindPresents(a, p, "present_id")) x.Lock = 1 - x.Lock;
            return Success();
        }

        // ---- friends ----

        IEnumerable<Account> Follows(Account a)
        {
            return accounts.Where(x => a.Follows.Contains(x.UserId));
        }

        IEnumerable<Account> Followers(Account a)
        {
            return accounts.Where(x => x.Follows.Contains(a.UserId));
        }

        object ProfileJson(Account me, Account x)
        {
            var follow = me.Follows.Contains(x.UserId);
            var follower = x.Follows.Contains(me.UserId);
            KeyValuePair<int, string> partner;
            x.Partners.TryGetValue(x.PartnerId ?? string.Empty, out partner);
            return new
            {
                player_id = x.PlayerId, name = x.Name, title_id = x.TitleId, main_card_id = x.MainCardId, partner_id = x.PartnerId,
                costume_id = partner.Value, rank = x.Rank, login_at = Time(x.LoginAt),
                state = follow && follower ? 2 : follow ? 1 : follower ? 3 : 0, rank_match_rank = x.Action["highest_rank"],
            };
        }

        object FollowSearch(Account a, Dictionary<string, string> p)
        {
            var x = accounts.FirstOrDefault(y => y.PlayerId == Param(p, "player_id"));
            if (x == null || x == a) return new { state = 1 };
            return new { state = a.Follows.Contains(x.UserId) ? 2 : 0, user = ProfileJson(a, x) };
        }

        object FollowRequest(Account a, Dictionary<string, string> p)
        {
            var x = FindPlayer(Param(p, "request_player_id"));
            if (x == a) throw Fail("follow_self", "自分はフォローできません。");
            if (!a.Follows.Contains(x.UserId) && a.Follows.Count >= Master.Int(RankRow(a.Rank), "follow_num"))
                throw Fail("follow_limit", "フォロー数が上限に達しています。");
            a.Follows.Add(x.UserId);
            return Success();
        }

        // ---- decks and cards ----

        static Deck FindDeck(Account a, Dictionary<string, string> p)
        {
            var id = IntParam(p, "deck_id");
            var deck = a.Decks.FirstOrDefault(x => x.Id == id);
            if (deck == null) throw Fail("deck_not_found", "デッキが見つかりません。");
            return deck;
        }

        object DeckEdit(Account a, Dictionary<string, string> p)
        {
            var deck = FindDeck(a, p);
            var cards = Param(p, "card_ids");
            var leader = Param(p, "leader_card_id");
            var counts = cards.Split(',').Where(x => x.Length > 0).GroupBy(x => x);
            foreach (var card in counts)
            {
                int have;
                a.Cards.TryGetValue(card.Key, out have);
                var limit = Master.Int(Master.Row("card_master", "card_id", card.Key), "card_limit");
                if (card.Count() > have || (limit > 0 && card.Count() > limit)) throw Fail("deck_card_shortage", "デッキに入れるカードが足りません。");
            }
            if (leader.Length > 0 && !counts.Any(x => x.Key == leader)) throw Fail("deck_leader", "リーダーはデッキのカードから選んでください。");
            deck.Cards = cards;
            deck.Leader = leader;
            a.Action["deck_change_flag"] = 1;
            return new { };
        }

        object DeckNameChange(Account a, Dictionary<string, string> p)
        {
            var deck = FindDeck(a, p);
            var name = Param(p, "name");
            if (name.Trim().Length == 0 || name.Length > 10) return new { success = false };
            deck.Name = name;
            return Success();
        }

        object LeaderChange(Account a, Dictionary<string, string> p)
        {
            var deck = FindDeck(a, p);
            var card = Param(p, "card_id");
            if (!deck.Cards.Split(',').Contains(card)) throw Fail("deck_leader", "リーダーはデッキのカードから選んでください。");
            deck.Leader = card;
            return Success();
        }

        Dictionary<string, string> SellGroup(string cardId)
        {
            var card = Master.Row("card_master", "card_id", cardId);
            if (card == null) throw Fail("card_not_found", "カードが見つかりません。");
            return Master.Rows("sell_group_data").FirstOrDefault(r => Master.Get(r, "sell_group") == Master.Get(card, "sell_group") && Master.Get(r, "rarity") == Master.Get(card, "rarity"));
        }

        void TakeCard(Account a, string cardId, int num)
        {
            int have;
            a.Cards.TryGetValue(cardId, out have);
            if (num <= 0 || have < num) throw Fail("card_shortage", "カードが足りません。");
            a.Cards[cardId] = have - num;
        }

        /// <summary>card/sell (gold by the sell group's price) and card/analysis (craft points by its ether).</summary>
        object CardConvert(Account a, Dictionary<string, string> p, string column, string flag)
        {
            var total = 0;
            foreach (var entry in Param(p, "cards").Split(','))
            {
                var parts = entry.Split(':');
                int num;
                if (parts.Length != 2 || !int.TryParse(parts[1], out num)) throw Fail("400", "パラメータが不正です。(cards)");
                total += Master.Int(SellGroup(parts[0]), column) * num;
                TakeCard(a, parts[0], num);
            }
            if (column == "price") { a.Gold += total; a.Action["total_gold"] += total; }
            else a.Ether += total;
            a.Action[flag] = 1;
            return new { };
        }

        object CardCraft(Account a, Dictionary<string, string> p)
        {
            var cardId = Param(p, "card_id");
            var cost = Master.Int(SellGroup(cardId), "craft");
            if (cost <= 0) throw Fail("craft_disabled", "このカードは作成できません。");
            if (a.Ether < cost) throw Fail("ether_shortage", "Bメタルが足りません。");
            a.Ether -= cost;
            Add(a.Cards, cardId, 1);
            a.Action["card_create"]++;
            return new { };
        }

        object CardEvolution(Account a, Dictionary<string, string> p)
        {
            var recipe = Master.Row("recipe", "recipe_id", Param(p, "recipe_id"));
            if (recipe == null) throw Fail("recipe_not_found", "レシピが見つかりません。");
            if (a.Gold < Master.Int(recipe, "gold")) throw Fail("gold_shortage", "Aコインが足りません。");
            for (var i = 1; i <= 4; i++)
            {
                var material = Master.Get(recipe, "material_id" + i);
                if (string.IsNullOrEmpty(material)) continue;
                var map = material.StartsWith("item") ? a.Items : a.Cards;
                int have;
                map.TryGetValue(material, out have);
                if (have < Master.Int(recipe, "material_amount" + i)) throw Fail("material_shortage", "素材が足りません。");
            }
            for (var i = 1; i <= 4; i++)
            {
                var material = Master.Get(recipe, "material_id" + i);
                if (!string.IsNullOrEmpty(material)) Add(material.StartsWith("item") ? a.Items : a.Cards, material, -Master.Int(recipe, "material_amount" + i));
            }
            a.Gold -= Master.Int(recipe, "gold");
            Add(a.Cards, Master.Get(recipe, "evolve_card_id"), 1);
            a.Action["card_evolution"]++;
            return Success();
        }

        // ---- missions ----

        int Sum(Account a, string kind, bool wins, string questId = null)
        {
            return a.Quests[kind].Where(x => questId == null || x.Key == questId).Sum(x => x.Value.Win + (wins ? 0 : x.Value.Lose));
        }

        /// <summary>A mission's progress from this account's counters, by the category and target rules the client counts with.</summary>
        int MissionCount(Account a, Dictionary<string, string> mission)
        {
            var category = Master.Get(mission, "category") ?? string.Empty;
            var target = Master.Get(mission, "target") ?? string.Empty;
            var exception = Master.Get(Master.Row("exception_mission", "mission_id", Master.Get(mission, "mission_id")), "flag_name");
            if (exception != null && a.Action.ContainsKey(exception)) return a.Action[exception];
            var act = a.Action;
            if (target.StartsWith("partner_"))
            {
                var c = a.PartnerAction.ContainsKey(target) ? a.PartnerAction[target] : Api.PartnerActionKeys.ToDictionary(x => x, x => 0);
                var quests = new[] { "story", "partner", "daily", "event", "ex" };
                switch (category)
                {
                    case "quest_play": return quests.Sum(k => c[k + "_use_count"]);
                    case "quest_win": return quests.Sum(k => c[k + "_win_count"]);
                    case "multi_play": return c["rank_use_count"] + c["free_use_count"];
                    case "multi_win": return c["rank_win_count"] + c["free_win_count"];
                    case "partner_quest_group_play":
                    case "partner_quest_group_win":
                        return Master.Rows("partner_quest").Where(r => Master.Get(r, "partner_group") == target)
                            .Sum(r => Sum(a, "partner", category.EndsWith("_win"), Master.Get(r, "quest_id")));
                }
                var key = category.Replace("_quest", string.Empty).Replace("_match", string.Empty).Replace("_play", "_use_count").Replace("_win", "_win_count");
                return c.ContainsKey(key) ? c[key] : 0;
            }
            var play = target == "play";
            foreach (var kind in QuestKinds)
            {
                if (category == kind + "_quest") return Sum(a, kind, !play);
                if (category == kind + "_quest_play") return Sum(a, kind, false, target);
                if (category == kind + "_quest_win") return Sum(a, kind, true, target);
                if (category == kind + "_quest_read") return a.Quests[kind].ContainsKey(target) ? 1 : 0;
            }
            switch (category)
            {
                case "quest": return play ? act["play_count"] : act["win_count"];
                case "multi": return play ? act["rank_play_count"] + act["free_play_count"] : act["rank_win_count"] + act["free_win_count"];
                case "rank_match": return play ? act["rank_play_count"] : act["rank_win_count"];
                case "free_match": return play ? act["free_play_count"] : act["free_win_count"];
                case "card": return target == "evolution" ? act["card_evolution"] : target == "create" ? act["card_create"] : 0;
                case "login": return act["login_count"];
                case "follower": return Followers(a).Count();
                case "rank_match_rank": return act["highest_rank"];
                case "user_rank": return a.Rank;
            }
            return 0;
        }

        /// <summary>A received normal mission waits until its open time, then the slot takes the next normal mission not in a slot.</summary>
        void RefreshNormalMissions(Account a)
        {
            foreach (var slot in a.NormalMissions.Where(x => x.State == 3 && x.OpenAt <= DateTime.Now))
            {
                var used = a.NormalMissions.Select(x => x.MissionId).ToList();
                var next = Master.Rows("normal_mission").Select(r => Master.Get(r, "mission_id")).FirstOrDefault(x => !used.Contains(x) && !a.ReceivedMissions.Contains(x));
                if (next == null) continue;
                slot.MissionId = next;
                slot.State = 1;
                slot.OpenAt = null;
            }
        }

        object MissionReceive(Account a, Dictionary<string, string> p)
        {
            var id = Param(p, "mission_id");
            string table = null;
            Dictionary<string, string> mission = null;
            foreach (var t in new[] { "normal_mission", "achieve_mission", "event_mission" })
            {
                mission = Master.Row(t, "mission_id", id);
                if (mission != null) { table = t; break; }
            }
            if (mission == null) throw Fail("mission_not_found", "ミッションが見つかりません。");
            NormalMission slot = null;
            if (table == "normal_mission")
            {
                slot = a.NormalMissions.FirstOrDefault(x => x.MissionId == id && x.State == 1);
                if (slot == null) throw Fail("mission_received", "受け取り済みのミッションです。");
            }
            else
            {
                if (a.ReceivedMissions.Contains(id)) throw Fail("mission_received", "受け取り済みのミッションです。");
                var open = Master.Get(mission, "open_mission");
                if (!string.IsNullOrEmpty(open) && !a.ReceivedMissions.Contains(open)) throw Fail("mission_closed", "まだ挑戦できないミッションです。");
                DateTime start, end;
                if (table == "event_mission" && DateTime.TryParse(Master.Get(mission, "start_at"), out start) && DateTime.TryParse(Master.Get(mission, "end_at"), out end)
                    && (DateTime.Now < start || end < DateTime.Now)) throw Fail("mission_time_over", "ミッションの期間が終了しています。");
            }
            if (MissionCount(a, mission) < Master.Int(mission, "amount")) throw Fail("mission_not_achieved", "ミッションを達成していません。");
            var reward = Master.Get(mission, "reward_id");
            var amount = Master.Int(mission, "reward_amount");
            Credit(a, reward, amount);
            if (slot != null)
            {
                slot.State = 3;
                slot.MissionId = null;
                slot.OpenAt = DateTime.Now.AddHours(NormalMissionRestartHours);
            }
            else a.ReceivedMissions.Add(id);
            return new { reward_id = reward, reward_amount = amount, reward_category = Category(reward) };
        }

        // ---- quests ----

        /// <summary>A quest's master row and its kind (story, partner, ...), from the kind's table.</summary>
        Dictionary<string, string> FindQuest(string questId, out string kind)
        {
            foreach (var k in QuestKinds)
            {
                var row = Master.Row(k + "_quest", "quest_id", questId);
                if (row != null) { kind = k; return row; }
            }
            throw Fail("quest_not_found", "クエストが見つかりません。");
        }

        static JObject DropDetail(string type, string item, int num)
        {
            return new JObject { { "drop_type", type }, { "drop_item", item }, { "drop_num", num.ToString() } };
        }

        object QuestStart(Account a, Dictionary<string, string> p)
        {
            var questId = Param(p, "quest_id");
            string kind;
            var quest = FindQuest(questId, out kind);
            var deckId = IntParam(p, "deck_id");
            if (!a.Decks.Any(x => x.Id == deckId)) throw Fail("deck_not_found", "デッキが見つかりません。");
            var open = Master.Get(quest, "open_quest");
            if (!string.IsNullOrEmpty(open))
            {
                string openKind;
                FindQuest(open, out openKind);
                if (Sum(a, openKind, true, open) == 0) throw Fail("quest_closed", "まだ挑戦できないクエストです。");
            }
            var difficult = Master.Row("quest_difficult", "difficult_id", Master.Get(quest, "difficult_id"));
            var enemyHp = Master.Int(difficult, "enemy_hp");
            // Drops come out when the enemy's life falls to half, and to a quarter: gold, and the quest's main reward card.
            var drops = new List<JObject>();
            var gold = Master.Rows("gold_type_master").Select(r => Master.Int(r, "amount")).DefaultIfEmpty(0).Min();
            drops.Add(new JObject
            {
                { "drop_hp", enemyHp / 2 },
                { "drop_data", new JObject { { "normal", new JArray() }, { "rare", new JArray() }, { "gold", new JArray(DropDetail("gold", "gold", gold)) } } },
            });
            var reward = Master.Get(quest, "main_reward");
            if (!string.IsNullOrEmpty(reward))
            {
                var rare = random.Next(4) == 0;
                drops.Add(new JObject
                {
                    { "drop_hp", enemyHp / 4 },
                    { "drop_data", new JObject { { "normal", rare ? new JArray() : new JArray(DropDetail(Category(reward), reward, 1)) }, { "rare", rare ? new JArray(DropDetail(Category(reward), reward, 1)) : new JArray() }, { "gold", new JArray() } } },
                });
            }
            a.PlayingQuest = questId;
            a.PlayingPartner = p.ContainsKey("partner_id") && p["partner_id"].Length > 0 ? p["partner_id"] : a.PartnerId;
            a.PlayingDrops = drops;
            a.PlayingContinued = false;
            // Counted as a loss until quest_finish reports the win.
            if (!a.Quests[kind].ContainsKey(questId)) a.Quests[kind][questId] = new QuestRecord();
            a.Quests[kind][questId].Lose++;
            a.Action["play_count"]++;
            if (kind != "scenario") a.PartnerCounters(a.PlayingPartner)[kind + "_use_count"]++;
            // The tutorial (play mode 1) follows its script: the player moves first.
            return new { drop = drops, preceding = Master.Get(difficult, "play_mode") == "1" ? 1 : 1 + random.Next(2) };
        }

        object QuestContinue(Account a, Dictionary<string, string> p)
        {
            if (a.PlayingQuest != Param(p, "quest_id")) throw Fail("quest_not_playing", "クエストを開始していません。");
            if (a.GemFree > 0) a.GemFree--;
            else if (a.Gem > 0) a.Gem--;
            else throw Fail("gem_shortage", "石が足りません。");
            a.PlayingContinued = true;
            return new { gem_free = a.GemFree, gem = a.Gem };
        }

        object QuestFinish(Account a, Dictionary<string, string> p)
        {
            var questId = Param(p, "quest_id");
            if (a.PlayingQuest != questId) throw Fail("quest_not_playing", "クエストを開始していません。");
            string kind;
            var quest = FindQuest(questId, out kind);
            var difficult = Master.Row("quest_difficult", "difficult_id", Master.Get(quest, "difficult_id"));
            var record = a.Quests[kind][questId];
            var first = record.Win == 0;
            record.Lose--;
            record.Win++;
            a.PlayingQuest = null;
            a.Action["win_count"]++;
            if (!a.PlayingContinued) a.Action["no_continue_count"]++;
            if (kind != "scenario") a.PartnerCounters(a.PlayingPartner)[kind + "_win_count"]++;

            Func<string, int, object[]> reward = (item, num) =>
            {
                if (string.IsNullOrEmpty(item) || num <= 0) return new object[0];
                Credit(a, item, num);
                return new object[] { new { item = item, type = Category(item), num = num } };
            };
            var firstClear = first ? reward(Master.Get(quest, "first_clear_reward"), Master.Int(quest, "first_clear_amount")) : new object[0];
            var normal = new List<object>();
            var rare = new List<object>();
            var goldDrop = 0;
            foreach (var drop in a.PlayingDrops)
            {
                foreach (JObject d in drop["drop_data"]["gold"]) goldDrop += (int)d["drop_num"];
                foreach (JObject d in drop["drop_data"]["normal"]) normal.AddRange(reward((string)d["drop_item"], (int)d["drop_num"]));
                foreach (JObject d in drop["drop_data"]["rare"]) rare.AddRange(reward((string)d["drop_item"], (int)d["drop_num"]));
            }
            int level;
            int.TryParse(Master.Get(difficult, "difficult"), out level);
            level = Math.Max(level, 1);
            var gold = 50 * level;
            a.Gold += gold + goldDrop;
            a.Action["total_gold"] += gold + goldDrop;
            var medal = a.Partners.ContainsKey(a.PlayingPartner) ? 1 : 0;
            if (medal > 0)
            {
                var partner = a.Partners[a.PlayingPartner];
                a.Partners[a.PlayingPartner] = new KeyValuePair<int, string>(partner.Key + medal, partner.Value);
            }
            var exp = 20 * level;
            var decks = AddExp(a, exp);
            var ex = Master.Rows("ex_quest").Select(r => Master.Get(r, "open_quest") == questId ? Master.Get(r, "quest_id") : null)
                .FirstOrDefault(x => x != null && !a.StockExQuests.Contains(x) && !a.Quests["ex"].ContainsKey(x));
            if (ex != null) a.StockExQuests.Add(ex);
            return new
            {
                rank = a.Rank, exp = exp, gold = gold, reward_medal = medal, total_medal = medal > 0 ? a.Partners[a.PlayingPartner].Key : 0,
                gem_free = a.GemFree, gem = a.Gem, gold_drop = goldDrop, ex_quest_id = ex ?? string.Empty,
                first_clear_reward = firstClear, clear_reward = new object[0], speed_clear_reward = new object[0],
                no_continue_reward = new object[0], normal_drop = normal, rare_drop = rare, decks = decks,
            };
        }

        // ---- rooms ----

        object RoomStart(Account a, Dictionary<string, string> p, bool host)
        {
            var type = Param(p, "battle_type");
            JObject battle;
            string key;
            if (host)
            {
                key = Guid.NewGuid().ToString("N");
                battle = new JObject { { "type", type }, { "rank_match_id", Param(p, "rank_match_id") }, { "host", a.UserId }, { "preceding", 1 + random.Next(2) }, { "users", new JArray(a.UserId) } };
                battles[key] = battle;
            }
            else
            {
                key = Param(p, "battle_key");
                if (!battles.TryGetValue(key, out battle)) throw Fail("battle_not_found", "対戦が見つかりません。");
                ((JArray)battle["users"]).Add(a.UserId);
            }
            var preceding = (int)battle["preceding"];
            a.PlayingPartner = Param(p, "partner_id");
            return new { battle_key = key, preceding = host ? preceding : 3 - preceding };
        }

        object RoomEnd(Account a, Dictionary<string, string> p)
        {
            JObject battle;
            if (!battles.TryGetValue(Param(p, "battle_key"), out battle) || !battle["users"].Values<int>().Contains(a.UserId))
                throw Fail("battle_not_found", "対戦が見つかりません。");
            ((JArray)battle["users"]).Remove(battle["users"].First(x => (int)x == a.UserId));
            var win = Param(p, "result") == "1";
            var type = (string)battle["type"];
            var act = a.Action;
            var counters = a.PartnerCounters(a.PlayingPartner);
            int point = 0, total = 0;
            if (type == "free" || type == "rank")
            {
                act[type + "_play_count"]++;
                counters[type + "_use_count"]++;
                if (win)
                {
                    act[type + "_win_count"]++;
                    counters[type + "_win_count"]++;
                    act[type + "_succession"]++;
                    act["highest_" + type + "_succession"] = Math.Max(act["highest_" + type + "_succession"], act[type + "_succession"]);
                }
                else act[type + "_succession"] = 0;
            }
            if (type == "rank")
            {
                var id = (string)battle["rank_match_id"];
                point = win ? 20 : 0;
                int have;
                a.RankPoints.TryGetValue(id, out have);
                total = a.RankPoints[id] = have + point;
                act["highest_rank"] = Math.Max(act["highest_rank"], int.Parse(BattleRank(id, total)));
            }
            var exp = win ? 30 : 10;
            return new { get_point = point, total_point = total, get_exp = exp, decks = AddExp(a, exp) };
        }

        // ---- partners ----

        object PartnerChange(Account a, Dictionary<string, string> p)
        {
            var id = Param(p, "partner_id");
            if (!a.Partners.ContainsKey(id)) throw Fail("partner_not_owned", "そのパートナーは持っていません。");
            a.PartnerId = id;
            return Success();
        }

        object CostumeChange(Account a, Dictionary<string, string> p)
        {
            var id = Param(p, "partner_id");
            var costume = Param(p, "costume_id");
            if (!a.Partners.ContainsKey(id)) throw Fail("partner_not_owned", "そのパートナーは持っていません。");
            var item = Master.Row("costume_item", "item_id", costume);
            var isDefault = Master.Get(Master.Row("partner_data", "partner_id", id), "default_costume_id") == costume;
            if (!isDefault && (item == null || Master.Get(item, "target") != id || !a.Costumes.ContainsKey(costume)))
                throw Fail("costume_not_owned", "その衣装は持っていません。");
            a.Partners[id] = new KeyValuePair<int, string>(a.Partners[id].Key, costume);
            return Success();
        }

        object MedalChange(Account a, Dictionary<string, string> p)
        {
            var id = Param(p, "partner_id");
            var group = Master.Get(Master.Row("partner_data", "partner_id", id), "reward_group");
            var exchange = Master.Rows("partner_reward").FirstOrDefault(r => Master.Get(r, "exchange_id") == Param(p, "exchange_id") && Master.Get(r, "group_id") == group);
            if (exchange == null || !a.Partners.ContainsKey(id)) throw Fail("exchange_not_found", "交換できない商品です。");
            int count;
            a.Exchanges.TryGetValue(Master.Get(exchange, "exchange_id"), out count);
            var limit = Master.Int(exchange, "exchange_limit");
            var cost = Master.Int(exchange, "use_medal");
            DateTime start, end;
            var inTime = (!DateTime.TryParse(Master.Get(exchange, "start_at"), out start) || start <= DateTime.Now)
                && (!DateTime.TryParse(Master.Get(exchange, "end_at"), out end) || DateTime.Now <= end);
            if (a.Partners[id].Key < cost || (limit > 0 && count >= limit) || !inTime) return new { success = false };
            a.Partners[id] = new KeyValuePair<int, string>(a.Partners[id].Key - cost, a.Partners[id].Value);
            a.Exchanges[Master.Get(exchange, "exchange_id")] = count + 1;
            Credit(a, Master.Get(exchange, "item_id"), Master.Int(exchange, "amount"));
            return Success();
        }

        // ---- shop ----

        object ShopPack(Account a, Dictionary<string, string> p)
        {
            var id = Param(p, "id");
            var pack = Master.Row("pack_master", "pack_id", id);
            DateTime start, end;
            var onSale = Master.Rows("pack_schedule").Any(r => Master.Get(r, "pack_id") == id
                && DateTime.TryParse(Master.Get(r, "start_at"), out start) && DateTime.TryParse(Master.Get(r, "end_at"), out end)
                && start <= DateTime.Now && DateTime.Now <= end);
            if (pack == null || !onSale) throw Fail("pack_not_on_sale", "販売期間外のパックです。");
            var box = Param(p, "box") == "1";
            var half = Param(p, "half") == "1";
            var shared = Param(p, "flag") == "1";
            DateTime used;
            // The game's day starts at 4:00 (the client's TimeHelper border), so 03:30 still belongs to the day before.
            var border = TimeSpan.FromHours(4);
            if (half && a.HalfPackUsed.TryGetValue(id, out used) && (used - border).Date == (DateTime.Now - border).Date) throw Fail("pack_half_used", "本日の半額購入は終了しました。");
            var price = Master.Int(pack, half ? "half_price" : box ? "box_price" : "price") * Math.Max(1, IntParam(p, "num"));
            if ((shared ? a.Gem : a.GemFree) < price) throw Fail("gem_shortage", "石が足りません。");
            if (shared) a.Gem -= price;
            else a.GemFree -= price;
            if (half) a.HalfPackUsed[id] = DateTime.Now;
            var pool = Master.Rows("card_master").Where(r => Master.Get(r, "pack_group_id") == id && Master.Get(r, "available") == "1").Select(r => Master.Get(r, "card_id")).ToList();
            if (pool.Count == 0) throw Fail("pack_empty", "このパックにはカードがありません。");
            int amount;
            int.TryParse(Master.Get(pack, "amount"), out amount);
            var cards = Enumerable.Range(0, Math.Max(1, amount) * (box ? 10 : 1)).Select(_ => pool[random.Next(pool.Count)]).ToList();
            foreach (var card in cards) Add(a.Cards, card, 1);
            return new { cards = cards.Select(x => new { card_id = x }) };
        }

        /// <summary>Credits a store receipt (its productId names a shop_googleplay row) once per transaction.</summary>
        object ShopPurchase(Account a, Dictionary<string, string> p)
        {
            var transaction = Param(p, "transaction_id");
            if (string.IsNullOrEmpty(Param(p, "signature"))) throw Fail("purchase_invalid", "購入情報を確認できませんでした。");
            string productId;
            try { productId = (string)JObject.Parse(Param(p, "receipt"))["productId"]; }
            catch (JsonException) { throw Fail("purchase_invalid", "購入情報を確認できませんでした。"); }
            var product = Master.Row("shop_googleplay", "purchase_id", productId);
            if (product == null) throw Fail("purchase_invalid", "購入情報を確認できませんでした。");
            if (!a.Transactions.Add(transaction)) throw Fail("purchase_used", "処理済みの購入です。");
            a.Gem += Master.Int(product, "gem_payment");
            a.GemFree += Master.Int(product, "gem_free");
            if (a.MonthlyAt.Month != DateTime.Now.Month || a.MonthlyAt.Year != DateTime.Now.Year) a.MonthlyPayment = 0;
            a.MonthlyPayment += Master.Int(product, "price");
            a.MonthlyAt = DateTime.Now;
            return new { gem_free = a.GemFree, gem = a.Gem };
        }
    }
}
