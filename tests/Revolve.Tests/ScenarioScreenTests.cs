using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Revolve.Scripts.Battle.View;
using Core.Command.Communication;
using Revolve.DataContainer;
using Revolve.Utility;
using UniRx;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using Xunit;

namespace Revolve.Tests
{
    /// <summary>
    /// Scenarios in the Adv scene (the queued labels played on the Utage stand-in, then the next queued scene), the
    /// tutorial from a new account (its story, its battle step by step, the state it reports), and the ADV preview.
    /// </summary>
    public class ScenarioScreenTests : ScreenTest
    {
        const string Main = "MainTransition/";

        public ScenarioScreenTests(ServerFixture fixture) : base(fixture) { }

        static string Scene() { return SceneManager.GetActiveScene().name; }

        /// <summary>Each page of the playing label as it shows, then the tap that ends it.</summary>
        static void Pages(params string[] texts)
        {
            foreach (var text in texts)
            {
                Run(() => Scene() == "Adv" && Text("AdvEngine/Message") == text, 30);
                Tap("AdvEngine");
            }
        }

        static void Open(string path, string window)
        {
            Run(Idle);
            Tap(path);
            Run(() => Window() == window && Idle());
        }

        [Fact]
        public void MypageAdvButton_TheAdvSceneWithNoLabel_BackToMypage()
        {
            Tap(Main + "MypageTopWindow/MultiButtons/Story");
            Run(() => Scene() == "Adv");
            Run(() => Scene() == "Mypage" && Window() == "MypageTopWindow", 30);
        }

        [Fact]
        public void PartnerScenario_PlaysItsPages_ThenTheScenarioList()
        {
            Open(Main + "MypageTopWindow/Buttons/PartnerBadge", "PartnerGoodsWindow");
            Tap(Main + "PartnerGoodsWindow/Goods2/PartnerItem(Clone)/Exchange");
            Tap("RootCanvas/TwoButtonDialog(Clone)/PositiveButton");
            Run(() => Window() == "PartnerGoodsWindow" && Idle() && Text(Main + "PartnerGoodsWindow/Goods2/PartnerItem(Clone)/Count") == "1/1");
            Open(Main + "PartnerGoodsWindow/Scenario", "PartnerScenarioWindow");
            Tap(Main + "PartnerScenarioWindow/Scroll/Content/QuestCommonButton(Clone)");

            Pages("ねえ、マスター。少し昔の話をしてもいい？", "私がまだ見習いだったころ、初めて組んだ相棒がいたの。");
            // The page before is in the message log, with its speaker.
            Run(() => Text("AdvEngine/Message") == "……ううん、なんでもない。聞いてくれてありがとう。");
            var log = Engine.Find("MessageLog/Log").GetComponentsInChildren<MessageLogItem>();
            Assert.Equal(new[] { "リリィ" }, log.Select(x => x.characterName.text).Distinct());
            Assert.Contains(log, x => x.text.text == "ねえ、マスター。少し昔の話をしてもいい？");
            Tap("AdvEngine");
            Run(() => Scene() == "Mypage" && Window() == "PartnerScenarioWindow", 30);
        }

        [Fact]
        public void StoryOnlyQuest_StartAndEndStories_ThenTheQuestTop()
        {
            OutGameDataContainer.Instance.Quests.StoryQuests["story1_0"] = new Revolve.ModelData.UserQuestModelData { QuestId = "story1_0", LoseCount = 1 };
            Navi("Quest", "QuestSoloWindow");
            Open(Main + "QuestSoloWindow/Story", "QuestSoloStoryWindow");
            Tap(Main + "QuestSoloStoryWindow/Scroll/Viewport/Content/QuestCommonButton(Clone)/Adv");

            // The start story's telop (SendMessage commands) slides in with the chapter's title before the first page.
            Pages("風の音がする。見知らぬ草原に、きみは立っていた。");
            Assert.Equal("第一章　はじまりの戦い", Text("MessageWindowTelop/messageText"));
            Pages("やっと目を覚ましたのね。ここはカードの力がすべての世界よ。", "さっそくだけど、あそこの剣士と勝負してもらうわ。戦い方は私が教えるから。");
            Pages("やるじゃない！初めてとは思えないわ。", "これからよろしくね、マスター。");
            Run(() => Scene() == "Mypage" && Window() == "QuestSoloWindow", 30);
        }

        [Fact]
        public void QuestWithStories_TheStartStory_ThenTheBattle_TheEndStoryQueued()
        {
            Navi("Quest", "QuestSoloWindow");
            Open(Main + "QuestSoloWindow/Story", "QuestSoloStoryWindow");
            Tap(Main + "QuestSoloStoryWindow/Scroll/Viewport/Content/QuestCommonButton(Clone)");
            Run(() => Window() == "MatchQuestWindow" && Idle());
            Tap(Main + "MatchQuestWindow/Match");

            Pages("風の音がする。見知らぬ草原に、きみは立っていた。", "やっと目を覚ましたのね。ここはカードの力がすべての世界よ。", "さっそくだけど、あそこの剣士と勝負してもらうわ。戦い方は私が教えるから。");
            Run(() => Scene() == "Battle", 30);
            Assert.Equal("story1_0_e", OutGameDataContainer.Instance.CheckNextAdvLabel());
            Assert.Equal(SceneNameEnum.Mypage, OutGameDataContainer.Instance.CheckNextSceneNameEnum());
        }

