using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using Assets.Revolve.Scripts.Utility.Network;
using LitJson;
using UniRx;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Revolve.DataContainer;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using Xunit;

namespace Revolve.Tests
{
    /// <summary>
    /// Online play: this test's client and a second game client (the host program in a process of its own, with its
    /// own data folder and a new player, driven by typed commands) meet through the Photon relay of the server
    /// stand-in, from the multi windows to the Battle scene change.
    /// </summary>
    public class OnlineTests : ScreenTest
    {
        public OnlineTests(ServerFixture fixture) : base(fixture)
        {
        }

        /// <summary>The host program as a second device: a new player past the tutorial (its account made here, kept on the
        /// device as a returning player's), logged in and taken to the multi top, then the given commands.</summary>
        sealed class SecondClient : IDisposable
        {
            readonly Process process;
            readonly ConcurrentQueue<string> lines = new ConcurrentQueue<string>();
            /// <summary>
            /// A folder per client keeps its prefs and persistent data apart from this process and
            /// from other clients.
            /// </summary>
            readonly string folder = Path.Combine(Path.GetTempPath(), "revolve-second-" + Guid.NewGuid().ToString("N"));

            public SecondClient(GameServer.Server server)
            {
                var api = InitializeDataContainer.Instance.urlApi;
                var created = DataLayerTests.Decode<Revolve.ApiResponseData.AccountCreateResponse>(DataLayerTests.Send(api + "account/create",
                    new Dictionary<string, string> { { "device", "android" }, { "name", "Second" }, { "uuid", Guid.NewGuid().ToString() } }));
                var session = created.Session.ToModel<Revolve.Models.SessionModel, Revolve.ModelData.SessionModelData>();
                // The account is set past the tutorial over the API, so the second client goes
                // straight to my page.
                DataLayerTests.Send(api + "account/tutorial_state?tutorial_state=3", null, session.GetHeaderData());
                Directory.CreateDirectory(Path.Combine(folder, "prefs"));
                // The login id and passcode are stored under the same env-suffixed keys the game
                // reads, so the host program logs in as this player instead of creating an
                // account.
                File.WriteAllText(Path.Combine(folder, "prefs", "PlayerPrefs.json"), JsonConvert.SerializeObject(new Dictionary<string, object> {
                    { Revolve.Utility.PlayerPrefsManager.PrefsLoginId + Revolve.Utility.PlayerPrefsManager.GetEnvString(), created.Session.LoginId },
                    { Revolve.Utility.PlayerPrefsManager.PrefsPassCode + Revolve.Utility.PlayerPrefsManager.GetEnvString(), created.PassCode } }));
                var start = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false };
                // Runs the assembly that holds Scenes as a program of its own.
                start.ArgumentList.Add(typeof(Scenes).Assembly.Location);
                start.Environment["REVOLVE_SERVER_PORT"] = server.Port.ToString();
                start.Environment["REVOLVE_HOST_MAP"] = "init.example=" + server.BaseUrl;
                // Its persistent data goes under the client's folder, away from this process's.
                start.Environment["UNITY_PERSISTENT_DATA_PATH"] = Path.Combine(folder, "persistent");
                process = Process.Start(start);
                // The handlers are attached before reading starts at BeginOutputReadLine, so no
                // line is missed.
                process.OutputDataReceived += (s, e) => { if (e.Data != null) lines.Enqueue(e.Data); };
                process.ErrorDataReceived += (s, e) => { if (e.Data != null) lines.Enqueue(e.Data); };
                process.BeginOutputReadLine();
                process.BeginErrorReadLine();
                // The waits are frames in the other process. These commands go from the title to
                // my page.
                Send("wait 240", "tap Title/tapArea", "wait 180", "tap MainTransition/TitleTopWindow/TapArea", "wait 600");
                // Six taps page through the first-visit how-to; the sixth tap closes it.
                Send(Enumerable.Repeat("tap RootCanvas/TextureDialog(Clone)/RightButton", 6).ToArray());
                Send("wait 10", "tap GlobalNaviTransition/GlobalNaviWindow/Footer/Multi/Button", "wait 120");
            }

            public void Send(params string[] commands)
            {
                foreach (var command in commands) process.StandardInput.WriteLine(command);
                // Flushes so the commands reach the process now, not when the buffer fills.
                process.StandardInput.Flush();
            }

