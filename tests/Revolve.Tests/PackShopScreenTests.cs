using System;
using System.Linq;
using LANLEDOR.TransitionSystem;
using Revolve.ApiResponseData;
using Revolve.DataContainer;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

namespace Revolve.Tests
{
    /// <summary>
    /// Packs (the list from the schedule, details, buying with free and paid stones, the opening and the result) and the
    /// shop (age group, stone items, a purchase the store declines, the legal notice), tapped from my page.
    /// </summary>
    public class PackShopScreenTests : ScreenTest
    {
        const string Pack = "MainTransition/PackWindow/ScrollArea/Contents/PackButton(Clone)";
        const string Items = "MainTransition/ShopWindow/List/Items";

        public PackShopScreenTests(ServerFixture fixture) : base(fixture)
        {
        }

        static Revolve.ModelData.UserModelData User { get { return OutGameDataContainer.Instance.UserModel.ModelData; } }

        static int CardCount { get { return OutGameDataContainer.Instance.UserCardList.Sum(c => c.ModelData.Num); } }

        static GameObject Find(string path)
        {
            var found = Engine.Find(path);
            Assert.True(found != null, "no " + path);
            return found;
        }

        /// <summary>A stone button of the pack, then a choice of the buy dialog (LeftButton: one pack, RightButton: the box).</summary>
        static void Buy(string stoneButton, string choice)
        {
            Tap(Pack + "/" + stoneButton);
            Run(() => TransitionSystem.GetDialogObject() != null && TransitionSystem.GetDialogObject().name == "BuyPackDialog(Clone)");
            Tap("RootCanvas/BuyPackDialog(Clone)/" + choice);
        }

        /// <summary>The opening effect (tapped once its flash is ready), the result, then the pack list again; the cards drawn.</summary>
        static int OpenPack()
        {
            PackResultDataContainer.PackType bought;
            return OpenPack(out bought);
        }

        static int OpenPack(out PackResultDataContainer.PackType bought)
        {
            Run(() =>
            {
                if (Window() == "PackEffectWindow") Engine.Tap("MainTransition/PackEffectWindow/TapArea");
                return Window() == "PackResultWindow";
            }, 60);
            // A card drawn for the first time shows its detail until tapped.
            Run(() =>
            {
                if (Engine.Find("RootCanvas/TapAreaDialog(Clone)") != null) Engine.Tap("RootCanvas/TapAreaDialog(Clone)");
                return Find("MainTransition/PackResultWindow/NextButton").GetComponent<Button>().interactable;
            }, 60);
            var drawn = Find("MainTransition/PackResultWindow/ResultBack/Icons").transform.childCount;
            bought = PackResultDataContainer.Instance.ResultType;
            Tap("MainTransition/PackResultWindow/NextButton");
            Run(() => Window() == "PackWindow" && Window("GlobalNaviTransition") == "GlobalNaviWindow"
                && Find("MainTransition/PackWindow").GetComponent<PackDataController>().IsComplete());
            return drawn;
        }

        /// <summary>The shop, once its age group question (when the group is not chosen today) is up.</summary>
        static void OpenShop()
        {
            Navi("Shop", "ShopWindow");
            Run(() => Engine.Find("MainTransition/ShopWindow/ShopAgeCategoryDialog(Clone)") != null);
        }

        /// <summary>Once the age group is chosen: the shop's rows, filled (a row a few frames).</summary>
        static Transform[] ShopItems()
        {
            Func<Transform[]> rows = () => Find(Items).transform.Cast<Transform>().Where(t => t.name == "Shop/ShopItem" && t.gameObject.activeSelf).ToArray();
            Run(() => Engine.Find(Items + "/Shop/ShopWeb") != null && rows().All(t => t.Find("Price").GetComponent<Text>().text.Length > 0));
            return rows();
        }

        static UserProfileResponse ServerUser()
        {
            var session = OutGameDataContainer.Instance.SessionModel;
            return DataLayerTests.Decode<UserProfileResponse>(DataLayerTests.Send(InitializeDataContainer.Instance.urlApi + "main/main", null, session.GetHeaderData()));
        }

        [Fact]
        public void PackListDetailsAndAFreeStonePackOpenedIntoTheCollection()
        {
            Navi("Pack", "PackWindow");
            // pack_001 is on sale; pack_002's schedule has ended.
            Assert.Single(Find(Pack).transform.parent.Cast<Transform>());

            Tap(Pack + "/DetailButton");
            Assert.Equal("スターターパック", Find("RootCanvas/InformationDialog(Clone)/Title").GetComponent<Text>().text);
            Tap("RootCanvas/InformationDialog(Clone)/CloseButton");
            Run(() => TransitionSystem.GetDialogObject() == null);

            var cards = CardCount;
            Buy("FreeStoneButton", "LeftButton");
            Assert.Equal(5, OpenPack());
            Assert.Equal(cards + 5, CardCount);
            Assert.Equal(250, User.StoneFree);
            Assert.Equal(250, ServerUser().user.StoneFree);
        }

