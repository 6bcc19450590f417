using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Assets;
using LANLEDOR.TransitionSystem;
using Revolve.ApiResponseData;
using Revolve.DataContainer;
using Revolve.Models;
using Revolve.Utility;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using Xunit;

namespace Revolve.Tests
{
    /// <summary>The start of the game as the host runs it: Init and the title, the first launch, the login, the title menu.</summary>
    [Collection("server")]
    public class StartChainTests : IDisposable
    {
        /// <summary>
        /// The server is shared by the "server" collection, whose tests run one at a time.
        /// </summary>
        readonly ServerFixture fixture;

        public StartChainTests(ServerFixture fixture)
        {
            this.fixture = fixture;
            Engine.Reset();
            ServerFixture.PointAt(fixture.Server);
            // Cleared prefs mean no saved login, so the title takes the first-launch path.
            PlayerPrefs.DeleteAll();
            // Scenes are loaded by name, so the build list is the names in SceneNameEnum.
            Engine.BuildScenes = Enum.GetNames(typeof(SceneNameEnum));
            Engine.SceneBuilder = Scenes.Build;
        }

        public void Dispose()
        {
            // Set by the title test; cleared so later tests do not inherit its version.
            Environment.SetEnvironmentVariable("UNITY_APP_VERSION", null);
            Engine.Reset();
        }

        static string Window()
        {
            var main = TransitionSystem.getInstance("MainTransition");
            // Null when there is no MainTransition or no window is open.
            return main == null || main.getCurrentWindow() == null ? null : main.getCurrentWindow().name;
        }

        static string Dialog(bool system = false)
        {
            var dialog = TransitionSystem.GetDialogObject(system);
            // Null when no dialog of the requested kind is open.
            return dialog == null ? null : dialog.transform.Find("Message").GetComponent<UnityEngine.UI.Text>().text;
        }

        static void Tap(string path)
        {
            // Engine.Tap returns false when nothing was tapped. The path goes into the failure
            // message.
            Assert.True(Engine.Tap(path), "tap " + path);
        }

        /// <summary>Starts the game at Init and taps through the title movie to the title window.</summary>
        internal static void ToTitle()
        {
            Engine.LoadScene("Init");
            DataLayerTests.Run(() =>
            {
                var tapArea = Engine.Find("Title/tapArea");
                // The tap area appears only partway through the title movie, so it is tapped on
                // any pump where it is active, until the title window opens.
                if (tapArea != null && tapArea.activeSelf) Engine.Tap("Title/tapArea");
                return Window() == "TitleTopWindow";
            });
        }

