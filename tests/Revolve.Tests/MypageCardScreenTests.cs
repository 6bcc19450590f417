using System;
using System.Collections.Generic;
using System.Linq;
using LANLEDOR.TransitionSystem;
using Revolve.DataContainer;
using Revolve.Models;
using Revolve.Utility;
using Revolve.Utility.IAP;
using Revolve.Utility.Resource;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

namespace Revolve.Tests
{
    /// <summary>My page (header, badges, the main buttons, the first-visit dialog) and the card menu: card box, card book, card detail.</summary>
    public class MypageCardScreenTests : ScreenTest
    {
        const string Top = "MainTransition/MypageTopWindow/";
        const string Box = "MainTransition/CardBoxWindow/";

        public MypageCardScreenTests(ServerFixture fixture) : base(fixture)
        {
            // My page has opened (its texts set) and the navi filled its header on its first frame.
            Run(() => Text(Top + "DeckName") != "");
            Frames(2);
        }

        static bool Active(string path)
        {
            // A missing object counts as inactive rather than throwing.
            var go = Engine.Find(path);
            // activeInHierarchy, so an object under a hidden parent counts as hidden.
            return go != null && go.activeInHierarchy;
        }

        /// <summary>A finger held on the object past the long-tap time, then lifted.</summary>
        static void LongTap(GameObject go)
        {
            // The down and up events share one event data, as a single touch would.
            var data = new PointerEventData(EventSystem.current);
            var handler = go.GetComponent<SelectableObject>();
            handler.OnPointerDown(data);
            // The 45 frames must outlast the long-tap time, or the hold reads as a plain tap.
            Frames(45);
            handler.OnPointerUp(data);
        }

        /// <summary>The card box's tiles, top row first, once every tile has its card.</summary>
        static List<CardBoxUserCard> BoxCards()
        {
            // Tiles get their cards over many frames; reading early can give tiles with no card.
            Frames(200);
            // The children's order is not the screen's, so tiles are sorted by position: highest y
            // first, then lowest x. Index 0 is the top-left tile.
            return Engine.Find(Box + "List").GetComponentsInChildren<CardBoxUserCard>()
                .OrderBy(c => -c.transform.localPosition.y).ThenBy(c => c.transform.localPosition.x).ToList();
        }

        /// <summary>A footer section, once the footer shows its button (the current section's is swapped for its highlight).</summary>
        static void Section(string section, string window)
        {
            // The footer hides the current section's button, so it may need frames to show.
            Run(() => Active("GlobalNaviTransition/GlobalNaviWindow/Footer/" + section + "/Button"));
            Navi(section, window);
            // The highlight proves the navi has switched sections.
            Run(() => Active("GlobalNaviTransition/GlobalNaviWindow/Footer/" + section + "/Active"));
        }

        /// <summary>The frames until the window is on top and shown.</summary>
        static void Shown(string window)
        {
            // Window() alone can name a window that is not yet shown.
            Run(() => Window() == window && Active("MainTransition/" + window));
        }

        static void OpenBox()
        {
            Tap("MainTransition/CardMenuWindow/Buttons/CardBox");
            Shown("CardBoxWindow");
        }

        static void Sort(string option, bool ok = true)
        {
            Tap(Box + "Header/WindowHeader(Clone)/SortButton");
            Run(() => Dialog() != null);
            // One frame for the dialog to set up its options before they are tapped.
            Frames(1);
            Tap("RootCanvas/CardSortDialog(Clone)/Sort/" + option);
            Tap("RootCanvas/CardSortDialog(Clone)/" + (ok ? "PositiveButton" : "NegativeButton"));
            // One frame for the box to take the chosen order.
            Frames(1);
        }

