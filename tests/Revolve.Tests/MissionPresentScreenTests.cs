using System;
using System.Collections.Generic;
using System.Linq;
using LANLEDOR.TransitionSystem;
using Revolve.ApiModels;
using Revolve.ApiResponseData;
using Revolve.DataContainer;
using Revolve.Utility;
using Revolve.Utility.MonoBehaviour;
using Revolve.Utility.Resource;
using UniRx;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

namespace Revolve.Tests
{
    /// <summary>Missions, presents and notices from my page: their windows, rows and dialogs against the server stand-in.</summary>
    public class MissionPresentScreenTests : ScreenTest
    {
        /// <summary>
        /// Tapping these row paths acts on the top row of each list, which ReceiveTopMission and
        /// PresentAction rely on.
        /// </summary>
        const string Missions = "MainTransition/MissionWindow/";
        const string MissionRow = Missions + "List/Mission/MissionItem/Content/ReceiveButton";
        const string Box = "MainTransition/PresentBoxWindow/";
        const string PresentRow = Box + "List/PresentBox/PresentDetailButton";
        const string PresentDialog = "RootCanvas/PresentDialog(Clone)/";

        public MissionPresentScreenTests(ServerFixture fixture) : base(fixture) { }

        static OutGameDataContainer Data { get { return OutGameDataContainer.Instance; } }

        /// <summary>The rows a list shows, top first, once the list has filled them.</summary>
        static List<GameObject> Rows(string list, string item)
        {
            // Lets the list build its rows before they are read. Reading sooner can return fewer
            // rows or none.
            Frames(90);
            // Only active direct children with the item's name count, so rows hidden by the list
            // are left out. The order is the children's order.
            return Engine.Find(list).transform.Cast<Transform>().Select(t => t.gameObject).Where(g => g.name == item && g.activeSelf).ToList();
        }

        static string Text(GameObject row, string path)
        {
            // Throws if the path or its Text is missing, so a renamed child fails the test at the
            // read.
            return row.transform.Find(path).GetComponent<Text>().text;
        }

        static List<string> MissionTitles()
        {
            return Rows(Missions + "List", "Mission/MissionItem").Select(r => Text(r, "Content/ReceiveButton/Title")).ToList();
        }

        static List<string> PresentTitles()
        {
            return Rows(Box + "List", "PresentBox/PresentDetailButton").Select(r => Text(r, "Title")).ToList();
        }

        static void Open(string button, string window)
        {
            // My page's data must be in before its buttons are tapped.
            Run(() => Data.ResponseCache.MypageData != null);
            // Lets my page finish opening so the tap reaches the button.
            Frames(60);
            Tap("MainTransition/MypageTopWindow/Buttons/" + button);
            Run(() => Window() == window);
            Frames(60);
        }

        /// <summary>The top mission row's reward, through the server, and the result dialog's button.</summary>
        static void ReceiveTopMission()
        {
            Frames(90);
            Tap(MissionRow);
            // The result dialog comes after the server answers, so this waits rather than
            // asserting at once.
            Run(() => Dialog(true) == "報酬を受け取りました。");
            // Closes the dialog so the next tap reaches the window beneath it.
            Tap("RootCanvas/SingleButtonDialog(Clone)/PositiveButton");
        }

        static void PresentAction(string button)
        {
            Frames(60);
            Tap(PresentRow);
            Tap(PresentDialog + button);
            // Waits until no dialog is left, so the next tap reaches the list.
            Run(() => TransitionSystem.GetDialogObject() == null);
        }

        /// <summary>
        /// Sends a GET through the game's API model with this session's headers. The result is only
        /// read after the callback has set done.
        /// </summary>
        static T Call<T>(string uri)
        {
            var result = default(T);
            var done = false;
            Singleton<JsonApiModel>.Instance.GetRequest<T>(uri, Data.SessionModel.GetHeaderData()).Subscribe(x => { result = x; done = true; });
            Run(() => done);
            return result;
        }