            public bool Saw(string text)
            {
                // Checks every line so far, from stdout and stderr alike. Once seen, a text stays
                // seen.
                return lines.Any(x => x.Contains(text));
            }

            public void Dispose()
            {
                try
                {
                    // A quit that fails or does not finish within 10 s ends in killing the whole
                    // process tree.
                    Send("quit");
                    if (!process.WaitForExit(10000)) process.Kill(true);
                }
                catch (Exception) { }
                // The folder is deleted last, once the process no longer holds its files. Errors
                // here are dropped so cleanup never replaces the test's own result.
                try { Directory.Delete(folder, true); } catch (Exception) { }
            }
        }

        /// <summary>Frames at the device's pace (60 a second), so that the game's own timeouts last as long as the other
        /// process takes.</summary>
        static void Paced(Func<bool> condition, int seconds)
        {
            var end = DateTime.Now.AddSeconds(seconds);
            while (!condition())
            {
                // A wall-clock deadline, checked only while the condition is false.
                Assert.True(DateTime.Now < end, "timed out");
                Engine.Step();
                // 16 ms a frame is close to 60 frames a second.
                Thread.Sleep(16);
            }
        }

        static string Scene() { return SceneManager.GetActiveScene().name; }

        /// <summary>
        /// This client makes a room from the multi top and the guest joins it by its id; returns the id once this
        /// client has started the match.
        /// </summary>
        string MeetInRoom(SecondClient guest)
        {
            // The guest goes to its room window first and waits there while this side makes the
            // room.
            guest.Send("tap MainTransition/MultiTopWindow/Room/Guest", "wait 60");
            Navi("Multi", "MultiTopWindow");
            Tap("MainTransition/MultiTopWindow/Room/Host");
            Run(() => Window() == "MatchRoomHostWindow" && Idle());
            // The room id is read from the host window and typed into the guest's.
            var roomId = Text("MainTransition/MatchRoomHostWindow/RoomId");
            // The guest can only type the id once its guest window is open.
            Paced(() => guest.Saw("[window] MainTransition/MatchRoomGuestWindow"), 120);
            // "wait 1200" keeps the guest stepping frames while this side starts the match.
            guest.Send("type MainTransition/MatchRoomGuestWindow/RoomIdInput " + roomId, "wait 5", "tap MainTransition/MatchRoomGuestWindow/Match", "wait 1200");
            Tap("MainTransition/MatchRoomHostWindow/Match");
            return roomId;
        }

        [Fact]
        public void RoomMatchByIdGoesToBattleOnBothSides()
        {
            using (var guest = new SecondClient(fixture.Server))
            {
                // A room id has five characters.
                Assert.Equal(5, MeetInRoom(guest).Length);
                Assert.Equal("対戦相手の入室を待っています。", Dialog());

                Paced(() => Scene() == "Battle", 60);
                Paced(() => guest.Saw("[scene] Battle"), 30);
                var battle = BattleDataContainer.Instance;
                Assert.Equal(BattleDataContainer.BattleModeEnum.Room, battle.BattleMode);
                // Which list is this side's depends on the controller it was given.
                var mine = battle.Controller == GameEngine.ControllerType.PlayerOne ? battle.UserDeckCardList : battle.EnemyDeckCardList;
                Assert.NotEmpty(mine);
                Assert.Equal("MatchRoomRematchWindow", OutGameDataContainer.Instance.GetOpenWindowName());
            }
        }

