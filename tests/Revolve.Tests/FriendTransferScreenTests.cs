using System;
using System.Collections.Generic;
using LANLEDOR.TransitionSystem;
using Revolve.ApiResponseData;
using Revolve.DataContainer;
using Revolve.Models;
using Revolve.Utility;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

namespace Revolve.Tests
{
    /// <summary>
    /// The friend screens (the hub, search by player id, follow and unfollow, the follow, follower and mutual lists)
    /// and the transfer code (issued from the menu, taken over on a second device's title).
    /// </summary>
    public class FriendTransferScreenTests : ScreenTest
    {
        const string Search = "MainTransition/FriendIdSearchWindow/";

        public FriendTransferScreenTests(ServerFixture fixture) : base(fixture)
        {
        }

        /// <summary>
        /// This is read from the container on each use. Tests that go to a second device copy it
        /// first, because the reset replaces the account.
        /// </summary>
        string MyId { get { return OutGameDataContainer.Instance.UserModel.ModelData.PlayerId; } }

        /// <summary>Another account on the server; its player id and session headers.</summary>
        KeyValuePair<string, HTTP.Headers> Other(string name)
        {
            // The uuid is the name given, so each call with a new name makes a new account.
            var created = DataLayerTests.Decode<AccountCreateResponse>(DataLayerTests.Send(api + "account/create",
                new Dictionary<string, string> { { "device", "android" }, { "name", name }, { "uuid", name } }));
            var headers = created.Session.ToModel<SessionModel, Revolve.ModelData.SessionModelData>().GetHeaderData();
            // The player id is read from main/main under the new account's session.
            var user = DataLayerTests.Decode<UserProfileResponse>(DataLayerTests.Send(api + "main/main", null, headers)).user;
            return new KeyValuePair<string, HTTP.Headers>(user.PlayerId, headers);
        }

        void Follow(HTTP.Headers follower, string playerId)
        {
            DataLayerTests.Decode<SuccessResponse>(DataLayerTests.Send(api + "friend/follow_request?request_player_id=" + playerId, null, follower));
        }

        static void Open(string button, string window)
        {
            Tap("MainTransition/" + Window() + "/" + button);
            Shown(window);
        }

        /// <summary>Waits until the window is open, shown and started.</summary>
        static void Shown(string window)
        {
            // Being the current window is not enough: it must also be active. The two extra frames
            // let its start run before the next tap.
            Run(() => Window() == window && Engine.Find("MainTransition/" + window).activeInHierarchy);
            Engine.Step();
            Engine.Step();
        }

        /// <summary>Taps the open dialog's positive button (the system one if open), then waits for it to close.</summary>
        static void Ok()
        {
            // When a system dialog is open, it is the one tapped.
            var system = TransitionSystem.GetDialogObject(true) != null;
            var dialog = TransitionSystem.GetDialogObject(system);
            Tap("RootCanvas/" + dialog.name + "/PositiveButton");
            // Once destroyed, the dialog object compares equal to null, so this waits for it to
            // close.
            Run(() => dialog == null);
        }

        void SearchFor(string playerId)
        {
            Engine.Type(Search + "PlayerIdInput", playerId);
            Tap(Search + "SearchButton");
            // The search answers with either a system dialog (not found, already followed) or a
            // normal one (the follow prompt).
            Run(() => Dialog(true) != null || Dialog() != null);
        }

        /// <summary>A second device: no stored account, on the title.</summary>
        void SecondDevice()
        {
            Engine.Reset();
            // The engine reset drops the server address, so it is set again before the stored
            // prefs are wiped.
            ServerFixture.PointAt(fixture.Server);
            PlayerPrefs.DeleteAll();
            Engine.LoadScene("Init");
            Run(() =>
            {
                var tapArea = Engine.Find("Title/tapArea");
                // The tap area is tapped on each frame it is visible, until the title window is
                // open and the data is initialised.
                if (tapArea != null && tapArea.activeSelf) Engine.Tap("Title/tapArea");
                return Window() == "TitleTopWindow" && InitializeDataContainer.Instance.isInit;
            });
        }

        void TakeOver(string playerId, string code)
        {
            Tap("MainTransition/TitleTopWindow/Menu/TransferButton");
            Engine.Type("RootCanvas/TransferDialog(Clone)/PlayerIdInput", playerId);
            Engine.Type("RootCanvas/TransferDialog(Clone)/TransferCodeInput", code);
            Tap("RootCanvas/TransferDialog(Clone)/PositiveButton");
            Run(() => Dialog(true) != null);
        }