        [Fact]
        public void Init_SetsQualityAndDeviceId_AndLoadsTheSounds()
        {
            // The field is static and keeps its value between tests in the process, so it is set
            // directly before Init loads.
            typeof(InitScene).GetField("isFirstSetup", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
            // High-quality mode on is what the 60 fps check below expects.
            PlayerPrefs.SetInt(PlayerPrefsManager.PrefsHighQualityMode, 1);

            Engine.LoadScene("Init");
            DataLayerTests.Run(() => CRISoundPlayer.Instance.isInit);

            Assert.Equal(60, Application.targetFrameRate);
            // The device id is expected to be 24 characters long.
            Assert.Equal(24, DeviceIDManager.GetDeviceID().Length);
            Assert.NotNull(CriAtom.GetCueSheet("Title"));
            Assert.NotNull(CriAtom.GetCueSheet("SE"));
        }

        [Theory]
        [InlineData("1.0.0", false, null)]
        [InlineData("1.0.0", true, "メンテナンス中です")]
        [InlineData("2.0.0", false, "新しいバージョンの\nアプリケーションがあります。")]
        public void Title_ChecksVersionAndMaintenance(string version, bool maintenance, string message)
        {
            GameServer.Server server = null;
            if (maintenance)
            {
                // Maintenance runs on a copy of the data on its own server, so the shared server's
                // ini.json is left unchanged.
                var dir = Path.Combine(fixture.Persistent, "maintenance-title");
                foreach (var file in Directory.GetFiles(GameServer.Server.FindDataDir(), "*", SearchOption.AllDirectories))
                {
                    var target = Path.Combine(dir, Path.GetRelativePath(GameServer.Server.FindDataDir(), file));
                    Directory.CreateDirectory(Path.GetDirectoryName(target));
                    File.Copy(file, target, true);
                }
                File.WriteAllText(Path.Combine(dir, "android", "ini.json"), "{ \"1.x.x\": { \"maintenance_flag\": \"1\", \"maintenance_message\": \"メンテナンス中です\" } }");
                server = ServerFixture.StartServer(dir);
                ServerFixture.PointAt(server);
            }
            Environment.SetEnvironmentVariable("UNITY_APP_VERSION", version);
            try
            {
                ToTitle();
                DataLayerTests.Run(() => InitializeDataContainer.Instance.isInit);
                // With no message expected, the test does not wait for a dialog.
                DataLayerTests.Run(() => message == null || Dialog() != null);

                Assert.Equal(message, Dialog());
                // The title shows UNITY_APP_VERSION as it stands, including the refused 2.0.0.
                Assert.Equal(version, Engine.Find("MainTransition/TitleTopWindow/Version").GetComponent<UnityEngine.UI.Text>().text);
                if (message != null)
                {
                    // OK goes back to Init.
                    Tap("RootCanvas/SingleButtonDialog(Clone)/PositiveButton");
                    DataLayerTests.Run(() => Engine.Find("InitScene") != null && Engine.Find("MainTransition/TitleTopWindow") == null);
                }
            }
            finally
            {
                // Stopped even when an assertion fails, so no extra server keeps running.
                if (server != null) server.Stop();
            }
        }

        [Fact]
        public void FirstLaunch_RefusesAnEmptyName_ThenCreatesTheAccount()
        {
            ToTitle();
            DataLayerTests.Run(() => InitializeDataContainer.Instance.isInit);
            Tap("MainTransition/TitleTopWindow/TapArea");
            DataLayerTests.Run(() => Window() == "TitleFirstWakeUpWindow" && Dialog() != null);
            Tap("RootCanvas/UserPolicyDialog(Clone)/PositiveButton");

            // An empty name must be refused on the client with a dialog, before any account is
            // created.
            Assert.True(Engine.Type("RootCanvas/InputFieldDialog(Clone)/InputField", ""));
            Tap("RootCanvas/InputFieldDialog(Clone)/PositiveButton");
            DataLayerTests.Run(() => Dialog() == "ユーザー名が入力されていません。");
            Tap("RootCanvas/SingleButtonDialog(Clone)/PositiveButton");

            Assert.True(Engine.Type("RootCanvas/InputFieldDialog(Clone)/InputField", "Alice"));
            Tap("RootCanvas/InputFieldDialog(Clone)/PositiveButton");
            DataLayerTests.Run(() => SceneManager.GetActiveScene().name == "Login");

            Assert.True(PlayerPrefsManager.LoginId > 0);
            Assert.False(string.IsNullOrEmpty(PlayerPrefsManager.PassCode));
            Assert.Equal("Alice", PlayerPrefsManager.UserName);
        }

        [Fact]
        public void Login_LoadsMasterAndUser_AndOpensMypage()
        {
            // An account past the tutorial, so LoginLogic routes to Mypage.
            var init = DataLayerTests.Bootstrap("1.0.0");
            // The account is created over raw HTTP, so only the login runs through the UI.
            var created = DataLayerTests.Decode<AccountCreateResponse>(DataLayerTests.Send(init.urlApi + "account/create",
                new Dictionary<string, string> { { "device", "android" }, { "name", "Bob" }, { "uuid", DeviceIDManager.GetDeviceID() } }));
            var session = created.Session.ToModel<SessionModel, Revolve.ModelData.SessionModelData>();
            DataLayerTests.Send(init.urlApi + "account/tutorial_state?tutorial_state=3", null, session.GetHeaderData());
            PlayerPrefsManager.SetLoginId(created.Session.LoginId);
            PlayerPrefsManager.SetPassCode(created.PassCode);
            // Reset clears what bootstrap built. The saved login id and pass code are still read
            // by the login that follows.
            Engine.Reset();
            // Pointed at the server again after Reset, as the constructor does.
            ServerFixture.PointAt(fixture.Server);

            ToTitle();
            DataLayerTests.Run(() => InitializeDataContainer.Instance.isInit);
            Tap("MainTransition/TitleTopWindow/TapArea");
            // A longer wait, because login downloads the master and sounds before Mypage opens.
            DataLayerTests.Run(() => SceneManager.GetActiveScene().name == "Mypage" && Window() == "MypageTopWindow", 60);

            var data = OutGameDataContainer.Instance;
            Assert.Equal("Bob", data.UserModel.ModelData.Name);
            // A newly created account is expected to own 8 cards.
            Assert.Equal(8, data.UserCardList.Count);
            Assert.NotEqual("-1", PlayerPrefsManager.MasterVersion);
            Assert.NotEmpty(SQLiteTool.Utility.GetDictionary("SELECT * FROM card_master"));
            Assert.Equal(200, PlayerPrefsManager.TutorialState);
            Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "Bgm.acb")));
        }

        [Fact]
        public void TitleMenu_CacheClear_BackToInit()
        {
            // A value other than "-1", so the reset by the cache clear can be seen.
            PlayerPrefsManager.MasterVersion = "1";
            // A file in persistent data, to prove the cache clear deletes it.
            File.WriteAllText(Path.Combine(Application.persistentDataPath, "cached.bin"), "x");
            ToTitle();

            Tap("MainTransition/TitleTopWindow/Menu/CacheClearButton");
            Tap("RootCanvas/TwoButtonDialog(Clone)/PositiveButton");
            DataLayerTests.Run(() => Dialog() == "キャッシュを削除しました。\nアプリケーションを再起動します。");
            Assert.False(File.Exists(Path.Combine(Application.persistentDataPath, "cached.bin")));
            Assert.Equal("-1", PlayerPrefsManager.MasterVersion);

            Tap("RootCanvas/SingleButtonDialog(Clone)/PositiveButton");
            DataLayerTests.Run(() => Engine.Find("InitScene") != null && Engine.Find("MainTransition/TitleTopWindow") == null);
        }
    }
}
