using System;
using System.Collections.Generic;
using System.Linq;
using Core.Command.Communication;
using Core.Utility;
using Revolve.ApiResponseData;
using Revolve.DataContainer;
using Revolve.Models;
using UnityEngine;
using Xunit;

namespace Revolve.Tests
{
    /// <summary>
    /// A battle as the battle scene runs it: GameEngine builds the engine from the shipped maps in the asset bundle,
    /// and the test answers on "UI-Engine" as the battle UI does (a Continue for every animation and state shown)
    /// and makes the moves the player and the CPU player send.
    /// </summary>
    sealed class BattleRun
    {
        static bool masterLoaded;

        readonly Communicator ui;
        public readonly List<JSONCommunicateObject> Log = new List<JSONCommunicateObject>();
        public readonly GameEngine Engine;

        /// <summary>Decks are card ids in draw order; a card's DataId is its place in PlayerOne's deck, then in PlayerTwo's.</summary>
        public BattleRun(string[] userDeck, string[] enemyDeck, int userLife, int enemyLife, int userContinueLife = 0)
        {
            UnityEngine.StandIn.Engine.Reset();
            Singleton<Core.Data.Manager>.Destroy();
            Singleton<LocalConnector>.Destroy();
            var init = DataLayerTests.Bootstrap("1.0.0");
            if (!masterLoaded)
            {
                var session = DataLayerTests.Login(init, "battle");
                var master = DataLayerTests.Decode<MasterResponse>(DataLayerTests.Send(init.urlApi + "master/master", null, session.GetHeaderData()));
                foreach (var field in typeof(MasterResponse).GetFields().Where(x => x.FieldType == typeof(Dictionary<string, Dictionary<string, string>>)))
                    SQLiteTool.Utility.Insert(field.Name, ((Dictionary<string, Dictionary<string, string>>)field.GetValue(master)).Values.ToList());
                masterLoaded = true;
            }

            var data = new GameObject("BattleDataContainer").AddComponent<BattleDataContainer>();
            data.Controller = GameEngine.ControllerType.PlayerOne;
            data.BattleMode = BattleDataContainer.BattleModeEnum.Single;
            data.IsUserShuffle = data.IsEnemyShuffle = false;
            data.PlayerLifePoint = userLife;
            data.EnemyLifePoint = data.ContinueEnemyLifePoint = enemyLife;
            data.ContinuePlayerLifePoint = userContinueLife;
            data.ContinueCount = userContinueLife > 0 ? 1 : 0;
            data.SetUserDeckCardList(Cards(userDeck));
            data.SetEnemyDeckCardList(Cards(enemyDeck));
            data.UserLeaderCardId = userDeck[0];

            var sound = new GameObject("CRISoundPlayer");
            new GameObject("CriAtom").AddComponent<CriAtom>().transform.SetParent(sound.transform);
            sound.AddComponent<Assets.CRISoundPlayer>();
            // Entry removes the network engine of a solo battle before its first use; until then its Update would
            // read a communicator that only Connect makes, on a pool thread. The battle log only needs to be there
            // for Entry to clear it.
            new GameObject("NetworkEngine").AddComponent<NetworkEngine>().enabled = false;
            UnityEngine.StandIn.Engine.AddComponentFilled<BattleLogUI>(new GameObject("BattleLogUI")).enabled = false;
            Engine = new GameObject("GameEngine").AddComponent<GameEngine>();

            ui = Communicator.CreateLocalCommunicator();
            ui.Connect("UI-Engine");
        }

        static List<CardModel> Cards(string[] ids)
        {
            return ids.Select(id =>
            {
                var model = new CardModel();
                model.Select(id);
                return model;
            }).ToList();
        }

        public static Core.Data.Manager Data { get { return Singleton<Core.Data.Manager>.Instance; } }

        public static int Count(string path) { return Data.GetObject(path).ObjectCount; }

        public static int Value(string path) { return Data.GetValue(path).ValueToInteger(); }

