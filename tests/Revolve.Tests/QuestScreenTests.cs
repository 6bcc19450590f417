using System;
using System.Collections.Generic;
using System.Linq;
using LANLEDOR.TransitionSystem;
using Revolve.DataContainer;
using Revolve.ModelData;
using Revolve.Utility;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

namespace Revolve.Tests
{
    /// <summary>
    /// The solo quests (solo top, story/event/partner lists, quest info, start) and the result after a quest.
    /// </summary>
    public class QuestScreenTests : ScreenTest
    {
        const string Main = "MainTransition/";

        public QuestScreenTests(ServerFixture fixture) : base(fixture) { }

        [Fact]
        public void EventQuest_InfoDeckPreview_StartHandsOverToBattle()
        {
            QuestTop();
            Assert.False(Engine.Find(Main + "QuestSoloWindow/Ex").GetComponent<Button>().interactable);
            OpenList("Event", "QuestSoloEventWindow");
            Assert.Equal(new[] { "祭りの挑戦者", "日替わり修練" }, Rows("QuestSoloEventWindow"));
            TapFirstRow("QuestSoloEventWindow");
            Assert.Equal("アイリス", Text(Main + "MatchQuestWindow/Info/EnemyName"));
            Assert.Equal("4000", Text(Main + "MatchQuestWindow/Info/Hp"));

            Tap(Main + "MatchQuestWindow/Info/DeckPreview");
            var cards = Engine.Find("RootCanvas/DeckPreviewDialog(Clone)/Cards/Content").transform;
            Assert.Equal(20, cards.childCount);
            Tap("RootCanvas/DeckPreviewDialog(Clone)/PositiveButton");
            Assert.Null(TransitionSystem.GetDialogObject(false));

            StartQuest();
            var battle = BattleDataContainer.Instance;
            Assert.Equal(BattleDataContainer.BattleModeEnum.Single, battle.BattleMode);
            Assert.Equal(new[] { 4000, 4000 }, new[] { battle.PlayerLifePoint, battle.EnemyLifePoint });
            Assert.Equal(20, battle.LimitTurn);
            Assert.Equal("event1_1", OutGameDataContainer.Instance.CurrentPlayQuest.QuestId);
            Assert.False(OutGameDataContainer.Instance.IsCreateGlobalNavi);
        }

        [Fact]
        public void QuestCleared_ResultShowsRewardsAndReturnsToTheQuestTop()
        {
            var user = OutGameDataContainer.Instance.UserModel.ModelData;
            var stones = user.StoneFree;
            PlayEvent();
            FinishBattle(GameEngine.GameResultEnum.Win, 7);
            Run(() => SceneManager.GetActiveScene().name == "Mypage" && Window() == "ResultWindow" && TitleShown(), 30);
            Assert.Null(Window("GlobalNaviTransition"));

            const string result = Main + "ResultWindow/";
            Assert.Equal("祭りの挑戦者", Text(result + "ClearResult/QuestInfo/Name"));
            Assert.Equal("40", Text(result + "ClearResult/Exp"));
            Assert.False(Engine.Find(result + "ClearResult/FirstClear/GrayOut").activeSelf);
            user = OutGameDataContainer.Instance.UserModel.ModelData;
            Assert.Equal(stones + 30, user.StoneFree);
            Assert.Equal(40, user.Exp);
            Assert.Equal(1, OutGameDataContainer.Instance.Quests.EventQuests["event1_1"].WinCount);

            TapThrough(result, "DropResult");
            Assert.True(int.Parse(Text(result + "DropResult/Gold")) >= 100);
            TapThrough(result, "StatusResult");
            Assert.Equal("60", Text(result + "StatusResult/Rank/NextExp"));
            Tap(result + "TapArea");
            Run(() => SceneManager.GetActiveScene().name == "Mypage" && Window("GlobalNaviTransition") == "GlobalNaviWindow", 30);
            WaitQuestTop();
        }