        [Fact]
        public void MyPage_ShowsThePlayerDeckAndBadges_AndTheToggleHidesAndShowsTheButtons()
        {
            Assert.Equal("Player", Text("GlobalNaviTransition/GlobalNaviWindow/Header/UserName"));
            // A new account starts with 3000 gold.
            Assert.Equal("3000", Text("GlobalNaviTransition/GlobalNaviWindow/Header/Gold"));
            Assert.True(Active("GlobalNaviTransition/GlobalNaviWindow/Footer/Home/Active"));
            Assert.Equal("デッキ1", Text(Top + "DeckName"));
            // The leader's large thumbnail, from its asset bundle.
            var leader = Engine.Find(Top + "DeckLeader").GetComponent<Image>();
            Run(() => leader.sprite != null);
            // "_l" marks the large variant of the leader's thumbnail.
            Assert.Contains(OutGameDataContainer.Instance.GetCurrentDeck().GetLeaderCard().ModelData.CardImageId + "_l", leader.sprite.name);
            Assert.Equal("リリィ", Text(Top + "PartnerName"));
            // The new account's presents are unclaimed: the badge variant of the button and a "!".
            Assert.True(Active(Top + "Buttons/PresentBadge"));
            Assert.False(Active(Top + "Buttons/Present"));
            Assert.Equal("!", Text(Top + "Count/Present"));
            // Nothing pending in the store: IAP is up and no purchase dialog opened.
            Assert.True(IAPManager.Instance.IsInitialized);
            Assert.Null(TransitionSystem.GetDialogObject());

            Tap(Top + "ToggleButton");
            // Hiding happens at once. Showing again is waited for below.
            Assert.False(Active(Top + "Count"));
            Frames(5);
            Tap(Top + "ToggleButton");
            Run(() => Active(Top + "Count"));
        }

        [Fact]
        public void CardMenu_OpensTheBoxAndTheBook_WithACardsDetailFromEach_AndGoesHome()
        {
            Section("Card", "CardMenuWindow");
            Assert.False(Active("GlobalNaviTransition/GlobalNaviWindow/Footer/Home/Active"));
            OpenBox();
            var first = BoxCards()[0];
            // This path is the first tile, which is compared with BoxCards()[0], the top-left one.
            Engine.Tap(Box + "List/Card/CardBox/BoxUserCard");
            // The detail needs both the dialog and its CardDetail object.
            Run(() => TransitionSystem.GetDialogObject(true) != null && GameObject.Find("CardDetail(Clone)") != null);
            var detail = GameObject.Find("CardDetail(Clone)");
            // The name is read only once the detail is playing.
            Run(() => detail.GetComponent<CardDetailController>().IsPlaying());
            Assert.Equal(first.CardModel.ModelData.Name, detail.transform.Find("NormalName/Name").GetComponent<Text>().text);
            Tap("RootCanvas/TapAreaDialog(Clone)");
            Frames(1);
            Assert.Null(TransitionSystem.GetDialogObject(true));
            Assert.Null(GameObject.Find("CardDetail(Clone)"));

            Tap(Box + "Header/WindowHeader(Clone)/LeftButton");
            Shown("CardMenuWindow");
            Tap("MainTransition/CardMenuWindow/Buttons/CardBook");
            Shown("CardBookWindow");
            Frames(2);
            var card = Engine.Find("MainTransition/CardBookWindow/List").GetComponentsInChildren<CardBookUserCard>()[2];
            // In the book, a long tap opens the detail inside the window, not as a dialog.
            LongTap(card.gameObject);
            Assert.Equal(card.CardModel.ModelData.Name, Text("MainTransition/CardBookWindow/CardDetail/Card/Name"));
            Tap("MainTransition/CardBookWindow/CardDetail");
            Assert.False(Active("MainTransition/CardBookWindow/CardDetail"));

            Tap("MainTransition/CardBookWindow/BackButton");
            Shown("CardMenuWindow");
            Tap("MainTransition/CardMenuWindow/Header/WindowHeader(Clone)/LeftButton");
            Shown("MypageTopWindow");
        }

        [Fact]
        public void FirstVisit_ShowsTheHowToPages_UntilTheyAreClosedOnce()
        {
            // 0 marks my page as never visited, so the next return home opens the how-to pages.
            PlayerPrefsManager.FirstMypageTransition = 0;
            Section("Card", "CardMenuWindow");
            Section("Home", "MypageTopWindow");
            Run(() => Dialog() != null);
            Assert.Equal("TextureDialog(Clone)", TransitionSystem.GetDialogObject().name);
            // Five taps move from page 1 to page 6. The sixth tap, on the close label, closes the
            // dialog.
            for (int page = 0; page < 5; page++) Tap("RootCanvas/TextureDialog(Clone)/RightButton");
            Assert.Equal("閉じる", Text("RootCanvas/TextureDialog(Clone)/RightButton/Text"));
            Tap("RootCanvas/TextureDialog(Clone)/RightButton");
            Assert.Null(TransitionSystem.GetDialogObject());
            // Closing once stores 1, and the dialog does not open again.
            Assert.Equal(1, PlayerPrefsManager.FirstMypageTransition);

            Section("Card", "CardMenuWindow");
            Section("Home", "MypageTopWindow");
            // Long enough for the dialog to have opened if it were going to.
            Frames(150);
            Assert.Null(TransitionSystem.GetDialogObject());
        }

