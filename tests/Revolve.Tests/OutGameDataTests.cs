using System;
using System.Collections.Generic;
using System.Linq;
using LANLEDOR.TransitionSystem;
using Revolve.ApiModels;
using Revolve.ApiResponseData;
using Revolve.DataContainer;
using Revolve.ModelData;
using Revolve.Models;
using Revolve.Utility;
using Revolve.Utility.MonoBehaviour;
using UniRx;
using UnityEngine;
using Xunit;

namespace Revolve.Tests
{
    /// <summary>The jobs that go through JsonApiModel and OutGameDataContainer.</summary>
    [Collection("server")]
    public class OutGameDataTests : IDisposable
    {
        /// <summary>
        /// The fixture and its server are shared by every test in the "server" collection, and
        /// xUnit runs the tests of one collection one at a time.
        /// </summary>
        readonly ServerFixture fixture;

        public OutGameDataTests(ServerFixture fixture)
        {
            this.fixture = fixture;
            // Each test starts from a reset engine that points at the shared server.
            UnityEngine.StandIn.Engine.Reset();
            ServerFixture.PointAt(fixture.Server);
        }

        public void Dispose()
        {
            // ApiDelay is set on the shared server, so the 5-second delay from the timeout test is
            // reset here before the next test.
            fixture.Server.ApiDelay = TimeSpan.Zero;
            UnityEngine.StandIn.Engine.Reset();
        }

        /// <summary>
        /// Pumps frames until the request produces a value or an error. On failure it returns
        /// default(T) and sets error.
        /// </summary>
        static T Call<T>(IObservable<T> request, out Exception error)
        {
            var result = default(T);
            Exception failed = null;
            var done = false;
            request.Subscribe(x => { result = x; done = true; }, e => { failed = e; done = true; });
            DataLayerTests.Run(() => done);
            error = failed;
            return result;
        }

        /// <summary>
        /// Use this overload only where the request must succeed.
        /// </summary>
        static T Call<T>(IObservable<T> request)
        {
            Exception error;
            var result = Call(request, out error);
            Assert.Null(error);
            return result;
        }

        /// <summary>Logs in, loads the master into SQLite and fills OutGameDataContainer from main/main.</summary>
        static OutGameDataContainer Start(string name)
        {
            var init = DataLayerTests.Bootstrap("1.0.0");
            var session = DataLayerTests.Login(init, name);
            var master = Call(Singleton<JsonApiModel>.Instance.GetRequest<MasterResponse>("master/master", session.GetHeaderData()));
            // Only fields shaped as tables (row key to column map) go to SQLite. Each table is
            // named after its field and gets the row values only.
            foreach (var field in typeof(MasterResponse).GetFields().Where(x => x.FieldType == typeof(Dictionary<string, Dictionary<string, string>>)))
                SQLiteTool.Utility.Insert(field.Name, ((Dictionary<string, Dictionary<string, string>>)field.GetValue(master)).Values.ToList());

            // The container is a component, so it needs a GameObject to live on.
            var container = new GameObject("OutGameData").AddComponent<OutGameDataContainer>();
            // Interval and the tests take their request headers from container.SessionModel, so
            // the session is set first.
            container.SetSessionModel(session);
            var profile = Call(Singleton<JsonApiModel>.Instance.GetRequest<UserProfileResponse>("main/main", session.GetHeaderData()));
            container.SetUserModel(profile.user.ToModel<UserModel, UserModelData>());
            container.SetDeckList(profile.deckList.Select(x => x.ToModel<DeckModel, DeckModelData>()).ToList());
            container.SetCardList(profile.userCardList.Select(x => x.ToModel<UserCardModel, UserCardModelData>()).ToList());
            // Only title_id is kept from each row. A row without that key throws.
            container.SetUserTitleIdList(profile.titleIdList.Select(x => x["title_id"]).ToList());
            container.SetUserPartners(profile.userPartnerList);
            container.SetUserExchanges(profile.userExchangeList);
            container.SetUserItems(profile.userItems.Item);
            container.SetUserCostumeItems(profile.userItems.CostumeItem);
            // main/main fills only the received achievements; normal missions and action data come
            // from Interval.
            container.Mission.InsertReceivedList(profile.AchieveMission);
            container.Quests.SetUserQuests(profile.userQuests);
            return container;
        }

        static void Interval(OutGameDataContainer container)
        {
            // Repeats the client's main/interval refresh of missions and quests.
            var page = Call(Singleton<JsonApiModel>.Instance.GetRequest<MyPageResponse>("main/interval", container.SessionModel.GetHeaderData()));
            container.Mission.InsertReceivedList(page.AchieveMission);
            container.Mission.InsertModelList(page.NormalMission);
            container.Mission.UserActionData = page.ActionData;
            container.Mission.SetUserPartnerActionData(page.PartnerActionData);
            container.Quests.SetUserQuests(page.userQuests);
        }