        [Fact]
        public void NewAccount_TutorialStoryThenItsBattleStepsByTaps_ResultAtState3_NextLoginAt200()
        {
            // The account as a new one starts (tutorial state 0), logged in again on a fresh start of the app.
            DataLayerTests.Send(api + "account/tutorial_state?tutorial_state=0", null, OutGameDataContainer.Instance.SessionModel.GetHeaderData());
            Engine.Reset();
            ServerFixture.PointAt(fixture.Server);
            StartChainTests.ToTitle();
            Run(() => InitializeDataContainer.Instance.isInit);
            Tap(Main + "TitleTopWindow/TapArea");

            Pages("風の音がする。見知らぬ草原に、きみは立っていた。");
            Assert.Equal(0, PlayerPrefsManager.TutorialState);
            Assert.Equal("story1_0", OutGameDataContainer.Instance.CurrentPlayQuest.QuestId);
            Assert.Equal(BattleDataContainer.BattleModeEnum.Tutorial, BattleDataContainer.Instance.BattleMode);
            Pages("やっと目を覚ましたのね。ここはカードの力がすべての世界よ。", "さっそくだけど、あそこの剣士と勝負してもらうわ。戦い方は私が教えるから。");
            Run(() => Scene() == "Battle" && BattleTutorial.Instance != null, 30);
            // The script's last command (its waits' Repeat aside): a step's overlay answers only its own command.
            var command = "";
            BattleTutorial.Instance.ProcessAsObservable.Where(x => x.Key != "Repeat").Subscribe(x => command = x.Key);
            Action<string, string> step = (name, path) =>
            {
                // The step's overlay (or zone) shown once the battle waits for the player (the last move has been played
                // out), then tapped until the step has taken the tap (the help fades in first).
                Run(() => command == name && Engine.Find(path) != null && Engine.Find(path).activeInHierarchy && UIController.Instance.TurnEndState, 60);
                Run(() => { Engine.Tap(path); Frames(30); return command != name; }, 60);
            };

            step("Help", "TutorialUIShowHelp/NextButton");
            step("HandSelect", "TutorialUIHandSelect/SelectHand/_cardUiHandPrefab(Clone)");
            step("SelectFieldZone", "ObjectController/_mineMaterialCardController");
            step("HandSelect", "TutorialUIHandSelect/SelectHand/_cardUiHandPrefab(Clone)");
            step("SelectFieldZone", "ObjectController/MineAnima0");
            step("Help", "TutorialUIShowHelp/NextButton");
            step("TurnEndState", "TutorialUITurnEndButton/turnEndButton");
            // The opponent's scripted turn, then the last help; auto-play plays the rest to the result.
            step("Help", "TutorialUIShowHelp/NextButton");
            SROptions.Current.PlayerAI = true;
            try
            {
                Run(() => { Engine.Tap("ResultController/uiButton"); return Scene() == "Mypage"; }, 300);
            }
            finally { SROptions.Current.PlayerAI = false; }
            // The result (open once its replies are in) reported the tutorial's battle over (state 3); the next login
            // reports it done (200), then my page.
            Run(() => Window() == "ResultWindow" && Idle(), 60);
            Assert.Equal(3, PlayerPrefsManager.TutorialState);
            Engine.Reset();
            ServerFixture.PointAt(fixture.Server);
            StartChainTests.ToTitle();
            Run(() => InitializeDataContainer.Instance.isInit);
            Tap(Main + "TitleTopWindow/TapArea");
            Run(() => Scene() == "Mypage" && Window() == "MypageTopWindow", 60);
            Assert.Equal(200, PlayerPrefsManager.TutorialState);
        }

        [Fact]
        public void AdvPreview_ALabelButtonPlaysIt_ThenThePreviewAgain()
        {
            Engine.LoadScene("AdvDebug");
            Run(() => Engine.Find("AdvDebug/Contents/AdvDebugButton(Clone)") != null);
            // The first row (test1_001) is in scenario mode: only its third button, which plays the start label.
            Assert.False(Engine.Find("AdvDebug/Contents/AdvDebugButton(Clone)/Button1").activeSelf);
            Assert.Equal("test1_001", Text("AdvDebug/Contents/AdvDebugButton(Clone)/Title"));
            Tap("AdvDebug/Contents/AdvDebugButton(Clone)/Button3");

            Pages("テストシナリオ 1 ページ目。", "テストシナリオ 2 ページ目（話者なし）。");
            Run(() => Scene() == "AdvDebug" && Engine.Find("AdvDebug/Contents/AdvDebugButton(Clone)") != null, 30);
        }
    }

