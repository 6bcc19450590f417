/*
 * Settles a finished battle with the server and passes the outcome to the result screen's
 * ResultDataController. preProcessing picks a finish path by battle mode. Each path sends its
 * request, and its response callback stores the rewards or updates local player data and then sets
 * isCompleate. isPreProcessing holds the window back until that flag is set and any screen fade
 * has ended. onWindowOpen then starts the display for the mode. For single and tutorial battles it
 * also applies the rewards, experience, rank, gold and deck additions held in the fields to the
 * local user data.
 */
using System.Collections.Generic;
using System.Linq;
using Revolve;
using Revolve.ApiModels;
using Revolve.ApiResponseData;
using Revolve.ModelData;
using Revolve.Models;
using Revolve.Utility;
using Revolve.DataContainer;
using Revolve.Utility.MonoBehaviour;
using UniRx;

public class ResultWindowController : LANLEDOR.TransitionSystem.WindowControllerAbstract {
    /// <summary>
    /// Set only inside a server response callback; isPreProcessing reads it to decide when the
    /// window may open.
    /// </summary>
    bool isCompleate = false;
    /// <summary>
    /// Filled by SingleFinish's response handler and credited in SetSingleResult. Both lists start
    /// empty, so the loops there do nothing when the response has no drops.
    /// </summary>
    private List<RewardModel> normalDropReward = new List<RewardModel>();
    private List<RewardModel> rareDropReward = new List<RewardModel>();
    private QuestCommonData questData;
    /// <summary>
    /// Each of these four stays null when the matching list in the response is empty;
    /// SetSingleResult checks for null before crediting it.
    /// </summary>
    private RewardModel clearReward;
    private RewardModel speedClearReward;
    private RewardModel noContinueClearReward;
    private RewardModel firstClearReward;
    /// <summary>
    /// Whole single-battle response, kept for SetSingleResult; it is null until SingleFinish's
    /// handler runs.
    /// </summary>
    private QuestFinishResponse questFinishData;
    private string exQuestId;


    public override void preProcessing()
    {
        SingletonMonoBehaviour<OutGameDataContainer>.Instance.IsCreateGlobalNavi = true;
        SingletonMonoBehaviour<ResultDataContainer>.Instance.UnKeepDestory();
        if (!parent.activeSelf) {
            parent.SetActive(true);
        }
        // Single and Tutorial share the quest finish path. Any other mode only logs, so
        // isCompleate is never set and isPreProcessing keeps returning true.
        switch (SingletonMonoBehaviour<ResultDataContainer>.Instance.BattleMode) {
            case BattleDataContainer.BattleModeEnum.Single:
            case BattleDataContainer.BattleModeEnum.Tutorial:
                SingleFinish();
                break;
            case BattleDataContainer.BattleModeEnum.FreeMatch:
                FreeFinish();
                break;
            case BattleDataContainer.BattleModeEnum.RankMatch:
                RankFinish();
                break;
            default:
                UnityEngine.Debug.Log("BattleMode : Not Supported => " + SingletonMonoBehaviour<ResultDataContainer>.Instance.BattleMode);
                break;
        }
    }

