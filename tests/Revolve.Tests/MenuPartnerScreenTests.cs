using System.Linq;
using LANLEDOR.TransitionSystem;
using Revolve.ApiResponseData;
using Revolve.DataContainer;
using Revolve.Utility;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

namespace Revolve.Tests
{
    /// <summary>
    /// The menu (user info and history, rename, title change, options, the html pages, back to title) and the partner
    /// screens (goods and medal exchange, partner and costume change, the scenario list), tapped from my page against
    /// the server stand-in. A new account has two partners, 4 medals for the first, her second costume and two titles.
    /// </summary>
    public class MenuPartnerScreenTests : ScreenTest
    {
        const string Goods = "MainTransition/PartnerGoodsWindow/";
        const string Content = "MainTransition/UserOptionWindow/Scroll/Content/";

        public MenuPartnerScreenTests(ServerFixture fixture) : base(fixture) { }

        class Reply
        {
            /// <summary>
            /// Only the success flag of the reply is read.
            /// </summary>
            public bool success;
        }

        /// <summary>A tap once the last transition is over, then the frames until the window is open.</summary>
        static void Open(string path, string window)
        {
            // Waiting for the last transition to end before tapping keeps the tap from landing
            // while the window is still changing.
            Run(Idle);
            Tap(path);
            Run(() => Window() == window && Idle());
        }

        static void Back(string window, string to)
        {
            Open("MainTransition/" + window + "/Header/WindowHeader(Clone)/LeftButton", to);
        }

        /// <summary>The player's state on the server (main/main, with the session of the login).</summary>
        static UserProfileResponse Profile()
        {
            var container = OutGameDataContainer.Instance;
            return DataLayerTests.Decode<UserProfileResponse>(DataLayerTests.Send(
                InitializeDataContainer.Instance.urlApi + "main/main", null, container.SessionModel.GetHeaderData()));
        }

        static void OpenPartnerGoods()
        {
            Open("MainTransition/MypageTopWindow/Buttons/PartnerBadge", "PartnerGoodsWindow");
        }

        [Fact]
        public void Menu_UserInfo_Rename_TitleChange_Pages_BackToTitle()
        {
            Navi("Menu", "MenuWindow");
            Open("MainTransition/MenuWindow/UserInfo", "UserOptionWindow");
            // Rows are keyed by their title text. ToDictionary throws if two rows share a title.
            var rows = Engine.Find(Content.TrimEnd('/')).GetComponentsInChildren<UserHistoryData>()
                .ToDictionary(x => x.transform.Find("Title").GetComponent<Text>().text, x => x.transform.Find("Value").GetComponent<Text>().text);
            // This is a new account's first day, at the starting rank.
            Assert.Equal("1", rows["通算ログイン日数"]);
            Assert.Equal("ブロンズ", rows["ランクマッチ現在ランク"]);

            Tap(Content + "UserName/Edit");
            Engine.Type("RootCanvas/InputFieldDialog(Clone)/InputField", "ノア");
            Tap("RootCanvas/InputFieldDialog(Clone)/PositiveButton");
            Run(() => Text(Content + "UserName/Name") == "ノア");
            Assert.Equal("ノア", Profile().user.Name);

            Open(Content + "TitleRow/Change", "UserTitleChangeWindow");
            // A title tile takes the tap as pointer down and up (no click).
            Engine.Tap("MainTransition/UserTitleChangeWindow/Scroll/Content/UserTitleButton(Clone)#3");
            // The title is checked only after going back, on the user window and on the server.
            Back("UserTitleChangeWindow", "UserOptionWindow");
            Assert.Equal("新人", Text("MainTransition/UserOptionWindow/UserTitle"));
            Assert.Equal("title_004", Profile().user.TitleId);

            Back("UserOptionWindow", "MenuWindow");
            Open("MainTransition/MenuWindow/Other", "MenuOtherWindow");
            Tap("MainTransition/MenuOtherWindow/UserPolicy");
            Assert.Equal("利用規約", Text("RootCanvas/WebViewDialog(Clone)/Title"));
            var page = UnityEngine.Object.FindObjectOfType<UniWebView>();
            // Only the path is checked, since the host depends on the server under test.
            Assert.EndsWith("/resource/html/contract.html", page.url);
            Tap("RootCanvas/WebViewDialog(Clone)/PositiveButton");
            Run(() => Dialog() == null);

            Back("MenuOtherWindow", "MenuWindow");
            Tap("MainTransition/MenuWindow/Title");
            Assert.Equal("タイトル画面に戻りますか？", Dialog());
            Tap("RootCanvas/TwoButtonDialog(Clone)/PositiveButton");
            // Going back to the title reloads the Init scene.
            Run(() => SceneManager.GetActiveScene().name == "Init");
        }

