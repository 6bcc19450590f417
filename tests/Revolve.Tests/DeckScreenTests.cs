using System.Collections.Generic;
using System.Linq;
using LANLEDOR.TransitionSystem;
using Newtonsoft.Json;
using Revolve.DataContainer;
using Revolve.ModelData;
using Revolve.Utility;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

namespace Revolve.Tests
{
    /// <summary>
    /// The decks from the card menu: the deck list and the current deck, editing with its limits and the discard dialog,
    /// renaming, the leader. The player has decks 1 (leader card_0001) and 2 (leader card_0003), both of the same 20
    /// cards, and owns one card_0005 more than they hold.
    /// </summary>
    [Collection("server")]
    public class DeckScreenTests : ScreenTest
    {
        /// <summary>
        /// Menu, edit and leader paths share one prefix each, so a window rename touches only these
        /// three lines.
        /// </summary>
        const string Menu = "MainTransition/CardDeckMenuWindow/";
        const string Edit = "MainTransition/CardDeckEditWindow/";
        const string Leader = "MainTransition/CardDeckLeaderEditWindow/";
        // Deck cards in the edit window in element order: card_0001 ×3 first, card_0008 ×2 last; the player's cards
        // likewise: card_0001 first, card_0005 sixth.
        const string DeckCard = Edit + "DeckArea/Scroll/Content/DeckAreaCard(Clone)";
        const string UserCard = Edit + "UserCards/Card/Deck/DeckUserCard";

        public DeckScreenTests(ServerFixture fixture) : base(fixture)
        {
            // Every test starts here on the deck menu. Waiting for the name as well as the window
            // means the deck list has arrived, not just the window opened.
            Navi("Card", "CardMenuWindow");
            Run(() => Idle());
            Tap("MainTransition/CardMenuWindow/Buttons/DeckMenu");
            Run(() => Window() == "CardDeckMenuWindow" && Idle() && Text(Menu + "DeckInfo/Name") == "デッキ1");
        }

        [Fact]
        public void TheChosenDeckBecomesCurrentAndMyPageShowsIt()
        {
            // Deck 1 by element: card_0005 (5, light) ×2, card_0006 and card_0008 (6, dark) ×2 each.
            Assert.Equal(new[] { "2", "4" }, new[] { Text(Menu + "DeckInfo/Light"), Text(Menu + "DeckInfo/Dark") });
            Tap(Menu + "Right");
            Run(() => Text(Menu + "DeckInfo/Name") == "デッキ2" && Idle());
            Tap(Menu + "Select");
            Run(() => Window() == "CardMenuWindow" && Idle());
            // The stored value is the deck id, 2, while deck 2 sits at index 1 of the container's
            // deck list.
            Assert.Equal(2, PlayerPrefsManager.CurrentDeckId);

            Tap("MainTransition/CardMenuWindow/Header/WindowHeader(Clone)/LeftButton");
            Run(() => Window() == "MypageTopWindow" && Idle());
            Assert.Equal("デッキ2", Text("MainTransition/MypageTopWindow/DeckName"));
        }

        [Fact]
        public void AnEditedDeckIsSaved()
        {
            OpenEdit();
            // The last deck card is one card_0008 and tile 5 is card_0005. After the swap the
            // count stays 20 - 1 + 1 = 20, with card_0005 going from 2 to 3 and card_0008 from 2
            // to 1.
            TapTwice(DeckCard + "#19");
            TapTwice(UserTile(5));
            Tap(Edit + "Enter");
            Assert.Equal("デッキを保存しますか？", Dialog());
            Tap("RootCanvas/TwoButtonDialog(Clone)/PositiveButton");
            Run(() => Window() == "CardDeckMenuWindow" && Idle());

            var saved = ServerDeck(1).CardIds.Split(',');
            Assert.Equal(20, saved.Length);
            Assert.Equal(3, saved.Count(x => x == "card_0005"));
            Assert.Equal(1, saved.Count(x => x == "card_0008"));
            // Both id lists are compared sorted, so the server and the container must hold the
            // same cards but may list them in any order.
            Assert.Equal(string.Join(",", saved.OrderBy(x => x)), string.Join(",", Container().DeckList[0].ModelData.CardIds.Split(',').OrderBy(x => x)));
        }

        [Fact]
        public void ADeckIsRenamedAfterAnEmptyNameIsRefused()
        {
            Tap(Menu + "DeckInfo/NameEdit");
            Assert.True(Engine.Type("RootCanvas/InputFieldDialog(Clone)/InputField", ""));
            Tap("RootCanvas/InputFieldDialog(Clone)/PositiveButton");
            Assert.Equal("デッキ名を入力してください。", Dialog(true));
            Tap("RootCanvas/SingleButtonDialog(Clone)/PositiveButton");
            // Two frames let the error dialog close. The input dialog then returns holding the old
            // name, not the empty text typed.
            Frames(2);
            Run(() => Engine.Find("RootCanvas/InputFieldDialog(Clone)/InputField") != null);
            Assert.Equal("デッキ1", Engine.Find("RootCanvas/InputFieldDialog(Clone)/InputField").GetComponent<InputField>().text);

            Assert.True(Engine.Type("RootCanvas/InputFieldDialog(Clone)/InputField", "速攻"));
            Tap("RootCanvas/InputFieldDialog(Clone)/PositiveButton");
            Run(() => Text(Menu + "DeckInfo/Name") == "速攻" && Idle());
            Assert.Equal("速攻", ServerDeck(1).Name);
            Assert.Equal("速攻", Container().DeckList[0].ModelData.Name);
        }