        [Fact]
        public void StoryOnly_QueuesTheQuestsAdvScenesThenTheQuestTop()
        {
            OutGameDataContainer.Instance.Quests.StoryQuests["story1_0"] = new UserQuestModelData { QuestId = "story1_0", LoseCount = 1 };
            QuestTop();
            OpenList("Story", "QuestSoloStoryWindow");
            Tap(Main + "QuestSoloStoryWindow/Scroll/Viewport/Content/QuestCommonButton(Clone)/Adv");
            Run(() => SceneManager.GetActiveScene().name == "Adv");
            var data = OutGameDataContainer.Instance;
            Assert.Equal("story1_0_s", data.DequeueAdvLabel());
            Assert.Equal("story1_0_e", data.DequeueAdvLabel());
            Assert.Equal(SceneNameEnum.Adv, data.GetNextSceneNameEnum());
            Assert.Equal(SceneNameEnum.Mypage, data.GetNextSceneNameEnum());
            Assert.Equal("QuestSoloWindow", data.GetOpenWindowName());
        }

        [Fact]
        public void StoryList_OpensAQuestOnlyAfterAWinOfTheOneBefore()
        {
            var story = OutGameDataContainer.Instance.Quests.StoryQuests;
            QuestTop();
            OpenList("Story", "QuestSoloStoryWindow");
            Assert.Equal(new[] { "はじまりの戦い" }, Rows("QuestSoloStoryWindow"));
            Assert.True(Row("QuestSoloStoryWindow", 0).Find("New").gameObject.activeSelf);
            // The ADV of a quest never played is locked.
            Assert.False(Row("QuestSoloStoryWindow", 0).Find("Adv").GetComponent<Button>().interactable);
            Back("QuestSoloStoryWindow");

            // A loss alone opens nothing, but the quest is no longer new.
            story["story1_0"] = new UserQuestModelData { QuestId = "story1_0", LoseCount = 1 };
            OpenList("Story", "QuestSoloStoryWindow");
            Assert.Equal(new[] { "はじまりの戦い" }, Rows("QuestSoloStoryWindow"));
            Assert.False(Row("QuestSoloStoryWindow", 0).Find("New").gameObject.activeSelf);
            Back("QuestSoloStoryWindow");

            story["story1_0"].WinCount = 1;
            OpenList("Story", "QuestSoloStoryWindow");
            Assert.Equal(new[] { "森の試練", "はじまりの戦い" }, Rows("QuestSoloStoryWindow"));
            Assert.True(Row("QuestSoloStoryWindow", 0).Find("New").gameObject.activeSelf);
            Assert.True(Row("QuestSoloStoryWindow", 1).Find("Clear").gameObject.activeSelf);
        }

        [Fact]
        public void EventList_ShowsOnlyQuestsInTheirOpenHours()
        {
            // Open for an hour, then closed for 23 hours, from the start.
            Schedule("event_quest_schedule", "event1_1", DateTime.Now.AddMinutes(-30), "01:00:00", "23:00:00");
            Schedule("daily_quest_schedule", "daily1_1", DateTime.Now.AddHours(-2), "01:00:00", "23:00:00");
            QuestTop();
            OpenList("Event", "QuestSoloEventWindow");
            Assert.Equal(new[] { "祭りの挑戦者" }, Rows("QuestSoloEventWindow"));
            Back("QuestSoloEventWindow");

            // The next day's hour is open again; an ended schedule is not.
            Schedule("event_quest_schedule", "event1_1", DateTime.Now.AddDays(-3), "01:00:00", "23:00:00", DateTime.Now.AddDays(-1));
            Schedule("daily_quest_schedule", "daily1_1", DateTime.Now.AddHours(-24.5), "01:00:00", "23:00:00");
            OpenList("Event", "QuestSoloEventWindow");
            Assert.Equal(new[] { "日替わり修練" }, Rows("QuestSoloEventWindow"));
        }

