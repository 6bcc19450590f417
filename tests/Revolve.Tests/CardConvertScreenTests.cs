using System;
using System.Linq;
using LANLEDOR.TransitionSystem;
using Revolve.ApiResponseData;
using Revolve.DataContainer;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

namespace Revolve.Tests
{
    /// <summary>
    /// The card menu's craft, cards-to-craft-points, sell and evolve windows, tapped as the player taps them, against the
    /// server stand-in. The new player owns spare copies (beyond what the decks hold) of card_0002 (a common) and card_0005
    /// (a rare), and the materials of recipe 2 (card_0002 ×2, card_0006, item_002 ×3, 2000 gold) but not of recipe 1.
    /// </summary>
    public class CardConvertScreenTests : ScreenTest
    {
        /// <summary>
        /// The fixture shares one server across the tests of the collection.
        /// </summary>
        public CardConvertScreenTests(ServerFixture fixture) : base(fixture) { }

        static OutGameDataContainer Data { get { return OutGameDataContainer.Instance; } }

        /// <summary>
        /// Reads what the server holds through main/main with the current session, independent of
        /// the local data.
        /// </summary>
        UserProfileResponse ServerUser()
        {
            return DataLayerTests.Decode<UserProfileResponse>(DataLayerTests.Send(api + "main/main", null, Data.SessionModel.GetHeaderData()));
        }

        static int ServerCards(UserProfileResponse user, string cardId)
        {
            // Num is summed, so the count holds whether a card id spans one entry or several.
            return user.userCardList.Where(x => x.CardId == cardId).Sum(x => x.Num);
        }

        /// <summary>
        /// Starts from the card menu each time, then waits until the chosen window is current.
        /// </summary>
        static void Open(string button, string window)
        {
            Navi("Card", "CardMenuWindow");
            Tap("MainTransition/CardMenuWindow/Buttons/" + button);
            Run(() => Window() == window);
        }

        /// <summary>The index-th card of the window's list, once the list has put its card in: a press and release.</summary>
        static void TapCard(string window, string item, int index)
        {
            // "#index" picks the index-th item of that name in the list.
            var path = "MainTransition/" + window + "/CardList/Card/" + item + "#" + index;
            // The list fills in its cards over frames. A tap before the icon has a CardModel would
            // hit an empty item.
            Run(() => Engine.Find(path) != null && Engine.Find(path).GetComponent<CardIconSimple>().CardModel != null);
            Engine.Tap(path);
        }

        /// <summary>OK on the dialog in the slot, then the frames until it is gone.</summary>
        static void Ok(bool system = false)
        {
            // The dialog is taken before the tap, so the wait ends when that same dialog is gone.
            var dialog = TransitionSystem.GetDialogObject(system);
            Tap("RootCanvas/" + dialog.name + "/PositiveButton");
            Run(() => dialog == null);
        }

        static void Expect(string message, bool system = false)
        {
            Run(() => Dialog(system) == message);
        }

        [Fact]
        public void Craft_TheChosenCard_ForItsCraftPoints()
        {
            Open("Craft", "CardCraftWindow");
            Assert.Equal("20", Text("MainTransition/CardCraftWindow/Data/NeedCraftPoint"));

            Tap("MainTransition/CardCraftWindow/Craft");
            Expect("このカードを作成しますか？");
            Ok();
            // A second, system confirmation appears because the player already owns the deck limit
            // of this card.
            Expect("このカードはデッキに入れられる上限枚数を既に所持しています。作成しますか？", true);
            Ok(true);
            Expect("カードを作成しました。", true);

            // 300 craft points minus the 20 the first card costs.
            Assert.Equal(280, Data.UserModel.ModelData.CraftPoint);
            Assert.Equal("6", Text("MainTransition/CardCraftWindow/Data/HaveNum"));
            var server = ServerUser();
            Assert.Equal(280, server.user.CraftPoint);
            Assert.Equal(6, ServerCards(server, "card_0002"));
        }

