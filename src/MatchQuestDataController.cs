/*
 * Drives a quest-detail window: it takes a quest through SetQuestCommonData and shows it with
 * MatchQuestInfoController. On the match button it checks both decks for maintenance cards and
 * requests quest start from the server, then the static EnterQuest queues the scene and window
 * sequence and starts the transition. Shared state lives in the OutGameDataContainer singleton:
 * the current deck, the user, session headers, the next-scene list and the lose action. In the
 * develop access type the header also gets a skip button that requests quest start and heads for
 * the result flow without a battle.
 */
using UnityEngine;
using System.Collections.Generic;
using Revolve.ApiResponseData;
using Revolve.Models;
using Revolve.ModelData;
using Assets.Revolve.Scripts.Utility.Prefab;
using Revolve.DataContainer;
using Revolve.ApiModels;
using HTTP;
using Revolve.Utility;
using Revolve.Utility.MonoBehaviour;
using LANLEDOR.TransitionSystem;
using System.Linq;
using UniRx;

public class MatchQuestDataController : MonoBehaviour
{
    [SerializeField] protected PrefabLoader windowHeader;		//ウインドウヘッダー化
	[SerializeField] protected PrefabLoader userProfileLoader;
    private UserProfilePlate userProfile = null;
    /// <summary>
    /// Loads the profile prefab on first access and caches its UserProfilePlate, so OnEnable and
    /// the partner callback share one instance.
    /// </summary>
    private UserProfilePlate UserProfile
    {
        get
        {
            if(userProfile != null)
            {
                return userProfile;
            }
            userProfileLoader.PrefabLoad();
            userProfile = userProfileLoader.GetScript<UserProfilePlate>();
            return userProfile;
        }
    }
    [SerializeField] private MatchQuestInfoController matchQuestInfo = null;
    private QuestCommonData questData = null;