        [Fact]
        public void Results_CreditTheFirstClearOnceAndShowTheRankUp_ALossGoesBackToTheQuestTop()
        {
            var data = OutGameDataContainer.Instance;
            var stones = data.UserModel.ModelData.StoneFree;
            const string result = Main + "ResultWindow/";
            for (var i = 0; i < 3; i++)
            {
                PlayEvent();
                FinishBattle(GameEngine.GameResultEnum.Win, 5);
                Run(() => SceneManager.GetActiveScene().name == "Mypage" && Window() == "ResultWindow" && TitleShown(), 30);
                // Only the first clear credits the first-clear reward; later ones show it as taken.
                Assert.Equal(i > 0, Engine.Find(result + "ClearResult/FirstClear/GrayOut").activeSelf);
                Assert.Equal(stones + 30, data.UserModel.ModelData.StoneFree);
                TapThrough(result, "DropResult");
                TapThrough(result, "StatusResult");
                if (i < 2) Assert.Equal(0, Engine.Find(result + "StatusResult/Scroll/Viewport/Content").transform.childCount);
                else
                {
                    // 120 exp: rank 2 (from 100), shown as a change of rank.
                    var bar = Engine.Find(result + "StatusResult/Scroll/Viewport/Content").transform.GetChild(0);
                    Assert.Equal(new[] { "RANK", "1", "2" }, new[] { "Title", "Prev", "Now" }.Select(x => bar.Find(x).GetComponent<Text>().text));
                    Assert.Equal(2, data.UserModel.ModelData.Rank);
                    Assert.Equal(120, data.UserModel.ModelData.Exp);
                }
                Tap(result + "TapArea");
                WaitQuestTop();
            }
            Run(() => Text("GlobalNaviTransition/GlobalNaviWindow/Header/Rank") == "2");

            // A lost battle: no result, the quest list again with the navi, the loss kept.
            PlayEvent();
            FinishBattle(GameEngine.GameResultEnum.Lose, 5);
            Run(() => SceneManager.GetActiveScene().name == "Mypage" && Window() == "QuestSoloWindow" && Window("GlobalNaviTransition") == "GlobalNaviWindow", 30);
            WaitQuestTop();
            Assert.Equal(1, data.Quests.EventQuests["event1_1"].LoseCount);
            Assert.Equal(3, data.Quests.EventQuests["event1_1"].WinCount);
        }

        [Fact]
        public void StoryQuestWithItsStory_ThenTheExQuestItOpens()
        {
            // The quest before it, won on the server (as the tutorial does) and in the data a login brings.
            var headers = OutGameDataContainer.Instance.SessionModel.GetHeaderData();
            DataLayerTests.Send(api + "quest/quest_start?quest_id=story1_0&deck_id=1&main_card_id=card_0001&partner_id=", null, headers);
            DataLayerTests.Send(api + "quest/quest_finish?quest_id=story1_0&deck_id=1&result=1&clear_turn=3", null, headers);
            OutGameDataContainer.Instance.Quests.StoryQuests["story1_0"] = new UserQuestModelData { QuestId = "story1_0", WinCount = 1 };

            QuestTop();
            OpenList("Story", "QuestSoloStoryWindow");
            TapFirstRow("QuestSoloStoryWindow");
            Tap(Main + "MatchQuestWindow/Match");
            // Its story first (the Adv scene: two pages, a tap each), then the battle.
            foreach (var page in new[] { "森の奥から、何かの気配がする。", "気をつけて。この森の主は手強いわよ。" })
            {
                Run(() => SceneManager.GetActiveScene().name == "Adv" && Text("AdvEngine/Message") == page, 30);
                Tap("AdvEngine");
            }
            Run(() => SceneManager.GetActiveScene().name == "Battle", 30);
            FinishBattle(GameEngine.GameResultEnum.Win, 6);
            Run(() => SceneManager.GetActiveScene().name == "Mypage" && Window() == "ResultWindow" && TitleShown(), 30);

            const string result = Main + "ResultWindow/";
            TapThrough(result, "DropResult");
            TapThrough(result, "StatusResult");
            TapThrough(result, "ExResult");
            Assert.False(Engine.Find(result + "TapArea").activeSelf);
            Tap(result + "ExResult/Button");
            Run(() => SceneManager.GetActiveScene().name == "Mypage" && Window("GlobalNaviTransition") == "GlobalNaviWindow", 30);
            WaitQuestTop();
            Assert.Equal("ex1_1", OutGameDataContainer.Instance.Quests.stockExQuestId);
            Tap(Main + "QuestSoloWindow/Ex");
            Run(() => Window() == "MatchQuestWindow");
            Assert.Equal("6000", Text(Main + "MatchQuestWindow/Info/Hp"));
        }