        [Fact]
        public void ToCraftPoint_ConvertsTheChosenCopies()
        {
            Open("CraftPoint", "CardToCraftPointWindow");
            TapCard("CardToCraftPointWindow", "Sell/SellUserCard", 0);
            TapCard("CardToCraftPointWindow", "Sell/SellUserCard", 0);
            // Two copies of the first card give a subtotal of 5.
            Assert.Equal("5", Text("MainTransition/CardToCraftPointWindow/Subtotal"));

            Tap("MainTransition/CardToCraftPointWindow/Sell");
            Expect("選択したカードをBメタルに変換しますか？");
            Ok();
            Expect("カードをBメタルに変換しました。", true);

            // 300 + 5 from the two converted copies.
            Assert.Equal(305, Data.UserModel.ModelData.CraftPoint);
            var server = ServerUser();
            Assert.Equal(305, server.user.CraftPoint);
            Assert.Equal(4, ServerCards(server, "card_0002"));
        }

        [Fact]
        public void Sell_TheChosenCopies_ForGold()
        {
            Open("Sell", "CardSellWindow");
            TapCard("CardSellWindow", "Sell/SellUserCard", 1);
            TapCard("CardSellWindow", "Sell/SellUserCard", 1);
            // Only two of the three taps are taken, because two copies sit in a deck. 3000 gold +
            // 2 × 100 = 3200.
            TapCard("CardSellWindow", "Sell/SellUserCard", 1);

            Tap("MainTransition/CardSellWindow/Sell");
            Expect("選択したカードを売却しますか？");
            Ok();
            Expect("カードを売却しました。", true);
            // After the last dialog closes, the sell window is current again.
            Run(() => Window() == "CardSellWindow");

            Assert.Equal(3200, Data.UserModel.ModelData.Gold);
            var server = ServerUser();
            Assert.Equal(3200, server.user.Gold);
            Assert.Equal(2, ServerCards(server, "card_0005"));
        }

        [Fact]
        public void Alchemy_EvolvesTheChosenCard_ByItsRecipe()
        {
            Open("Alchemy", "CardAlchemyWindow");
            TapCard("CardAlchemyWindow", "Alchemy/AlchemyUserCard", 1);
            Assert.Equal("2000", Text("MainTransition/CardAlchemyWindow/Area/Gold"));

            Tap("MainTransition/CardAlchemyWindow/Alchemy");
            Expect("カードを進化しますか？");
            Ok();
            Expect("カードを進化しました。", true);

            var server = ServerUser();
            // 3000 gold minus the recipe's 2000. The two card_0002, one card_0006 and all three
            // item_002 are spent.
            Assert.Equal(1000, server.user.Gold);
            Assert.Equal(3, ServerCards(server, "card_0008"));
            Assert.Equal(3, ServerCards(server, "card_0002"));
            Assert.Equal(2, ServerCards(server, "card_0006"));
            Assert.Equal(0, server.userItems.Item.Where(x => x.ItemId == "item_002").Sum(x => x.Num));
            Assert.Equal(1000, Data.UserModel.ModelData.Gold);
            Assert.Equal(0, Data.UserItems["item_002"]);
        }

        [Fact]
        public void Alchemy_TheServerRefuses_LeavesTheLocalGoldAndCardsAsTheyWere()
        {
            // The server has already spent the gold and materials of recipe 2, which the local data still shows.
            DataLayerTests.Send(api + "card/evolution?recipe_id=2", null, Data.SessionModel.GetHeaderData());
            Open("Alchemy", "CardAlchemyWindow");
            TapCard("CardAlchemyWindow", "Alchemy/AlchemyUserCard", 1);
            var gold = Data.UserModel.ModelData.Gold;
            var evolved = Data.GetHaveCardNum("card_0008");

            Tap("MainTransition/CardAlchemyWindow/Alchemy");
            Expect("カードを進化しますか？");
            Ok();
            Expect("Aコインが足りません。", true);

            // A refusal from the server must leave the local gold and evolved-card count
            // unchanged.
            Assert.Equal(gold, Data.UserModel.ModelData.Gold);
            Assert.Equal(evolved, Data.GetHaveCardNum("card_0008"));
        }