        [Fact]
        public void Partner_Exchange_Costume_Partner_Scenario()
        {
            OpenPartnerGoods();
            // Goods 2 is exchange exch_003. The medals fall from 4 to 1, so it costs 3, and it can
            // be taken once (1/1).
            Tap(Goods + "Goods2/PartnerItem(Clone)/Exchange");
            Assert.Equal("相棒の思い出と交換しますか？", Dialog());
            Tap("RootCanvas/TwoButtonDialog(Clone)/PositiveButton");
            Run(() => Window() == "PartnerGoodsWindow" && Idle() && Text(Goods + "Status/PartnerStatus(Clone)/Medal") == "1");
            Assert.Equal("1/1", Text(Goods + "Goods2/PartnerItem(Clone)/Count"));

            Tap(Goods + "Costume");
            // The first tap selects the costume and the second one applies it.
            Tap("RootCanvas/CostumeSelectDialog(Clone)/Icons/SimpleIcon(Clone)#0");
            Tap("RootCanvas/CostumeSelectDialog(Clone)/Icons/SimpleIcon(Clone)#0");
            Run(() => OutGameDataContainer.Instance.GetUserPartner("partner_001").ModelData.CostumeId == "costume_001_002" && Window() == "PartnerGoodsWindow" && Idle());

            Tap(Goods + "Header/WindowHeader(Clone)/RightButton");
            // Icon 1 is partner_002, shown as アイリス. Changing the partner keeps the first partner's
            // medals and costume.
            Tap("RootCanvas/PartnerSelectDialog(Clone)/Icons/SimpleIcon(Clone)#1");
            Tap("RootCanvas/PartnerSelectDialog(Clone)/Return");
            Run(() => Window() == "PartnerGoodsWindow" && Idle() && Text(Goods + "Status/PartnerStatus(Clone)/Name") == "アイリス");
            var profile = Profile();
            Assert.Equal("partner_002", profile.user.PartnerId);
            var lily = profile.userPartnerList.Single(x => x.PartnerId == "partner_001");
            Assert.Equal(1, lily.Medal);
            Assert.Equal("costume_001_002", lily.CostumeId);
            Assert.Equal(1, profile.userExchangeList.Single(x => x.ExchangeId == "exch_003").Count);

            Tap(Goods + "Status/PartnerStatus(Clone)");
            // The first partner is chosen again before her scenario list is opened.
            Tap("RootCanvas/PartnerSelectDialog(Clone)/Icons/SimpleIcon(Clone)#0");
            Tap("RootCanvas/PartnerSelectDialog(Clone)/Return");
            Run(() => Window() == "PartnerGoodsWindow" && Idle() && Text(Goods + "Status/PartnerStatus(Clone)/Name") == "リリィ");
            Open(Goods + "Scenario", "PartnerScenarioWindow");
            Assert.Equal("相棒の思い出", Text("MainTransition/PartnerScenarioWindow/Scroll/Content/QuestCommonButton(Clone)/Name"));
            Tap("MainTransition/PartnerScenarioWindow/Scroll/Content/QuestCommonButton(Clone)");
            Run(() => SceneManager.GetActiveScene().name == "Adv");
            var container = OutGameDataContainer.Instance;
            // One label is queued. The next dequeue gives nothing back.
            Assert.Equal("scenario1_1_s", container.DequeueAdvLabel());
            Assert.Empty(container.DequeueAdvLabel());
            // After the scenario, the game returns to my page and reopens the scenario list.
            Assert.Equal(SceneNameEnum.Mypage, container.GetNextSceneNameEnum());
            Assert.Equal("PartnerScenarioWindow", container.GetOpenWindowName());
        }

