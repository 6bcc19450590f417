using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UniRx;
using BestHTTP;
using Newtonsoft.Json.Linq;
using Revolve.ApiModels;
using Revolve.ApiResponseData;
using Revolve.DataContainer;
using Revolve.ModelData;
using Revolve.Models;
using Revolve.Utility.DataFormatter;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Revolve.Tests
{
    /// <summary>The game server stand-in on a free loopback port, and the engine settings that point the client at it.</summary>
    public sealed class ServerFixture : IDisposable
    {
        public readonly GameServer.Server Server;
        /// <summary>
        /// A fresh temporary directory per fixture keeps persistent data from earlier runs out.
        /// </summary>
        public readonly string Persistent = Path.Combine(Path.GetTempPath(), "revolve-" + Guid.NewGuid().ToString("N"), "persistent");

        public ServerFixture()
        {
            Server = StartServer(GameServer.Server.FindDataDir());
            Directory.CreateDirectory(Persistent);
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Persistent);
            PointAt(Server);
        }

        public static GameServer.Server StartServer(string dataDir)
        {
            // Port 0 makes the OS choose a free loopback port. The probe is stopped so the server
            // can bind it.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return GameServer.Server.Start(port, dataDir);
        }

        public static void PointAt(GameServer.Server server)
        {
            // Maps the host init.example to this server's base URL.
            Environment.SetEnvironmentVariable("REVOLVE_HOST_MAP", "init.example=" + server.BaseUrl);
        }

        public void Dispose()
        {
            Server.Stop();
        }
    }

    /// <summary>
    /// Every test in the "server" collection shares one ServerFixture, and xUnit does not run them
    /// in parallel.
    /// </summary>
    [CollectionDefinition("server")]
    public class ServerCollection : ICollectionFixture<ServerFixture> { }

    [Collection("server")]
    public class DataLayerTests : IDisposable
    {
        readonly ServerFixture fixture;

        public DataLayerTests(ServerFixture fixture)
        {
            this.fixture = fixture;
            Engine.Reset();
            // Points back at the shared server, because a test may have pointed the client at
            // another one.
            ServerFixture.PointAt(fixture.Server);
        }

        public void Dispose()
        {
            Engine.Reset();
        }

        /// <summary>Steps frames (letting background replies arrive) until the condition holds.</summary>
        internal static void Run(Func<bool> condition, int seconds = 20)
        {
            // Every pass checks the deadline before stepping, so a condition that never holds
            // fails after the given seconds instead of hanging.
            var end = DateTime.Now.AddSeconds(seconds);
            while (!condition())
            {
                Assert.True(DateTime.Now < end, "timed out");
                Engine.Step();
                // Yields to background threads between frames.
                Thread.Sleep(1);
            }
        }

        internal static InitializeDataContainer Bootstrap(string appVersion)
        {
            // Reuses the existing container when there is one, so repeated bootstraps load into
            // the same object.
            var container = InitializeDataContainer.Instance ?? new GameObject("InitializeData").AddComponent<InitializeDataContainer>();
            var done = false;
            // Wait sets done only after LoadInitializeFile has run to its end.
            container.StartCoroutine(Wait(container.LoadInitializeFile(appVersion), () => done = true));
            Run(() => done);
            return container;
        }

        static System.Collections.IEnumerator Wait(System.Collections.IEnumerator routine, Action then)
        {
            yield return routine;
            then();
        }

        /// <summary>One BestHTTP request through BestHttpRx, as JsonApiModel sends it.</summary>
        public static HTTPResponse Send(string url, Dictionary<string, string> form = null, HTTP.Headers headers = null)
        {
            HTTPResponse response = null;
            (form == null ? BestHttpRx.GetRequest(url, headers) : BestHttpRx.PostRequest(url, form, headers)).Subscribe(x => response = x);
            Run(() => response != null);
            return response;
        }

        public static T Decode<T>(HTTPResponse response)
        {
            // The status is checked before decoding, so an error body is never decoded as T.
            Assert.Equal(200, response.StatusCode);
            return Revolve.Utility.MonoBehaviour.Singleton<Json>.Instance.StringDecode<T>(response.DataAsText);
        }

        internal static SessionModel Login(InitializeDataContainer init, string name)
        {
            var created = Decode<AccountCreateResponse>(Send(init.urlApi + "account/create",
                new Dictionary<string, string> { { "device", "android" }, { "name", name }, { "uuid", DeviceIDManager.GetDeviceID() } }));
            var login = Decode<AccountLoginResponse>(Send(init.urlApi + "account/login",
                new Dictionary<string, string> { { "login_id", created.Session.LoginId.ToString() }, { "pass_code", created.PassCode } }));
            return login.Session.ToModel<SessionModel, SessionModelData>();
        }

        [Fact]
        public void Bootstrap_ReadsIniAndVersionFile()
        {
            var init = Bootstrap("1.0.0");

            Assert.True(init.isInit);
            Assert.Equal(InitializeDataContainer.ErrorType.None, init.ErrorInfo);
            Assert.False(init.maintenanceFlag);
            Assert.Equal(fixture.Server.BaseUrl + "/api/", init.urlApi);
            Assert.Equal("1", init.versionAsset);
            Assert.EndsWith("/data/asset/Android/1", init.versionFileUrl);
        }

        [Fact]
        public void Bootstrap_ReportsMaintenanceAndOldVersion()
        {
            // A copy of the data directory is edited so that the shared server's files stay as
            // they are.
            var dir = Path.Combine(fixture.Persistent, "maintenance-data");
            foreach (var file in Directory.GetFiles(GameServer.Server.FindDataDir(), "*", SearchOption.AllDirectories))
            {
                var target = Path.Combine(dir, Path.GetRelativePath(GameServer.Server.FindDataDir(), file));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target, true);
            }
            // The "1.0.x" entry puts 1.0.3 into maintenance. 0.9.0 is below the versions listed
            // and counts as old.
            File.WriteAllText(Path.Combine(dir, "android", "ini.json"), "{ \"1.0.x\": { \"maintenance_flag\": \"1\", \"maintenance_message\": \"メンテナンス中です\" } }");
            var server = ServerFixture.StartServer(dir);
            try
            {
                ServerFixture.PointAt(server);
                var init = Bootstrap("1.0.3");
                Assert.True(init.maintenanceFlag);
                Assert.Equal("メンテナンス中です", init.maintenanceMessage);

                var old = Bootstrap("0.9.0");
                Assert.Equal(InitializeDataContainer.ErrorType.OldVersionApp, old.ErrorInfo);
                Assert.False(string.IsNullOrEmpty(old.storeURL));
            }
            finally
            {
                // Stopped even when an assert fails. The next test's constructor points back at
                // the shared server.
                server.Stop();
            }
        }

        [Fact]
        public void Account_CreateLoginTakeoverAndSessionHeaders()
        {
            var init = Bootstrap("1.0.0");
            var session = Login(init, "ミナト");

            var profile = Decode<UserProfileResponse>(Send(init.urlApi + "main/main", null, session.GetHeaderData()));
            Assert.Equal("ミナト", profile.user.Name);
            Assert.NotEmpty(profile.deckList);

            // Without the session header the server answers the client's error shape.
            var denied = Send(init.urlApi + "main/main");
            Assert.Equal(401, denied.StatusCode);
            Assert.Equal(0, Revolve.Utility.MonoBehaviour.Singleton<Json>.Instance.StringDecode<ApiExceptionModelData>(denied.DataAsText).TransitionCode);

            var issued = Decode<TransferIssueResponse>(Send(init.urlApi + "user/get_takeover_code", null, session.GetHeaderData()));
            var takeover = new Dictionary<string, string> { { "device", "android" }, { "player_id", issued.PlayerId }, { "takeover_code", issued.TransferCode }, { "uuid", "other-device" } };
            var moved = Decode<TransferUserResponse>(Send(init.urlApi + "account/takeover", takeover));
            Assert.Equal(TransferUserResponse.StateSuccess, moved.State);
            Assert.Equal(issued.PlayerId, Decode<UserProfileResponse>(Send(init.urlApi + "main/main", null, moved.Session.ToModel<SessionModel, SessionModelData>().GetHeaderData())).user.PlayerId);
            // A takeover code works only once.
            Assert.Equal(TransferUserResponse.StateAlreadyUsed, Decode<TransferUserResponse>(Send(init.urlApi + "account/takeover", takeover)).State);
            // The old session ended with the takeover.
            Assert.Equal(401, Send(init.urlApi + "main/main", null, session.GetHeaderData()).StatusCode);
        }

        [Fact]
        public void Master_InsertedIntoSqliteAndReadThroughModels()
        {
            var init = Bootstrap("1.0.0");
            var session = Login(init, "master");
            var master = Decode<MasterResponse>(Send(init.urlApi + "master/master", null, session.GetHeaderData()));
            // Every field of this dictionary type is one master table, inserted under the field's
            // name.
            foreach (var field in typeof(MasterResponse).GetFields().Where(x => x.FieldType == typeof(Dictionary<string, Dictionary<string, string>>)))
            {
                var rows = (Dictionary<string, Dictionary<string, string>>)field.GetValue(master);
                Assert.NotNull(rows);
                SQLiteTool.Utility.Insert(field.Name, rows.Values.ToList());
            }

            // Rank 3 starts at 250 total experience, so 300 experience falls in rank 3.
            Assert.Equal(250, UserRankModel.GetUserRankModel(3).ModelData.TotalExp);
            Assert.Equal(3, UserRankModel.ExpToRankModel(300).ModelData.Rank);
            Assert.Equal(10, UserRankModel.GetMaxRank());
            Assert.Equal(5, MasterMissionModel.GetAchieveModels().Count);
            Assert.Equal("ach_001", MasterMissionModel.GetAchieveModel("ach_002").GetOpenMissionId());
            Assert.Equal(100, MasterMissionModel.GetNormalModel("nm_002").ModelData.RewardAmount);
            Assert.Equal("ゴールド", MasterBattleRankModel.GetRankData(3, 1).ModelData.RankName);
            Assert.Equal("pack_001", MasterPackScheduleModel.GetCurrentPackMaster().Single().ModelData.PackId);
            Assert.Equal("rm_001", MasterRankMatchScheduleModel.GetCurrentModel().Single().ModelData.RankMatchId);
            Assert.Equal(8000, MasterDefineModel.GetIntOrDefault("MultiBattleLifePoint", 0));
            Assert.Equal(1, QuestDifficultModel.GetQuestDifficultModel(0).ModelData.PlayMode);

            // With the version it already holds, the client gets no tables again.
            var headers = session.GetHeaderData();
            // Headers are copied with the master version replaced by the one just received, which
            // makes the server send no tables.
            var again = new HTTP.Headers();
            foreach (var key in headers.Keys)
                again.Add(key, key == SessionModel.headerMasterVersionKey ? master.version : headers.Get(key));
            var unchanged = Decode<MasterResponse>(Send(init.urlApi + "master/master", null, again));
            Assert.Equal(master.version, unchanged.version);
            Assert.Null(unchanged.card_master);
        }
    }
}
