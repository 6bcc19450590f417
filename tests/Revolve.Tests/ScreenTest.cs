using System;
using System.Collections.Generic;
using LANLEDOR.TransitionSystem;
using Revolve.ApiResponseData;
using Revolve.DataContainer;
using Revolve.Models;
using Revolve.Utility;
using Revolve.Utility.Resource;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using Xunit;

namespace Revolve.Tests
{
    /// <summary>
    /// The out-game screen tests' start: a new account past the tutorial, logged in from the title as the host does it,
    /// on my page with the navi; and the taps and looks at windows and dialogs the tests make.
    /// </summary>
    [Collection("server")]
    public abstract class ScreenTest : IDisposable
    {
        protected readonly ServerFixture fixture;
        protected readonly SessionModel session;
        protected readonly string api;

        protected ScreenTest(ServerFixture fixture)
        {
            this.fixture = fixture;
            Engine.Reset();
            ServerFixture.PointAt(fixture.Server);
            PlayerPrefs.DeleteAll();
            Engine.BuildScenes = Enum.GetNames(typeof(SceneNameEnum));
            Engine.SceneBuilder = Scenes.Build;

            var init = DataLayerTests.Bootstrap("1.0.0");
            api = init.urlApi;
            var created = DataLayerTests.Decode<AccountCreateResponse>(DataLayerTests.Send(api + "account/create",
                new Dictionary<string, string> { { "device", "android" }, { "name", "Player" }, { "uuid", DeviceIDManager.GetDeviceID() } }));
            session = created.Session.ToModel<SessionModel, Revolve.ModelData.SessionModelData>();
            DataLayerTests.Send(api + "account/tutorial_state?tutorial_state=3", null, session.GetHeaderData());
            PlayerPrefsManager.SetLoginId(created.Session.LoginId);
            PlayerPrefsManager.SetPassCode(created.PassCode);
            PlayerPrefsManager.FirstMypageTransition = 1;
            Engine.Reset();
            ServerFixture.PointAt(fixture.Server);

            StartChainTests.ToTitle();
            Run(() => InitializeDataContainer.Instance.isInit);
            Tap("MainTransition/TitleTopWindow/TapArea");
            Run(() => SceneManager.GetActiveScene().name == "Mypage" && Window() == "MypageTopWindow" && Window("GlobalNaviTransition") == "GlobalNaviWindow", 60);
        }

        // The next test starts clean: no stored master version, no image loads cut off by this test's end.
        public void Dispose()
        {
            Engine.Reset();
            PlayerPrefs.DeleteAll();
            AssetBundleHelper.LoadingBundles.Clear();
            AssetBundleHelper.LoadingBundleFolders.Clear();
        }

        protected static void Run(Func<bool> condition, int seconds = 20)
        {
            DataLayerTests.Run(condition, seconds);
        }

        /// <summary>The open window of a transition system.</summary>
        protected static string Window(string system = "MainTransition")
        {
            var transition = TransitionSystem.getInstance(system);
            return transition == null || transition.getCurrentWindow() == null ? null : transition.getCurrentWindow().name;
        }

        /// <summary>The open dialog's message, or null.</summary>
        protected static string Dialog(bool system = false)
        {
            var dialog = TransitionSystem.GetDialogObject(system);
            if (dialog == null) return null;
            var message = dialog.transform.Find("Message");
            return message == null ? "" : message.GetComponent<UnityEngine.UI.Text>().text;
        }

        /// <summary>The text of the Text at path, or null while nothing is there.</summary>
        protected static string Text(string path)
        {
            var go = Engine.Find(path);
            return go == null ? null : go.GetComponent<UnityEngine.UI.Text>().text;
        }

        /// <summary>Frames passing at the tests' pace (as Run steps them), so that replies from the server can come in.</summary>
        protected static void Frames(int count)
        {
            Run(() => count-- <= 0);
        }

        /// <summary>No window transition is running.</summary>
        protected static bool Idle()
        {
            return !TransitionSystem.getInstance("MainTransition").getLockState();
        }

        protected static void Tap(string path)
        {
            Assert.True(Engine.Tap(path), "tap " + path);
        }

        /// <summary>A footer button of the navi once no transition runs, then the frames until its window is open and still.</summary>
        protected static void Navi(string section, string window)
        {
            Run(Idle);
            Tap("GlobalNaviTransition/GlobalNaviWindow/Footer/" + section + "/Button");
            Run(() => Window() == window && Idle());
        }
    }
}