    void SingleFinish()
    {
        var session = SingletonMonoBehaviour<OutGameDataContainer>.Instance.SessionModel;
        var apiModel = Singleton<JsonApiModel>.Instance;
        var outGameData = SingletonMonoBehaviour<OutGameDataContainer>.Instance;
        questData = outGameData.CurrentPlayQuest;

        // The query is built by plain concatenation. result is always 1 and clear_turn is the
        // battle's turn count, giving for example ?quest_id=Q&deck_id=D&result=1&clear_turn=7.
        var query = "?" +
                         "quest_id=" + questData.QuestId +
                         "&deck_id=" + outGameData.CurrentDeckId +
                         "&result=1" +
                         "&clear_turn=" + SingletonMonoBehaviour<ResultDataContainer>.Instance.BattleTurn.ToString();

        // Only the first entry of each clear-reward list is turned into a model, while every rare
        // and normal drop is converted and appended. The response is stored before isCompleate is
        // set, so SetSingleResult can rely on it.
        System.Action<QuestFinishResponse> endAction = (res) => {
            if(0 < res.ClearReward.Count )
            {
                clearReward = res.ClearReward[0].ToModel<RewardModel, RewadModelData>();
            }
            if(0 < res.SpeedClearReward.Count)
            {
                speedClearReward = res.SpeedClearReward[0].ToModel<RewardModel, RewadModelData>();
            }
            if (0 < res.NoContinueClearReward.Count)
            {
                noContinueClearReward = res.NoContinueClearReward[0].ToModel<RewardModel, RewadModelData>();
            }
            if (0 < res.FirstClearReward.Count)
            {
                firstClearReward = res.FirstClearReward[0].ToModel<RewardModel, RewadModelData>();
            }

            foreach(var dropReward in res.RareDropReward) {
                rareDropReward.Add(dropReward.ToModel<RewardModel, RewadModelData>());
            }
            foreach(var dropReward in res.NormalDropReward) {
                normalDropReward.Add(dropReward.ToModel<RewardModel, RewadModelData>());
            }

            questFinishData = res;
            isCompleate = true;
        };

        var tutorialState = PlayerPrefsManager.TutorialState;
        // While the saved tutorial state is below the finished value, the local state moves to
        // battle-end and the server is told the same, in parallel with the quest finish request.
        if(tutorialState < Revolve.Config.Config.TutorialStateFinish)
        {
            PlayerPrefsManager.SetTutorialState(Revolve.Config.Config.TutorialStateBattleEnd);
            var nextTutorialStep = "?tutorial_state=" + Revolve.Config.Config.TutorialStateBattleEnd.ToString();
            // WhenAll emits once, with an array of both results, and only after both sources
            // complete. The tutorial source emits null, so the non-null element picked below is
            // the quest finish response.
            Observable.WhenAll(
                Observable.Create<QuestFinishResponse>(observer =>
                {
                    apiModel.GetRequest<SuccessResponse>("account/tutorial_state" + nextTutorialStep, session.GetHeaderData())
                            .Subscribe(_ => {
                        AppsFlyerHelper.SendTutorialCompletion();
                        // Null marks this slot as the tutorial acknowledgement, so FirstOrDefault
                        // skips it.
                        observer.OnNext(null);
                        observer.OnCompleted();
                            });
                    return Disposable.Empty;
                }),
                apiModel.GetRequest<QuestFinishResponse>("quest/quest_finish"+ query, session.GetHeaderData())
            ).Subscribe(resArry =>
            {
                var questFinishData = resArry.FirstOrDefault(x => x != null);
                // If no element is non-null, nothing is stored and isCompleate stays false.
                if (questFinishData == null) { return; }
                endAction(questFinishData);
            });

            // Returning here keeps the quest finish request below from being sent a second time.
            return;
        }
        
        // Outside the tutorial, endAction is subscribed directly as the success handler.
        apiModel.GetRequest<QuestFinishResponse>("quest/quest_finish"+ query, session.GetHeaderData())
            .Subscribe(endAction);
    }