        [Fact]
        public void Missions_ReceiveEachTabAndGoNow()
        {
            // Both are read before the window opens, so the asserts below compare against the
            // values before any reward.
            var items = Data.UserItems["item_001"];
            var gold = Data.UserModel.ModelData.Gold;
            Open("Mission", "MissionWindow");
            // An event mission is on, so the event tab opens first.
            Assert.True(Engine.Find(Missions + "Tabs/Event/On").activeSelf);
            Assert.Equal(new[] { "イベント期間中にログインする", "「祭りの挑戦者」に勝利する" }, MissionTitles());
            ReceiveTopMission();
            // The event mission's reward is 3 of item_001.
            Assert.Equal(items + 3, Data.UserItems["item_001"]);

            Tap(Missions + "Tabs/Normal");
            Assert.Equal("ログインする", MissionTitles()[0]);
            ReceiveTopMission();
            Assert.Equal(gold + 100, Data.UserModel.ModelData.Gold);
            // The received normal mission's slot waits for the next one.
            var slot = Rows(Missions + "List", "Mission/MissionItem")[0];
            Assert.True(slot.transform.Find("Content/OpenWait").gameObject.activeSelf);
            // The countdown starts with "12:", so the next normal mission opens more than 11 hours
            // ahead. The next test uses this to find the slot.
            Assert.StartsWith("開始まであと、12:", Text(slot, "Content/OpenWait/Time"));

            Tap(Missions + "Tabs/Achieve");
            ReceiveTopMission();
            // The achievement adds 300 on top of the normal mission's 100: 100 + 300 = 400.
            Assert.Equal(gold + 400, Data.UserModel.ModelData.Gold);
            // The header's gold must show the same total as the data.
            Assert.Equal(gold + 400, int.Parse(Engine.Find("GlobalNaviTransition/GlobalNaviWindow/Header/Gold").GetComponent<Text>().text));

            // "Go now": the mission's LinkWindow opens by its name.
            Tap(Missions + "Tabs/Event");
            // With the first event mission received, only the second one is left.
            Assert.Equal(new[] { "「祭りの挑戦者」に勝利する" }, MissionTitles());
            Tap(MissionRow);
            Assert.Equal("「「祭りの挑戦者」に勝利する」\n今すぐ挑戦しますか？", Dialog());
            Tap("RootCanvas/TwoButtonDialog(Clone)/PositiveButton");
            Run(() => Window() == "QuestSoloEventWindow");
        }

        [Fact]
        public void Missions_AWaitingSlotPastItsOpenTimeKeepsItsSearchDotsMoving()
        {
            Open("Mission", "MissionWindow");
            Tap(Missions + "Tabs/Normal");
            ReceiveTopMission();
            var slot = Rows(Missions + "List", "Mission/MissionItem")[0];
            // The waiting slot is the only normal mission that opens more than 11 hours ahead (its
            // countdown began at "12:").
            var wait = Data.Mission.UserNormalMissionDataList.First(x => x.OpenAt > DateTime.Now.AddHours(11));
            // 10 s before the open time the title has one dot; 6 s after it, with no next mission yet, two.
            wait.OpenAt = DateTime.Now.AddSeconds(10.5);
            Frames(2);
            Assert.Equal("ミッション検索中。", Text(slot, "Content/OpenWait/Title"));
            wait.OpenAt = DateTime.Now.AddSeconds(-6.5);
            Frames(2);
            Assert.Equal("ミッション検索中。。", Text(slot, "Content/OpenWait/Title"));
        }