    // Use this for initialization
    void Start()
    {
        var isDevelop = false;
        // Only the develop access type shows the skip button; every other type gets a header with
        // a single close action.
        isDevelop = UriMapper.AccessType == UriMapper.AccessTypes.Develop;
        if(!isDevelop)
        {
            var headerScript = windowHeader.GetScript<WindowHeaderManager>();
            var window = gameObject.GetComponent<LANLEDOR.TransitionSystem.Window>();

            headerScript.SetHeaderText("クエスト",
                () =>
                {
                    window.asyncCloseWindow(string.Empty);
                }
            );
        }else{
            var headerScript = windowHeader.GetScript<WindowHeaderManager>();
            var window = gameObject.GetComponent<LANLEDOR.TransitionSystem.Window>();

            headerScript.SetHeaderText("クエスト",
                "戻る",
                () =>
                {
                    window.asyncCloseWindow(string.Empty);
                },
                "スキップ",
                () =>
                {
                    // Sends the same quest_start request as OnMatchButton but without the
                    // maintenance checks; questData must already be set through
                    // SetQuestCommonData, or reading QuestId fails.
                    var sessionModel = SingletonMonoBehaviour<OutGameDataContainer>.Instance.SessionModel;
                    var headers = sessionModel.GetHeaderData ();
                    var api = new JsonApiModel ();

                    var isResult = false;
                    var currentDeckId = SingletonMonoBehaviour<OutGameDataContainer>.Instance.CurrentDeckId;
                    var deck = SingletonMonoBehaviour<OutGameDataContainer>.Instance.DeckList.FirstOrDefault(x => x.ModelData.DeckId == currentDeckId);
                    var partnerId = SingletonMonoBehaviour<OutGameDataContainer>.Instance.UserModel.ModelData.PartnerId;
                    // The query is built from the current state, e.g. quest q1, deck 3, leader
                    // card 100 and partner 7 give
                    // "?quest_id=q1&deck_id=3&main_card_id=100&partner_id=7".
                    string meta = "?quest_id=" + this.questData.QuestId + "&deck_id=" + currentDeckId + "&main_card_id=" + deck.GetLeaderCard().ModelData.CardId + "&partner_id=" + partnerId;
                    //Single
					api.GetRequest<QuestStartResponse> ("quest/quest_start"+meta, headers).Subscribe((QuestStartResponse res)=>
                    {
                        isResult = true;
                    });

                    //ひとまずエフェクトでブロッキングして対処
                    FrontWindowEffecter.BlockingUi(this, ()=>
                    {
                        // The blocking callback returns false until the subscription has set the
                        // flag, and only after that builds the transition.
                        if(isResult)
                        {
                            var outGameData = SingletonMonoBehaviour<OutGameDataContainer>.Instance;
                            outGameData.ClearNextSceneAndWindow();
                            if(questData.Cpu != null)
                            {
                                outGameData.IsCreateGlobalNavi = false;
                                outGameData.SetOpenWindowName("ResultWindow");
                                outGameData.PushNextSceneNameEnum(SceneNameEnum.Mypage);
                            }
                            // A fresh ResultDataContainer is filled with single mode and turn 1,
                            // so the next scene finds battle result data without a battle being
                            // played.
                            var res = new GameObject().AddComponent<ResultDataContainer>();
                            res.BattleMode = BattleDataContainer.BattleModeEnum.Single;
                            res.BattleTurn = 1; 
                            res.KeepDestory();

                            
                            outGameData.SetOpenWindowName("QuestSoloWindow");
                            outGameData.PushNextSceneNameEnum(SceneNameEnum.Mypage);
                            var deck1 = SingletonMonoBehaviour<OutGameDataContainer>.Instance.DeckList.FirstOrDefault(x => x.ModelData.DeckId == SingletonMonoBehaviour<OutGameDataContainer>.Instance.CurrentDeckId);
                            // When the quest has no enemy deck, the player's own deck is used for
                            // this card list, sorted by eNone instead of eElement.
                            var deck1Card1Model = questData.EnemyDeckModel != null ?questData.EnemyDeckModel.ToCardList(CardModel.SortOption.eElement): deck1.ToCardList(CardModel.SortOption.eNone);
                            outGameData.SetCurrentPlayQuestId(this.questData);

                            var battleModel = SingletonMonoBehaviour<BattleDataContainer>.Instance;
                            battleModel.KeepDestory();
                            battleModel.SetEnemyDeckCardList ( deck1.ToCardList(CardModel.SortOption.eNone) );
                            battleModel.SetUserData ( outGameData.UserModel.ModelData.Uid );
                            battleModel.SetUserDeckCardList ( deck1Card1Model );

                            // The scene to load comes from the next-scene list just filled, faded
                            // with a 0.3 interval.
                            var scene = outGameData.GetNextSceneNameEnum();
                            FadeSceneTransition.Instance.FadeChangeScene(scene, 0.3f);
                            
                            return true;
                        }
                        return false;
                    });
                }
            );
        }
    }
    /// <summary>
    /// Refreshes the profile plate with the current user each time the window is enabled; the first
    /// call also loads the prefab through UserProfile.
    /// </summary>
    private void OnEnable()
    {
        var userModel = SingletonMonoBehaviour<OutGameDataContainer>.Instance.UserModel;
        UserProfile.SetUserData(userModel);
    }

    /// <summary>
    /// Must run before either button handler, since both read questData; it also fills the info
    /// panel, which reads the quest's CPU and enemy deck.
    /// </summary>
    public void SetQuestCommonData(QuestCommonData questData)
    {
        this.questData = questData;
        matchQuestInfo.SetMatchQuestInfo(questData);
    }