        /// <summary>
        /// Steps frames until the engine sends a message that stop accepts, and returns it. Every Play and every
        /// State that only shows something is answered with Continue, as the UI does once its animation ends.
        /// </summary>
        public JSONCommunicateObject RunTo(Func<JSONCommunicateObject, bool> stop, int frames = 3000)
        {
            for (int i = 0; i < frames; i++)
            {
                UnityEngine.StandIn.Engine.Step();
                while (ui.HasCommand)
                {
                    var jco = new JSONCommunicateObject();
                    jco.ConvertFromJson(ui.GetCommand());
                    Log.Add(jco);
                    if (stop(jco))
                    {
                        return jco;
                    }
                    var state = jco.name == "State" ? jco.GetValue("Name") : null;
                    if (jco.name == "Play" || (state != null && !new[] { "Turn", "GimmickCheck", "Target", "SelectValue", "GameSet" }.Contains(state)))
                    {
                        Send("Continue");
                    }
                }
            }
            throw new Exception("the engine sent nothing wanted; last: " + string.Join(" | ", Log.Skip(Math.Max(0, Log.Count - 5)).Select(x => x.ConvertToJson())));
        }

        public static bool IsState(JSONCommunicateObject jco, string name) { return jco.name == "State" && jco.GetValue("Name") == name; }

        public static bool IsPlay(JSONCommunicateObject jco, string prefab) { return jco.name == "Play" && jco.GetValue("Prefab") == prefab; }

        /// <summary>Runs to the State/Turn that asks the given player for a move.</summary>
        public void RunToTurn(string player)
        {
            RunTo(x => IsState(x, "Turn") && x.GetValue("Host") == player);
        }

        public string RunToGameSet()
        {
            return RunTo(x => IsState(x, "GameSet")).GetValue("Result");
        }

        public void Send(string name, params string[] keyValues)
        {
            var jco = new JSONCommunicateObject();
            jco.SetName(name);
            for (int i = 0; i < keyValues.Length; i += 2)
            {
                jco.SetValue(keyValues[i], keyValues[i + 1]);
            }
            ui.Send(jco.ConvertToJson());
        }

        // The commands the player's hand and field (ObjectController) and the CPU player (SampleAI) send.
        public void End(string player) { Send("End", "Host", player); }

        public void SendMaterial(string player, int dataId)
        {
            Send("SendMaterial", "Key", player + "/Hand/" + dataId, "Player", player, "ToPlayer", player, "Host", player);
        }

        public void Set(string player, string type, int dataId)
        {
            Send("Set", "Type", type, "Key", player + "/Hand/" + dataId, "Player", player, "ToPlayer", player, "Host", player, "UseChage", "true", "ToPosition", "0");
        }

        public void Attack(string from, string to = null)
        {
            if (to == null) Send("Attack", "From", from);
            else Send("Attack", "From", from, "To", to);
        }
    }

    [Collection("server")]
    public class BattleTests : IDisposable
    {
        // The asset bundle helper reads the bundle manifest by itself only in a debug build.
        readonly string debugBuild = Environment.GetEnvironmentVariable("UNITY_DEBUG_BUILD");

        public BattleTests(ServerFixture fixture)
        {
            ServerFixture.PointAt(fixture.Server);
            Environment.SetEnvironmentVariable("UNITY_DEBUG_BUILD", "true");
        }

        public void Dispose()
        {
            UnityEngine.StandIn.Engine.Reset();
            Environment.SetEnvironmentVariable("UNITY_DEBUG_BUILD", debugBuild);
        }