        [Fact]
        public void MainMain_FillsContainer_AndLocalChangesFollowTheServer()
        {
            var container = Start("cards");
            // The "cards" account starts with 3 of card_0001.
            Assert.Equal(3, container.GetHaveCardNum("card_0001"));
            var gold = container.UserModel.ModelData.Gold;

            // card/sell as CardSellDataController does it: the local change, then the request.
            var sell = new SellCardModel("card_0001");
            // Sells 2 of the 3, leaving 1.
            sell.ModelData.Num = 2;
            container.SubCard("card_0001", 2);
            container.UserModel.ModelData.Gold += sell.GetSellPrice();
            Call(Singleton<JsonApiModel>.Instance.GetRequest<CardSellResponse>("card/sell?cards=" + SellCardModel.ListToIdString(new List<SellCardModel> { sell }), container.SessionModel.GetHeaderData()));

            var server = Call(Singleton<JsonApiModel>.Instance.GetRequest<UserProfileResponse>("main/main", container.SessionModel.GetHeaderData()));
            // The sell price of these two cards is 20. The local gold must match the server after
            // the request.
            Assert.Equal(gold + 20, container.UserModel.ModelData.Gold);
            Assert.Equal(container.UserModel.ModelData.Gold, server.user.Gold);
            // The local count of 1 must equal the server's count.
            Assert.Equal(container.GetHaveCardNum("card_0001"), server.userCardList.Single(x => x.CardId == "card_0001").Num);
        }

        [Fact]
        public void AddUserExp_EnoughForTheLastRankReachesIt()
        {
            var container = Start("maxrank");
            // 3200 is the total exp of rank 10, the last row of user_rank.
            container.AddUserExp(3200 - container.UserModel.ModelData.Exp);
            // Exp exactly at the threshold must reach rank 10 and not stop at 9.
            Assert.Equal(10, container.UserModel.ModelData.Rank);
        }

        [Fact]
        public void ApiErrorAndTimeout_ReachWindowErrorHandle()
        {
            var container = Start("errors");
            // Dialogs are created under RootCanvas, so it must exist before any API error.
            new GameObject("RootCanvas");
            UnityEngine.StandIn.Engine.AddComponentFilled<TransitionSystem>(new GameObject("MainTransition"));
            // A delegate, so the text is read after each failing request and not once here.
            Func<string> dialog = () => TransitionSystem.GetDialogObject(true).transform.Find("Message").GetComponent<UnityEngine.UI.Text>().text;
            Exception error;
            // The "errors" account does not own title_999.
            Call(Singleton<JsonApiModel>.Instance.GetRequest<SuccessResponse>("user/title_change?title_id=title_999", container.SessionModel.GetHeaderData()), out error);
            var api = Assert.IsType<ApiException>(error);
            Assert.Equal("title_not_owned", api.ModelData.Code);
            Assert.Equal("その称号は持っていません。", dialog());
            Assert.Equal(ApiException.TransitionCodeMyPage, api.ModelData.TransitionCode);
            // This dialog is closed so the timeout's dialog is the one read next.
            TransitionSystem.closeDialog(true);

            // A 5-second server delay against a 1-second client timeout forces the timeout. It is
            // reported as code "999".
            fixture.Server.ApiDelay = TimeSpan.FromSeconds(5);
            // A new JsonApiModel keeps the 1-second timeout off the singleton used by other
            // requests.
            Call(new JsonApiModel { TimeOutSecond = 1 }.GetRequest<MyPageResponse>("main/interval", container.SessionModel.GetHeaderData()), out error);
            Assert.Equal("999", Assert.IsType<ApiException>(error).ModelData.Code);
            Assert.Equal("通信に失敗しました。", dialog());
        }

        [Fact]
        public void Mission_ProgressFromQuestAndRewardCredited()
        {
            var container = Start("missions");
            var headers = container.SessionModel.GetHeaderData();
            // Starting and then clearing story1_0 (result=1) is what moves ach_001 to Succeed.
            Call(Singleton<JsonApiModel>.Instance.GetRequest<QuestStartResponse>("quest/quest_start?quest_id=story1_0&deck_id=1&main_card_id=card_0001&partner_id=partner_001", headers));
            Call(Singleton<JsonApiModel>.Instance.GetRequest<QuestFinishResponse>("quest/quest_finish?quest_id=story1_0&deck_id=1&result=1&clear_turn=5", headers));
            // Mission state reaches MissionManager only through the interval refresh.
            Interval(container);

            var first = MissionManager.GetAchieveMissions().First(x => x.Item1.MissionId == "ach_001");
            Assert.Equal(UserMissionModel.MissionState.Succeed, first.Item1.State);
            // ach_002 opens only once ach_001 is received.
            Assert.DoesNotContain(MissionManager.GetAchieveMissions(), x => x.Item1.MissionId == "ach_002");

            var gold = container.UserModel.ModelData.Gold;
            // The server credits the reward; the client applies it locally through ReceiveManager.
            var res = Call(Singleton<JsonApiModel>.Instance.GetRequest<MissionRecieveResponse>("mission/receive", new Dictionary<string, string> { { "mission_id", "ach_001" } }, headers));
            ReceiveManager.RecieveItem(res.RewardId, res.RewardAmount);
            // Adding the id locally is what makes ach_002 show up.
            container.Mission.UserReceivedMissionIds.Add("ach_001");

            Assert.Equal(gold + 500, container.UserModel.ModelData.Gold);
            Assert.Contains(MissionManager.GetAchieveMissions(), x => x.Item1.MissionId == "ach_002" && x.Item1.State != UserMissionModel.MissionState.Succeed);
            Exception error;
            // A second receive of the same mission is rejected with "mission_received".
            Call(Singleton<JsonApiModel>.Instance.GetRequest<MissionRecieveResponse>("mission/receive", new Dictionary<string, string> { { "mission_id", "ach_001" } }, headers), out error);
            Assert.Equal("mission_received", Assert.IsType<ApiException>(error).ModelData.Code);
        }
    }
}