        [Fact]
        public void SoundOptions_KeepTheVolumes_AndApplyThem()
        {
            Navi("Menu", "MenuWindow");
            Open("MainTransition/MenuWindow/Option", "MenuOptionWindow");
            Open("MainTransition/MenuOptionWindow/Sound", "SoundOptionWindow");
            // The player drags the sliders.
            Engine.Find("MainTransition/SoundOptionWindow/Bgm").GetComponent<Slider>().value = 0.25f;
            Engine.Find("MainTransition/SoundOptionWindow/Sound").GetComponent<Slider>().value = 0.5f;
            // The values are kept and applied to the audio categories at once, before Enter. Voice
            // is not touched here and is expected at 0.5.
            Assert.Equal(new[] { 0.25f, 0.5f, 0.5f }, new[] { PlayerPrefsManager.BgmVolume, PlayerPrefsManager.SeVolume, PlayerPrefsManager.VoiceVolume });
            Assert.Equal(new[] { 0.25f, 0.5f, 0.5f }, new[] { "BGM", "SE", "VOICE" }.Select(CriAtom.GetCategoryVolume));

            Open("MainTransition/SoundOptionWindow/Enter", "MenuOptionWindow");
            Open("MainTransition/MenuOptionWindow/Various", "VariousOptionWindow");
            // The battle menu sliders on the other options window read the same stored volumes.
            Assert.Equal(0.25f, Engine.Find("MainTransition/VariousOptionWindow/BattleMenu/Bgm").GetComponent<Slider>().value);
            Assert.Equal(0.5f, Engine.Find("MainTransition/VariousOptionWindow/BattleMenu/Sound").GetComponent<Slider>().value);
        }

        [Fact]
        public void Rename_RefusesAnEmptyName_AndTheServerATooLongOne()
        {
            Navi("Menu", "MenuWindow");
            Open("MainTransition/MenuWindow/UserInfo", "UserOptionWindow");
            Tap(Content + "UserName/Edit");
            Engine.Type("RootCanvas/InputFieldDialog(Clone)/InputField", "");
            Tap("RootCanvas/InputFieldDialog(Clone)/PositiveButton");
            Assert.Equal("ユーザー名が入力されていません。", Dialog(true));
            Tap("RootCanvas/SingleButtonDialog(Clone)/PositiveButton");
            // After the error, the input dialog returns asking for a new name.
            Run(() => Dialog() == "新しいユーザー名を入力してください。");

            // Over 10 letters: the server answers no success, the client says the change failed (the row deck renames share).
            Engine.Type("RootCanvas/InputFieldDialog(Clone)/InputField", "とても長すぎる名前ですね");
            Tap("RootCanvas/InputFieldDialog(Clone)/PositiveButton");
            Run(() => Dialog(true) == R_M.Msg("2_1_4_2"));
            // Both the screen and the server keep the old name.
            Assert.Equal("Player", Text(Content + "UserName/Name"));
            Assert.Equal("Player", Profile().user.Name);
        }

        [Fact]
        public void MedalExchange_RefusedWithTooFewMedals()
        {
            OpenPartnerGoods();
            // The card costs 5 medals, she has 4: the client refuses without asking the server.
            Tap(Goods + "Goods1/PartnerItem(Clone)/Exchange");
            Assert.Equal("メダルが足りません。", Dialog());
            Tap("RootCanvas/SingleButtonDialog(Clone)/PositiveButton");

            // The server refuses it as well.
            var container = OutGameDataContainer.Instance;
            // The exchange is sent straight to the server under the player's session, bypassing
            // the client's medal check.
            var reply = DataLayerTests.Decode<Reply>(DataLayerTests.Send(
                InitializeDataContainer.Instance.urlApi + "partner/medal_change?partner_id=partner_001&exchange_id=exch_001", null, container.SessionModel.GetHeaderData()));
            Assert.False(reply.success);
            var lily = Profile().userPartnerList.Single(x => x.PartnerId == "partner_001");
            // Neither refusal spent a medal, on the server or on screen.
            Assert.Equal(4, lily.Medal);
            Assert.Equal("4", Text(Goods + "Status/PartnerStatus(Clone)/Medal"));
        }
    }
}