        [Fact]
        public void TurnsDrawSwapAndEndByDeckOut()
        {
            var deck = Enumerable.Repeat("card_0003", 7).ToArray();
            var battle = new BattleRun(deck, deck, 3000, 3000);

            battle.RunToTurn("PlayerOne");
            Assert.Equal(new[] { "PlayerOne", "PlayerTwo" }, battle.Log.Where(x => BattleRun.IsPlay(x, "StartMessage")).Select(x => x.GetValue("Player")));
            Assert.Equal(2, battle.Log.Count(x => BattleRun.IsPlay(x, "Draw")));
            Assert.Equal(2, BattleRun.Count("PlayerOne/Hand"));
            Assert.Equal(5, BattleRun.Count("PlayerOne/Library"));

            battle.End("PlayerOne");
            battle.RunToTurn("PlayerTwo");
            Assert.Contains(battle.Log, x => BattleRun.IsState(x, "TurnEnd"));
            Assert.Equal("PlayerTwo", BattleRun.Data.GetValue("Game/TurnPlayer").ValueToString());
            Assert.Equal(2, BattleRun.Value("Game/TurnCount"));
            Assert.Equal(2, BattleRun.Count("PlayerTwo/Hand"));

            // Nobody plays: each further turn draws one, a sixth card goes to the grave, and the 13th turn finds
            // PlayerOne's library empty.
            battle.End("PlayerTwo");
            var gameSet = battle.RunTo(x => BattleRun.IsState(x, "GameSet") || BattleRun.IsState(x, "Turn"));
            while (BattleRun.IsState(gameSet, "Turn"))
            {
                battle.End(gameSet.GetValue("Host"));
                gameSet = battle.RunTo(x => BattleRun.IsState(x, "GameSet") || BattleRun.IsState(x, "Turn"));
            }
            Assert.Equal("Lose", gameSet.GetValue("Result"));
            Assert.Equal(13, BattleRun.Value("Game/TurnCount"));
            Assert.Equal(5, BattleRun.Count("PlayerOne/Hand"));
            Assert.Equal(2, BattleRun.Count("PlayerOne/Grave"));
            Assert.Equal(0, BattleRun.Value("PlayerOne/Life"));
            Assert.Equal(GameEngine.GameResultEnum.Lose, battle.Engine.GameResult);
            Assert.Equal(GameEngine.ButtleEndTypeEnum.LibraryEmpty, battle.Engine.ButtleEndType);
        }

        [Fact]
        public void TheBattleMapsBundle_InADebugBuild_IsLoadedUnderItsManifestHash()
        {
            // The manifest names the bundle with its folder ("battle/xml"); the helper keys it by its file name.
            Revolve.Utility.Resource.AssetBundleHelper.assetDictionary = null;
            var deck = Enumerable.Repeat("card_0003", 7).ToArray();
            new BattleRun(deck, deck, 3000, 3000).RunToTurn("PlayerOne");
            Assert.Equal(Hash128.Parse("00000000000000000000000000000001"), Revolve.Utility.Resource.AssetBundleHelper.assetDictionary["xml"]);
        }

        [Fact]
        public void SummonWithChargeAttackBreakAndWinAtZeroLife()
        {
            // PlayerOne: DataId 0 card_0003, 1 card_0002 (level 1, power 1000), ...; PlayerTwo: 6 card_0003,
            // 7 card_0004 (level 1, power 900, draws a card when it comes), ...
            var battle = new BattleRun(
                new[] { "card_0003", "card_0002", "card_0003", "card_0003", "card_0003", "card_0003" },
                new[] { "card_0003", "card_0004", "card_0003", "card_0003", "card_0003", "card_0003" }, 3000, 1100);

            battle.RunToTurn("PlayerOne");
            battle.SendMaterial("PlayerOne", 0);
            battle.RunToTurn("PlayerOne");
            Assert.Equal(1, BattleRun.Count("PlayerOne/Grave"));
            Assert.Equal(0, BattleRun.Value("PlayerOne/CurDiscardSetCnt"));

            // The level 1 anima costs one grave card, which goes back to the library.
            battle.Set("PlayerOne", "Anima", 1);
            battle.RunToTurn("PlayerOne");
            Assert.Contains(battle.Log, x => BattleRun.IsPlay(x, "Charge") && x.GetValue("Card") == "PlayerOne/Library/0");
            Assert.NotNull(BattleRun.Data.GetObject("PlayerOne/Anima/1"));
            Assert.Equal(0, BattleRun.Count("PlayerOne/Grave"));
            Assert.Equal("Anima", BattleRun.Data.GetValue("PlayerOne/Anima/1/CardState").ValueToString());
            battle.End("PlayerOne");

            battle.RunToTurn("PlayerTwo");
            battle.SendMaterial("PlayerTwo", 6);
            battle.RunToTurn("PlayerTwo");
            battle.Set("PlayerTwo", "Anima", 7);
            battle.RunToTurn("PlayerTwo");
            Assert.NotNull(BattleRun.Data.GetObject("PlayerTwo/Anima/7"));
            Assert.Equal(1, BattleRun.Count("PlayerTwo/Hand"));
            battle.End("PlayerTwo");

            // 1000 against 900: PlayerTwo's anima breaks and PlayerTwo takes the 100 difference.
            battle.RunToTurn("PlayerOne");
            battle.Attack("PlayerOne/Anima/1", "PlayerTwo/Anima/7");
            battle.RunToTurn("PlayerOne");
            var fight = battle.Log.Last(x => BattleRun.IsPlay(x, "Battle"));
            Assert.Equal("true", fight.GetValue("AttackWin"));
            Assert.Equal("100", fight.GetValue("Damage"));
            Assert.Contains(battle.Log, x => BattleRun.IsPlay(x, "Break") && x.GetValue("FromPos") == "PlayerTwo/Anima/7");
            Assert.Null(BattleRun.Data.GetObject("PlayerTwo/Anima/7"));
            Assert.NotNull(BattleRun.Data.GetObject("PlayerTwo/Grave/7"));
            Assert.Equal(1000, BattleRun.Value("PlayerTwo/Life"));
            Assert.NotNull(BattleRun.Data.GetObject("PlayerOne/Anima/1"));
            battle.End("PlayerOne");

            battle.RunToTurn("PlayerTwo");
            battle.End("PlayerTwo");

            // A direct attack takes PlayerTwo's last 1000.
            battle.RunToTurn("PlayerOne");
            battle.Attack("PlayerOne/Anima/1");
            Assert.Equal("Win", battle.RunToGameSet());
            Assert.Equal(0, BattleRun.Value("PlayerTwo/Life"));
            Assert.Equal(GameEngine.GameResultEnum.Win, battle.Engine.GameResult);
            Assert.Equal(GameEngine.ButtleEndTypeEnum.LifeBeat, battle.Engine.ButtleEndType);
        }