        [Fact]
        public void Presents_ReceiveLockDeleteAndDeleteAll()
        {
            var stones = Data.UserModel.ModelData.StoneFree;
            var copies = Data.UserCardList.First(c => c.ModelData.CardId == "card_0005").ModelData.Num;
            Open("PresentBadge", "PresentBoxWindow");
            // Unreceived first, newest first.
            Assert.Equal(new[] { "はじめての贈り物", "ようこそ" }, PresentTitles());
            // The top row is the first present, and its reward is a copy of card_0005.
            PresentAction("NotYetReceivedButtons/ReceiveButton");
            Assert.Equal("アイテムを受け取りました。", Dialog(true));
            Tap("RootCanvas/SingleButtonDialog(Clone)/PositiveButton");
            // The received one goes below the unreceived one, grayed out.
            var rows = Rows(Box + "List", "PresentBox/PresentDetailButton");
            Assert.Equal("ようこそ", Text(rows[0], "Title"));
            Assert.True(rows[1].transform.Find("GrayOut").gameObject.activeSelf);
            Assert.Equal(copies + 1, Data.UserCardList.First(c => c.ModelData.CardId == "card_0005").ModelData.Num);

            // After the first receive, the other present is on top; its reward is 100 free stones.
            PresentAction("NotYetReceivedButtons/ReceiveButton");
            Tap("RootCanvas/SingleButtonDialog(Clone)/PositiveButton");
            Assert.Equal(stones + 100, Data.UserModel.ModelData.StoneFree);

            // Locked, the newest received one keeps out of "delete all" and cannot be deleted alone.
            PresentAction("ReceivedButtons/LockButton");
            Tap(PresentRow);
            Assert.Equal("保護解除", Engine.Find(PresentDialog + "ReceivedButtons/LockButton/Text").GetComponent<Text>().text);
            Assert.False(Engine.Find(PresentDialog + "ReceivedButtons/DeleteButton").GetComponent<Button>().interactable);
            Tap(PresentDialog + "CloseButton");
            Tap(Box + "Header/WindowHeader(Clone)/RightButton");
            // Two presents are received and one is locked: 2 − 1 = 1 to delete.
            Assert.Equal("受け取り済みのアイテム1件を削除しますか？\n保護中のアイテムは削除されません。", Dialog());
            Tap("RootCanvas/TitleTwoButtonDialog(Clone)/PositiveButton");
            Frames(60);
            Assert.Equal(new[] { "はじめての贈り物" }, PresentTitles());
            // present_id=0 fetches the whole box from the server, so the deletion is checked there
            // as well as on screen.
            var list = Call<UserPresentListResponse>("user/present_list?present_id=0").PresentDataList;
            Assert.Equal(new[] { "はじめての贈り物" }, list.Select(x => x.Title));

            // Unlocked, it is deleted: the box is empty, and its message closes the box.
            PresentAction("ReceivedButtons/LockButton");
            PresentAction("ReceivedButtons/DeleteButton");
            Assert.Equal("受取BOXにアイテムはありません。", Dialog(true));
            // The server's box is already empty before the message is closed.
            Assert.Empty(Call<UserPresentListResponse>("user/present_list?present_id=0").PresentDataList);
            Tap("RootCanvas/SingleButtonDialog(Clone)/PositiveButton");
            Run(() => Window() == "MypageTopWindow");
            // Opened again, the empty box says so and closes.
            Open("Present", "PresentBoxWindow");
            Run(() => Dialog(true) == "受取BOXにアイテムはありません。");
            Tap("RootCanvas/SingleButtonDialog(Clone)/PositiveButton");
            Run(() => Window() == "MypageTopWindow");
        }

        [Fact]
        public void Notices_ListDialogAndBadgeCleared()
        {
            // The notice count shows before anything has been read.
            Assert.True(Engine.Find("MainTransition/MypageTopWindow/Count/Notice").activeSelf);
            Open("NoticeBadge", "InformationWindow");
            var rows = Rows("MainTransition/InformationWindow/List", "Information/InformationButton");
            // Newest first.
            Assert.Equal(new[] { "イベント開催中", "サービス開始のお知らせ" }, rows.Select(r => Text(r, "Title")));
            // This path taps the top row, which is the newest notice.
            Tap("MainTransition/InformationWindow/List/Information/InformationButton");
            Run(() => TransitionSystem.GetDialogObject() != null);
            var dialog = "RootCanvas/InformationDialog(Clone)/";
            Assert.Equal("イベント開催中", Engine.Find(dialog + "Title").GetComponent<Text>().text);
            Assert.Equal("イベント", Engine.Find(dialog + "Header/Category").GetComponent<Text>().text);
            Assert.Equal("「祭りの挑戦者」に挑戦しよう。", Engine.Find(dialog + "Scroll/Content/Description").GetComponent<Text>().text);
            Assert.True(Engine.Find(dialog + "Header/New").activeSelf);
            Tap(dialog + "CloseButton");
            // Closing the dialog stores the read time as now. The minute allows for the frames
            // stepped since.
            Assert.True(DateTime.Now - PlayerPrefsManager.InfoLastReadDate < TimeSpan.FromMinutes(1));

            Tap("MainTransition/InformationWindow/Header/WindowHeader(Clone)/LeftButton");
            Run(() => Window() == "MypageTopWindow");
            // Gives my page time to redraw its badges from the stored read time.
            Frames(120);
            Assert.False(Engine.Find("MainTransition/MypageTopWindow/Count/Notice").activeSelf);
            Assert.True(Engine.Find("MainTransition/MypageTopWindow/Buttons/Notice").activeSelf);
        }