    public void OnMatchButton()
    {
        // The player's deck is checked first, so a deck with maintenance cards shows the message
        // for key 2_1_3_2 and stops before the quest is inspected.
        var currentDeckId = SingletonMonoBehaviour<OutGameDataContainer>.Instance.CurrentDeckId;
        var currentDeck = SingletonMonoBehaviour<OutGameDataContainer>.Instance.GetCurrentDeck();
        if(currentDeck.IsInMaintenanceCard())
        {
            TransitionSystem.openDialog(
                "Dialog/SingleButtonDialog",
                R_M.Msg("2_1_3_2"),
                true
            );
            return;
        }
        // As in EnterQuest, a quest without an enemy deck is allowed and skips the enemy
        // maintenance check.
        var enemyDeckModel = this.questData.EnemyDeckModel;
        if(enemyDeckModel != null && enemyDeckModel.IsInMaintenanceCard())
        {
            TransitionSystem.openDialog(
                "Dialog/SingleButtonDialog",
                "このクエストはメンテナンス中です。\nお知らせをご確認ください。",
                true
            );
            return;
        }
        var sessionModel = SingletonMonoBehaviour<OutGameDataContainer>.Instance.SessionModel;
        var headers = sessionModel.GetHeaderData ();
        var api = new JsonApiModel ();

        // Stays null until the request's subscription assigns the response; the blocking callback
        // below enters the quest only once it is set.
        QuestStartResponse ret = null;
        var partnerId = SingletonMonoBehaviour<OutGameDataContainer>.Instance.UserModel.ModelData.PartnerId;
        string meta = "?quest_id=" + this.questData.QuestId + "&deck_id=" + currentDeckId + "&main_card_id=" + currentDeck.GetLeaderCard().ModelData.CardId + "&partner_id=" + partnerId;
        //Single
		api.GetRequest<QuestStartResponse> ("quest/quest_start"+meta, headers).Subscribe((QuestStartResponse res)=>
        {
            ret = res;
        });
        //ひとまずエフェクトでブロッキングして対処
        FrontWindowEffecter.BlockingUi(this, ()=>
        {
            if(ret != null)
            {
                EnterQuest(ret, questData);
                return true;
            }
            return false;
        });
    }