        [Fact]
        public void SellSubtotal_IsThePriceOfEveryQueuedCopy_AndASlotTapTakesOneBack()
        {
            Open("Sell", "CardSellWindow");
            TapCard("CardSellWindow", "Sell/SellUserCard", 1);
            TapCard("CardSellWindow", "Sell/SellUserCard", 1);
            TapCard("CardSellWindow", "Sell/SellUserCard", 1);
            TapCard("CardSellWindow", "Sell/SellUserCard", 0);
            TapCard("CardSellWindow", "Sell/SellUserCard", 0);
            // Two rares at 100 plus two commons at 5 make 210. Taking the rare in slot 1 back
            // leaves 110.
            Assert.Equal("210", Text("MainTransition/CardSellWindow/Subtotal"));

            Engine.Tap("MainTransition/CardSellWindow/SellArea/Card1");
            Assert.Equal("110", Text("MainTransition/CardSellWindow/Subtotal"));

            Tap("MainTransition/CardSellWindow/Reset");
            Assert.Equal("0", Text("MainTransition/CardSellWindow/Subtotal"));
        }

        [Fact]
        public void SellSlot_EmptiedByReset_ALongTapOpensNoDetail()
        {
            Open("Sell", "CardSellWindow");
            TapCard("CardSellWindow", "Sell/SellUserCard", 1);
            TapCard("CardSellWindow", "Sell/SellUserCard", 1);
            Run(() => Text("MainTransition/CardSellWindow/Subtotal") != "0");
            Tap("MainTransition/CardSellWindow/Reset");

            // A finger held on the emptied slot past the long-tap time, then lifted.
            var slot = Engine.Find("MainTransition/CardSellWindow/SellArea/Card1").GetComponent<SellAreaCard>();
            var data = new UnityEngine.EventSystems.PointerEventData(UnityEngine.EventSystems.EventSystem.current);
            slot.OnPointerDown(data);
            Frames(45);
            // The press is released only after frames past the long-tap time, on a slot Reset
            // emptied.
            slot.OnPointerUp(data);
            Assert.Null(TransitionSystem.GetDialogObject());
            Assert.Null(GameObject.Find("CardDetail(Clone)"));
        }

        [Fact]
        public void Craft_WithTooFewCraftPoints_IsRefused()
        {
            Open("Craft", "CardCraftWindow");
            TapCard("CardCraftWindow", "Craft/CraftCard", 6);
            // 600 exceeds the 300 owned, so both the local and the server points must stay at 300.
            Assert.Equal("600", Text("MainTransition/CardCraftWindow/Data/NeedCraftPoint"));

            Tap("MainTransition/CardCraftWindow/Craft");
            Ok();
            Expect("Bメタルが足りません。", true);

            Assert.Equal(300, Data.UserModel.ModelData.CraftPoint);
            Assert.Equal(300, ServerUser().user.CraftPoint);
        }

        [Fact]
        public void SellAndConvert_RefuseNothingChosen_AndTheCopiesTheDecksHold()
        {
            Open("Sell", "CardSellWindow");
            Tap("MainTransition/CardSellWindow/Sell");
            Expect("売却するカードを選択してください。", true);
            Ok(true);

            // card_0005: 4 owned, 2 in a deck; the third copy is refused and the subtotal stays at two.
            for (var i = 0; i < 4; i++) TapCard("CardSellWindow", "Sell/SellUserCard", 1);
            Expect("デッキで使用しているため、これ以上売却できません。");
            Assert.Equal("200", Text("MainTransition/CardSellWindow/Subtotal"));
            Ok();

            Tap("MainTransition/CardSellWindow/Header/WindowHeader(Clone)/LeftButton");
            Run(() => Window() == "CardMenuWindow");
            Tap("MainTransition/CardMenuWindow/Buttons/CraftPoint");
            Run(() => Window() == "CardToCraftPointWindow");
            Tap("MainTransition/CardToCraftPointWindow/Sell");
            Expect("変換するカードを選択してください。", true);
        }

        [Fact]
        public void Alchemy_RefusesMissingMaterials_ThenTooLittleGold()
        {
            // The first card (card_0001) is chosen at the start: its recipe wants two copies, and the decks hold all three.
            Open("Alchemy", "CardAlchemyWindow");
            Tap("MainTransition/CardAlchemyWindow/Alchemy");
            Expect("素材が足りません。");
            Ok();

            TapCard("CardAlchemyWindow", "Alchemy/AlchemyUserCard", 1);
            // One below the recipe's 2000. The client refuses before sending, so the server keeps
            // 3000.
            Data.UserModel.ModelData.Gold = 1999;
            Tap("MainTransition/CardAlchemyWindow/Alchemy");
            Expect("Aコインが足りません。");
            Assert.Equal(3000, ServerUser().user.Gold);
        }
    }
}
