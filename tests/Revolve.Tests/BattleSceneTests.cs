using System.Linq;
using Assets.Revolve.Scripts.Battle.View;
using Revolve.DataContainer;
using Revolve.Utility.MonoBehaviour;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using Xunit;

namespace Revolve.Tests
{
    /// <summary>
    /// The Battle scene as the host builds it: a quest from my page played by the CPU and the player's auto-play to its
    /// result, a typed turn end, and the debug test battle the scene builds without out-game data.
    /// </summary>
    public class BattleSceneTests : ScreenTest
    {
        public BattleSceneTests(ServerFixture fixture) : base(fixture) { }

        [Fact]
        public void QuestBattle_AutoPlayedToTheResult_FinishesTheQuestWithItsTurns()
        {
            SROptions.Current.PlayerAI = true;
            try
            {
                QuestScreenTests.PlayEvent();
                var result = Engine.Find("ResultController");
                Run(() => result.activeSelf && SingletonMonoBehaviour<GameEngine>.Instance.GameResult != GameEngine.GameResultEnum.None, 240);
                var won = SingletonMonoBehaviour<GameEngine>.Instance.GameResult == GameEngine.GameResultEnum.Win;
                var turns = Core.Utility.Singleton<Core.Data.Manager>.Instance.GetValue("Game/TurnCount").ValueToInteger();
                // The result takes the tap once its effects have played.
                Run(() => { Engine.Tap("ResultController/uiButton"); return ResultDataContainer.Instance != null; }, 30);
                Assert.Equal(turns, ResultDataContainer.Instance.BattleTurn);
                Assert.Equal(BattleDataContainer.BattleModeEnum.Single, ResultDataContainer.Instance.BattleMode);
                if (won) Run(() => SceneManager.GetActiveScene().name == "Mypage" && Window() == "ResultWindow", 60);
                else Run(() => Dialog() != null && TransitionSystemDialog() == "GameContinueDialog(Clone)", 30);
            }
            finally
            {
                SROptions.Current.PlayerAI = false;
            }
        }

        [Fact]
        public void TypedMoves_DiscardSummonWithChargeEndTheTurnAndAttackTheOpponent()
        {
            const string hand = "ObjectController/_mineHandsController/_elements/_cardUiHandPrefab(Clone)";
            QuestScreenTests.PlayEvent();
            // The first turn is either side's (the server draws it).
            Run(() => UIController.Instance != null && UIController.Instance.TurnEndState, 60);
            var first = Turn();
            // The side that moves first is PlayerOne: the player's data is under its own side's name.
            var me = GameEngine.Instance.ControllerName.ToString();
            var op = GameEngine.Instance.GetControllerType("Op").ToString();
            // Each side leads with its own deck's leader (the event's enemy deck with card_0006).
            Assert.Equal(OutGameDataContainer.Instance.GetCurrentDeck().GetLeaderCard().ModelData.CardId, Leader(me));
            Assert.Equal("card_0006", Leader(op));
            var grave = Count(me + "/Grave");
            // A tap on a hand card the player can play, then (once the card waits for its place) on where it goes.
            Engine.Tap(hand + "#" + Playable(c => c.CheckMaterial()));
            Frames(30);
            Engine.Tap("ObjectController/_mineMaterialCardController");
            Run(() => Count(me + "/Grave") == grave + 1, 30);
            // Once the material is in the pile, a card of level 1 can be summoned with its charge.
            var card = Playable(c => c.CheckAnima() && c.Card.GetValue("Level").ValueToInteger() == 1);
            Engine.Tap(hand + "#" + card);
            Frames(30);
            Engine.Tap("ObjectController/MineAnima0");
            Run(() => Count(me + "/Anima") == 1 && Count(me + "/Grave") == grave && UIController.Instance.TurnEndState, 30);

            Engine.Tap("UIController/turnEndButton");
            Run(() => Turn() == first + 2 && UIController.Instance.TurnEndState, 120);
            var life = Life(op);
            var attacker = Engine.Find("ObjectController/MineAnima0").GetComponent<AnimaObjectController>();
            var power = attacker.Power;
            Engine.Tap("ObjectController/MineAnima0");
            Run(() => attacker.AttackFlag, 10);
            Engine.Tap("ObjectController/OpAnima3");
            Run(() => Life(op) == life - power, 30);
        }