    /// <summary>
    /// Reports a free match result by POST. Once the server answers, it updates mission counters,
    /// prepares the experience display and adds any decks granted by the match.
    /// </summary>
    void FreeFinish()
    {
        var enemy = SingletonMonoBehaviour<ResultDataContainer>.Instance.EnemyData;
        var isBattleWin = SingletonMonoBehaviour<ResultDataContainer>.Instance.BattleResult == GameEngine.GameResultEnum.Win;
        var postDatas = new Dictionary<string, string>();
        var battleKey = SingletonMonoBehaviour<OutGameDataContainer>.Instance.LastBattleKey;
        postDatas.Add("battle_user_id", enemy.UserId.ToString());
        postDatas.Add("battle_key", battleKey);
        // result is 1 for a win and 0 otherwise; reason is the end type's integer value and the
        // battle log is sent empty.
        postDatas.Add("result", isBattleWin ? "1" : "0");
        postDatas.Add("elapsed_turn", SingletonMonoBehaviour<ResultDataContainer>.Instance.BattleTurn.ToString());
        postDatas.Add("reason",((int)SingletonMonoBehaviour<ResultDataContainer>.Instance.BattlEndType).ToString());
        postDatas.Add("client_battle_log", string.Empty);

        var session = SingletonMonoBehaviour<OutGameDataContainer>.Instance.SessionModel;
        var apiModel = Singleton<JsonApiModel>.Instance;
        apiModel.PostRequest<RoomEndResponse>("room/multi_result", postDatas, session.GetHeaderData())
            .Subscribe(res => {
                var outGameData = SingletonMonoBehaviour<OutGameDataContainer>.Instance;
                // The stored battle key is cleared only after the server has accepted the result.
                outGameData.SetLastBattleKey(string.Empty);
                
                outGameData.Mission.UserActionData.FreePlayCount++;
                // A win extends the streak and raises the best streak if the streak is now higher;
                // any other result resets the streak to 0. For example, best 3 and streak 3
                // followed by a win gives streak 4 and best 4.
                if (isBattleWin)
                {
                    outGameData.Mission.UserActionData.FreeWinCount++;
                    outGameData.Mission.UserActionData.FreeSuccession++;
                    outGameData.Mission.UserActionData.HighestFreeSuccession =
                        System.Math.Max(outGameData.Mission.UserActionData.HighestFreeSuccession,
                            outGameData.Mission.UserActionData.FreeSuccession);
                }
                else
                {
                    outGameData.Mission.UserActionData.FreeSuccession = 0;
                }
                
                var userRankModel = outGameData.UserModel.GetUserRankModel();
                var nextModel = userRankModel.GetNextRankModel(1);
                // The next rank is shown only if the experience after this battle reaches its
                // total. For example, Exp 950 + GetExp 100 = 1050 reaches TotalExp 1000 and
                // selects the next rank. When there is no next rank, the current one is used.
                var isNextRank = nextModel != null && nextModel.ModelData.TotalExp <= outGameData.UserModel.ModelData.Exp + res.GetExp;
                var resultData = parent.GetComponent<ResultDataController>();
                // This call receives the experience from before the gain, which is why AddUserExp
                // runs only after it.
                resultData.SetStatusResult_IsStart(
                    userRankModel,
                    isNextRank ? nextModel : userRankModel,
                    outGameData.UserModel.ModelData.Exp,
                    res.GetExp);
                var decks = outGameData.DeckList;
                 if (0 < res.AddDeckList.Count)
                {
                    foreach (var deckData in res.AddDeckList)
                    {
                        decks.Add(deckData.ToModel<DeckModel, DeckModelData>());
                    }
                }
                outGameData.AddUserExp(res.GetExp);
                isCompleate = true;
            });
    }

