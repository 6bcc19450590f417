using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Assets.Revolve.Scripts.Utility.Network;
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

        /// <summary>The host program as a second device: a new player taken to the multi top, then the given commands.</summary>
        sealed class SecondClient : IDisposable
        {
            readonly Process process;
            readonly ConcurrentQueue<string> lines = new ConcurrentQueue<string>();
            readonly string folder = Path.Combine(Path.GetTempPath(), "revolve-second-" + Guid.NewGuid().ToString("N"));

            public SecondClient(GameServer.Server server)
            {
                var start = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true, UseShellExecute = false };
                start.ArgumentList.Add(typeof(Scenes).Assembly.Location);
                start.Environment["REVOLVE_SERVER_PORT"] = server.Port.ToString();
                start.Environment["REVOLVE_HOST_MAP"] = "init.example=" + server.BaseUrl;
                start.Environment["UNITY_PERSISTENT_DATA_PATH"] = Path.Combine(folder, "persistent");
                process = Process.Start(start);
                process.OutputDataReceived += (s, e) => { if (e.Data != null) lines.Enqueue(e.Data); };
                process.ErrorDataReceived += (s, e) => { if (e.Data != null) lines.Enqueue(e.Data); };
                process.BeginOutputReadLine();
                process.BeginErrorReadLine();
                Send("wait 240", "tap Title/tapArea", "wait 180", "tap MainTransition/TitleTopWindow/TapArea", "wait 120",
                    "tap RootCanvas/UserPolicyDialog(Clone)/PositiveButton", "wait 10", "type RootCanvas/InputFieldDialog(Clone)/InputField Second",
                    "tap RootCanvas/InputFieldDialog(Clone)/PositiveButton", "wait 600");
                Send(Enumerable.Repeat("tap RootCanvas/TextureDialog(Clone)/RightButton", 6).ToArray());
                Send("wait 10", "tap GlobalNaviTransition/GlobalNaviWindow/Footer/Multi/Button", "wait 120");
            }

            public void Send(params string[] commands)
            {
                foreach (var command in commands) process.StandardInput.WriteLine(command);
                process.StandardInput.Flush();
            }

            public bool Saw(string text)
            {
                return lines.Any(x => x.Contains(text));
            }

            public void Dispose()
            {
                try
                {
                    Send("quit");
                    if (!process.WaitForExit(10000)) process.Kill(true);
                }
                catch (Exception) { }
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
                Assert.True(DateTime.Now < end, "timed out");
                Engine.Step();
                Thread.Sleep(16);
            }
        }

        static string Scene() { return SceneManager.GetActiveScene().name; }

        [Fact]
        public void RoomMatchByIdGoesToBattleOnBothSides()
        {
            using (var guest = new SecondClient(fixture.Server))
            {
                guest.Send("tap MainTransition/MultiTopWindow/Room/Guest", "wait 60");
                Navi("Multi", "MultiTopWindow");
                Tap("MainTransition/MultiTopWindow/Room/Host");
                Run(() => Window() == "MatchRoomHostWindow" && Idle());
                var roomId = Text("MainTransition/MatchRoomHostWindow/RoomId");
                Assert.Equal(5, roomId.Length);

                Paced(() => guest.Saw("[window] MainTransition/MatchRoomGuestWindow"), 120);
                guest.Send("type MainTransition/MatchRoomGuestWindow/RoomIdInput " + roomId, "wait 5", "tap MainTransition/MatchRoomGuestWindow/Match", "wait 1200");
                Tap("MainTransition/MatchRoomHostWindow/Match");
                Assert.Equal("対戦相手の入室を待っています。", Dialog());

                Paced(() => Scene() == "Battle", 60);
                Paced(() => guest.Saw("[scene] Battle"), 30);
                var battle = BattleDataContainer.Instance;
                Assert.Equal(BattleDataContainer.BattleModeEnum.Room, battle.BattleMode);
                var mine = battle.Controller == GameEngine.ControllerType.PlayerOne ? battle.UserDeckCardList : battle.EnemyDeckCardList;
                Assert.NotEmpty(mine);
                Assert.Equal("MatchRoomRematchWindow", OutGameDataContainer.Instance.GetOpenWindowName());
            }
        }

        [Theory]
        [InlineData("Rank", "MatchRankingWindow", BattleDataContainer.BattleModeEnum.RankMatch)]
        [InlineData("Free", "MatchFreeWindow", BattleDataContainer.BattleModeEnum.FreeMatch)]
        public void RankAndFreeMatchJoinTheRoomTheFirstMade(string button, string window, BattleDataContainer.BattleModeEnum mode)
        {
            using (var other = new SecondClient(fixture.Server))
            {
                other.Send("tap MainTransition/MultiTopWindow/" + button, "wait 60");
                Navi("Multi", "MultiTopWindow");
                Tap("MainTransition/MultiTopWindow/" + button);
                Run(() => Window() == window && Idle());
                Paced(() => other.Saw("[window] MainTransition/" + window), 120);

                // This side finds no room (its own rank group, then the next one) and makes one; the other finds it.
                Tap("MainTransition/" + window + "/Match");
                Paced(() => PhotonNetwork.inRoom, 10);
                Assert.True(PhotonNetwork.isMasterClient);
                other.Send("tap MainTransition/" + window + "/Match", "wait 1200");

                Paced(() => Scene() == "Battle", 60);
                Paced(() => other.Saw("[scene] Battle"), 30);
                Assert.Equal(mode, BattleDataContainer.Instance.BattleMode);
            }
        }

        [Fact]
        public void SocketIODebugJoinsARoomAndShowsTheRelayedMessage()
        {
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
                    Assert.Contains("socket.io server stand-in", node.StandardOutput.ReadLine());
                    Environment.SetEnvironmentVariable("REVOLVE_HOST_MAP", "init.example=" + fixture.Server.BaseUrl + ",dev-node.example=http://127.0.0.1:" + port);
                    new GameObject("SocketIOManager").AddComponent<SocketIOManager>();
                    var debug = Engine.AddComponentFilled<SocketIODebug>(new GameObject("SocketIODebug"));
                    // The scene's button template: a button with its label.
                    var template = (GameObject)typeof(SocketIODebug).GetField("ButtonObject", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(debug);
                    template.AddComponent<Text>();
                    template.AddComponent<Button>();

                    Paced(() => SocketIOManager.Instance.IsConnect, 20);
                    Tap("SocketIODebug/RoomsParent/ButtonObject(Clone)#2");
                    var me = Text("SocketIODebug/RoomName").Split(':')[1];
                    Assert.Equal("AAAA/MyName:" + me, Text("SocketIODebug/RoomName"));
                    Tap("SocketIODebug/MessagesParent/ButtonObject(Clone)#3");
                    Paced(() => Text("SocketIODebug/MessageField") != "", 10);
                    Assert.Equal(me + ":Message => 3", Text("SocketIODebug/MessageField"));
                }
                finally
                {
                    node.Kill();
                    ServerFixture.PointAt(fixture.Server);
                }
            }
        }
    }
}