    /// <summary>
    /// Clears queued scenes, windows and adventure labels, then queues them in play order: start
    /// adventure, battle and result for CPU quests, end adventure, and last login for play mode 1
    /// or the solo quest window on Mypage otherwise. It then hands both decks and the drop effects
    /// to PreBattleAction and changes to the scene GetNextSceneNameEnum returns. Example: a CPU
    /// quest with only StartAdv set pushes Adv, Battle, Mypage, then Mypage again.
    /// </summary>
    public static void EnterQuest (Revolve.ApiResponseData.QuestStartResponse questStartResponse, QuestCommonData questData)
    {
        var outGameData = SingletonMonoBehaviour<OutGameDataContainer>.Instance;
        outGameData.ClearNextSceneAndWindow();
        outGameData.ClearAdvLabel();

        if (!string.IsNullOrEmpty (questData.StartAdv))
        {
            outGameData.EnqueueAdvLabel (questData.StartAdv);
            outGameData.PushNextSceneNameEnum(SceneNameEnum.Adv);
        }
        if(questData.Cpu != null)
        {
            outGameData.PushNextSceneNameEnum(SceneNameEnum.Battle);
            outGameData.IsCreateGlobalNavi = false;
            outGameData.SetOpenWindowName("ResultWindow");
            outGameData.PushNextSceneNameEnum(SceneNameEnum.Mypage);
            // The lose action runs later, after SetCurrentPlayQuestId below, so CurrentPlayQuest
            // then refers to this quest; it records the loss and replaces the queue with a return
            // to the solo quest window.
            outGameData.SetLoseAction(()=>
            {
                outGameData.Quests.AddLoseQuest(outGameData.CurrentPlayQuest.QuestId);
                outGameData.ClearNextSceneAndWindow();
                outGameData.ClearAdvLabel();
                outGameData.SetOpenWindowName("QuestSoloWindow");
                outGameData.PushNextSceneNameEnum(SceneNameEnum.Mypage);
                outGameData.IsCreateGlobalNavi = true;
            });
        }

        if (!string.IsNullOrEmpty (questData.EndAdv))
        {
            outGameData.EnqueueAdvLabel (questData.EndAdv);
            outGameData.PushNextSceneNameEnum(SceneNameEnum.Adv);
        }
        if(questData.Difficult.ModelData.PlayMode == 1)
        {
            // multiなのでログインへ戻す
            outGameData.PushNextSceneNameEnum(SceneNameEnum.Login);
        }else
        {
            outGameData.SetOpenWindowName("QuestSoloWindow");
            outGameData.PushNextSceneNameEnum(SceneNameEnum.Mypage);
        }

        var deck1 = SingletonMonoBehaviour<OutGameDataContainer>.Instance.DeckList.FirstOrDefault(x => x.ModelData.DeckId == SingletonMonoBehaviour<OutGameDataContainer>.Instance.CurrentDeckId);
        var deck1CardModel = questData.EnemyDeckModel != null ? questData.EnemyDeckModel.ToCardList(CardModel.SortOption.eNothing): deck1.ToCardList(CardModel.SortOption.eNothing);
        outGameData.SetCurrentPlayQuestId(questData);
        // Drop effect data from the response becomes model objects; a null list leaves this empty
        // instead of failing.
        var dropEffectModels = new List<UserDropEffectModel>();
        if(questStartResponse.DropEffectData != null)
        {
            foreach(var data in questStartResponse.DropEffectData)
            {
                dropEffectModels.Add(data.ToModel<UserDropEffectModel, UserDropEffectModelData>());
            }
        }
        var controllerType = GameEngine.ControllerType.PlayerOne;

        // A Preceding value of 2 makes the player the second controller; any other value,
        // including 0 or 1, keeps PlayerOne.
        if(questStartResponse.Preceding == 2)
        {
            controllerType = GameEngine.ControllerType.PlayerTwo;
        }
        PreBattleAction.PreBattleQuest(outGameData.UserModel.ModelData.Uid,
                                        questData, 
                                        deck1.ToCardList(CardModel.SortOption.eNone),
                                        deck1CardModel,
                                        controllerType,
                                        dropEffectModels);

        var scene = outGameData.GetNextSceneNameEnum();
        // Only the part before the first underscore is tested, so "ex3_01" gives "ex3", which
        // contains "ex", and clears the stocked EX quest id; an id without an underscore is tested
        // whole.
        string[] questids = questData.QuestId.Split ('_');
        if(questids[0].Contains("ex"))
        {
            SingletonMonoBehaviour<OutGameDataContainer>.Instance.Quests.stockExQuestId = string.Empty;
        }

        SceneTransitionConfig config;
        // Only a battle scene gets the tips wait while loading; both configs otherwise share black
        // fades, a 0.3 interval and async loading.
        if(scene == SceneNameEnum.Battle)
        {
            config = new SceneTransitionConfig
            {
                SceneName = scene.ToString(),
                inTransitionType = TransitionType.BlackFade,
                outTransitionType = TransitionType.BlackFade,
                waitTransitionType = TransitionWaitType.Tips,
                PreLoadSceneFunc = null,
                EndLoadSceneFunc = null,
                LoadingWait = true,
                Interval = 0.3f,
                AsyncLoad = true
            };
        }else
        {
            config = new SceneTransitionConfig
            {
                SceneName = scene.ToString(),
                inTransitionType = TransitionType.BlackFade,
                outTransitionType = TransitionType.BlackFade,
                PreLoadSceneFunc = null,
                EndLoadSceneFunc = null,
                LoadingWait = true,
                Interval = 0.3f,
                AsyncLoad = true
            };
        }
        FadeSceneTransition.Instance.ChangeScene(config);
    }
    public void OnPartnerButton()
    {
        // After a partner change, the profile plate is refreshed with the updated user model.
        PartnerActionUtility.OpenPartnerChangeWindow(
            this,
            ()=>
            {
                var userModel = SingletonMonoBehaviour<OutGameDataContainer>.Instance.UserModel;
                UserProfile.SetUserData(userModel);
            },
            false);
    }
}