        [Fact]
        public void ADeckNameWithAnAmpersandIsSavedWhole()
        {
            Tap(Menu + "DeckInfo/NameEdit");
            Assert.True(Engine.Type("RootCanvas/InputFieldDialog(Clone)/InputField", "速攻&連撃"));
            Tap("RootCanvas/InputFieldDialog(Clone)/PositiveButton");
            Run(() => Text(Menu + "DeckInfo/Name") == "速攻&連撃" && Idle());
            // The whole name, the & and all that follows it, must reach the server.
            Assert.Equal("速攻&連撃", ServerDeck(1).Name);
        }

        [Fact]
        public void TheLeaderOfDeck2IsChanged()
        {
            Tap(Menu + "Right");
            Run(() => Text(Menu + "DeckInfo/Name") == "デッキ2" && Idle());
            Tap(Menu + "Header/WindowHeader(Clone)/RightButton");
            Run(() => Window() == "CardDeckLeaderEditWindow" && Idle());
            Assert.Equal("ロックゴーレム", Text(Leader + "Detail/Name"));

            // Leader tiles take the tap as pointer down and up. Tile 0 is card_0001, and its name
            // shows in the detail pane at once, before any save.
            Engine.Tap(Leader + "Cards/Content/LeaderEditCard(Clone)#0");
            Assert.Equal("ファイアドレイク", Text(Leader + "Detail/Name"));
            Tap(Leader + "Enter");
            Run(() => Window() == "CardDeckMenuWindow" && Idle());
            // Deck 2 is checked both on the server and at index 1 of the container.
            Assert.Equal("card_0001", ServerDeck(2).LeaderCardId);
            Assert.Equal("card_0001", Container().DeckList[1].ModelData.LeaderCardId);
        }

        [Fact]
        public void OnlyATwentyCardDeckIsSaved()
        {
            OpenEdit();
            // This adds the third owned card_0005, giving 20 + 1 = 21.
            TapTwice(UserTile(5));
            Assert.Equal("21", Text(Edit + "Count/Now"));
            Tap(Edit + "Enter");
            // The card count is checked only after the save is confirmed, so the confirmation
            // comes before each error.
            Tap("RootCanvas/TwoButtonDialog(Clone)/PositiveButton");
            Assert.Equal("デッキのカードが20枚を超えています。", Dialog(true));
            Tap("RootCanvas/SingleButtonDialog(Clone)/PositiveButton");
            Frames(2);

            // Tile 0 is card_0001. Removing two gives 21 - 2 = 19.
            TapTwice(DeckCard + "#0");
            TapTwice(DeckCard + "#0");
            Assert.Equal("19", Text(Edit + "Count/Now"));
            Tap(Edit + "Enter");
            Tap("RootCanvas/TwoButtonDialog(Clone)/PositiveButton");
            Assert.Equal("デッキのカードが20枚に足りません。", Dialog(true));
            Tap("RootCanvas/SingleButtonDialog(Clone)/PositiveButton");
            Frames(2);

            Assert.Equal("CardDeckEditWindow", Window());
            // Neither refused save reached the server: it still holds the original two card_0005.
            Assert.Equal(2, ServerDeck(1).CardIds.Split(',').Count(x => x == "card_0005"));
        }

        [Fact]
        public void ACardIsAddedUpToTheCopiesOwnedAndItsLimit()
        {
            OpenEdit();
            // card_0001: all three owned are in the deck (and 3 is its deck limit): greyed out, a tap adds none.
            Assert.True(Engine.Find(UserTile(0) + "/GrayOut").activeSelf);
            Assert.Equal("3/3", Text(UserTile(0) + "/PowerCount"));
            TapTwice(UserTile(0));
            // The greyed-out tile added nothing, so the count stays 20.
            Assert.Equal("20", Text(Edit + "Count/Now"));

            // card_0005: two of three in the deck; the third goes in, then it is greyed out too.
            Assert.Equal("2/3", Text(UserTile(5) + "/PowerCount"));
            TapTwice(UserTile(5));
            Assert.Equal("21", Text(Edit + "Count/Now"));
            Assert.Equal("3/3", Text(UserTile(5) + "/PowerCount"));
            Assert.True(Engine.Find(UserTile(5) + "/GrayOut").activeSelf);
            Engine.Tap(UserTile(5));
            Assert.Equal("21", Text(Edit + "Count/Now"));
        }