    /// <summary>
    /// The tutorial script (DITutorialMap) run as BattleTutorial runs it, on its own engine and channel beside a battle:
    /// each step's command answered with Continue as the tutorial UI and TutorialAI answer it, its waits on the
    /// battle's data answered as BattleTutorial answers a Repeat.
    /// </summary>
    [Collection("server")]
    public class TutorialScriptTests : IDisposable
    {
        readonly string debugBuild = Environment.GetEnvironmentVariable("UNITY_DEBUG_BUILD");
        readonly Core.Process.Engine script = new Core.Process.Engine();
        Communicator ui;

        public TutorialScriptTests(ServerFixture fixture)
        {
            ServerFixture.PointAt(fixture.Server);
            Environment.SetEnvironmentVariable("UNITY_DEBUG_BUILD", "true");
        }

        public void Dispose()
        {
            Engine.Reset();
            Environment.SetEnvironmentVariable("UNITY_DEBUG_BUILD", debugBuild);
        }

        /// <summary>The script's next command, or null while it only waits (Repeat) on the battle.</summary>
        JSONCommunicateObject Next(int frames = 60)
        {
            for (int i = 0; i < frames; i++)
            {
                Engine.Step();
                script.Processing();
                while (ui.HasCommand)
                {
                    var jco = new JSONCommunicateObject();
                    jco.ConvertFromJson(ui.GetCommand());
                    if (jco.name == "Repeat") { Continue(); continue; }
                    return jco;
                }
            }
            return null;
        }

        void Continue()
        {
            var jco = new JSONCommunicateObject();
            jco.SetName("Continue");
            ui.Send(jco.ConvertToJson());
        }

        string Step(string name)
        {
            var jco = Next();
            Assert.NotNull(jco);
            Assert.Equal(name, jco.name);
            Continue();
            return jco.ConvertToJson();
        }

        [Fact]
        public void Script_GuidesTheFirstTurn_ThenPlaysTheOpponentsTurn()
        {
            // The tutorial quest's decks (qdeck_tutorial, qdeck_001), not shuffled.
            var battle = new BattleRun(
                new[] { "card_0001", "card_0001", "card_0001", "card_0002", "card_0002", "card_0002", "card_0003", "card_0003", "card_0003", "card_0004", "card_0004", "card_0004", "card_0005", "card_0005", "card_0005", "card_0006", "card_0006", "card_0006", "card_0007", "card_0008" },
                new[] { "card_0001", "card_0001", "card_0002", "card_0002", "card_0003", "card_0003", "card_0003", "card_0004", "card_0004", "card_0004", "card_0005", "card_0005", "card_0006", "card_0006", "card_0001", "card_0002", "card_0003", "card_0004", "card_0005", "card_0006" },
                4000, 2000);
            var loaded = false;
            script.Setup("DITutorialMap", "UI-Tutorial").Subscribe(_ => loaded = true);
            ui = Communicator.CreateLocalCommunicator();
            ui.Connect("UI-Tutorial");
            DataLayerTests.Run(() => loaded);

            Step("Entry");
            battle.RunToTurn("PlayerOne");
            Assert.Contains("\"true\"", Step("TapGuard"));
            Step("Help");
            // The player's moves as the hand and the field send them once tapped where the steps show.
            Assert.Contains("card_0001", Step("HandSelect"));
            Assert.Contains("PlayerOne/Grave", Step("SelectFieldZone"));
            battle.SendMaterial("PlayerOne", 0);
            battle.RunToTurn("PlayerOne");
            Assert.Contains("card_0001", Step("HandSelect"));
            Assert.Contains("PlayerOne/Anima/0", Step("SelectFieldZone"));
            battle.Set("PlayerOne", "Anima", 1);
            battle.RunToTurn("PlayerOne");
            Assert.NotNull(BattleRun.Data.GetObject("PlayerOne/Anima/1"));
            Step("Help");
            Step("TurnEndState");
            // The opponent's steps wait for its turn.
            Assert.Null(Next(30));
            battle.End("PlayerOne");
            battle.RunToTurn("PlayerTwo");

            // The opponent's moves as TutorialAI sends them.
            Assert.Contains("PlayerTwo/Hand/20", Step("AISendMaterial"));
            battle.SendMaterial("PlayerTwo", 20);
            battle.RunToTurn("PlayerTwo");
            Assert.Contains("PlayerTwo/Hand/21", Step("AISummon"));
            battle.Set("PlayerTwo", "Anima", 21);
            battle.RunToTurn("PlayerTwo");
            Assert.NotNull(BattleRun.Data.GetObject("PlayerTwo/Anima/21"));
            Assert.Contains("PlayerOne/Anima/1", Step("AIAttackAnima"));
            battle.Attack("PlayerTwo/Anima/21", "PlayerOne/Anima/1");
            battle.RunToTurn("PlayerTwo");
            Assert.Contains(battle.Log, x => BattleRun.IsPlay(x, "Battle"));
            Step("AITurnEnd");
            Assert.Null(Next(30));
            battle.End("PlayerTwo");
            battle.RunToTurn("PlayerOne");

            Step("Help");
            Assert.Contains("\"false\"", Step("TapGuard"));
            Assert.Null(Next(30));
        }
    }
}