        [Fact]
        public void PartnerChoice_AnUnownedPartnerLeadsToThePartnerQuests()
        {
            // A player who has only the first partner.
            OutGameDataContainer.Instance.UserPartners.Remove("partner_002");
            QuestTop();
            OpenList("Event", "QuestSoloEventWindow");
            TapFirstRow("QuestSoloEventWindow");
            Tap(Main + "MatchQuestWindow/Partner");
            const string dialog = "RootCanvas/PartnerSelectDialog(Clone)/";
            Assert.Equal("リリィ", Text(dialog + "Name"));
            // The second partner is not the player's: picked, then picked again to confirm.
            var icon = Engine.Find(dialog + "Icons").transform.GetChild(1).gameObject;
            Click(icon);
            Assert.Equal("？？？", Text(dialog + "Name"));
            Click(icon);
            Run(() => Engine.Find("RootCanvas/TwoButtonDialog(Clone)") != null);
            Assert.Equal("パートナーが獲得できるクエストに移動しますか？", Dialog());
            Tap("RootCanvas/TwoButtonDialog(Clone)/PositiveButton");
            Run(() => Window() == "QuestSoloPartnerWindow");
            Assert.Equal(new[] { "相棒との特訓" }, Rows("QuestSoloPartnerWindow"));
            Assert.Equal("partner_001", OutGameDataContainer.Instance.UserModel.ModelData.PartnerId);
        }

        [Fact]
        public void ACardUnderMaintenanceInTheDeck_RefusesTheStart()
        {
            var cards = SQLiteTool.Utility.GetDictionary("select * from card_master")
                .Select(row => row.ToDictionary(x => x.Key, x => x.Key == "maintenance" && (string)row["card_id"] == "card_0007" ? "1" : Convert.ToString(x.Value)))
                .ToList();
            SQLiteTool.Utility.Insert("card_master", cards);
            QuestTop();
            OpenList("Event", "QuestSoloEventWindow");
            TapFirstRow("QuestSoloEventWindow");
            Tap(Main + "MatchQuestWindow/Match");
            Assert.Equal("メンテナンス中のカードがデッキに入っています。", Dialog(true));
            for (var i = 0; i < 30; i++) Engine.Step();
            Assert.Equal("Mypage", SceneManager.GetActiveScene().name);
            Assert.Null(OutGameDataContainer.Instance.CurrentPlayQuest);
        }

        [Fact]
        public void SceneChange_WithATipsScreenAndNoFade_EndsAndLetsTheNextChangeStart()
        {
            FadeSceneTransition.Instance.ChangeScene(new SceneTransitionConfig { SceneName = "Mypage", waitTransitionType = TransitionWaitType.Tips, Interval = 0.1f });
            Run(() => !FadeSceneTransition.Instance.IsFading.Value);
        }

        // ---- helpers ----

        /// <summary>
        /// The quest top from the navi, until its banner has loaded and it is open (a banner load cut off by the end of
        /// a test would hold every later load of the same banner).
        /// </summary>
        static void QuestTop()
        {
            if (Window() != "QuestSoloWindow") Navi("Quest", "QuestSoloWindow");
            WaitQuestTop();
        }

        static void WaitQuestTop()
        {
            Run(() => Window() == "QuestSoloWindow" && Engine.Find(Main + "QuestSoloWindow").GetComponent<QuestSoloDataController>().IsLoadComplete, 30);
            for (var i = 0; i < 5; i++) Engine.Step();
        }

        static void OpenList(string button, string window)
        {
            Tap(Main + "QuestSoloWindow/" + button);
            Run(() => Window() == window);
            // The list's header gets its back button on the window's first frame.
            for (var i = 0; i < 5; i++) Engine.Step();
        }

        /// <summary>The list's back button, until the quest top is open again.</summary>
        static void Back(string window)
        {
            Tap(Main + window + "/Header/WindowHeader(Clone)/LeftButton");
            WaitQuestTop();
        }