        [Fact]
        public void RoomMatchPlayedByAutoPlayToAResultOnBothSidesSendsTheResult()
        {
            using (var guest = new SecondClient(fixture.Server))
            {
                MeetInRoom(guest);
                Paced(() => Scene() == "Battle", 60);

                // Auto-play on both sides once the battle is set up (a SampleAI switched on before leaves an online battle);
                // the guest, once its result is in, takes the result and leaves at the rematch question.
                Paced(() => Assets.Revolve.Scripts.Battle.View.UIController.Instance != null && Assets.Revolve.Scripts.Battle.View.UIController.Instance.IsSetup, 60);
                SROptions.Current.PlayerAI = true;
                Paced(() => guest.Saw("[battle] turn 1"), 60);
                guest.Send("option PlayerAI true");
                // 120 rounds of 150 frames come to 18000 frames, about 300 s at 60 a second, so
                // the guest keeps taking the result and answering no for the whole battle.
                guest.Send(Enumerable.Repeat(new[] { "wait 150", "tap ResultController/uiButton", "tap " + Popup + "ngButton" }, 120).SelectMany(x => x).ToArray());
                try
                {
                    Paced(() => GameEngine.Instance.GameResult != GameEngine.GameResultEnum.None, 600);
                    Paced(() => guest.Saw(", Win") || guest.Saw(", Lose"), 60);
                }
                finally { SROptions.Current.PlayerAI = false; }
                var mine = GameEngine.Instance.GameResult;
                // The two sides' results are opposite.
                Assert.Equal(mine == GameEngine.GameResultEnum.Win ? ", Lose" : ", Win", guest.Saw(", Win") ? ", Win" : ", Lose");

                // The result (once its effects are over) asks for a rematch: yes goes to the rematch window, which sends
                // room/multi_result; the guest's no goes to the multi top, which sends it too: both are out of the battle.
                Paced(() => Engine.Find(Popup + "okButton") != null || Engine.Tap("ResultController/uiButton") && false, 30);
                Tap(Popup + "okButton");
                Paced(() => Scene() == "Mypage" && Window() == "MatchRoomRematchWindow", 60);
                // The server's battles are read by reflection, since they are private to its Api.
                var battles = (System.Collections.IDictionary)typeof(GameServer.Api).GetField("battles", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(fixture.Server.Api);
                var me = OutGameDataContainer.Instance.UserModel.ModelData.Uid;
                // A room battle hosted by this player with no users left means both sides have
                // sent room/multi_result.
                Paced(() => battles.Values.Cast<JObject>().Any(b => (string)b["type"] == "room" && (int)b["host"] == me && !b["users"].Any()), 60);
            }
        }

        const string Popup = "UIController/SystemCanvasRoot/battlePopWindowPrefab(Clone)/";

        [Theory]
        [InlineData("Rank", "MatchRankingWindow", BattleDataContainer.BattleModeEnum.RankMatch)]
        [InlineData("Free", "MatchFreeWindow", BattleDataContainer.BattleModeEnum.FreeMatch)]
        public void RankAndFreeMatchJoinTheRoomTheFirstMade(string button, string window, BattleDataContainer.BattleModeEnum mode)
        {
            using (var other = new SecondClient(fixture.Server))
            {
                // The other client goes to the match window first, so it is waiting there when
                // this side makes the room.
                other.Send("tap MainTransition/MultiTopWindow/" + button, "wait 60");
                Navi("Multi", "MultiTopWindow");
                Tap("MainTransition/MultiTopWindow/" + button);
                Run(() => Window() == window && Idle());
                Paced(() => other.Saw("[window] MainTransition/" + window), 120);

                // This side finds no room (its own rank group, then the next one) and makes one; the other finds it.
                Tap("MainTransition/" + window + "/Match");
                // This side matches first and so makes the room; being master client shows it made
                // it.
                Paced(() => PhotonNetwork.inRoom, 10);
                Assert.True(PhotonNetwork.isMasterClient);
                // Sent only after this side is in its room, so the other client finds it.
                other.Send("tap MainTransition/" + window + "/Match", "wait 1200");

                Paced(() => Scene() == "Battle", 60);
                Paced(() => other.Saw("[scene] Battle"), 30);
                Assert.Equal(mode, BattleDataContainer.Instance.BattleMode);
            }
        }

        [Fact]
        public void SocketIODebugJoinsARoomAndShowsTheRelayedMessage()
        {
            // Port 0 gives a free port. The listener is closed so node can bind it.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var start = new ProcessStartInfo("node") { RedirectStandardOutput = true, UseShellExecute = false };
            start.ArgumentList.Add(Path.Combine(Path.GetDirectoryName(GameServer.Server.FindDataDir()), "..", "SocketIOServer", "server.js"));
            start.Environment["REVOLVE_NODE_PORT"] = port.ToString();
            using (var node = Process.Start(start))
            {
                try
                {
                    // The first line of output shows the server is up before anything connects.
                    Assert.Contains("socket.io server stand-in", node.StandardOutput.ReadLine());
                    // Adds the node host to the map. The finally block points everything back at
                    // the game server.
                    Environment.SetEnvironmentVariable("REVOLVE_HOST_MAP", "init.example=" + fixture.Server.BaseUrl + ",dev-node.example=http://127.0.0.1:" + port);
                    // The manager is made before the debug component, which uses
                    // SocketIOManager.Instance.
                    new GameObject("SocketIOManager").AddComponent<SocketIOManager>();
                    var debug = Engine.AddComponentFilled<SocketIODebug>(new GameObject("SocketIODebug"));
                    // The scene's button template: a button with its label.
                    var template = (GameObject)typeof(SocketIODebug).GetField("ButtonObject", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(debug);
                    // The template gets a label and a button so its clones can be read and tapped.
                    template.AddComponent<Text>();
                    template.AddComponent<Button>();

                    Paced(() => SocketIOManager.Instance.IsConnect, 20);
                    Tap("SocketIODebug/RoomsParent/ButtonObject(Clone)#2");
                    // The part after ':' is this client's name, which appears again in the relayed
                    // message.
                    var me = Text("SocketIODebug/RoomName").Split(':')[1];
                    Assert.Equal("AAAA/MyName:" + me, Text("SocketIODebug/RoomName"));
                    Tap("SocketIODebug/MessagesParent/ButtonObject(Clone)#3");
                    Paced(() => Text("SocketIODebug/MessageField") != "", 10);
                    Assert.Equal(me + ":Message => 3", Text("SocketIODebug/MessageField"));
                    // The scene is left: the debug scene disconnects while the manager is there.
                    UnityEngine.Object.Destroy(debug.gameObject);
                    // One frame lets the destroy run while node is still up.
                    Frames(1);
                }
                finally
                {
                    node.Kill();
                    ServerFixture.PointAt(fixture.Server);
                }
            }
        }
    }

    /// <summary>
    /// The battle's network engine in an online battle (a room battle run as the battle scene runs it, BattleRun),
    /// in a Photon room of the relay with the other player, played here by a plain relay client that sends and takes
    /// what the other player's network engine would: its player properties and its commands by RPC.
    /// </summary>
    [Collection("server")]
    public class NetworkEngineTests : IDisposable
    {
        readonly ServerFixture fixture;
        /// <summary>
        /// Kept so Dispose can restore it after the constructor sets it to true.
        /// </summary>
        readonly string debugBuild = Environment.GetEnvironmentVariable("UNITY_DEBUG_BUILD");
        readonly ClientWebSocket peer = new ClientWebSocket();
        readonly ConcurrentQueue<JObject> received = new ConcurrentQueue<JObject>();
        readonly BattleRun battle;

        public NetworkEngineTests(ServerFixture fixture)
        {
            this.fixture = fixture;
            ServerFixture.PointAt(fixture.Server);
            Environment.SetEnvironmentVariable("UNITY_DEBUG_BUILD", "true");
            // Both players use a seven-card deck of card_0002.
            var deck = Enumerable.Repeat("card_0002", 7).ToArray();
            battle = new BattleRun(deck, deck, 3000, 3000);
            BattleDataContainer.Instance.BattleMode = BattleDataContainer.BattleModeEnum.Room;
            UnityEngine.Object.FindObjectOfType<NetworkEngine>().enabled = true;
            // Present, but disabled, so the tests can reach UIController.Instance.
            new GameObject("UIController").AddComponent<Assets.Revolve.Scripts.Battle.View.UIController>().enabled = false;
            // The battle starts once both players are in the room.
            battle.Engine.gameObject.SetActive(false);
            // The Photon connection goes to the server's relay path.
            PhotonNetwork.networkingPeer.Connect(fixture.Server.BaseUrl + "/photon/", ServerConnection.MasterServer);
            Paced(() => PhotonNetwork.connectedAndReady);
            PhotonNetwork.CreateRoom("battle", new RoomOptions { MaxPlayers = 2 }, null);
            Paced(() => PhotonNetwork.inRoom);

            // The peer joins as the second player of the room.
            peer.ConnectAsync(new Uri(fixture.Server.BaseUrl.Replace("http://", "ws://") + "/photon/"), CancellationToken.None).Wait();
            // The receive loop starts before the join, so the join's events are queued too.
            System.Threading.Tasks.Task.Run(Receive);
            // Each player property is a [type, value] pair: "s" for a string, "i" for an int.
            Send(new JObject
            {
                { "op", "join_or_create" }, { "name", "battle" },
                { "player_props", new JObject
                    {
                        { "PlayerId", new JArray("s", "PlayerTwo") }, { "Uid", new JArray("i", 2) }, { "Costume", new JArray("s", "001") },
                        { "UserName", new JArray("s", "Two") }, { "Deck", new JArray("s", string.Join(",", deck)) },
                    } },
            });
            // Only with two players in the room does the battle start.
            Paced(() => PhotonNetwork.room.PlayerCount == 2);
            battle.Engine.gameObject.SetActive(true);
        }

        public void Dispose()
        {
            // The peer is closed before the engine is reset and the variable restored.
            peer.Dispose();
            UnityEngine.StandIn.Engine.Reset();
            Environment.SetEnvironmentVariable("UNITY_DEBUG_BUILD", debugBuild);
        }

        async System.Threading.Tasks.Task Receive()
        {
            // Each receive is parsed as one whole JSON message, so every relay message must fit
            // one 64 KiB frame.
            var buffer = new byte[65536];
            try
            {
                while (peer.State == WebSocketState.Open)
                {
                    var got = await peer.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None);
                    // A close from the relay ends the loop. Any exception below ends it quietly.
                    if (got.MessageType == WebSocketMessageType.Close) return;
                    received.Enqueue(JObject.Parse(Encoding.UTF8.GetString(buffer, 0, got.Count)));
                }
            }
            catch (Exception) { }
        }

        void Send(JObject op)
        {
            // Waited, so only one send is ever in flight on the socket.
            peer.SendAsync(new ArraySegment<byte>(Encoding.UTF8.GetBytes(op.ToString(Formatting.None))), WebSocketMessageType.Text, true, CancellationToken.None).Wait();
        }

        /// <summary>A command as the other player's network engine sends it: by the RPC ReceiveRPC, with its sequence index.</summary>
        void SendCommand(int index, string command, bool wait, List<NetworkEngine.PlayerData> playerData = null)
        {
            var message = new Dictionary<string, object>
            {
                { "Type", "Command" }, { "Encrypt", "False" },
                { "Message", JsonMapper.ToJson(new NetworkEngine.SendMessageData(command, playerData, wait, index)) },
                { "PlayerData", JsonConvert.SerializeObject(playerData) },
            };
            var data = JsonConvert.SerializeObject(new Dictionary<string, object> { { "message", JsonConvert.SerializeObject(message) }, { "name", "PlayerTwo" } });
            // args holds one typed string pair; "Others" keeps the relay from echoing it back to
            // the peer.
            Send(new JObject { { "op", "rpc" }, { "view", "NetworkEngine" }, { "method", "ReceiveRPC" }, { "target", "Others" }, { "args", new JArray { new JArray("s", data) } } });
        }

        static string Command(string name, string host)
        {
            var jco = new Core.Command.Communication.JSONCommunicateObject();
            jco.SetName(name);
            jco.SetValue("Host", host);
            return jco.ConvertToJson();
        }

        /// <summary>What this side's network engine sent the other player (ReceiveRPC), decoded to its message.</summary>
        List<Dictionary<string, object>> Relayed()
        {
            // args[0][1] is the value of the ["s", data] pair. The data holds the message as a
            // string, so it is decoded twice.
            return received.Where(x => (string)x["ev"] == "rpc" && (string)x["method"] == "ReceiveRPC")
                .Select(x => JsonConvert.DeserializeObject<Dictionary<string, object>>((string)x["args"][0][1]))
                .Select(x => JsonConvert.DeserializeObject<Dictionary<string, object>>((string)x["message"])).ToList();
        }

        static void Paced(Func<bool> condition, int seconds = 20)
        {
            var end = DateTime.Now.AddSeconds(seconds);
            while (!condition())
            {
                Assert.True(DateTime.Now < end, "timed out");
                UnityEngine.StandIn.Engine.Step();
                Thread.Sleep(5);
            }
        }

        /// <summary>BattleRun.RunTo with time for the relay: frames until the engine sends what stop accepts.</summary>
        Core.Command.Communication.JSONCommunicateObject RunTo(Func<Core.Command.Communication.JSONCommunicateObject, bool> stop, int seconds = 20)
        {
            // Retries in short runs, treating any exception from BattleRun.RunTo as "not yet",
            // until the whole time is up.
            var end = DateTime.Now.AddSeconds(seconds);
            while (true)
            {
                try { return battle.RunTo(stop, 10); }
                catch (Exception) { Assert.True(DateTime.Now < end, "timed out"); Thread.Sleep(5); }
            }
        }

        [Fact]
        public void CommandsGoBothWaysAndReplayInSequenceIndexOrder()
        {
            // Both players' properties are exchanged: the other's deck is rebuilt as PlayerTwo's.
            RunTo(x => BattleRun.IsState(x, "Turn") && x.GetValue("Host") == "PlayerOne");
            // UserId 2 and "Two" come from the peer's Uid and UserName properties.
            Assert.Equal(2, BattleDataContainer.Instance.EnemyData.UserId);
            Assert.Equal("Two", BattleDataContainer.Instance.EnemyData.UserName);

            // This player's turn end goes to the other with index 0.
            battle.End("PlayerOne");
            RunTo(x => BattleRun.IsState(x, "Turn") && x.GetValue("Host") == "PlayerTwo");
            Paced(() => Relayed().Any(x => (string)x["Type"] == "Command"));
            var sent = JsonMapper.ToObject<NetworkEngine.SendMessageData>((string)Relayed().First(x => (string)x["Type"] == "Command")["Message"]);
            // The first command this side sends has index 0.
            Assert.Equal(0, sent.Index);
            Assert.Contains("\"End\"", sent.command);

            // The other's commands come out of order: index 1 is held until index 0 has been replayed.
            battle.Log.Clear();
            // Index 1 is sent before index 0, but it must be replayed after it.
            SendCommand(1, Command("End", "PlayerOne"), true);
            SendCommand(0, Command("End", "PlayerTwo"), true);
            RunTo(x => x.name == "End" && x.GetValue("Host") == "PlayerOne");
            Assert.Equal(new[] { "PlayerTwo", "PlayerOne" }, battle.Log.Where(x => x.name == "End").Select(x => x.GetValue("Host")));
            RunTo(x => BattleRun.IsState(x, "Turn") && x.GetValue("Host") == "PlayerTwo");
        }

        [Fact]
        public void AMoveWhoseCountsDifferEndsTheBattleAsADataMismatch()
        {
            RunTo(x => BattleRun.IsState(x, "Turn") && x.GetValue("Host") == "PlayerOne");
            battle.End("PlayerOne");
            RunTo(x => BattleRun.IsState(x, "Turn") && x.GetValue("Host") == "PlayerTwo");
            var counts = new[] { GameEngine.ControllerType.PlayerOne, GameEngine.ControllerType.PlayerTwo }
                .Select(p => new NetworkEngine.PlayerData { Player = p, Life = 3000, Deck = 5, Hand = 2 }).ToList();
            // Only PlayerTwo's life differs: this side holds 3000, the message says 2000.
            counts[1].Life = 2000;
            SendCommand(0, Command("End", "PlayerTwo"), true, counts);
            Paced(() => Relayed().Any(x => (string)x["Type"] == "DataMismatch"));
            // The message reads "Life:3000=2000", this side's value first.
            Assert.Contains("Life:3000=2000", (string)Relayed().First(x => (string)x["Type"] == "DataMismatch")["Message"]);
            // The turn stays with PlayerTwo, so the End command that came with the mismatch was
            // not replayed.
            Assert.Equal("PlayerTwo", BattleRun.Data.GetValue("Game/TurnPlayer").ValueToString());
        }

        [Fact]
        public void AGimmickCheckAtATurnStartEndsWithTheSameCountsOnBothSides()
        {
            // This player's gimmick (card_0002) is checked at the other's turn start. Both sides answer the check
            // themselves (GimmickWaitController), this side first: what it sends the other for its cancel, the other
            // sends it too, and it comes while this side draws the other's two cards.
            RunTo(x => BattleRun.IsState(x, "Turn") && x.GetValue("Host") == "PlayerOne");
            // Hand keys are card indices stored as strings.
            var hand = BattleRun.Data.GetObject("PlayerOne/Hand").GetObjectKeys().Select(int.Parse).ToList();
            battle.Set("PlayerOne", "Gimmick", hand[0]);
            RunTo(x => BattleRun.IsState(x, "Turn") && x.GetValue("Host") == "PlayerOne");
            battle.SendMaterial("PlayerOne", hand[1]);
            RunTo(x => BattleRun.IsState(x, "Turn") && x.GetValue("Host") == "PlayerOne");
            battle.End("PlayerOne");
            RunTo(x => BattleRun.IsState(x, "GimmickCheck"));
            battle.Send("CancelGimmick");
            RunTo(x => BattleRun.IsPlay(x, "Draw"));
            var frames = 0;
            // 60 frames for this side's cancel to reach the relay.
            Paced(() => ++frames > 60);
            foreach (var cancel in Relayed().Where(x => ((string)x["Message"]).Contains("CancelGimmick")))
            {
                var sent = JsonMapper.ToObject<NetworkEngine.SendMessageData>((string)cancel["Message"]);
                // This side's cancel is sent back as the other player's, with index 0, just as the
                // other side would send its own.
                SendCommand(0, sent.command, sent.wait, sent.playerData);
            }
            frames = 0;
            Paced(() => ++frames > 60);
            battle.Send("Continue");
            RunTo(x => BattleRun.IsState(x, "Turn") && x.GetValue("Host") == "PlayerTwo");
            Assert.DoesNotContain(Relayed(), x => (string)x["Type"] == "DataMismatch");
            // PlayerTwo drew its two cards.
            Assert.Equal(2, BattleRun.Count("PlayerTwo/Hand"));
        }

        [Fact]
        public void EmotesGoToBothAndTheOthersGiveUpEndsTheBattle()
        {
            RunTo(x => BattleRun.IsState(x, "Turn") && x.GetValue("Host") == "PlayerOne");
            var shown = new List<string>();
            Assets.Revolve.Scripts.Battle.View.UIController.Instance.EmotionShowSubject.Subscribe(x => shown.Add(x.ControllerType + " " + x.EmotionId));
            NetworkEngine.Instance.SendEmotionRPC("PlayerOne", 2);
            // The other player's emote comes as a relay RPC to All. SendId is a string.
            Send(new JObject { { "op", "rpc" }, { "view", "NetworkEngine" }, { "method", "EmotionRpc" }, { "target", "All" }, { "args", new JArray { new JArray("s", "{\"Player\":\"PlayerTwo\",\"SendId\":\"3\"}") } } });
            // This side's emote must come back from the relay too, not only show locally.
            Paced(() => shown.Count == 2 && received.Any(x => (string)x["method"] == "EmotionRpc"));
            // The emotes show in the order they were sent.
            Assert.Equal(new[] { "PlayerOne 2", "PlayerTwo 3" }, shown);

            Send(new JObject { { "op", "rpc" }, { "view", "NetworkEngine" }, { "method", "UserGiveup" }, { "target", "All" }, { "args", new JArray { new JArray("s", "{\"Player\":\"PlayerTwo\"}") } } });
            // The give-up is only noted here; the battle ends after Continue below.
            Paced(() => battle.Engine.GiveupControllerType == "PlayerTwo");
            // The battle UI, waiting for this player's move, lets the engine go on (UIController.SendContinue).
            battle.Send("Continue");
            RunTo(x => BattleRun.IsState(x, "GameSet"));
            Assert.Equal(GameEngine.ButtleEndTypeEnum.Giveup, battle.Engine.ButtleEndType);
            Assert.Equal(GameEngine.GameResultEnum.Win, battle.Engine.GameResult);
        }

        [Theory]
        [InlineData(true, GameEngine.GameResultEnum.Win)]
        [InlineData(false, GameEngine.GameResultEnum.Lose)]
        public void ADisconnectWinsForWhoIsStillInTheRoom(bool otherLeaves, GameEngine.GameResultEnum result)
        {
            RunTo(x => BattleRun.IsState(x, "Turn") && x.GetValue("Host") == "PlayerOne");
            // The other side leaves by closing the peer's socket; this side leaves through
            // PhotonNetwork.
            if (otherLeaves) peer.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None).Wait();
            else PhotonNetwork.Disconnect();
            Paced(() => battle.Engine.GameResult != GameEngine.GameResultEnum.None);
            Assert.Equal(result, battle.Engine.GameResult);
            Assert.Equal(GameEngine.ButtleEndTypeEnum.Disconnect, battle.Engine.ButtleEndType);
        }
    }
}