    /// <summary>
    /// Sends the same report as FreeFinish. This response also carries rank points, which are added
    /// to the match's total and shown next to the previous total.
    /// </summary>
    void RankFinish()
    {
        
        var enemy = SingletonMonoBehaviour<ResultDataContainer>.Instance.EnemyData;
        var postDatas = new Dictionary<string, string>();
        var isBattleWin = SingletonMonoBehaviour<ResultDataContainer>.Instance.BattleResult == GameEngine.GameResultEnum.Win;
        var battleKey = SingletonMonoBehaviour<OutGameDataContainer>.Instance.LastBattleKey;
        postDatas.Add("battle_user_id", enemy.UserId.ToString());
        postDatas.Add("battle_key", battleKey);
        postDatas.Add("result", isBattleWin ? "1" : "0");
        postDatas.Add("elapsed_turn", SingletonMonoBehaviour<ResultDataContainer>.Instance.BattleTurn.ToString());
        postDatas.Add("reason", ((int)SingletonMonoBehaviour<ResultDataContainer>.Instance.BattlEndType).ToString());
        postDatas.Add("client_battle_log", string.Empty);
        
        var session = SingletonMonoBehaviour<OutGameDataContainer>.Instance.SessionModel;
        var apiModel = Singleton<JsonApiModel>.Instance;
        apiModel.PostRequest<RoomEndResponse>("room/multi_result", postDatas, session.GetHeaderData())
            .Subscribe(res => {
                var matchId = SingletonMonoBehaviour<OutGameDataContainer>.Instance.LastBattleRankMatchId;
                // Read before AddRankMatchPoint so that SetRankResult gets the pre-battle points,
                // for example 120 before and 15 gained.
                var currentPoint = SingletonMonoBehaviour<OutGameDataContainer>.Instance.Multi.GetRankMatchPoint(matchId);
                var resultData = parent.GetComponent<ResultDataController>();
                SingletonMonoBehaviour<OutGameDataContainer>.Instance.Multi.AddRankMatchPoint(matchId, res.GetRankPoint);
                SingletonMonoBehaviour<OutGameDataContainer>.Instance.Mission.UserActionData.RankPlayCount++;
                if (isBattleWin)
                {
                    SingletonMonoBehaviour<OutGameDataContainer>.Instance.Mission.UserActionData.RankWinCount++;
                    SingletonMonoBehaviour<OutGameDataContainer>.Instance.Mission.UserActionData.RankSuccession++;
                    SingletonMonoBehaviour<OutGameDataContainer>.Instance.Mission.UserActionData.HighestRankSuccession =
                        System.Math.Max(SingletonMonoBehaviour<OutGameDataContainer>.Instance.Mission.UserActionData.HighestRankSuccession,
                            SingletonMonoBehaviour<OutGameDataContainer>.Instance.Mission.UserActionData.RankSuccession);
                }
                else
                {
                    SingletonMonoBehaviour<OutGameDataContainer>.Instance.Mission.UserActionData.RankSuccession = 0;
                }
                
                var userRankModel = SingletonMonoBehaviour<OutGameDataContainer>.Instance.UserModel.GetUserRankModel();
                var nextModel = userRankModel.GetNextRankModel(1);
                var isNextRank = nextModel != null && nextModel.ModelData.TotalExp <= SingletonMonoBehaviour<OutGameDataContainer>.Instance.UserModel.ModelData.Exp + res.GetExp;
                resultData.SetStatusResult(
                    userRankModel,
                    isNextRank && nextModel != null ? nextModel : userRankModel,
                    SingletonMonoBehaviour<OutGameDataContainer>.Instance.UserModel.ModelData.Exp,
                    res.GetExp);
                resultData.SetRankResult(currentPoint, res.GetRankPoint);
                var decks = SingletonMonoBehaviour<OutGameDataContainer>.Instance.DeckList;
                if (0 < res.AddDeckList.Count)
                {
                    foreach (var deckData in res.AddDeckList)
                    {
                        decks.Add(deckData.ToModel<DeckModel, DeckModelData>());
                    }
                }
                // Experience is added last, so SetStatusResult above still saw the old value.
                SingletonMonoBehaviour<OutGameDataContainer>.Instance.AddUserExp(res.GetExp);
                isCompleate = true;
            });
    }

    /// <summary>
    /// Returns true, which keeps the window in preprocessing, until a finish callback has set
    /// isCompleate and no fade is running.
    /// </summary>
    public override bool isPreProcessing()
    {
        return !isCompleate || FadeSceneTransition.Instance.IsFading.Value;
    }

    public override void onWindowCreate() {
        UnityEngine.Debug.Log("ResultWindowController onWindowCreate");
    }

    public override void onWindowDestroy() {
        UnityEngine.Debug.Log("ResultWindowController onWindowDestroy");
    }

    /// <summary>
    /// The three mode checks are separate ifs. Single and Tutorial apply the stored quest results
    /// here. The match modes only start displays whose data their finish callbacks already set.
    /// </summary>
    public override void onWindowOpen() {
        var resultData = SingletonMonoBehaviour<ResultDataContainer>.Instance;
        if (resultData.BattleMode == BattleDataContainer.BattleModeEnum.Single || resultData.BattleMode == BattleDataContainer.BattleModeEnum.Tutorial)
        {
            SetSingleResult();
        }

        if (SingletonMonoBehaviour<ResultDataContainer>.Instance.BattleMode == BattleDataContainer.BattleModeEnum.RankMatch)
        {
            parent.GetComponent<ResultDataController>().StartRankResult();
        }

        if (SingletonMonoBehaviour<ResultDataContainer>.Instance.BattleMode == BattleDataContainer.BattleModeEnum.FreeMatch)
        {
            parent.GetComponent<ResultDataController>().StartStatusResult();
        }
    }