        [Fact]
        public void Friends_FollowFoundPlayer_MutualListUnfollows_FollowerStays()
        {
            var other = Other("Other");
            // The other account follows me first, so my follow makes the pair mutual and the
            // mutual list shows one player.
            Follow(other.Value, MyId);
            Navi("Menu", "MenuWindow");
            Open("Friend", "FriendWindow");

            Open("IdSearch", "FriendIdSearchWindow");
            SearchFor(other.Key);
            Assert.Equal("このユーザーをフォローしますか？", Dialog());
            Assert.Equal(other.Key, Text("RootCanvas/UserProfileTwoButtonDialog(Clone)/Profile/UserProfilePlate(Clone)/PlayerId/Text"));
            Tap("RootCanvas/UserProfileTwoButtonDialog(Clone)/PositiveButton");
            Run(() => Dialog(true) == "フォローしました。");
            Ok();
            Shown("FriendWindow");

            Open("EachFollow", "FriendEachFollowWindow");
            const string plate = "MainTransition/FriendEachFollowWindow/List/Friend/FriendUserProfilePlate/";
            Run(() => Engine.Find(plate + "Profile/UserProfilePlate(Clone)/PlayerId/Text") != null
                && Text(plate + "Profile/UserProfilePlate(Clone)/PlayerId/Text") == other.Key);
            Assert.Equal("1", Text("MainTransition/FriendEachFollowWindow/EachFollowNum"));
            Tap(plate + "TapArea");
            Assert.Equal("このユーザーのフォローを解除しますか？", Dialog());
            Tap("RootCanvas/UserProfileTwoButtonDialog(Clone)/PositiveButton");
            Run(() => Dialog(true) == "フォローを解除しました。");
            Ok();
            // With the only mutual follow gone, the list reports that it is empty.
            Assert.Equal("相互フォローしているユーザーはいません。", Dialog());
            Ok();
            Shown("FriendWindow");

            Open("Follower", "FriendFollowerWindow");
            Run(() => Engine.Find("MainTransition/FriendFollowerWindow/List/Friend/FriendUserProfilePlate") != null);
            Assert.Equal("1", Text("MainTransition/FriendFollowerWindow/FollowerNum"));
            Assert.Equal("0／" + OutGameDataContainer.Instance.UserModel.ModelData.MaxFollowNum, Text("MainTransition/FriendFollowerWindow/FollowAbleNum"));
        }

        [Fact]
        public void Search_RefusesUnknownIdOwnIdAndShowsAlreadyFollowed()
        {
            var other = Other("Followed");
            Follow(OutGameDataContainer.Instance.SessionModel.GetHeaderData(), other.Key);
            Navi("Menu", "MenuWindow");
            Open("Friend", "FriendWindow");
            Open("IdSearch", "FriendIdSearchWindow");

            // An unknown id and my own id give the same "not found" answer.
            foreach (var id in new[] { "100000001", MyId })
            {
                SearchFor(id);
                Assert.Equal("ユーザーが見つかりませんでした。", Dialog(true));
                Ok();
            }

            SearchFor(other.Key);
            Assert.Equal("既にフォローしています。", Dialog(true));
            // An already followed player is shown in the system dialog with the profile, and no
            // normal dialog opens.
            Assert.Equal("UserProfileSingleButtonDialog(Clone)", TransitionSystem.GetDialogObject(true).name);
            Assert.Null(Dialog());
            Ok();
            Assert.Equal("FriendIdSearchWindow", Window());
        }

        [Fact]
        public void Transfer_IssuedCodeTakesTheAccountOverOnASecondDevice()
        {
            // The id is taken before the second device, whose reset replaces the container.
            var playerId = MyId;
            Navi("Menu", "MenuWindow");
            Open("Transfer", "TransferIssueWindow");
            Tap("MainTransition/TransferIssueWindow/IssueButton");
            Shown("TransferCodeViewWindow");
            var code = Text("MainTransition/TransferCodeViewWindow/TransferCode");
            Assert.Equal(PlayerPrefsManager.TransferCode, code);
            Assert.Equal(playerId, Text("MainTransition/TransferCodeViewWindow/PlayerId"));

            SecondDevice();
            TakeOver(playerId, code);
            Assert.Equal("引継ぎに成功しました。", Dialog(true));
            Ok();
            Tap("MainTransition/TitleTopWindow/TapArea");
            // Loading the my page scene takes longer, so the wait has a higher limit.
            Run(() => SceneManager.GetActiveScene().name == "Mypage" && Window() == "MypageTopWindow", 60);
            Assert.Equal(playerId, OutGameDataContainer.Instance.UserModel.ModelData.PlayerId);
        }

        [Fact]
        public void Takeover_WrongCodeIsRefused_AndKeepsNoAccount()
        {
            var playerId = MyId;
            Navi("Menu", "MenuWindow");
            Open("Transfer", "TransferIssueWindow");
            Tap("MainTransition/TransferIssueWindow/IssueButton");
            Shown("TransferCodeViewWindow");

            SecondDevice();
            TakeOver(playerId, "WRONG000");
            Assert.Equal("引継ぎデータが見つかりませんでした。\n入力内容をご確認のうえ\n再度、ご入力下さい。", Dialog(true));
            Ok();
            // A refused takeover stores no login: the id stays at -1.
            Assert.Equal(-1, PlayerPrefsManager.LoginId);
        }
    }
}