        [Fact]
        public void ShopPurchaseDeclinedByTheStoreAndTheLegalNotice()
        {
            OpenShop();
            Tap("MainTransition/ShopWindow/ShopAgeCategoryDialog(Clone)/Over20Button");
            Assert.Equal(5, ShopItems().Length);

            Tap(Items + "/Shop/ShopItem");
            Run(() => Dialog() == "購入を完了できませんでした。");
            Tap("RootCanvas/SingleButtonDialog(Clone)/PositiveButton");
            Assert.Equal(500, User.StonePayment);

            Tap(Items + "/Shop/ShopWeb");
            var title = Find("RootCanvas/WebViewDialog(Clone)/Title").GetComponent<Text>();
            Assert.Equal("法令に基づく表示", title.text);
            Assert.EndsWith("html/ordinances.html", UnityEngine.Object.FindObjectOfType<UniWebView>().url);
            // The page loads (a failed load shows the error dialog).
            for (var i = 0; i < 120; i++) Engine.Step();
            Assert.Null(TransitionSystem.GetDialogObject(true));
            Tap("RootCanvas/WebViewDialog(Clone)/PositiveButton");

            Tap("MainTransition/ShopWindow/Header/WindowHeader(Clone)/LeftButton");
            Run(() => Window() == "MypageTopWindow");
        }

        [Fact]
        public void PaidStonesBuyTheHalfPricePackOnceADayThenTheBox()
        {
            Navi("Pack", "PackWindow");
            Tap(Pack + "/PaymentStoneButton");
            Assert.True(Find("RootCanvas/BuyPackDialog(Clone)/HalfBanner").activeSelf);
            Tap("RootCanvas/BuyPackDialog(Clone)/CloseButton");

            PackResultDataContainer.PackType bought;
            Buy("PaymentStoneButton", "LeftButton");
            Assert.Equal(5, OpenPack(out bought));
            Assert.Equal(PackResultDataContainer.PackType.ShareHalf, bought);
            Assert.Equal(475, User.StonePayment);
            Assert.Equal(300, User.StoneFree);

            // The half price is used for today: the dialog offers the full price, and the box draws ten packs.
            Tap(Pack + "/PaymentStoneButton");
            Assert.False(Find("RootCanvas/BuyPackDialog(Clone)/HalfBanner").activeSelf);
            Tap("RootCanvas/BuyPackDialog(Clone)/CloseButton");
            Buy("PaymentStoneButton", "RightButton");
            Assert.Equal(50, OpenPack(out bought));
            Assert.Equal(PackResultDataContainer.PackType.ShareBox, bought);
            Assert.Equal(25, User.StonePayment);
            Assert.Equal(25, ServerUser().user.StonePayment);

            // 25 paid stones left, one pack costs 50.
            Buy("PaymentStoneButton", "LeftButton");
            Assert.Equal("輝石が足りません。", Dialog(true));
        }

        [Fact]
        public void WithoutEnoughStonesThePackIsRefusedWithoutBuying()
        {
            Navi("Pack", "PackWindow");
            var cards = CardCount;
            // 450 free stones for the box, the player has 300: refused before any request.
            Buy("FreeStoneButton", "RightButton");
            Assert.Equal("夜光石が足りません。", Dialog(true));
            Tap("RootCanvas/SingleButtonDialog(Clone)/PositiveButton");
            for (var i = 0; i < 60; i++) Engine.Step();
            Assert.Null(TransitionSystem.GetDialogObject(true));
            Assert.Equal("PackWindow", Window());
            Assert.Equal(cards, CardCount);
            Assert.Equal(300, User.StoneFree);
            Assert.Equal(300, ServerUser().user.StoneFree);
        }

        [Theory]
        [InlineData("Under16Button", 0, 4)]
        [InlineData("Under16Button", 3000, 3)]
        [InlineData("Under20Button", 15000, 4)]
        [InlineData("Over20Button", 15000, 5)]
        public void AgeGroupLimitsTheMonthsPurchases(string ageButton, int spentThisMonth, int items)
        {
            // Prices 120, 600, 1800, 4800 and 9800 yen; a minor may spend 5,000 (under 16) or 20,000 (16 to 19) a month.
            OutGameDataContainer.Instance.InitTotalPurchase(spentThisMonth, DateTime.Now);
            OpenShop();
            Tap("MainTransition/ShopWindow/ShopAgeCategoryDialog(Clone)/" + ageButton);
            Assert.Equal(items, ShopItems().Length);

            if (ageButton == "Over20Button") return;

            Tap(Items + "/Shop/ShopItem");
            // A minor sees the month's total and limit first; cancelling buys nothing.
            Run(() => TransitionSystem.GetDialogObject() != null);
            Assert.Equal(string.Format("{0:#,0}円", spentThisMonth), Find("RootCanvas/ShopAgeInfoDialog(Clone)/Total").GetComponent<Text>().text);
            Assert.Equal(ageButton == "Under16Button" ? "5,000円" : "20,000円", Find("RootCanvas/ShopAgeInfoDialog(Clone)/Limit").GetComponent<Text>().text);
            Tap("RootCanvas/ShopAgeInfoDialog(Clone)/CancelButton");
            for (var i = 0; i < 120; i++) Engine.Step();
            Assert.Null(TransitionSystem.GetDialogObject());

            // The age group holds for the day: the shop opens on the list again.
            Navi("Home", "MypageTopWindow");
            Run(() => Find("GlobalNaviTransition/GlobalNaviWindow/Footer/Shop/Button").activeSelf);
            Navi("Shop", "ShopWindow");
            Assert.Equal(items, ShopItems().Length);
            Assert.Null(Engine.Find("MainTransition/ShopWindow/ShopAgeCategoryDialog(Clone)"));
        }
    }
}