    public override void onWindowClose() {
        UnityEngine.Debug.Log("ResultWindowController onWindowClose");
    }

    public override void onUpdate() {
    }

    /// <summary>
    /// Records one more win for a quest in the local quest dictionaries, choosing the dictionary by
    /// the text before the first underscore. For example, "story_01" gives the prefix "story" and
    /// updates StoryQuests; an id without an underscore uses the whole id as prefix. Each keyword
    /// check is separate, so a prefix containing several keywords updates every matching
    /// dictionary, and a prefix matching none changes nothing. An id not yet in a dictionary gets a
    /// new entry with WinCount 1 and LoseCount 0.
    /// </summary>
    public void UpdateClearQuest(string questId)
    {
        if (string.IsNullOrEmpty(questId))
        {
            return;
        }

        var questIdParts = questId.Split('_');
        if (questIdParts[0].Contains("story"))
        {
            var userQuestDict = SingletonMonoBehaviour<OutGameDataContainer>.Instance.Quests.StoryQuests;
            if (!userQuestDict.ContainsKey(questId))
            {
                var tmpQuestModel = new UserQuestModelData();
                tmpQuestModel.QuestId = questId;
                tmpQuestModel.LoseCount = 0;
                tmpQuestModel.WinCount = 1;
                userQuestDict.Add(questId, tmpQuestModel);
            }
            else
            {
                var tmpQuestModel = userQuestDict[questId];
                // Increments WinCount on the entry read from the dictionary; LoseCount is left as
                // it is.
                tmpQuestModel.WinCount++;
            }
        }
        if (questIdParts[0].Contains("partner"))
        {
            var userQuestDict = SingletonMonoBehaviour<OutGameDataContainer>.Instance.Quests.PartnerQuests;
            if (!userQuestDict.ContainsKey(questId))
            {
                var tmpQuestModel = new UserQuestModelData();
                tmpQuestModel.QuestId = questId;
                tmpQuestModel.LoseCount = 0;
                tmpQuestModel.WinCount = 1;
                userQuestDict.Add(questId, tmpQuestModel);
            }
            else
            {
                var tmpQuestModel = userQuestDict[questId];
                tmpQuestModel.WinCount++;
            }
        }
        if (questIdParts[0].Contains("event"))
        {
            var userQuestDict = SingletonMonoBehaviour<OutGameDataContainer>.Instance.Quests.EventQuests;
            if (!userQuestDict.ContainsKey(questId))
            {
                var tmpQuestModel = new UserQuestModelData();
                tmpQuestModel.QuestId = questId;
                tmpQuestModel.LoseCount = 0;
                tmpQuestModel.WinCount = 1;
                userQuestDict.Add(questId, tmpQuestModel);
            }
            else
            {
                var tmpQuestModel = userQuestDict[questId];
                tmpQuestModel.WinCount++;
            }
        }
        if (questIdParts[0].Contains("daily"))
        {
            var userQuestDict = SingletonMonoBehaviour<OutGameDataContainer>.Instance.Quests.DailyQuests;
            if (!userQuestDict.ContainsKey(questId))
            {
                var tmpQuestModel = new UserQuestModelData();
                tmpQuestModel.QuestId = questId;
                tmpQuestModel.LoseCount = 0;
                tmpQuestModel.WinCount = 1;
                userQuestDict.Add(questId, tmpQuestModel);
            }
            else
            {
                var tmpQuestModel = userQuestDict[questId];
                tmpQuestModel.WinCount++;
            }
        }
        if (questIdParts[0].Contains("ex"))
        {
            var userQuestDict = SingletonMonoBehaviour<OutGameDataContainer>.Instance.Quests.ExQuests;
            if (!userQuestDict.ContainsKey(questId))
            {
                var tmpQuestModel = new UserQuestModelData();
                tmpQuestModel.QuestId = questId;
                tmpQuestModel.LoseCount = 0;
                tmpQuestModel.WinCount = 1;
                userQuestDict.Add(questId, tmpQuestModel);
            }
            else
            {
                var tmpQuestModel = userQuestDict[questId];
                tmpQuestModel.WinCount++;
            }
        }
    }