        [Fact]
        public void TypedMoves_AGimmickSet_AndATargetAskedAnsweredByTappingAnOpposingAnimaAndConfirming()
        {
            // The player's deck: a gimmick, material, then card_0006 (its coming takes 500 power from an opposing anima its
            // owner picks); the CPU's: a level 1 anima, then level 2.
            QuestScreenTests.PlayEvent();
            var first = Deal(new[] { "card_0002", "card_0003", "card_0003", "card_0003", "card_0006" }.Concat(Enumerable.Repeat("card_0003", 15)),
                new[] { "card_0004" }.Concat(Enumerable.Repeat("card_0003", 19)));
            const string hand = "ObjectController/_mineHandsController/_elements/_cardUiHandPrefab(Clone)#";
            var me = BattleDataContainer.Instance.Controller.ToString();
            var turn = first ? 1 : 2;
            for (var material = 1; material <= 3; material++, turn += 2)
            {
                Run(() => Turn() == turn && UIController.Instance.TurnEndState, 120);
                if (material == 1)
                {
                    // The first card is set on the field as a gimmick.
                    Engine.Tap(hand + Playable(c => c.CheckGimmick() && c.Card.GetValue("Id").ValueToString() == "card_0002"));
                    Frames(30);
                    Engine.Tap("ObjectController/MineGimmick0");
                    Run(() => Count(me + "/Gimmick") == 1 && UIController.Instance.TurnEndState, 30);
                }
                Engine.Tap(hand + Playable(c => c.CheckMaterial() && c.Card.GetValue("Id").ValueToString() == "card_0003"));
                Frames(30);
                Engine.Tap("ObjectController/_mineMaterialCardController");
                Run(() => Count(me + "/Grave") == material, 30);
                Engine.Tap("UIController/turnEndButton");
            }
            Run(() => Turn() == turn && UIController.Instance.TurnEndState, 120);
            var target = Enumerable.Range(0, 3).Select(i => Engine.Find("ObjectController/OpAnima" + i).GetComponent<AnimaObjectController>()).First(x => x.IsSummon);
            var card = target.Card.Card;
            var power = card.GetValue("Power").ValueToInteger();
            Engine.Tap(hand + Playable(c => c.CheckAnima() && c.Card.GetValue("Id").ValueToString() == "card_0006"));
            Frames(30);
            Engine.Tap("ObjectController/MineAnima0");
            Run(() => UIController.Instance.IsSelectActive, 30);
            Engine.Tap("ObjectController/" + target.name);
            Run(() => Engine.Tap("UIController/SystemCanvasRoot/battlePopWindowPrefab(Clone)/okButton"), 10);
            Run(() => card.GetValue("Power").ValueToInteger() == power - 500 && UIController.Instance.TurnEndState, 30);
        }