        [Fact]
        public void ADeckWithACardUnderMaintenanceIsNotSaved()
        {
            // The maintenance flag goes into the local card master. The finally block clears it
            // again so later tests in the serial "server" collection see card_0008 as usual.
            SQLiteWrapper.GetInstance.ExecuteNonQuery("UPDATE card_master SET maintenance = 1 WHERE card_id = ?", new List<object> { "card_0008" });
            try
            {
                OpenEdit();
                // Tile 19 is the last deck card, a card_0008.
                Assert.True(Engine.Find(DeckCard + "#19/Maintenance").activeSelf);
                Tap(Edit + "Enter");
                Tap("RootCanvas/TwoButtonDialog(Clone)/PositiveButton");
                Assert.Equal("メンテナンス中のカードがデッキに入っています。", Dialog(true));
                Assert.Equal("CardDeckEditWindow", Window());
            }
            finally
            {
                SQLiteWrapper.GetInstance.ExecuteNonQuery("UPDATE card_master SET maintenance = 0 WHERE card_id = ?", new List<object> { "card_0008" });
            }
        }

        [Fact]
        public void ANameTheServerRefusesLeavesTheDeckAsItWas()
        {
            Tap(Menu + "DeckInfo/NameEdit");
            Assert.True(Engine.Type("RootCanvas/InputFieldDialog(Clone)/InputField", "とても長いデッキの名前です"));
            Tap("RootCanvas/InputFieldDialog(Clone)/PositiveButton");
            // The server refuses this name, which is known only once its error dialog is up and
            // the screen is idle.
            Run(() => Dialog(true) != null && Idle());
            Assert.Equal("デッキ名を変更できませんでした。", Dialog(true));
            Tap("RootCanvas/SingleButtonDialog(Clone)/PositiveButton");
            Frames(2);
            // After the error the input dialog opens again, as it does for an empty name.
            Run(() => Engine.Find("RootCanvas/InputFieldDialog(Clone)") != null);

            // Both the screen and the server keep the old name.
            Assert.Equal("デッキ1", Text(Menu + "DeckInfo/Name"));
            Assert.Equal("デッキ1", ServerDeck(1).Name);
        }

        [Fact]
        public void BackFromAChangedDeckAsksBeforeDiscarding()
        {
            // Unchanged: back closes at once.
            OpenEdit();
            Tap(Edit + "Header/WindowHeader(Clone)/LeftButton");
            Run(() => Window() == "CardDeckMenuWindow" && Idle());
            Assert.Null(Dialog(true));

            // Changed: the dialog; cancel stays, and the next back asks again; OK leaves the deck as it was.
            OpenEdit();
            // Removing one card_0001 is enough to count as a change: 20 - 1 = 19.
            TapTwice(DeckCard + "#0");
            Tap(Edit + "Header/WindowHeader(Clone)/LeftButton");
            Frames(2);
            Assert.Equal("デッキの変更を破棄しますか？", Dialog(true));
            Tap("RootCanvas/TwoButtonDialog(Clone)/NegativeButton");
            Run(() => Idle());
            Assert.Equal("CardDeckEditWindow", Window());

            Tap(Edit + "Header/WindowHeader(Clone)/LeftButton");
            Frames(2);
            Assert.Equal("デッキの変更を破棄しますか？", Dialog(true));
            Tap("RootCanvas/TwoButtonDialog(Clone)/PositiveButton");
            Run(() => Window() == "CardDeckMenuWindow" && Idle());
            // Discarding restores the deck in the container, and nothing was sent to the server.
            Assert.Equal(20, Container().DeckList[0].ModelData.CardIds.Split(',').Length);
            Assert.Equal(20, ServerDeck(1).CardIds.Split(',').Length);
        }

        // ---- helpers ----

        static void OpenEdit()
        {
            Tap(Menu + "Edit");
            Run(() => Window() == "CardDeckEditWindow" && Idle());
            // The player's cards come into their tiles one at a time.
            Run(() => Engine.Find(UserTile(7)) != null && Engine.Find(UserTile(7)).GetComponent<DeckUserCard>().UserCard != null);
        }

        static string UserTile(int index)
        {
            // Tiles share one name; "#" and the index pick one. Tile 0 is card_0001 and tile 5 is
            // card_0005.
            return UserCard + "#" + index;
        }

        /// <summary>A card tile takes a tap (pointer down and up) but no click; twice selects, then adds or removes.</summary>
        static void TapTwice(string path)
        {
            Assert.NotNull(Engine.Find(path));
            Engine.Tap(path);
            Engine.Tap(path);
        }

        static OutGameDataContainer Container()
        {
            return OutGameDataContainer.Instance;
        }

        DeckModelData ServerDeck(int id)
        {
            var headers = Container().SessionModel.GetHeaderData();
            // The deck is read back from the server under the container's session, so the checks
            // see what was saved, not what the screen holds. Single throws if the id is missing or
            // repeated.
            return DataLayerTests.Decode<DeckListReply>(DataLayerTests.Send(api + "deck/list", null, headers)).Decks.Single(x => x.DeckId == id);
        }

        class DeckListReply
        {
            [JsonProperty("decks")] public List<DeckModelData> Decks;
        }
    }
}