        [Fact]
        public void NoticeBadge_ShowsWhileANoticeStartedAfterTheLastRead()
        {
            // Read now, so no notice has started after the last read.
            PlayerPrefsManager.SetInfoLastReadDate(DateTime.Now);
            Section("Card", "CardMenuWindow");
            Section("Home", "MypageTopWindow");
            // The page refills its texts after each return home; the badges are read only after
            // that.
            Run(() => Text(Top + "DeckName") != "");
            Assert.True(Active(Top + "Buttons/Notice"));
            Assert.False(Active(Top + "Buttons/NoticeBadge"));

            // The second notice starts on 2020-01-02.
            PlayerPrefsManager.SetInfoLastReadDate(new DateTime(2020, 1, 1, 12, 0, 0));
            Section("Card", "CardMenuWindow");
            Section("Home", "MypageTopWindow");
            Run(() => Text(Top + "DeckName") != "");
            Assert.True(Active(Top + "Buttons/NoticeBadge"));
            Assert.False(Active(Top + "Buttons/Notice"));
        }

        [Fact]
        public void CardBoxSort_OrdersByTheChosenOption_KeptInPlayerPrefs_AndCancelKeepsIt()
        {
            Section("Card", "CardMenuWindow");
            OpenBox();
            // The default order is by element.
            var elements = BoxCards().Select(c => c.CardModel.ModelData.Element).ToList();
            // The element order is ascending.
            Assert.Equal(elements.OrderBy(e => e), elements);

            Sort("Power");
            Assert.Equal(CardModel.SortOption.ePower, CardModel.CurrentSortOption);
            // The key is the prefix plus the environment string. The −1 default makes a missing
            // key fail the assert.
            Assert.Equal((int)CardModel.SortOption.ePower, PlayerPrefs.GetInt(PlayerPrefsManager.PrefsCardSortOption + PlayerPrefsManager.GetEnvString(), -1));
            var powers = BoxCards().Select(c => c.CardModel.ModelData.Power).ToList();
            // Power and, below, rarity go in descending order.
            Assert.Equal(powers.OrderByDescending(p => p), powers);

            Sort("Rarity", ok: false);
            // Cancel leaves the current option as it was.
            Assert.Equal(CardModel.SortOption.ePower, CardModel.CurrentSortOption);

            // The box opened again keeps the stored order; by rarity, the tiles show the rarity's name.
            Sort("Rarity");
            Tap(Box + "Header/WindowHeader(Clone)/LeftButton");
            Shown("CardMenuWindow");
            OpenBox();
            var cards = BoxCards();
            var rarities = cards.Select(c => c.CardModel.ModelData.RarityId).ToList();
            Assert.Equal(rarities.OrderByDescending(r => r), rarities);
            // By rarity, each tile's text shows its rarity's name; the top tile holds the highest
            // rarity.
            Assert.Equal("レジェンド", cards[0].transform.Find("Other").GetComponent<Text>().text);
        }

        [Fact]
        public void CardsNotOwned_AreGreyedInTheBoxAndTheBook()
        {
            // Read before the box opens, as the set the grey-out is checked against.
            var owned = OutGameDataContainer.Instance.UserCardList.Select(c => c.ModelData.CardId).ToList();
            Section("Card", "CardMenuWindow");
            OpenBox();
            var box = BoxCards();
            // The box lists every card, owned or not.
            Assert.Equal(CardModel.GetAllModel().Count, box.Count);
            // At least one card is not owned, so the grey-out check below has something to check.
            Assert.Contains(box, c => !owned.Contains(c.CardModel.ModelData.CardId));
            foreach (var card in box)
                Assert.Equal(!owned.Contains(card.CardModel.ModelData.CardId), card.transform.Find("GrayOut").gameObject.activeSelf);

            Tap(Box + "Header/WindowHeader(Clone)/LeftButton");
            Shown("CardMenuWindow");
            Tap("MainTransition/CardMenuWindow/Buttons/CardBook");
            Shown("CardBookWindow");
            Frames(2);
            var book = Engine.Find("MainTransition/CardBookWindow/List").GetComponentsInChildren<CardBookUserCard>();
            Assert.Equal(box.Count, book.Length);
            foreach (var card in book)
                Assert.Equal(owned.Contains(card.CardModel.ModelData.CardId) ? Color.white : Color.gray,
                    card.transform.Find("Image").GetComponent<Image>().color);
        }
    }
}