        static Transform Row(string window, int index)
        {
            return Engine.Find(Main + window + "/Scroll/Viewport/Content").transform.GetChild(index);
        }

        static string[] Rows(string window)
        {
            var content = Engine.Find(Main + window + "/Scroll/Viewport/Content").transform;
            return Enumerable.Range(0, content.childCount).Select(i => content.GetChild(i).Find("Name").GetComponent<Text>().text).ToArray();
        }

        /// <summary>A tap on the list's first row (the highest sort number), until the quest info is open.</summary>
        static void TapFirstRow(string window)
        {
            Tap(Main + window + "/Scroll/Viewport/Content/QuestCommonButton(Clone)");
            Run(() => Window() == "MatchQuestWindow");
        }

        /// <summary>The start of the quest in the open quest info, until the Battle scene is loaded.</summary>
        static void StartQuest()
        {
            Tap(Main + "MatchQuestWindow/Match");
            Run(() => SceneManager.GetActiveScene().name == "Battle", 30);
        }

        /// <summary>From the quest top (or my page) through the event list to the Battle scene.</summary>
        internal static void PlayEvent()
        {
            QuestTop();
            OpenList("Event", "QuestSoloEventWindow");
            TapFirstRow("QuestSoloEventWindow");
            StartQuest();
        }

        /// <summary>
        /// The end of a battle as the Battle scene's ResultController sets it: the result container kept with the mode,
        /// end type, result and turns; the fade of the battle's load lifted; then the next queued scene (on a loss, the
        /// lose action's).
        /// </summary>
        static void FinishBattle(GameEngine.GameResultEnum result, int turn)
        {
            var container = new GameObject("ResultDataContainer").AddComponent<ResultDataContainer>();
            container.KeepDestory();
            container.BattleMode = BattleDataContainer.Instance.BattleMode;
            container.BattlEndType = GameEngine.ButtleEndTypeEnum.LifeBeat;
            container.BattleResult = result;
            container.BattleTurn = turn;
            var data = OutGameDataContainer.Instance;
            NextScene(result == GameEngine.GameResultEnum.Win ? data.GetNextSceneNameEnum() : data.GetLoseNextSceneNameEnum());
        }

        /// <summary>The end of a scene the host does not build (Battle, Adv): its load's fade lifted, then the next scene.</summary>
        static void NextScene(SceneNameEnum scene)
        {
            FadeSceneTransition.Instance.EndSceneLoading();
            Run(() => !FadeSceneTransition.Instance.IsFading.Value);
            FadeSceneTransition.Instance.FadeChangeScene(scene);
        }

        static bool TitleShown()
        {
            var title = Engine.Find(Main + "ResultWindow/Title/WindowTitle(Clone)/Text");
            return title != null && title.GetComponent<Text>().text == "リザルト";
        }

        /// <summary>Taps on the result until its step panel shows (a first tap may only skip the animation).</summary>
        static void TapThrough(string result, string step)
        {
            Run(() =>
            {
                if (Engine.Find(result + step).activeSelf) return true;
                Tap(result + "TapArea");
                for (var i = 0; i < 30; i++) Engine.Step();
                return false;
            }, 30);
            for (var i = 0; i < 120; i++) Engine.Step();
        }

        /// <summary>A click on a list item that has no path of its own (its siblings share its name).</summary>
        static void Click(GameObject item)
        {
            item.GetComponent<Button>().OnPointerClick(new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current));
            for (var i = 0; i < 5; i++) Engine.Step();
        }

        static void Schedule(string table, string questId, DateTime start, string openHour, string coolTime, DateTime? end = null)
        {
            SQLiteTool.Utility.Insert(table, new List<Dictionary<string, string>>
            {
                new Dictionary<string, string>
                {
                    { "start_at", start.ToString("yyyy-MM-dd HH:mm:ss") },
                    { "end_at", (end ?? DateTime.Now.AddYears(1)).ToString("yyyy-MM-dd HH:mm:ss") },
                    { "open_hour", openHour }, { "cool_time", coolTime }, { "quest_id", questId }, { "banner_img", questId },
                },
            });
        }
    }
}