        [Fact]
        public void Missions_ProgressFromAQuestWinCompletesAndOpensTheNext()
        {
            var gold = Data.UserModel.ModelData.Gold;
            Open("Mission", "MissionWindow");
            Tap(Missions + "Tabs/Achieve");
            // A reached achievement comes before the unreached ones, whatever its priority.
            var rows = Rows(Missions + "List", "Mission/MissionItem");
            Assert.Equal("はじめてログインする", Text(rows[0], "Content/ReceiveButton/Title"));
            var win = rows.First(r => Text(r, "Content/ReceiveButton/Title") == "クエストに1回勝利する");
            // Progress reads "done/needed" while the mission is unreached.
            Assert.Equal("0/1", Text(win, "Content/ReceiveButton/Progress"));
            // This achievement is listed only after the quest-win mission is received.
            Assert.DoesNotContain("「森の試練」に勝利する", MissionTitles());

            // The win goes straight to the API, start first and then finish, without playing the
            // battle.
            Call<QuestStartResponse>("quest/quest_start?quest_id=story1_0&deck_id=1&main_card_id=card_0001&partner_id=partner_001");
            Call<QuestFinishResponse>("quest/quest_finish?quest_id=story1_0&deck_id=1&result=1&clear_turn=5");
            // The quest's battle returns to the Mypage scene, whose my page reads the progress again.
            Tap(Missions + "Header/WindowHeader(Clone)/LeftButton");
            Engine.LoadScene("Mypage");
            Run(() => Window() == "MypageTopWindow");
            // The reached achievements go by priority.
            Open("Mission", "MissionWindow");
            Tap(Missions + "Tabs/Achieve");
            rows = Rows(Missions + "List", "Mission/MissionItem");
            Assert.Equal("クエストに1回勝利する", Text(rows[0], "Content/ReceiveButton/Title"));
            // Once reached, the progress text is empty and the receive icon shows.
            Assert.Equal("", Text(rows[0], "Content/ReceiveButton/Progress"));
            Assert.True(rows[0].transform.Find("Content/ReceiveButton/ReceiveIcon").gameObject.activeSelf);

            ReceiveTopMission();
            // The quest-win mission's reward is 500 gold.
            Assert.Equal(gold + 500, Data.UserModel.ModelData.Gold);
            // The received one is gone and the achievement it opens is listed.
            var titles = MissionTitles();
            Assert.DoesNotContain("クエストに1回勝利する", titles);
            Assert.Contains("「森の試練」に勝利する", titles);
        }

        [Fact]
        public void Presents_DeleteAllWithNothingReceivedSendsNothing()
        {
            Open("PresentBadge", "PresentBoxWindow");
            Tap(Box + "Header/WindowHeader(Clone)/RightButton");
            // Nothing has been received yet, so the count is 0.
            Assert.Equal("受け取り済みのアイテム0件を削除しますか？\n保護中のアイテムは削除されません。", Dialog());
            Tap("RootCanvas/TitleTwoButtonDialog(Clone)/PositiveButton");
            // With nothing to delete, no request is sent. The server still holds both presents
            // below.
            Assert.Equal("削除できるアイテムはありません。", Dialog());
            Tap("RootCanvas/SingleButtonDialog(Clone)/PositiveButton");
            Assert.Equal(2, Call<UserPresentListResponse>("user/present_list?present_id=0").PresentDataList.Count);
            Assert.Equal(2, PresentTitles().Count);
        }
    }
}