        [Fact]
        public void TheCpu_DiscardsItsHighestLevel_SummonsWhatItCanPayFor_SetsAGimmick_AndAttacksDirectly()
        {
            // The CPU's hand: card_0008 (level 5) and card_0004 (level 1, two attacks, draws a card when it comes); the
            // card it draws, card_0002, has a gimmick. The player plays nothing.
            QuestScreenTests.PlayEvent();
            var first = Deal(Enumerable.Repeat("card_0003", 20), new[] { "card_0008", "card_0004", "card_0002" }.Concat(Enumerable.Repeat("card_0003", 17)));
            if (first)
            {
                Run(() => Turn() == 1 && UIController.Instance.TurnEndState, 120);
                Engine.Tap("UIController/turnEndButton");
            }
            Run(() => Turn() == (first ? 3 : 2) && UIController.Instance.TurnEndState, 120);
            var cpu = GameEngine.Instance.GetControllerType("Op").ToString();
            // card_0008 went to the material pile and paid card_0004's charge back into the library.
            Assert.Equal(0, Count(cpu + "/Grave"));
            Assert.Equal(new[] { "card_0004" }, Ids(cpu + "/Anima"));
            Assert.Equal(new[] { "card_0002" }, Ids(cpu + "/Gimmick"));
            Assert.Equal(0, Count(cpu + "/Hand"));
            // Its anima attacks twice, straight at the player (who has no anima), unless it had the battle's first turn.
            Assert.Equal(first ? 20000 - 2 * 900 : 20000, Life(GameEngine.Instance.ControllerName.ToString()));
        }

        [Fact]
        public void GiveUpFromTheMenu_IsALossWithoutTheContinue()
        {
            QuestScreenTests.PlayEvent();
            Run(() => UIController.Instance != null && UIController.Instance.TurnEndState, 60);
            Engine.Tap("MenuButton");
            Engine.Tap("MenuController/givupButton");
            Run(() => Engine.Tap("UIController/SystemCanvasRoot/battlePopWindowPrefab(Clone)/okButton"), 10);
            Run(() => GameEngine.Instance.GameResult == GameEngine.GameResultEnum.Lose, 60);
            Assert.Equal(GameEngine.ButtleEndTypeEnum.Giveup, GameEngine.Instance.ButtleEndType);
            Run(() => { Engine.Tap("ResultController/uiButton"); return SceneManager.GetActiveScene().name == "Mypage"; }, 30);
        }

        [Fact]
        public void AnEmotePickedInThePalette_ShowsOnThePlayersSide()
        {
            QuestScreenTests.PlayEvent();
            Run(() => UIController.Instance != null && UIController.Instance.TurnEndState, 60);
            // The emote button opens the palette; a pick closes it, and its close animation sends the emote.
            Engine.Tap("EmotionButton");
            Engine.Tap("EmotionPaletController/ButtonRoot/baseGameObject(Clone)#2");
            Run(() => Engine.Find("MineEmotion").activeSelf, 5);
            Assert.False(Engine.Find("OpEmotion").activeSelf);
        }

        [Fact]
        public void TurnEndCheck_SetInTheBattleOptions_AsksBeforeEndingATurnThePlayerCouldStillAct()
        {
            QuestScreenTests.PlayEvent();
            Run(() => UIController.Instance != null && UIController.Instance.TurnEndState, 60);
            Engine.Tap("MenuButton");
            Engine.Tap("MenuController/Settings");
            Engine.Tap("battleConfigPrefab(Clone)/turnEndCheckToggle");
            Assert.True(Revolve.Utility.PlayerPrefsManager.BattleTurnEndCheck);

            var turn = Turn();
            Engine.Tap("UIController/turnEndButton");
            const string popup = "UIController/SystemCanvasRoot/battlePopWindowPrefab(Clone)/";
            Run(() => Engine.Find(popup + "okButton") != null, 10);
            Frames(60);
            Assert.Equal(turn, Turn());
            Engine.Tap(popup + "okButton");
            Run(() => Turn() == turn + 1, 30);
        }