        [Fact]
        public void GimmickAnimaSkillAndEnchantAtTheirTiming()
        {
            // PlayerOne (life 2000 of 3000): 0 card_0002 (gimmick: heals 300 at the opponent's turn start),
            // 1 card_0003, 2 card_0001, 3 card_0003 (power 1500, +500 until the turn ends). PlayerTwo: 6 card_0003,
            // 7 card_0001 (300 damage to the opponent when it comes).
            var battle = new BattleRun(
                new[] { "card_0002", "card_0003", "card_0001", "card_0003", "card_0003", "card_0003" },
                new[] { "card_0003", "card_0001", "card_0003", "card_0003", "card_0003", "card_0003" }, 3000, 3000, 2000);

            battle.RunToTurn("PlayerOne");
            battle.Set("PlayerOne", "Gimmick", 0);
            battle.RunToTurn("PlayerOne");
            battle.SendMaterial("PlayerOne", 1);
            battle.RunToTurn("PlayerOne");
            battle.End("PlayerOne");

            // At PlayerTwo's turn start PlayerOne is offered the gimmick, uses it, pays its level from the grave,
            // heals and sends it to the grave.
            var check = battle.RunTo(x => BattleRun.IsState(x, "GimmickCheck"));
            Assert.Equal("PlayerOne", check.GetValue("Host"));
            battle.Send("UseGimmick", "Key", "PlayerOne/Gimmick/0", "Player", "PlayerOne", "Host", "PlayerOne", "IsAuto", "False");
            battle.RunToTurn("PlayerTwo");
            Assert.Contains(battle.Log, x => BattleRun.IsPlay(x, "PlayGimmick"));
            Assert.Contains(battle.Log, x => BattleRun.IsState(x, "Heal") && x.GetValue("HealValue") == "300");
            Assert.Equal(2300, BattleRun.Value("PlayerOne/Life"));
            Assert.Equal(0, BattleRun.Count("PlayerOne/Gimmick"));
            Assert.NotNull(BattleRun.Data.GetObject("PlayerOne/Grave/0"));

            battle.SendMaterial("PlayerTwo", 6);
            battle.RunToTurn("PlayerTwo");
            battle.Set("PlayerTwo", "Anima", 7);
            battle.RunToTurn("PlayerTwo");
            Assert.Equal(2000, BattleRun.Value("PlayerOne/Life"));
            battle.End("PlayerTwo");

            battle.RunToTurn("PlayerOne");
            battle.SendMaterial("PlayerOne", 2);
            battle.RunToTurn("PlayerOne");
            battle.Set("PlayerOne", "Anima", 3);
            battle.RunToTurn("PlayerOne");
            Assert.Equal(2000, BattleRun.Value("PlayerOne/Anima/3/Power"));
            battle.End("PlayerOne");
            battle.RunTo(x => BattleRun.IsState(x, "TurnEnd"));
            Assert.Equal(1500, BattleRun.Value("PlayerOne/Anima/3/Power"));
        }
    }
}
