/*
 * Holds the player's out-of-game state in one singleton MonoBehaviour: session, user, decks,
 * cards, items, costumes, partners, quests, missions, rank-match points, exchanges, pack times and
 * monthly purchase totals. It also keeps FIFO queues that carry the next scene, the next windows
 * and conversation labels from one screen to the next. The Set methods replace a whole collection
 * at once. Methods such as AddCard, SubCard, SubItem, AddUserExp and AddLoseQuest then change
 * those stored models in place. Most getters hand out the stored references themselves, so every
 * caller shares and can change the same objects. The Set methods must run before the matching
 * lookups and mutators, because most maps stay null until they are set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Revolve.ApiResponseData;
using Revolve.Models;
using Revolve.Utility;
using Revolve.Utility.MonoBehaviour;

namespace Revolve.DataContainer
{
    /// <summary>
    /// アウトゲーム用のデータを格納するクラス.
    /// </summary>
    public class OutGameDataContainer : SingletonMonoBehaviour<OutGameDataContainer>
    {
        /// <summary>
        /// セッションモデル.
        /// </summary>
        SessionModel sessionModel;

        /// <summary>
        /// ユーザーモデル.
        /// </summary>
        UserModel userModel;

        /// <summary>
        /// デッキリスト.
        /// </summary>
        List<DeckModel> deckList;

        /// <summary>
        /// カードリスト.
        /// </summary>
        Dictionary<string, UserCardModel> userCardList;

        /// <summary>
        /// ユーザーTitleIDリスト.
        /// </summary>
        List<string> userTitleIdList;

        /// <summary>
        /// 初期化チェック.
        /// </summary>
        bool isInit;

        /// <summary>
        /// お知らせ差分チェックフラグ.
        /// </summary>
        public bool IsUpdatePresent;

        /// <summary>
        /// プレゼントボックス中身
        /// </summary>
        Dictionary<string, UserPresentModel> userPresentMap;

        /// <summary>
        /// インフォメーションマップ
        /// </summary>
        Dictionary<string, MasterInformationModel> informationMap;

        /// <summary>
        /// インフォメーションの差分を見るフラグ
        /// </summary>
        public bool IsUpdateInformation;

        /// <summary>
        /// セッションモデルのゲッター.
        /// </summary>
        /// <value>セッションモデル.</value>
        public SessionModel SessionModel
        {
            get
            {
                // Returns null until SetSessionModel has been called.
                return this.sessionModel;
            }
        }

        /// <summary>
        /// ユーザーモデルのゲッター.
        /// </summary>
        /// <value>ユーザーモデル.</value>
        public UserModel UserModel
        {
            get
            {
                // Returns the stored instance, so AddUserExp and the other changes made through
                // this reference are seen by all holders.
                return this.userModel;
            }
        }

        /// <summary>
        /// ユーザーモデルの非同期受け取りStreamのゲッター.
        /// </summary>
        /// <value>ユーザーモデルの非同期受け取りStream.</value>
        public System.IObservable<UserModel> UserModelChangeStream
        {
            get
            {
                // AsObservable wraps the Subject, so subscribers can only listen and cannot push
                // values themselves. Values are sent only by ChangeUserModel, which SetUserModel
                // and AddUserExp call.
                return UniRx.Observable.AsObservable(userModelChangeStream);
            }
        }

        /// <summary>
        /// ユーザーモデルのStreamObject.
        /// </summary>
        /// <value>ユーザーモデルのStreamObject.</value>
        UniRx.Subject<UserModel> userModelChangeStream = new UniRx.Subject<UserModel>();

        /// <summary>
        /// デッキリストのゲッター.
        /// </summary>
        /// <value>デッキリスト.</value>
        public List<DeckModel> DeckList
        {
            get
            {
                // Returns the list passed to SetDeckList, or null before that call.
                return this.deckList;
            }
        }

        /// <summary>
        /// カレントデッキの取得.
        /// </summary>
        /// <returns>カレントデッキ情報.</returns>
        public DeckModel GetCurrentDeck()
        {
            // Reads the deck id from PlayerPrefsManager on each call and matches it against
            // DeckId. Returns null when no deck has that id, and throws if SetDeckList was never
            // called.
            return DeckList.Find(x => x.ModelData.DeckId == currentDeckId);
        }

        /// <summary>
        /// カードリストのゲッター.
        /// </summary>
        /// <value>カードリスト.</value>
        public Dictionary<string, UserCardModel> UserCardMap
        {
            get
            {
                // Exposes the live dictionary, including cards whose Num is 0, so edits through it
                // skip the checks in SubCard.
                return this.userCardList;
            }
        }

        /// <summary>
        /// カードリストのゲッター.
        /// </summary>
        /// <value>カードリスト.</value>
        public List<UserCardModel> UserCardList
        {
            get
            {
                // Builds a new list on each access and leaves out entries whose Num is exactly 0.
                // A card taken down to 0 by SubCard stays in UserCardMap but is missing here.
                return new List<UserCardModel>(userCardList.Values).FindAll(x => x.ModelData.Num != 0);
            }
        }


        /// <summary>
        /// ユーザーTitleIDリストのゲッター.
        /// </summary>
        /// <value>ユーザーTitleIDリスト.</value>
        public List<string> UserTitleIdList
        {
            get
            {
                return this.userTitleIdList;
            }
        }

        /// <summary>
        /// 最後に行ったバトルキー.
        /// </summary>
        /// <value>最後に行ったバトルキー.</value>
        public string LastBattleKey
        {
            get
            {
                // Empty until SetLastBattleKey stores a key.
                return lastBattleKey;
            }
        }

        /// <summary>
        /// 最後に行ったバトルキー.
        /// </summary>
        string lastBattleKey = string.Empty;

        /// <summary>
        /// 最後に行ったランクマッチID
        /// </summary>
        public string LastBattleRankMatchId = string.Empty;

        /// <summary>
        /// カレントのデッキId.
        /// </summary>
        /// <value>カレントのデッキId.</value>
        public int CurrentDeckId
        {
            get
            {
                // Read fresh on every access through the private property below, so a
                // SetCurrentDeckId call shows up at once.
                return currentDeckId;
            }
        }

        /// <summary>
        /// カレントのデッキId.
        /// </summary>
        /// <value>カレントのデッキId.</value>
        int currentDeckId
        {
            get
            {
                // Nothing is cached in this class, and the persisted value in PlayerPrefsManager
                // is the only source.
                return PlayerPrefsManager.CurrentDeckId;
            }
        }

        /// <summary>
        /// 初期化されたかどうかのゲッター.
        /// </summary>
        /// <value>初期化されたかどうか.</value>
        public bool IsInit
        {
            get
            {
                // False until SetIsInit(true) is called; nothing in this class sets it on its own.
                return this.isInit;
            }
        }

        /// <summary>
        /// プレゼントボックス情報のゲッター
        /// </summary>
        /// <value>プレゼントボックス情報</value>
        public Dictionary<string, UserPresentModel> UserPresentMap
        {
            get
            {
                // Null until SetPresentMap is called; the caller's dictionary is stored as it is,
                // not copied.
                return userPresentMap;
            }
        }

        /// <summary>
        /// インフォメーション情報のゲッター
        /// </summary>
        public Dictionary<string, MasterInformationModel> InformationMap
        {
            get
            {
                // Null until SetInformationMap is called.
                return informationMap;
            }
        }



        /// <summary>
        /// 管理パックの情報
        /// </summary>
        public Dictionary<string, UserManagementPackModel> ManagementMap { get; private set;}

        /// <summary>
        /// ミッションコンテナ
        /// </summary>
        public UserMissionManager Mission = new UserMissionManager();

        /// <summary>
        /// クエストコンテナ
        /// </summary>
        public UserQuestManager Quests = new UserQuestManager();

        /// <summary>
        /// マルチ対戦関連
        /// </summary>
        public MultiDataManager Multi = new MultiDataManager();

        /// <summary>
        /// お部屋が出来た時発行されるイベント.
        /// </summary>
        public Func<System.IObservable<UniRx.Unit>> CreateOnRoomActionAsObservable { get { return createOnRoomActionAsObservable; } }
        /// <summary>
        /// Null until SetCreateOnRoomActionAsObservable is called, so callers of
        /// CreateOnRoomActionAsObservable must check it before invoking.
        /// </summary>
        Func<System.IObservable<UniRx.Unit>> createOnRoomActionAsObservable;

        /// <summary>
        /// 最後に入った観戦ルーム情報.
        /// </summary>
        public MatchRoom.RoomMatchData LastRoomData { get { return lastRoomData; } }
        /// <summary>
        /// Holds the last value given to SetLastRoomData, or null if none was given.
        /// </summary>
        MatchRoom.RoomMatchData lastRoomData;

        /// <summary>
        /// 通信結果のキャッシュ.
        /// </summary>
        public ResponseCacheManager ResponseCache = new ResponseCacheManager();

        /// <summary>
        /// 現在選択しているクエスト.
        /// </summary>
        public QuestCommonData CurrentPlayQuest { get { return currentPlayQuest; } }
        /// <summary>
        /// Set by SetCurrentPlayQuestId. It is null before that call.
        /// </summary>
        QuestCommonData currentPlayQuest;


        /// <summary>
        /// ナビを画面下に作り直すかのフラグ
        /// </summary>
        public bool IsCreateGlobalNavi = true;

        /// <summary>
        /// セッションモデルのセット.
        /// </summary>
        /// <param name="value">セッションモデル</param>
        public void SetSessionModel(SessionModel value)
        {
            // Stored without a change notification, unlike SetUserModel.
            this.sessionModel = value;
        }

        /// <summary>
        /// ユーザーモデルのセット.
        /// </summary>
        /// <param name="value">ユーザーモデル</param>
        public void SetUserModel(UserModel value)
        {
            // The model is stored before the push, so subscribers that read UserModel see the new
            // value. A null value is pushed too.
            this.userModel = value;
            ChangeUserModel();
        }

        /// <summary>
        /// デッキリストのセット.
        /// </summary>
        /// <param name="value">デッキリスト</param>
        public void SetDeckList(List<DeckModel> value)
        {
            // Replaces the list reference; GetCurrentDeck searches whatever list is stored here.
            this.deckList = value;
        }

        /// <summary>
        /// ユーザーモデルの状態が変更された際にStreamObjectにPUSHする.
        /// </summary>
        public void ChangeUserModel()
        {
            // A UniRx Subject calls its observers one after another inside OnNext, so every
            // subscriber has run by the time this returns.
            this.userModelChangeStream.OnNext(this.userModel);
        }

        /// <summary>
        /// Adds the experience, then raises the rank once for each next-rank threshold the new
        /// total reaches. For example, Exp 90 plus 20 gives 110; if the next rank needs a TotalExp
        /// of 100, the rank goes up by one, and the loop goes on while the following threshold is
        /// also reached. It stops at UserRankModel.GetMaxRank(), or when there is no following
        /// model, so the rank never climbs past the max. Subscribers are notified once,
        /// after the final rank is stored.
        /// </summary>
        public void AddUserExp(int getExp)
        {
            // Exp is added before the rank loop, so the thresholds are compared against the new
            // total.
            UserModel.ModelData.Exp += getExp;
            var currentRank = UserModel.ModelData.Rank;
            // GetUserRankModel must find a model for the current rank, or the GetNextRankModel
            // call on its result throws.
            var nextRank = UserRankModel.GetUserRankModel(currentRank).GetNextRankModel();
            // 上のランクのモデルがNULLでない かつ 次のランクが必要経験値を超えていた場合
            while (nextRank != null && nextRank.ModelData.TotalExp <= UserModel.ModelData.Exp
                   && currentRank < UserRankModel.GetMaxRank())
            {
                // The rank is raised by one step at a time and not copied from nextRank, so this
                // relies on rank models that follow each other without gaps.
                currentRank++;
                nextRank = nextRank.GetNextRankModel();

                // Stops early when the chain runs out or the next model is above the max rank, so
                // nextRank is never read past the end.
                if (nextRank == null || UserRankModel.GetMaxRank() < nextRank.ModelData.Rank)
                {
                    break;
                }
            }
            // The rank is written only once, after the loop. Subscribers therefore see a single
            // jump, for example from 3 to 5, and not each step between.
            UserModel.ModelData.Rank = currentRank;
            ChangeUserModel();
        }

        /// <summary>
        /// カードリストのセット.
        /// </summary>
        /// <param name="value">カードリスト</param>
        public void SetCardList(List<UserCardModel> value)
        {
            // Replaces the whole map, so earlier AddCard and SubCard changes are dropped.
            // ToDictionary throws ArgumentException if two cards share a CardId.
            userCardList = value.ToDictionary(x => x.ModelData.CardId);
        }

        /// <summary>
        /// カードの追加.
        /// </summary>
        /// <param name="CardId">カードId.</param>
        /// <param name="Amount">追加数量.</param>
        public void AddCard(string CardId, int Amount)
        {
            // Needs SetCardList first, or userCardList is null and this throws.
            if (userCardList.ContainsKey(CardId))
            {
                // Amount is added as given, with no range check.
                userCardList[CardId].ModelData.Num += Amount;
            }
            else
            {
                // A card that is not yet in the map gets a new record whose Num starts at Amount.
                var userCardModelData = new Revolve.ModelData.UserCardModelData();
                userCardModelData.CardId = CardId;
                userCardModelData.Num = Amount;

                // ToModel wraps the data record in its model type, which is what the map stores.
                userCardList.Add(CardId, userCardModelData.ToModel <UserCardModel, Revolve.ModelData.UserCardModelData>());
            }
        }

        /// <summary>
        /// カレントのユーザーパートナーモデルを取得
        /// </summary>
        /// <returns>カレントのユーザーパートナーモデル</returns>
        public UserPartnerModel GetCurrentUserPartnerModel()
        {
            // Needs UserModel and SetUserPartners both set. An unowned PartnerId gives null
            // through GetUserPartnerModel.
            return GetUserPartnerModel(UserModel.ModelData.PartnerId);
        }

        public UserPartnerModel GetUserPartnerModel(string partnerId)
        {
            // This returns null after logging. GetUserPartner builds a default model in the same
            // case instead.
            if (!UserPartners.ContainsKey(partnerId))
            {
                UnityEngine.Debug.LogError("所持していないパートナーの参照");
                return null;
            }
            return UserPartners[partnerId];
        }

        /// <summary>
        /// カードの消費.
        /// </summary>
        /// <param name="CardId">カードId.</param>
        /// <param name="Amount">消費数量.</param>
        public void SubCard(string CardId, int Amount)
        {
            // Only an existing entry with at least Amount copies is reduced. For example, with Num
            // 3, an Amount of 3 leaves Num at 0 and the entry stays in the map.
            if (userCardList.ContainsKey(CardId))
            {
                if (userCardList[CardId].ModelData.Num < Amount)
                {
                    // When there are too few copies, the count is left unchanged and only an error
                    // is logged; callers get no return value to check.
                    UnityEngine.Debug.LogError("Target Card is Shortage => " + CardId);
                }
                else
                {
                    userCardList[CardId].ModelData.Num -= Amount;
                }
            }
            else
            {
                // An unknown id is logged and changes nothing.
                UnityEngine.Debug.LogError("Target Card is Not Found => " + CardId);
            }
        }

        /// <summary>
        /// アイテムの消費.
        /// </summary>
        /// <param name="itemId">アイテムId.</param>
        /// <param name="Amount">消費数量.</param>
        public void SubItem(string itemId, int Amount)
        {
            // Works like SubCard, but on the UserItems counts. It needs SetUserItems first, or
            // UserItems is null and this throws.
            if (UserItems.ContainsKey(itemId))
            {
                if (UserItems[itemId] < Amount)
                {
                    UnityEngine.Debug.LogError("Target item is Shortage => " + itemId);
                }
                else
                {
                    // A shortage leaves the count as it was, and an item used up to 0 keeps its
                    // key.
                    UserItems[itemId] -= Amount;
                }
            }
            else
            {
                UnityEngine.Debug.LogError("Target Card is Not Found => " + itemId);
            }
        }

        /// <summary>
        /// 所持しているかのチェック
        /// </summary>
        /// <returns>trueだと所持しているよ</returns>
        /// <param name="CardId">カード ID</param>
        public bool CheckCardPossession(string CardId)
        {
            // Tests only that the key exists, so a card whose Num has dropped to 0 still counts as
            // possessed.
            return userCardList.ContainsKey(CardId);
        }

        /// <summary>
        /// 所持数を調べるやつ
        /// </summary>
        /// <returns>The have card number.</returns>
        /// <param name="cardId">Card identifier.</param>
        public int GetHaveCardNum(string cardId)
        {
            // This is the only card lookup that checks for a null map. It returns 0 before
            // SetCardList runs.
            if (userCardList == null)
            {
                return 0;
            }
            
            // Returns the stored count, 0 included, and returns 0 for ids that are not in the map.
            return userCardList.ContainsKey(cardId) ? userCardList[cardId].ModelData.Num : 0;
        }

        /// <summary>
        /// カレントのデッキIdをセットする.
        /// </summary>
        /// <param name="value">カレントのデッキId.</param>
        public void SetCurrentDeckId(int value)
        {
            // Persists through PlayerPrefsManager. GetCurrentDeck then reads it back on its next
            // call.
            PlayerPrefsManager.SetCurrentDeckId(value);
        }

        /// <summary>
        /// 初期化されたかどうかをセットする.
        /// </summary>
        /// <param name="value">初期化されたかどうか.</param>
        public void SetIsInit(bool value)
        {
            // Only flips the flag that IsInit reports; loading of the data is done elsewhere.
            this.isInit = value;
        }

        /// <summary>
        /// ユーザーTitleIDリストをセットする.
        /// </summary>
        /// <param name="value">ユーザーTITLE_ID リスト</param>
        public void SetUserTitleIdList(List<string> value)
        {
            // Stores the caller's list reference as it is.
            this.userTitleIdList = value;
        }

        /// <summary>
        /// 会話ラベルのキュー.
        /// </summary>
        Queue<string> advLabelQueue = new Queue<string>();

        /// <summary>
        /// 会話ラベルリストから取得
        /// </summary>
        /// <returns>会話ラベル</returns>
        public string DequeueAdvLabel()
        {
            // An empty queue gives string.Empty, so callers cannot tell it apart from an empty
            // label that was enqueued.
            if (0 < this.advLabelQueue.Count)
            {
                return this.advLabelQueue.Dequeue();
            }
            return string.Empty;
        }

        /// <summary>
        /// 会話リストを見る
        /// </summary>
        /// <returns>会話ラベル</returns>
        public string CheckNextAdvLabel()
        {
            if (0 < this.advLabelQueue.Count)
            {
                // Peek leaves the label in the queue; DequeueAdvLabel is the call that consumes
                // it.
                return this.advLabelQueue.Peek();
            }
            return string.Empty;
        }

        /// <summary>
        /// 会話リストに追加する
        /// </summary>
        /// <param name="label">会話ラベル</param>
        public void EnqueueAdvLabel(string label)
        {
            // Labels come out in the order they are added.
            this.advLabelQueue.Enqueue(label);
        }

        /// <summary>
        /// 会話リストを空にする
        /// </summary>
        public void ClearAdvLabel()
        {
            // Drops all pending labels, both peeked and unread.
            this.advLabelQueue.Clear();
        }

        /// <summary>
        /// 次に開くWindow名をキューにセットする
        /// NOTE:遷移先で自由なwindowを開く事が出来る
        /// </summary>
        /// <param name="windowName">Window name.</param>
        public void SetOpenWindowName(string windowName)
        {
            // Queued and not replaced, so several windows can be lined up and each one is taken
            // out by a single GetOpenWindowName call.
            openWindowNameQueue.Enqueue(windowName);
        }

        /// <summary>
        /// 次に開くWindow名を取得する
        /// </summary>
        /// <returns>The open window name.</returns>
        public string GetOpenWindowName()
        {
            // An empty queue returns string.Empty without logging.
            if (openWindowNameQueue.Count <= 0)
            {
                return string.Empty;
            }
            string name = openWindowNameQueue.Dequeue();

            // A null or empty name that was queued still uses up its slot and comes back as
            // string.Empty.
            if (string.IsNullOrEmpty(name))
            {
                return string.Empty;
            }
            return name;
        }

        /// <summary>
        /// NOTE:NextSceneを開く時に開きたいWindow名をキューにセットする
        /// </summary>
        Queue<string> openWindowNameQueue = new Queue<string>();

        /// <summary>
        /// 次に開くSceneのキュー.
        /// </summary>
        Queue<SceneNameEnum> nextSceneNameQueue = new Queue<SceneNameEnum>();

        /// <summary>
        /// 次に開くSceneをキューからデキューする
        /// </summary>
        /// <returns>次に開くSceneを示すEnum</returns>
        public SceneNameEnum GetNextSceneNameEnum()
        {
            // Each call consumes one scene, so a second call returns the following queued scene.
            if (0 < this.nextSceneNameQueue.Count)
            {
                return this.nextSceneNameQueue.Dequeue();
            }

            // An empty queue is logged as an error, and Mypage is returned as the fallback scene.
            UnityEngine.Debug.LogError("OutGameDataContainer::GetNextSceneNameEnum is Empty");
            return SceneNameEnum.Mypage;
        }


        /// <summary>
        /// 敗北かのアクションデリゲート.
        /// </summary>
        System.Action onLoseAction;

        /// <summary>
        /// ノーコンテストかのアクションデリゲート.
        /// </summary>
        System.Action onNoContestAction;

        /// <summary>
        /// 敗北かのアクションセット
        /// </summary>
        public void SetLoseAction(System.Action onLoseAction)
        {
            // Replaces any earlier action instead of adding to it, and the action stays set after
            // it has been invoked.
            this.onLoseAction = onLoseAction;
        }

        /// <summary>
        /// ノーコンテストかのアクションデリゲート.
        /// </summary>
        public void SetNoContestAction(System.Action onNoContestAction)
        {
            // Same replace-not-combine rule as SetLoseAction.
            this.onNoContestAction = onNoContestAction;
        }

        /// <summary>
        /// お部屋が出来た時発行されるイベント.
        /// </summary>
        public void SetCreateOnRoomActionAsObservable(Func<System.IObservable<UniRx.Unit>> createOnRoomActionAsObservable)
        {
            // Stores the factory. It is invoked only by whoever reads
            // CreateOnRoomActionAsObservable.
            this.createOnRoomActionAsObservable = createOnRoomActionAsObservable;
        }

        /// <summary>
        /// ルームデータのセット用.
        /// </summary>
        /// <param name="roomData">部屋情報.</param>
        public void SetLastRoomData(MatchRoom.RoomMatchData roomData)
        {
            // Stored as given; LastRoomData returns this same reference.
            lastRoomData = roomData;
        }

        /// <summary>
        /// 負けだった時に次に開くSceneを返す
        /// .これは負けた時に勝手に呼ばれる
        /// </summary>
        /// <returns>The next scene name enum.</returns>
        public SceneNameEnum GetLoseNextSceneNameEnum()
        {
            // The lose action runs before the dequeue, so an action that pushes or clears scenes
            // changes the scene that is returned.
            if (null != this.onLoseAction)
            {
                this.onLoseAction();
            }
            // Consumes one scene from the queue, with the same Mypage fallback as
            // GetNextSceneNameEnum.
            return GetNextSceneNameEnum();
        }

        /// <summary>
        /// ノーコンテスト時に返す値.
        /// </summary>
        /// <returns>The lose next scene name enum.</returns>
        public SceneNameEnum GetNoContestNextSceneNameEnum()
        {
            // Same order as GetLoseNextSceneNameEnum: the action first, then one scene is
            // dequeued.
            if (null != this.onNoContestAction)
            {
                UnityEngine.Debug.Log("*****NoContest!*****");
                this.onNoContestAction();
            }
            return GetNextSceneNameEnum();
        }

        /// <summary>
        /// 次に開くSceneを見る
        /// NOTE:更新をしてはいけない
        /// </summary>
        /// <returns>次に開くSceneを示すEnum</returns>
        public SceneNameEnum CheckNextSceneNameEnum()
        {
            // Peek leaves the queue as it is. An empty queue gives Init here, while
            // GetNextSceneNameEnum falls back to Mypage.
            if (0 < this.nextSceneNameQueue.Count)
            {
                return this.nextSceneNameQueue.Peek();
            }
            return SceneNameEnum.Init;
        }

        /// <summary>
        /// 次に開くwindowとsceneをクリアする関数
        /// SceneManagerで使うためにpublic
        /// </summary>
        public void ClearNextSceneAndWindow()
        {
            // Clears both the scene queue and the window queue; ClearNextSceneNameEnum clears only
            // the scenes.
            this.nextSceneNameQueue.Clear();
            this.openWindowNameQueue.Clear();
        }

        public void PushNextSceneNameEnum(SceneNameEnum sceneName)
        {
            // Appended at the back, so scenes pushed earlier are returned first.
            nextSceneNameQueue.Enqueue(sceneName);
        }

        public void ClearNextSceneNameEnum()
        {
            // Leaves the window queue as it is.
            nextSceneNameQueue.Clear();
        }

        /// <summary>
        /// 次動くべきクエストの情報をセット
        /// </summary>
        /// <param name="quest">クエスト情報</param>
        public void SetCurrentPlayQuestId(QuestCommonData quest)
        {
            // Stores the whole quest data object, not an id, despite the method name.
            currentPlayQuest = quest;
        }

        /// <summary>
        /// 動いたバトルキーをセット
        /// </summary>
        /// <param name="battleKey">Battle key.</param>
        public void SetLastBattleKey(string battleKey)
        {
            // LastBattleKey returns this value until the next call.
            lastBattleKey = battleKey;
        }

        /// <summary>
        /// ショップの年齢チェックフラグ
        /// </summary>
        public DateTime ShopAgeLastCheckTime { get; private set;}

        /// <summary>
        ///最後にチェックしたショップの年代カテゴリ 
        /// </summary>
        public ShopAgeCategoryType ShopAgeCategory { get; private set;}

        /// <summary>
        /// ショップの年齢チェックに失敗したので過去に出たのにチェックされる
        /// </summary>
        /// <param name="category">Category.</param>
        public void SetShopAgeCategory(ShopAgeCategoryType category)
        {
            // The category and the local time of the check are stored together, so the time shows
            // when the category was recorded.
            ShopAgeCategory = category;
            ShopAgeLastCheckTime = DateTime.Now;
        }

        /// <summary>
        /// Unknown is the first member and so the default value of ShopAgeCategory.
        /// </summary>
        public enum ShopAgeCategoryType
        {
            Unknown,
            Under16,
            Under20,
            Over20,
        }

        /// <summary>
        /// プレゼントボックス情報のセット
        /// </summary>
        /// <param name="presentMap">プレゼントボックス情報</param>
        public void SetPresentMap(Dictionary<string, UserPresentModel> presentMap)
        {
            userPresentMap = presentMap;
        }

        /// <summary>
        /// インフォメーション情報のセット
        /// </summary>
        /// <param name="informationMap">インフォメーション情報</param>
        public void SetInformationMap(Dictionary<string, MasterInformationModel> informationMap)
        {
            this.informationMap = informationMap;
        }

        public void SetManagementMap(List<Revolve.ModelData.UserManagementPackModelData> managementMap)
        {
            // Each data record is wrapped in its model before being keyed.
            var userManagementModels = managementMap.Select(x => x.ToModel<UserManagementPackModel, Revolve.ModelData.UserManagementPackModelData>());
            // Replaces the whole map. ToDictionary throws if two records share a PackId.
            this.ManagementMap = userManagementModels.ToDictionary(x => x.ModelData.PackId);
        }

        /// <summary>
        /// Needs SetManagementMap first, or ManagementMap is null and this throws.
        /// </summary>
        public bool CheckHalfPack(string packId)
        {
            if (ManagementMap.ContainsKey(packId))
            {
                // For a known pack, the result is the negation of TimeHelper.CheckBorderTimeOver
                // applied to the stored UpdateAt.
                return !TimeHelper.CheckBorderTimeOver(ManagementMap[packId].ModelData.UpdateAt);
            }
            // A pack with no record returns true.
            return true;
        }

        public void UpdateHalfPack(string packId)
        {
            if (ManagementMap.ContainsKey(packId))
            {
                // An existing record has its UpdateAt moved to the current local time.
                ManagementMap[packId].ModelData.UpdateAt = System.DateTime.Now;
            }
            else
            {
                var addPackModel = new Revolve.ModelData.UserManagementPackModelData();
                addPackModel.PackId = packId;
                addPackModel.UpdateAt = System.DateTime.Now;
                // The indexer inserts the new record. Later CheckHalfPack calls then test this
                // UpdateAt.
                ManagementMap[packId] = addPackModel.ToModel<UserManagementPackModel, Revolve.ModelData.UserManagementPackModelData>();
            }
        }

        /// <summary>
        /// 現在の月の累計購入額用変数
        /// ログインごとに更新
        /// </summary>
        public int ShopTotalPurchase { get; private set; }

        /// <summary>
        /// 最終購入時刻
        /// </summary>
        public DateTime ShopLastPurchase { get; private set; }

        public void InitTotalPurchase(int purchase, DateTime date)
        {
            // Stores the starting values without a month check; GetTotalPurchase applies that
            // check when it reads them.
            ShopTotalPurchase = purchase;
            ShopLastPurchase = date;
        }

        public int GetTotalPurchase()
        {
            // Only the month number is compared. For example, a last purchase in month 4 read in
            // month 5 gives 0, while a read in month 4 gives the stored total.
            return ShopLastPurchase.Month == DateTime.Now.Month ? ShopTotalPurchase : 0;
        }

        public void SetTotalPurchase(int purchase)
        {
            // Adds onto the month-checked total, so a new month starts from zero. For example,
            // 3000 stored in month 4 plus a purchase of 500 in month 5 gives 500, and in month 4
            // it gives 3500.
            ShopTotalPurchase = GetTotalPurchase() + purchase;
            // Moves the purchase time to now, so the next month check is made against this
            // purchase.
            ShopLastPurchase = DateTime.Now;
        }

        /// <summary>
        /// ミッション・達成ミッション関連
        /// </summary>
        public class UserMissionManager
        {

            /// <summary>
            /// ミッションの状態
            /// </summary>
            public enum MissionState
            {
                /// <summary>
                /// 閉じてる
                /// </summary>
                Close,

                /// <summary>
                /// 挑戦中
                /// </summary>
                Challenging,

                /// <summary>
                ///達成中(報酬受け取り未)
                /// </summary>
                Complete,

                /// <summary>
                /// 受け取り済み
                /// </summary>
                Received,

                /// <summary>
                /// 時間切れ
                /// </summary>
                TimeOver,
            }


            /// <summary>
            /// 受取済みミッションのリスト
            /// </summary>
            public HashSet<string> UserReceivedMissionIds = new HashSet<string>();

            /// <summary>
            /// ユーザーパートナー進捗リスト
            /// </summary>
            public Dictionary<string, Revolve.ModelData.UserPartnerActionDataModelData> UserPartnerActionData { get; private set; }

            /// <summary>
            /// 通常ミッションリスト
            /// </summary>
            public List<Revolve.ModelData.UserMissionModelData> UserNormalMissionDataList = null;

            /// <summary>
            /// ユーザーミッション・クエスト進捗
            /// </summary>
            public Revolve.ModelData.UserActionDataModelData UserActionData = null;


            /// <summary>
            /// ユーザーパートナーの進捗情報をセットする
            /// </summary>
            public void SetUserPartnerActionData(List<Revolve.ModelData.UserPartnerActionDataModelData> data)
            {
                // Replaces the map on each call. Add throws if two entries share a PartnerId, and
                // a null list throws at ForEach.
                UserPartnerActionData = new Dictionary<string, Revolve.ModelData.UserPartnerActionDataModelData>();
                data.ForEach(x => 
                {
                    UserPartnerActionData.Add(x.PartnerId, x);
                });
            }



            /// <summary>
            /// 報酬受け取りリストに追加する
            /// </summary>
            public void InsertReceivedList(List<Revolve.ModelData.UserReceivedMissionModelData> ids)
            {
                // UnionWith skips ids that are already present. The set only grows and is never
                // cleared by this class.
                UserReceivedMissionIds.UnionWith(ids.Select(x => x.MissionId));
            }

            /// <summary>
            /// 通常ミッション情報をキャッシュとしてセットする
            /// </summary>
            public void InsertModelList(List<Revolve.ModelData.UserMissionModelData> models)
            {
                // The first call copies the list, so later changes to the caller's list are not
                // seen here.
                if (UserNormalMissionDataList == null)
                {
                    UserNormalMissionDataList = new List<Revolve.ModelData.UserMissionModelData>(models);
                    return;
                }

                // Later calls overwrite by index and append any extras. With 5 cached entries and
                // 3 new ones, indexes 0 to 2 are replaced and indexes 3 and 4 keep their old data.
                for (var i = 0; i < models.Count; ++i)
                {
                    if (i < UserNormalMissionDataList.Count)
                    {
                        UserNormalMissionDataList[i] = models[i];
                    }
                    else
                    {
                        UserNormalMissionDataList.Add(models[i]);
                    }
                }
            }
        }

        /// <summary>
        /// クエスト関連
        /// </summary>
        public class UserQuestManager
        {

            /// <summary>
            /// All six category maps are null until SetUserQuests runs.
            /// </summary>
            public Dictionary<string, Revolve.ModelData.UserQuestModelData> StoryQuests { get; private set; }
            public Dictionary<string, Revolve.ModelData.UserQuestModelData> PartnerQuests { get; private set; }
            public Dictionary<string, Revolve.ModelData.UserQuestModelData> EventQuests { get; private set; }
            public Dictionary<string, Revolve.ModelData.UserQuestModelData> DailyQuests { get; private set; }
            public Dictionary<string, Revolve.ModelData.UserQuestModelData> ExQuests { get; private set; }
            public Dictionary<string, Revolve.ModelData.UserQuestModelData> ScenarioQuests { get; private set; }
            /// <summary>
            /// Public and mutable; nothing in this class reads or writes it.
            /// </summary>
            public string stockExQuestId = string.Empty;

            public Dictionary<string, Revolve.ModelData.UserQuestModelData> AllQuests {
                get 
                {
                    // Builds a new dictionary on every access, so edits to the result are not
                    // stored. ToDictionary throws if one QuestId appears in two categories, and
                    // this throws before SetUserQuests runs.
                    return StoryQuests.Concat(PartnerQuests).Concat(EventQuests).Concat(DailyQuests).Concat(ExQuests).Concat(ScenarioQuests).ToDictionary(x => x.Key, x => x.Value);
                }
                private set 
                {
                    AllQuests = value;
                }
            }

            public void SetUserQuests(Revolve.ModelData.UserQuestsModelData quests)
            {
                // All six maps are rebuilt, so quests added earlier by AddScenarioQuests or
                // AddLoseQuest are dropped.
                StoryQuests = new Dictionary<string, Revolve.ModelData.UserQuestModelData>();
                PartnerQuests = new Dictionary<string, Revolve.ModelData.UserQuestModelData>();
                EventQuests = new Dictionary<string, Revolve.ModelData.UserQuestModelData>();
                DailyQuests = new Dictionary<string, Revolve.ModelData.UserQuestModelData>();
                ExQuests = new Dictionary<string, Revolve.ModelData.UserQuestModelData>();
                ScenarioQuests = new Dictionary<string, Revolve.ModelData.UserQuestModelData>();

                // A null source list leaves that category empty; within one category, a duplicate
                // QuestId throws in Add.
                if (quests.StoryQuests != null)
                {
                    quests.StoryQuests.ForEach(x => { StoryQuests.Add(x.QuestId, x); });
                }
                if (quests.PartnerQuests != null)
                {
                    quests.PartnerQuests.ForEach(x => { PartnerQuests.Add(x.QuestId, x); });
                }
                if (quests.EventQuests != null)
                {
                    quests.EventQuests.ForEach(x => { EventQuests.Add(x.QuestId, x); });
                }
                if (quests.DailyQuests != null)
                {
                    quests.DailyQuests.ForEach(x => { DailyQuests.Add(x.QuestId, x); });
                }
                if (quests.ExQuests != null)
                {
                    quests.ExQuests.ForEach(x => { ExQuests.Add(x.QuestId, x); });
                }
                if (quests.ScenarioQuests != null)
                {
                    quests.ScenarioQuests.ForEach(x => { ScenarioQuests.Add(x.QuestId, x); });
                }
            }

            /// <summary>
            /// シナリオクエストの受注伝票を切る
            /// </summary>
            /// <param name="questId"></param>
            public void AddScenarioQuests(string questId)
            {
                // The new record has only its QuestId set, and all other fields keep their default
                // values.
                var model = new Revolve.ModelData.UserQuestModelData();
                model.QuestId = questId;

                // Add throws if the quest id is already in ScenarioQuests.
                this.ScenarioQuests.Add(questId, model);
            }

            /// <summary>
            /// 負けイベントの積み上げ
            /// </summary>
            /// <param name="questId"></param>
            public void AddLoseQuest(string questId)
            {
                Dictionary<string, Revolve.ModelData.UserQuestModelData> targetQuests = null;

                // Only the text before the first underscore is tested; an id with no underscore is
                // tested whole.
                var splitedQuestId = questId.Split('_'); 
                // The checks use Contains, not equality, and none returns early, so a later match
                // overrides an earlier one. For example, "partner_3" gives "partner" and picks
                // PartnerQuests. ScenarioQuests is never chosen here.
                if (splitedQuestId[0].Contains("story"))
                {
                    targetQuests = StoryQuests;
                }
                if (splitedQuestId[0].Contains("partner"))
                {
                    targetQuests = PartnerQuests;
                }
                if (splitedQuestId[0].Contains("event"))
                {
                    targetQuests = EventQuests;
                }
                if (splitedQuestId[0].Contains("daily"))
                {
                    targetQuests = DailyQuests;
                }
                if (splitedQuestId[0].Contains("ex"))
                {
                    targetQuests = ExQuests;
                }
                if (targetQuests == null)
                {
                    // An id that fits no category is logged and not recorded anywhere.
                    UnityEngine.Debug.LogError("Unknown quest id => " + questId);
                    return;
                }

                if (targetQuests.ContainsKey(questId))
                {
                    // An existing quest gets its LoseCount raised by one, and its other counts
                    // stay as they are.
                    targetQuests[questId].LoseCount += 1;
                }
                else 
                {
                    // A quest not seen before is created with LoseCount 1 and WinCount 0.
                    var userModel = new Revolve.ModelData.UserQuestModelData();
                    userModel.QuestId = questId;
                    userModel.LoseCount = 1;
                    userModel.WinCount = 0;
                    targetQuests.Add(questId, userModel);
                }
            }
        }

        /// <summary>
        /// ユーザーマルチ対戦関連のコンテナクラス
        /// </summary>
        public class MultiDataManager
        {
            /// <summary>
            /// Null until SetRankMatchData runs; every lookup below throws before that.
            /// </summary>
            private Dictionary<string, Revolve.ModelData.UserRankMatchDataModelData> RankMatchData;

            [Obsolete]
            public string LastRankMatchScheduleId = string.Empty;

            /// <summary>
            /// ランク戦の日付が被った時のランク戦データをすり替える
            /// 多いけど仕方なし
            /// </summary>
            /// <param name="rank"></param>
            public void SetRankMatchData(List<Revolve.ModelData.UserRankMatchDataModelData> rank) {
                // Replaces the whole map; ToDictionary throws if two records share a RankMatchId.
                RankMatchData = rank.ToDictionary(x => x.RankMatchId);
            }

            /// <summary>
            /// ランクマッチの情報取得
            /// </summary>
            /// <param name="id"></param>
            /// <returns></returns>
            public int GetRankMatchPoint(string id = "")
            {
                // A null or empty id falls back to the default schedule's RankMatchId.
                if (String.IsNullOrEmpty(id))
                {
                    var model = MasterRankMatchScheduleModel.GetDefaultMasterRankMatchScheduleModel();
                    if (model == null)
                    {
                        // With no default schedule, 0 is returned and no data is read.
                        return 0;
                    }

                    id = model.ModelData.RankMatchId;
                }
               
                // An id with no stored record gives 0 points.
                return RankMatchData.ContainsKey(id) ? RankMatchData[id].RankPoint : 0;
            }

            /// <summary>
            /// ランクマッチのポイント加算
            /// </summary>
            /// <param name="id"></param>
            /// <param name="point"></param>
            public void AddRankMatchPoint(string id, int point)
            {
                if (RankMatchData.ContainsKey(id))
                {
                    // An existing record has point added to it; there is no range check.
                    RankMatchData[id].RankPoint += point;
                }
                else 
                {
                    // The first points for an id create a record that starts at point.
                    var newModel = new Revolve.ModelData.UserRankMatchDataModelData();
                    newModel.RankMatchId = id;
                    newModel.RankPoint = point;
                    RankMatchData.Add(id, newModel);
                }
            }

            /// <summary>
            /// ランクマッチ戦の情報を取得
            /// </summary>
            /// <param name="rankMatchId"></param>
            /// <returns></returns>
            public MasterBattleRankModel GetMasterBattleRankModel(string rankMatchId = "")
            {
                if (String.IsNullOrEmpty(rankMatchId))
                {
                    var schedule = MasterRankMatchScheduleModel.GetDefaultMasterRankMatchScheduleModel();
                    // With no default schedule, rankMatchId stays empty and is looked up as it is.
                    rankMatchId = schedule == null ? rankMatchId : schedule.ModelData.RankMatchId;
                }

                if (!RankMatchData.ContainsKey(rankMatchId))
                {
                    // Returns null when there is no stored record for the id.
                    return null;
                }

                // GetModel must find a schedule for this id, or reading its BattleRankGroupId
                // throws.
                var scheduleModel = MasterRankMatchScheduleModel.GetModel(rankMatchId);
                var rankMatchPoint = GetRankMatchPoint(rankMatchId);

                // The stored point total is mapped to a battle rank within that schedule's
                // BattleRankGroupId.
                return MasterBattleRankModel.NeedPointToRankModel(rankMatchPoint, scheduleModel.ModelData.BattleRankGroupId);
            }
        }

        /// <summary>
        /// 通信のキャッシュ
        /// </summary>
        public class ResponseCacheManager
        {
            #region マイページ
            /// <summary>
            /// The cache lifetime, in minutes.
            /// </summary>
            private const int CacheLimit = 5;

            private ApiResponseData.MyPageResponse mypageResponseData;
            private DateTime mypageResponseCacheTime;

            public void ClearMypageData()
            {
                // Backdates the timestamp by an hour so the getter treats the cache as expired;
                // the cached response itself is kept.
                mypageResponseCacheTime = DateTime.Now.AddHours(-1);    
            }

            /// <summary>
            /// マイページ用の通信データ
            /// CacheLimit以前を外部から指定はナンセンス
            /// </summary>
            /// <returns></returns>
            public ApiResponseData.MyPageResponse MypageData
            {
                set
                {
                    // Setting a value also restarts the five-minute window.
                    this.mypageResponseData = value;
                    mypageResponseCacheTime = DateTime.Now;
                }
                get
                {
                    // No stored response gives null no matter what the timestamp is.
                    if (this.mypageResponseData == null)
                    {
                        return null;
                    }
                    // 指定した分数以内か
                    if ((DateTime.Now - mypageResponseCacheTime).TotalMinutes < CacheLimit )
                    {
                        // Strictly less than five minutes. A read 4.9 minutes after the set
                        // returns the data, while a read at exactly 5 minutes returns null.
                        return this.mypageResponseData;
                    }
                    
                    return null;
                }
            }
            #endregion
        }

        /// <summary>
        /// ショップのCM購入のカード詳細表示用
        /// </summary>
        /// <value>The exchanges.</value>
        public Dictionary<string, List<UserExchangeModel>> UserExcahges { get; private set; }

        /// <summary>
        /// Needs SetUserExchanges first, or UserExcahges is null and this throws.
        /// </summary>
        public List<UserExchangeModel> GetUserExchanges(string category)
        {
            // 配列がなかったらNULLじゃなく空配列返す
            if (!UserExcahges.ContainsKey(category))
            {
                // The empty list is stored in the map, not just returned. Items added to the
                // returned list are therefore kept for that category.
                UserExcahges.Add(category, new List<UserExchangeModel>());
            }
            return UserExcahges[category];
        }

        /// <summary>
        /// Sets the user exchanges.
        /// Model化して置く理由は変換しなくても良いようにする為
        /// </summary>
        /// <param name="list">List.</param>
        public void SetUserExchanges(List<Revolve.ModelData.UserExchangeModelData> list)
        {
            // Replaces all categories. Each record is grouped under its Category and wrapped in
            // its model.
            UserExcahges = new Dictionary<string, List<UserExchangeModel>>();
            list.ForEach(model => {

                if (!UserExcahges.ContainsKey(model.Category))
                {
                    UserExcahges.Add(model.Category, new List<UserExchangeModel>());
                }
                UserExcahges[model.Category].Add(model.ToModel<UserExchangeModel, Revolve.ModelData.UserExchangeModelData>());
            });
        }


        /// <summary>
        /// パートナー交換の回数を加算する
        /// </summary>
        /// <param name="exchange"></param>
        public void IncrementPartnerExchanges(PartnerRewardModel exchange)
        {
            // Goes through GetUserExchanges, so the "partner" list is created if it is missing.
            var list = GetUserExchanges("partner");
            try
            {
                // Find returns null when no entry matches. Reading ModelData on null then throws,
                // and the catch below handles that case.
                var model = list.Find(x => x.ModelData.ExchangeId == exchange.ModelData.ExchangeId);
                model.ModelData.Count++;
            }
            catch
            {
                // The catch adds a new entry with Count 1 to the list stored under "partner".
                var userExchangeModel = new UserExchangeModel();
                userExchangeModel.ModelData = new Revolve.ModelData.UserExchangeModelData();
                userExchangeModel.ModelData.Category = "Partner";
                userExchangeModel.ModelData.ExchangeId = exchange.ModelData.ExchangeId;
                userExchangeModel.ModelData.Count = 1;
                list.Add(userExchangeModel);
            }
        }

        public Dictionary<string, UserPartnerModel> UserPartners { get; private set; }

        public UserPartnerModel GetUserPartner(string PartnerId)
        {
            // Needs SetUserPartners first, or UserPartners is null and this throws.
            if (UserPartners.ContainsKey(PartnerId))
            {
                return UserPartners[PartnerId];
            }
            else
            {
                // A missing partner is logged and answered with a new model built from fixed ids
                // and Medal 0. That model is not added to UserPartners.
                UnityEngine.Debug.LogError("Not Found UserPartnerModel => PartnerId:" + PartnerId);

                var sampleUserPartnerModelData = new Revolve.ModelData.UserPartnerModelData();
                sampleUserPartnerModelData.PartnerId = "Partner_001";
                sampleUserPartnerModelData.CostumeId = "Costume_001";
                sampleUserPartnerModelData.Medal = 0;
                return sampleUserPartnerModelData.ToModel<UserPartnerModel, Revolve.ModelData.UserPartnerModelData>();
            }
        }

        public void SetUserPartners(List<Revolve.ModelData.UserPartnerModelData> list)
        {
            // Replaces the map; Add throws if two records share a PartnerId.
            UserPartners = new Dictionary<string, UserPartnerModel>();
            list.ForEach(model => {
                UserPartners.Add(model.PartnerId, model.ToModel<UserPartnerModel, Revolve.ModelData.UserPartnerModelData>());
            });
        }

        public Dictionary<string, int> UserItems { get; private set; }

        public Dictionary<string, int> UserCostumeItems { get; private set; }

        public void SetUserItems(List<Revolve.ModelData.UserItemModelData> list)
        {
            // A null list gives an empty map; Add throws on a duplicate ItemId.
            UserItems = new Dictionary<string, int>();
            if (list != null)
            {
                list.ForEach(x =>
                {
                    UserItems.Add(x.ItemId, x.Num);
                });
            }
        }

        public void SetUserCostumeItems(List<Revolve.ModelData.UserItemModelData> list)
        {
            // Same rules as SetUserItems, kept in a separate map for costume items.
            UserCostumeItems = new Dictionary<string, int>();
            if (list != null)
            {
                list.ForEach(x =>
                {
                    UserCostumeItems.Add(x.ItemId, x.Num);
                });
            }
        }
    }
}