        [Fact]
        public void ALossByLife_OffersTheContinue_WhichReloadsTheBattleWithTheEnemysLifeKept()
        {
            // The player only ends its turns; the CPU's attacks end the battle.
            QuestScreenTests.PlayEvent();
            Run(() =>
            {
                if (UIController.Instance != null && UIController.Instance.TurnEndState) Engine.Tap("UIController/turnEndButton");
                return GameEngine.Instance != null && GameEngine.Instance.GameResult == GameEngine.GameResultEnum.Lose;
            }, 240);
            Assert.Equal(GameEngine.ButtleEndTypeEnum.LifeBeat, GameEngine.Instance.ButtleEndType);
            var enemy = Life(GameEngine.Instance.GetControllerType("Op").ToString());

            Run(() => { Engine.Tap("ResultController/uiButton"); return TransitionSystemDialog() == "GameContinueDialog(Clone)"; }, 30);
            Engine.Tap("RootCanvas/GameContinueDialog(Clone)/PositiveButton");
            Run(() => BattleDataContainer.Instance.ContinueCount == 1 && SceneManager.GetActiveScene().name == "Battle"
                && UIController.Instance != null && UIController.Instance.IsSetup, 60);
            Assert.Equal(enemy, Life(GameEngine.Instance.GetControllerType("Op").ToString()));
        }

        [Fact]
        public void WithoutOutGameData_TheSceneBuildsItsTestBattle()
        {
            Engine.LoadScene("Battle");
            Run(() => UIController.Instance != null && UIController.Instance.IsSetup, 60);
            var battle = BattleDataContainer.Instance;
            Assert.Equal(BattleDataContainer.BattleModeEnum.Single, battle.BattleMode);
            Assert.Equal(GameEngine.ControllerType.PlayerOne, battle.Controller);
            Run(() => Turn() == 1 && UIController.Instance.TurnEndState, 60);
        }

        static int Turn()
        {
            var manager = Core.Utility.Singleton<Core.Data.Manager>.Instance;
            var turn = manager == null ? null : manager.GetValue("Game/TurnCount");
            return turn == null ? 0 : turn.ValueToInteger();
        }

        /// <summary>The index among the hand's cards of one the player can play as asked, once there is one.</summary>
        static int Playable(System.Func<UIHandCardController, bool> can)
        {
            var index = -1;
            Run(() => (index = System.Array.FindLastIndex(Engine.Find("ObjectController/_mineHandsController/_elements").GetComponentsInChildren<UIHandCardController>(), c => !c.isLock && can(c))) >= 0, 30);
            return index;
        }

        /// <summary>
        /// After a quest's start, before the battle deals: both decks in draw order (left unshuffled), both lives high
        /// enough for a few turns' attacks; true when the player moves first.
        /// </summary>
        static bool Deal(System.Collections.Generic.IEnumerable<string> mine, System.Collections.Generic.IEnumerable<string> cpu)
        {
            var data = BattleDataContainer.Instance;
            var first = data.Controller == GameEngine.ControllerType.PlayerOne;
            data.SetUserDeckCardList(Cards(first ? mine : cpu));
            data.SetEnemyDeckCardList(Cards(first ? cpu : mine));
            data.IsUserShuffle = data.IsEnemyShuffle = false;
            data.PlayerLifePoint = data.EnemyLifePoint = 20000;
            return first;
        }

        static System.Collections.Generic.List<Revolve.Models.CardModel> Cards(System.Collections.Generic.IEnumerable<string> ids)
        {
            return ids.Select(id => { var card = new Revolve.Models.CardModel(); card.Select(id); return card; }).ToList();
        }

        static string[] Ids(string path)
        {
            var zone = Core.Utility.Singleton<Core.Data.Manager>.Instance.GetObject(path);
            return zone.GetObjectKeys().Select(key => zone.GetObject(key).GetValue("Id").ValueToString()).ToArray();
        }

        static int Count(string path) { return Core.Utility.Singleton<Core.Data.Manager>.Instance.GetObject(path).ObjectCount; }

        static int Life(string player) { return Core.Utility.Singleton<Core.Data.Manager>.Instance.GetValue(player + "/Life").ValueToInteger(); }

        static string Leader(string player) { return Core.Utility.Singleton<Core.Data.Manager>.Instance.GetValue(player + "/LeaderCard").ValueToString(); }

        static string TransitionSystemDialog()
        {
            var dialog = LANLEDOR.TransitionSystem.TransitionSystem.GetDialogObject(false);
            return dialog == null ? null : dialog.name;
        }
    }
}