    /// <summary>
    /// Pushes the stored quest finish data into ResultDataController and then applies it to the
    /// local player data. It relies on questFinishData having been set by SingleFinish's handler,
    /// which isCompleate signals.
    /// </summary>
    private void SetSingleResult()
    {
        var resultData = parent.GetComponent<ResultDataController>();
        var playData = SingletonMonoBehaviour<OutGameDataContainer>.Instance.CurrentPlayQuest;
        resultData.SetClearResult(clearReward,
            speedClearReward,
            noContinueClearReward,
            firstClearReward,
            questFinishData.Exp,
            questFinishData.RewardMedal,
            playData);
        // The gold shown is base gold plus drop gold, for example 300 + 50 = 350; the same two
        // amounts are added to the user below.
        resultData.SetDropResult(questFinishData.Gold + questFinishData.DropGold,
            normalDropReward,
            rareDropReward);

        // The current rank and experience are read before the user model is changed further down.
        // This lets the status display run from the old values to the new rank given in the
        // response.
        var userModel = SingletonMonoBehaviour<OutGameDataContainer>.Instance.UserModel;
        var currentUserRank = userModel.GetUserRankModel();
        var newUserRank = UserRankModel.GetUserRankModel(questFinishData.Rank);
        var exp = userModel.ModelData.Exp;
        
        resultData.SetStatusResult(
            currentUserRank,
            newUserRank,
            exp,
            questFinishData.Exp);

        // Counts this win in the local quest records.
        UpdateClearQuest(playData.QuestId);

        // Each clear reward is credited only if the response held one, while every rare and normal
        // drop is credited.
        if (clearReward != null)
        {
            clearReward.AddReward();
        }

        if (speedClearReward != null)
        {
            speedClearReward.AddReward();
        }

        if (noContinueClearReward != null)
        {
            noContinueClearReward.AddReward();
        }

        if (firstClearReward != null)
        {
            firstClearReward.AddReward();
        }

        foreach (var rewardModel in rareDropReward)
        {
            rewardModel.AddReward();
        }

        foreach (var rewardModel in normalDropReward)
        {
            rewardModel.AddReward();
        }

        // Medals, experience and gold are added to the user, while rank and both stone balances
        // are replaced by the server's values.
        ReceiveManager.RecieveItem("medal", questFinishData.RewardMedal);
        userModel.ModelData.Exp += questFinishData.Exp;
        userModel.ModelData.Rank = questFinishData.Rank;
        userModel.ModelData.StoneFree = questFinishData.StoneFree;
        userModel.ModelData.StonePayment = questFinishData.StonePayment;
        userModel.ModelData.Gold += questFinishData.Gold;
        userModel.ModelData.Gold += questFinishData.DropGold;
		
        resultData.SetExResult(questFinishData.ExQuestId);
        var decks = SingletonMonoBehaviour<OutGameDataContainer>.Instance.DeckList;
        // currentUserRank was read before Rank was overwritten, so this compares the old rank with
        // the new one. For example, old 4 and new 5 triggers RankUp with the model for the new
        // rank.
        if (currentUserRank.ModelData.Rank < questFinishData.Rank)
        {
            userModel.RankUp(userModel.GetUserRankModel());
        }
        if (0 < questFinishData.AddDeckList.Count)
        {
            foreach (var deckData in questFinishData.AddDeckList)
            {
                decks.Add(deckData.ToModel<DeckModel, DeckModelData>());
            }
        }
        
        // A null or empty ExQuestId leaves any previously stored id in place.
        if (!string.IsNullOrEmpty(questFinishData.ExQuestId))
        {
            SingletonMonoBehaviour<OutGameDataContainer>.Instance.Quests.stockExQuestId = questFinishData.ExQuestId;
        }

        // Runs after every user field above has been written.
        SingletonMonoBehaviour<OutGameDataContainer>.Instance.ChangeUserModel();
    }
}
