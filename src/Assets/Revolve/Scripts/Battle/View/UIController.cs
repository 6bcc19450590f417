/*
 * Connects the battle engine to the battle screen. A local communicator registered as "UI-Engine"
 * is polled once per frame, and each JSON command is parsed and dispatched by its name. Subjects
 * created on first access pass each command to view subscribers before this class updates the
 * turn, guard, loading and selection state. Replies go back over the same communicator: most often
 * "Continue" after an animation or a timed wait, and also turn end, target, value, gimmick and
 * shuffle results. Ending a turn depends on two flags, TurnEndState (this client holds the turn)
 * and isTurnEnd (an end request is pending), and nothing is sent until the setup coroutine has
 * finished. Static helpers read the shared Core.Data.Manager tree to pick, shuffle or create
 * cards.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using Core.Data;
using Core.Data.Value.Enum;
using Core.Data.Value;
using Core.Command;
using Core.Command.Communication;
using Core.Utility;
using System.Linq;
using Action = System.Action;
using UniRx;
using Revolve.Utility;
using Revolve.Utility.MonoBehaviour;
using System;
using Revolve;
using Revolve.Models;
using Revolve.DataContainer;
using Photon;
using PhotonRx;
using Assets.Revolve.Scripts.Utility;
using ExitGames.Client.Photon;

namespace Assets.Revolve.Scripts.Battle.View
{

    /// <summary>
    /// One instance is reachable through Instance, which Awake assigns. Other views subscribe to
    /// the observables below and call the public methods to reply to the engine.
    /// </summary>
    public class UIController : UnityEngine.MonoBehaviour
    {
        #region イベント通知

        // ゲームステートが変更かけたときに通知奥PublishSubject
        Subject<ProcessData> _playProcessSubject;

        /// <summary>
        /// Playイベントが発生したときに通知がくるObserableを取得.
        /// </summary>
        public IObservable<ProcessData> PlayProcessAsObservable
        {
            get
            {
                // Every notification property follows this pattern. The subject is created on the
                // first read, and a shared Publish().RefCount() view of it is returned. The
                // methods that raise events check the field for null first, so a notification
                // raised before anyone has read the property is dropped.
                return _playProcessSubject ?? (_playProcessSubject = new Subject<ProcessData>()).Publish().RefCount();
            }
        }

        // ターンエンドを行った時に通知奥PublishSubject
        Subject<Unit> _turnEndSendSubject;

        /// <summary>
        /// ターンエンドが送信されたときに通知がくるObserableを取得.
        /// </summary>
        public IObservable<Unit> TurnEndSendAsObservable
        {
            get
            {
                // TurnEnd raises this after it has sent the End message and locked all cards.
                return _turnEndSendSubject ?? (_turnEndSendSubject = new Subject<Unit>()).Publish().RefCount();
            }
        }
        // ゲームステートが変更かけたときに通知奥PublishSubject
        Subject<ProcessData> _stateProcessSubject;

        /// <summary>
        /// Playイベントが発生したときに通知がくるObserableを取得.
        /// </summary>
        public IObservable<ProcessData> StateProcessAsObservable
        {
            get
            {
                // Receives every State command, keyed by its Name value, before State(jco) runs,
                // so subscribers see the command before this class changes its own flags.
                return _stateProcessSubject ?? (_stateProcessSubject = new Subject<ProcessData>()).Publish().RefCount();
            }
        }
        // ギミックキャンセルイベントが発生したときに通知奥PublishSubject
        Subject<Unit> _cancelGimmickSubject;

        /// <summary>
        /// ギミックキャンセルイベントが発生したときに通知がくるObserableを取得.
        /// </summary>
        public IObservable<Unit> CancelGimmickAsObservable
        {
            get
            {
                // Raised when the engine sends a CancelGimmick command; no reply is sent back from
                // here.
                return _cancelGimmickSubject ?? (_cancelGimmickSubject = new Subject<Unit>()).Publish().RefCount();
            }
        }

        // Selectイベントが発生したときに通知奥PublishSubject
        Subject<Unit> _selectProcessSubject;

        /// <summary>
        /// Selectが発生したときに通知がくるObserableを取得.
        /// </summary>
        public IObservable<Unit> SelectProcessAsObservable
        {
            get
            {
                // Raised for a Select command, right before the loading overlay is hidden.
                return _selectProcessSubject ?? (_selectProcessSubject = new Subject<Unit>()).Publish().RefCount();
            }
        }
        // UseGimmickイベントが発生したときに通知奥PublishSubject
        Subject<JSONCommunicateObject> _useGimmickProcessSubject;

        /// <summary>
        /// UseGimmickが発生したときに通知がくるObserableを取得.
        /// </summary>
        public IObservable<JSONCommunicateObject> UseGimmickProcessAsObservable
        {
            get
            {
                // UseGimmick(jco, controller, communicator) emits the incoming command here on
                // every call, whether or not this client owns the gimmick.
                return _useGimmickProcessSubject ?? (_useGimmickProcessSubject = new Subject<JSONCommunicateObject>()).Publish().RefCount();
            }
        }

        // セットアップが完了したときに通知奥PublishSubject
        Subject<Unit> _setupCompleteSubject;

        /// <summary>
        /// セットアップが完了したときに通知がくるObserableを取得.
        /// </summary>
        public IObservable<Unit> SetupCompleteAsObservable
        {
            get
            {
                return _setupCompleteSubject ?? (_setupCompleteSubject = new Subject<Unit>()).Publish().RefCount();
            }
        }
        /// <summary>
        /// Backs BattleSceneFinishAsObservable; BattleSceneFinish emits on it before sending
        /// Continue.
        /// </summary>
        Subject<Unit> _battleSceneFinishSubject;

        /// <summary>
        /// バトルシーンが終了した通知を飛ばす
        /// </summary>
        public IObservable<Unit> BattleSceneFinishAsObservable
        {
            get
            {
                // Subscribers hear the finish before the engine receives the Continue that follows
                // it.
                return _battleSceneFinishSubject ?? (_battleSceneFinishSubject = new Subject<Unit>()).Publish().RefCount();
            }
        }

        /// <summary>
        /// カードドローアニメーション完了後取得
        /// </summary>
        Subject<GameEngine.ControllerType> _cardDrawFinishSubject;

        /// <summary>
        /// Carries the controller whose draw animation ended. CardDrawFinish emits it and then
        /// sends Continue.
        /// </summary>
        public IObservable<GameEngine.ControllerType> CardDrawFinishAsObservable
        {
            get
            {
                return _cardDrawFinishSubject ?? (_cardDrawFinishSubject = new Subject<GameEngine.ControllerType>()).Publish().RefCount();
            }
        }

        /// <summary>
        /// カードチャージアニメーション完了後取得
        /// </summary>
        Subject<GameEngine.ControllerType> _chargeFinishSubject;

        /// <summary>
        /// ChargeFinish converts its player string with GetControllerType before emitting here.
        /// </summary>
        public IObservable<GameEngine.ControllerType> ChargeFinishAsObservable
        {
            get
            {
                return _chargeFinishSubject ?? (_chargeFinishSubject = new Subject<GameEngine.ControllerType>()).Publish().RefCount();
            }
        }

        // 対象選択が発生したときに通知奥PublishSubject
        Subject<JSONCommunicateObject> _selectTergetProcessSubject;

        /// <summary>
        /// 対象選択が発生したときに通知がくるObserableを取得.
        /// </summary>
        public IObservable<JSONCommunicateObject> SelectTergetProcessAsObservable
        {
            get
            {
                // Emits the raw Target command. SetupProcess uses commands of Type "Card" from it
                // to toggle the input guard.
                return _selectTergetProcessSubject ?? (_selectTergetProcessSubject = new Subject<JSONCommunicateObject>()).Publish().RefCount();
            }
        }

        // 対象選択が発生したときに通知奥PublishSubject
        Subject<Unit> _sendSelectTergetSubject;

        /// <summary>
        /// 対象選択が発生したときに通知がくるObserableを取得.
        /// </summary>
        public IObservable<Unit> SendSelectTergetAsObservable
        {
            get
            {
                // Raised when a choice is confirmed or abandoned: SendTergets, PreCancel and
                // SendValue all fire it before resetting the selection state.
                return _sendSelectTergetSubject ?? (_sendSelectTergetSubject = new Subject<Unit>()).Publish().RefCount();
            }
        }

        // ギミック使用したときに通知奥PublishSubject
        Subject<Unit> _sendUseGimmickSubject;

        /// <summary>
        /// ギミック使用したときに通知がくるObserableを取得.
        /// </summary>
        public IObservable<Unit> SendUseGimmickAsObservable
        {
            get
            {
                // UseGimmick(key, player) and UseAutomaticGimmick fire this before they send their
                // message.
                return _sendUseGimmickSubject ?? (_sendUseGimmickSubject = new Subject<Unit>()).Publish().RefCount();
            }
        }

        // 手札選択時に通知奥PublishSubject
        Subject<string> _selectHandSubject;

        /// <summary>
        /// 手札を選択した通知がくるObserableを取得.
        /// </summary>
        public IObservable<string> SelectHandAsObservable
        {
            get
            {
                // Fed by HandCardSet with the key of the chosen hand card.
                return _selectHandSubject ?? (_selectHandSubject = new Subject<string>()).Publish().RefCount();
            }
        }

        /// <summary>
        /// For Play commands Key holds the Prefab value, and for State commands it holds the Name
        /// value; Jco is always the whole parsed command.
        /// </summary>
        public struct ProcessData
        {
            public JSONCommunicateObject Jco;
            public string Key;
        }

        ReactiveCollection<Core.Data.Object> _tergetSelectReactiveCollection;

        /// <summary>
        /// 対象の選択を行うリアクティブプロパティ
        /// </summary>
        public ReactiveCollection<Core.Data.Object> TergetSelectReactiveCollection
        {
            get
            {
                // Unlike the subjects, the collection itself is returned. SendTergets, PreCancel
                // and SendValue dispose it and null the field, so the next read starts a new,
                // empty collection.
                return _tergetSelectReactiveCollection ?? (_tergetSelectReactiveCollection = new ReactiveCollection<Core.Data.Object>());
            }
        }

        // ギミック使用したときに通知奥PublishSubject
        Subject<string> _cardPreviewSubject;

        /// <summary>
        /// ギミック使用したときに通知がくるObserableを取得.
        /// </summary>
        public IObservable<string> CardPreviewAsObservable
        {
            get
            {
                return _cardPreviewSubject ?? (_cardPreviewSubject = new Subject<string>()).Publish().RefCount();
            }
        }

        // ギミック使用したときに通知奥PublishSubject
        Subject<string> _gimmickCardShowSubject;

        public IObservable<string> GimmickCardShowAsObservable
        {
            get
            {
                // GimmickCardShow forwards card keys here when a gimmick is triggered.
                return _gimmickCardShowSubject ?? (_gimmickCardShowSubject = new Subject<string>()).Publish().RefCount();
            }
        }

        /// <summary>
        /// カードプレビュー時の処理
        /// </summary>
        /// <param name="key"></param>
        public void CardPreview(string key)
        {
            // In tutorial mode previews are ignored even when there are subscribers.
            if (GameEngine.Instance.BattleData.BattleMode == BattleDataContainer.BattleModeEnum.Tutorial)
            {
                return;
            }
            if (_cardPreviewSubject != null)
            {
                _cardPreviewSubject.OnNext(key);
            }
        }        

        public struct SelectAnimaData
        {
            public string Key;
            public string Player;
            public bool ShowAnima;
        }

        #endregion

        #region プロパティ、参照、フィールド

        [SerializeField]
        private GameObject modalNotice;

        [SerializeField]
        private Button turnEndButton;
        [SerializeField]
        private TurnTimerController turnTimerController;

        [SerializeField]
        private GameObject _UIGardObject;

        [SerializeField]
        private GameObject _UILoadingObject;

        [SerializeField]
        private GameObject _cardUiPrefab;

        [SerializeField]
        private GameObject _cardUiHandPrefab;

        [SerializeField]
        private GameObject _vsScreenPrefab;

        [SerializeField]
        private BGChanger _bgChanger;

        /// <summary>
        /// Assigned in Awake and returned by Instance.
        /// </summary>
        private static UIController _instance;
        /// <summary>
        /// Created in Start. Every outgoing message goes through it, so the sending methods need
        /// Start to have run first.
        /// </summary>
        private Communicator _communicator;

        /// <summary>
        /// Start hides these cameras, and WaitSetupLoading shows them again after the scene fade
        /// plus 0.3 seconds.
        /// </summary>
        [SerializeField]
        private List<Camera> cameraObjects;

        /// <summary>
        /// Made fully opaque just before the VS effect, faded out while the effect plays, then
        /// deactivated 0.5 seconds later.
        /// </summary>
        [SerializeField]
        private Image _loadingBackImage;

        /// <summary>
        /// SetupProcess sets this to true after a State whose Name is "Turn" and to false after any
        /// other State.
        /// </summary>
        [HideInInspector]
        public bool IsTurnWait;

        //対象選択に使う
        private int _selectMax;

        /// <summary>
        /// 対象選択中に立てるフラグ
        /// </summary>
        public bool IsSelectActive;

        /// <summary>
        /// ギミック発動のチェックのアクティブ状態
        /// </summary>
        public bool IsGimmickCheck;

        /// <summary>
        /// UIの準備が完了したときに立つフラグ
        /// </summary>
        bool _isSetupComplite;

        #endregion

        /// <summary>
        /// ターンエンドが可能な状態であるか.
        /// </summary>
        public bool isTurnEnd;

        /// <summary>
        /// ターンを行っているプレイヤーであるかどうかを表す.
        /// </summary>
        public bool TurnEndState;

        /// <summary>
        /// UIController のセットアップが完了しているかどうかを取得する.
        /// </summary>
        public bool IsSetup
        {
            // Becomes true in WaitSetupLoading right after the setup-complete notification. That
            // is before the fade and the VS effect, whereas _isSetupComplite, which TurnEnd
            // checks, is only set after them.
            get; private set;
        }

        public static UIController Instance
        {
            get { return _instance; }
        }

        public Communicator Communicator
        {
            get { return _communicator; }
        }

        public GameObject GetCardUiPrefab
        {
            get { return _cardUiPrefab; }
        }

        /// <summary>
        /// UIで生成するカードのサイズを取得する。
        /// </summary>
        /// <returns></returns>
        public Vector2 GetCardSize()
        {
            // Reads the hand-card prefab's RectTransform.sizeDelta, so the result matches the
            // on-screen size only when the prefab's anchors meet.
            return _cardUiHandPrefab.GetComponent<RectTransform>().sizeDelta;
        }

        /// <summary>
        /// UIで生成するカードのPrefabを取得する。
        /// </summary>
        public GameObject GetHandCardUiPrefab
        {
            get { return _cardUiHandPrefab; }
        }


        #region MonoBehaviorメソッド

        void Awake()
        {
            // The static reference points at whichever instance ran Awake last.
            _instance = this;

            IsSetup = IsSetup;
        }
        void Start()
        {
            // Cameras stay off until the VS sequence in WaitSetupLoading turns them back on.
            cameraObjects.ForEach(x => x.gameObject.SetActive(false));

            _isSetupComplite = false;
            // The connection name "UI-Engine" is how this communicator is registered with the
            // engine side.
            _communicator = Communicator.CreateLocalCommunicator();
            _communicator.Connect("UI-Engine");

            // Subscriptions are made here in Start, after the communicator exists. Commands are
            // only read in Update, so no command can arrive before the subscriptions are in place.
            SetupProcess();
        }
        void Update()
        {
            // At most one command is handled per frame, so a backlog of N queued commands takes N
            // frames to clear.
            if (_communicator.HasCommand)
            {
                var command = _communicator.GetCommand();

                UiProcess(command);
            }
        }

        #endregion

        /// <summary>
        /// UIでのコールバック処理登録
        /// </summary>
        void SetupProcess()
        {
            // 自分のターンの場合のみ
            StateProcessAsObservable.Where(x => x.Key == "Battle").Select(x => x.Jco).TakeUntilDestroy(gameObject).Subscribe(x =>
            {
                // A "Battle" state always clears TurnEndState, whoever the host is.
                TurnEndState = false;
            }).AddTo(this);

            // A "Turn" state sets TurnEndState to true only when the command's Host resolves to
            // the same controller type as "Mine". State(jco) repeats the same check afterwards.
            StateProcessAsObservable.Where(x => x.Key == "Turn").Select(x => CheckUser(x.Jco)).TakeUntilDestroy(gameObject).Subscribe(x =>
            {
                TurnEndState = x;
            }).AddTo(this);

            // For card targeting, the guard is shown while another player chooses and hidden while
            // this client chooses, so only the owner can click cards.
            SelectTergetProcessAsObservable.Where(x => x.GetValue("Type") == "Card").Select(x => CheckUser(x)).Subscribe(x =>
            {
                _UIGardObject.SetActive(!x);
            }).AddTo(this);

            //非同期でのInstantiateを行わせないためのターン処理中フラグ管理
            StateProcessAsObservable.TakeUntilDestroy(gameObject).Subscribe(x =>
            {
                // "Turn" makes this true; any other state name, including "TurnEnd", makes it
                // false.
                IsTurnWait = (x.Key == "Turn");
            });

            //ターンエンドボタンをロックする
            turnEndButton.interactable = false;
            
        }

        /// <summary>
        /// 受け取ったコマンドを処理して処理をする
        /// </summary>
        /// <param name="command"></param>
        void UiProcess(string command)
        {
            // Each command is a JSON string; its name selects the branch below, and values are
            // read by key.
            var jco = new JSONCommunicateObject();
            jco.ConvertFromJson(command);

            UnityEngine.Debug.Log("UICMD:" + command);

            // Command names not listed below are logged and otherwise ignored.
            switch (jco.name)
            {
                case "Play":
                    //接続されていない時は処理しない
                    if (_playProcessSubject != null)
                    {
                        // Subscribers get the command first, then Play applies the guard and any
                        // timed Continue.
                        _playProcessSubject.OnNext(new ProcessData() { Key = jco.GetValue("Prefab"), Jco = jco });
                    }

                    this.Play(jco);
                    break;
                case "State":
                    if (_stateProcessSubject != null)
                    {
                        // The State notification goes out before State(jco), so the SetupProcess
                        // handlers run first and State then overrides the same flags.
                        _stateProcessSubject.OnNext(new ProcessData() { Key = jco.GetValue("Name"), Jco = jco });
                    }

                    this.State(jco);
                    break;
                case "CancelGimmick":
                    if(_cancelGimmickSubject != null)
                    {
                        _cancelGimmickSubject.OnNext(Unit.Default);
                    }
                    break;
                case "Select":
                    if (_selectProcessSubject != null)
                    {
                        _selectProcessSubject.OnNext(Unit.Default);
                    }
                    // A Select command from the engine always removes the loading overlay, even
                    // when nothing is subscribed.
                    _UILoadingObject.SetActive(false);
                    break;
                case "UseGimmickUI":
                    // The incoming gimmick is checked against the "Mine" controller; see the
                    // three-argument UseGimmick.
                    UseGimmick(jco);
                    break;

            }
        }

        /// <summary>
        /// Only these five subjects are disposed and nulled, and the getters recreate them on the
        /// next access after re-enabling. The other subjects are left as they are.
        /// </summary>
        void OnDisable()
        {
            if (_playProcessSubject != null)
            {
                _playProcessSubject.Dispose();
                _playProcessSubject = null;
            }
            if (_stateProcessSubject != null)
            {
                _stateProcessSubject.Dispose();
                _stateProcessSubject = null;
            }

            if (_cancelGimmickSubject != null)
            {
                _cancelGimmickSubject.Dispose();
                _cancelGimmickSubject = null;
            }

            if (_selectProcessSubject != null)
            {
                _selectProcessSubject.Dispose();
                _selectProcessSubject = null;
            }
            if (_useGimmickProcessSubject != null)
            {
                _useGimmickProcessSubject.Dispose();
                _useGimmickProcessSubject = null;
            }
        }

        #region 演出・ステートごとの処理

        /// <summary>
        /// Playのコマンドを受け取ったときに行う処理
        /// </summary>
        /// <param name="jco"></param>
        void Play(JSONCommunicateObject jco)
        {
            // Any Play command takes away the right to end the turn until the next "Turn" state
            // gives it back.
            this.TurnEndState = false;
            _UILoadingObject.SetActive(false);

            switch (jco.GetValue("Prefab"))
            {
                // Both summoning prefabs put up the guard object. Nothing in this method takes it
                // down again; SummoningWait and the "Turn" and "GimmickCheck" states do.
                case "StartSummoning":
                case "Summoning":
                    {
                        this.TurnEndState = false;
                        //ターンエンド処理を行った後にアニメーション等描写物を散らしてしまう挙動があるため、フラグを立てて操作不能にさせる
                        _UIGardObject.SetActive(true);
                    }
                    break;
                case "SendMaterial":
                    // These prefabs get an automatic Continue after a fixed delay (1.0 or 0.1
                    // seconds). Other prefab values send no reply from this method.
                    StartCoroutine(Wait(1.0f));
                    break;
                case "BreakMiss":
                    StartCoroutine(Wait(0.1f));
                    break;
            }
        }

        /// <summary>
        /// Playで呼び出された時の処理の後にアニメーションを送る処理
        /// </summary>
        public void SendContinue()
        {
            // Every Continue message has the same form: only the name, with no values attached.
            var jco = new JSONCommunicateObject();
            jco.SetName("Continue");

            _communicator.Send(jco.ConvertToJson());
        }

        /// <summary>
        /// Stateを受け取った時に行う処理
        /// </summary>
        /// <param name="jco"></param>
        void State(JSONCommunicateObject jco)
        {
            // The switch reads the command's "Name" value. Names that no case handles do nothing
            // here, although the State notification has already gone out.
            switch (jco.GetValue("Name"))
            {
                case "Setup":
                    // Setup runs as a coroutine because it waits for remote players, the scene
                    // fade and the VS effect before replying with Continue.
                    StartCoroutine(WaitSetupLoading());
                    break;
                case "Heal":
                    {
                        // Heal needs no animation wait here, so the engine is told to go on at
                        // once.
                        this.SendContinue();
                    }
                    break;
                case "BattleEnd":
                    {
                        //ダメージ表記をきれいに消すためにアニメーションを送る
                        this.SendContinue();
                    }
                    break;
                case "Turn":
                    {
                        var host = jco.GetValue("Host");
                        // Resolves Host and "Mine" to controller types and compares them; the
                        // result decides every branch below.
                        bool turnCheck = GameEngine.Instance.GetControllerType("Mine") == GameEngine.Instance.GetControllerType(host);
                        this.TurnEndState = turnCheck;

                        turnEndButton.interactable = turnCheck;
                        // Turns off the attack cursor at every turn change, for both players.
                        SingletonMonoBehaviour<AttackCursor>.Instance.IsUse.Value = false;
                        // ターンチェックの表示状態を更新
                        if (turnCheck)
                        {
                            _UIGardObject.gameObject.SetActive(false);

                            // A turn end requested while TurnEndState was false is carried out
                            // here, as soon as this client holds the turn again.
                            if (isTurnEnd)
                            {
                                TurnEnd();
                            }
                            else
                            {
                                _UILoadingObject.SetActive(false);

                                // The turn timer only starts in networked modes and only when it
                                // is not already running. Single and Tutorial play never uses it.
                                if (!turnTimerController.IsUse)
                                {
                                    if (GameEngine.Instance.BattleData.BattleMode != BattleDataContainer.BattleModeEnum.Single
                                        && GameEngine.Instance.BattleData.BattleMode != BattleDataContainer.BattleModeEnum.Tutorial)
                                    {
                                        turnTimerController.Reset();
                                        turnTimerController.IsUse = true;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // On the opponent's turn the timer stops and any pending turn-end
                            // request is thrown away.
                            turnTimerController.IsUse = false;
                            isTurnEnd = false;
                        }

                    }
                    break;
                case "UpdateWait":
                    {
                        this.TurnEndState = false;
                        //ターンエンド押せないようにする
                        _UIGardObject.SetActive(true);
                        // The guard stays up for the given Time in seconds. SummoningWait then
                        // lowers it and sends Continue; the goto only reaches the empty "UpdateUI"
                        // case.
                        StartCoroutine(SummoningWait(jco.GetValueToFloat("Time")));
                        goto case "UpdateUI";
                    }
                case "GimmickCheck":
                    {
                        TurnEndState = false;
                        _UIGardObject.SetActive(false);
                        // The guard is lowered so the player can answer the gimmick prompt.
                        // UseGimmick, UseAutomaticGimmick or GimmickCheckExit clears
                        // IsGimmickCheck again.
                        IsGimmickCheck = true;
                        break;
                    }

                case "Target":
                    {
                        this.TurnEndState = false;
                        //準備

                        if (_selectTergetProcessSubject != null)
                        {
                            // Subscribers see the Target command before StateTarget sets the
                            // selection limit or sends SelectWait.
                            _selectTergetProcessSubject.OnNext(jco);
                        }

                        StateTarget(jco);
                        break;
                    }
                case "SelectValue":
                    {
                        // The turn-end button stays locked while a value is chosen. Only a "Turn"
                        // state unlocks it again.
                        turnEndButton.interactable = false;
                        StateSelectValue(jco);
                        break;
                    }
                case "OpTurn":
                    {
                        TurnEndState = false;
                        //一応
                        goto case "UpdateUI";
                    }
                case "OpAttackSet":
                    {
                        // The attack cursor is switched off, and Continue is sent from a coroutine
                        // after a zero-second wait, not right away.
                        SingletonMonoBehaviour<AttackCursor>.Instance.IsUse.Value = false;
                        StartCoroutine(Wait(0.0f));
                        break;
                    }
                case "Notice":
                    {
                        // The modal stays open until CloseNotice hides it and sends Continue.
                        modalNotice.SetActive(true);
                        break;
                    }
                case "Wait":
                    {
                        StartCoroutine(Wait(jco.GetValueToFloat("Time")));
                        break;
                    }
                case "LoadingWait":
                    {
                        _UILoadingObject.SetActive(true);
                        // The overlay shows for Time seconds, then LoadingWait hides it and sends
                        // Continue.
                        StartCoroutine(LoadingWait(jco.GetValueToFloat("Time")));
                        break;
                    }
                // The full-update key needs no local action; the "UpdateWait", "OpTurn" and
                // "ForceWinWait" branches jump here only to leave the switch.
                case "UpdateUI":
                    {
                        //何かが更新する場合は、サーバーから全データが帰ってくるこのキーが返ってくる                        
                        break;
                    }
                case "TurnEnd":
                    {
                        // Locks the button and stops and resets the timer, so the next "Turn" for
                        // this client can start it fresh.
                        this.turnEndButton.interactable = false;
                        turnTimerController.Reset();
                        turnTimerController.IsUse = false;
                        TurnEndState = false;
                        break;
                    }
                case "ForceWinWait":
                    {
                        // Continue is sent after Time seconds, then the goto leaves the switch
                        // through "UpdateUI".
                        StartCoroutine(Wait(jco.GetValueToFloat("Time")));
                        goto case "UpdateUI";
                    }
            }
        }

        public void StateTarget(JSONCommunicateObject jco)
        {
            // The current BattleGameStatus decides whether a waiting opponent sees the loading
            // overlay: it is skipped during "PreGimmick" and "PreSummon".
            string nowState = Core.Utility.Singleton<Core.Data.Manager>.Instance.GetObject("Game").GetValue("BattleGameStatus").ToString();

            switch (jco.GetValue("Type"))
            {
                case "Card":
                    {
                        if (CheckUser(jco))
                        {
                            IsSelectActive = true;
                            // Only the owner opens manual selection. _selectMax limits how many
                            // cards TergetAdd accepts, for example Max "2" allows two cards.
                            _selectMax = int.Parse(jco.GetValue("Max"));
                        }
                        else
                        {
                            // The non-owner sends SelectWait in every case, and also sees the
                            // overlay unless the status is "PreGimmick" or "PreSummon".
                            if ((nowState != "PreGimmick") && (nowState != "PreSummon"))
                            {
                                _UILoadingObject.SetActive(true);
                            }
                            SelectWait();
                        }
                    }
                    break;
                case "Deck":
                    {
                        if (CheckUser(jco))
                        {
                            // Deck selection sets the limit but leaves IsSelectActive unchanged,
                            // unlike the "Card" type.
                            _selectMax = int.Parse(jco.GetValue("Max"));
                        }
                        else
                        {
                            if ((nowState != "PreGimmick")&& (nowState != "PreSummon"))
                            {
                                _UILoadingObject.SetActive(true);
                            }

                            SelectWait();
                        }
                    }
                    break;
                case "Random":
                    {
                        if (CheckUser(jco))
                        {
                            //ランダムで対象を決定して返送する
                            var data = RandomSelect(jco);
                            // The random pick is made on the owner's side and sent right away as a
                            // comma-joined list of DataId strings, with no player input.
                            SendTergets(string.Join(",", data.ToArray()));
                        }
                        else
                        {
                            if ((nowState != "PreGimmick") && (nowState != "PreSummon"))
                            {
                                _UILoadingObject.SetActive(true);
                            }
                            SelectWait();
                        }
                    }
                    break;
                case "Shuffle":
                    {
                        if (CheckUser(jco))
                        {
                            //デッキの内容をシャッフルする
                            var data = DeckShuffle(jco);

                            // The shuffled keys are sent under the lowercase name "shuffle" with a
                            // "Cards" list. The opponent just sends SelectWait and, unlike the
                            // other types, sees no overlay.
                            var outputJco = new JSONCommunicateObject();
                            outputJco.SetName("shuffle");
                            outputJco.SetValue("Cards", string.Join(",", data));

                            _communicator.Send(outputJco.ConvertToJson());
                        }
                        else
                        {
                            SelectWait();
                        }
                    }
                    break;
                case "Share":
                    {
                        // 共有
                        if (CheckUser(jco))
                        {
                            // Shared selection sends every DataId under the given "Data" path,
                            // with no choice involved.
                            var data = ShareSelect(jco);
                            SendTergets(string.Join(",", data.ToArray()));
                        }
                        else
                        {
                            if ((nowState != "PreGimmick") && (nowState != "PreSummon"))
                            {
                                _UILoadingObject.SetActive(true);
                            }
                            SelectWait();
                        }
                    }
                    break;
                case "Token":
                    {
                        var resultData = new List<string>();

                        // Single and Tutorial create tokens only on the owner's side. Networked
                        // modes create them on both clients, so both local data trees hold the
                        // same cards.
                        switch (GameEngine.Instance.BattleData.BattleMode)
                        {
                            case BattleDataContainer.BattleModeEnum.Single:
                            case BattleDataContainer.BattleModeEnum.Tutorial:
                                {   // トークン生成：ローカルマルチはどちらか一方が実行すれば良い
                                    // 単体ソロ共にどちらのプレイヤーが生成しても問題ないのでMineで固定
                                    if (CheckUser(jco))
                                    {
                                        resultData = CreateToken(jco);
                                    }
                                }
                                break;
                            default: // トークン生成：ネットワーク通信のプレイヤーは双方生成して同期を取る
                                resultData = CreateToken(jco);
                                break;
                        }

                        // Only the owner replies with the new DataIds. The other side waits
                        // through SelectWait; in Single and Tutorial its result list stays empty.
                        if (CheckUser(jco))
                        {
                            // トークン生成：通信元ユーザーの場合：結果を返信する
                            SendTergets(string.Join(",", resultData.ToArray()));
                        }
                        else
                        {
                            // トークン生成：通信先ユーザー側：もしローカルで生成して返信する場合は、ここで待機させる
                            if ((nowState != "PreGimmick") && (nowState != "PreSummon"))
                            {
                                _UILoadingObject.SetActive(true);
                            }
                            SelectWait();
                        }

                    }
                    break;
            }
        }

        public void StateSelectValue(JSONCommunicateObject jco)
        {
            // Only the "Random" type is handled; any other type sends nothing, which leaves the
            // engine without a reply from this client.
            var type = jco.GetValue("Type");
            switch (type)
            {
                case "Random":
                    //※これは、ランダムの数値を選択するためのもので、Unicodeに変更さるかもしれないので注意
                    {
                        if (CheckUser(jco))
                        {
                            //ランダムで対象を決定して返送する
                            var data = RandomSelectValue(jco);
                            SendValue(data);
                        }
                        else
                        {
                            SelectWait();
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// コマンドが自分が受け取ってよいものかを判定する
        /// </summary>
        /// <param name="command"></param>
        /// <returns></returns>
        public bool CheckUser(JSONCommunicateObject command)
        {
            // The comparison is between resolved controller types, not raw strings, so two
            // different host strings that resolve to the same controller count as a match.
            var host = command.GetValue("Host");
            return GameEngine.Instance.GetControllerType("Mine") == GameEngine.Instance.GetControllerType(host);
        }

        #endregion

        #region アニメーション終了後のコマンドを送るワイト

        /// <summary>
        /// Playに対する処理　一定時間後にSendContinueを送る
        /// </summary>
        /// <param name="time"></param>
        /// <returns></returns>
        IEnumerator Wait(float time)
        {
            // The shared delayed reply: it waits the given number of seconds, then sends Continue.
            yield return new WaitForSeconds(time);

            var jco = new JSONCommunicateObject();
            jco.SetName("Continue");

            _communicator.Send(jco.ConvertToJson());
        }

        /// <summary>
        /// Like Wait, but it also lowers the guard raised by "UpdateWait" before replying.
        /// </summary>
        IEnumerator SummoningWait(float time)
        {
            yield return new WaitForSeconds(time);

            this._UIGardObject.SetActive(false);

            var jco = new JSONCommunicateObject();
            jco.SetName("Continue");

            _communicator.Send(jco.ConvertToJson());
        }

        /// <summary>
        /// Like Wait, but it hides the overlay raised by "LoadingWait" before replying.
        /// </summary>
        IEnumerator LoadingWait(float time)
        {

            yield return new WaitForSeconds(time);
           
            this._UILoadingObject.SetActive(false);

            var jco = new JSONCommunicateObject();
            jco.SetName("Continue");

            _communicator.Send(jco.ConvertToJson());
        }

        /// <summary>
        /// コンティニューを送る
        /// </summary>
        public void EngineProcessContinue()
        {
            // Public entry point for views that need to unblock the engine without raising any
            // notification first.
            var jco = new JSONCommunicateObject();
            jco.SetName("Continue");

            _communicator.Send(jco.ConvertToJson());
        }

        /// <summary>
        /// Draw listeners are notified before the engine is told to go on, so they run ahead of the
        /// next command.
        /// </summary>
        public void CardDrawFinish(GameEngine.ControllerType controller)
        {
            if (_cardDrawFinishSubject != null)
            {
                _cardDrawFinishSubject.OnNext(controller);
            }
            var jco = new JSONCommunicateObject();
            jco.SetName("Continue");

            _communicator.Send(jco.ConvertToJson());
        }

        /// <summary>
        /// The player string is resolved with GetControllerType, so listeners receive a controller
        /// type rather than the raw name.
        /// </summary>
        public void ChargeFinish(string player)
        {
            if (_chargeFinishSubject != null)
            {
                _chargeFinishSubject.OnNext(GameEngine.Instance.GetControllerType(player));
            }
            var jco = new JSONCommunicateObject();
            jco.SetName("Continue");

            _communicator.Send(jco.ConvertToJson());
        }

        /// <summary>
        /// Sends Continue alone, with no notification, once a card-play animation ends.
        /// </summary>
        public void CardPlayAnimFinish()
        {
            var jco = new JSONCommunicateObject();
            jco.SetName("Continue");

            _communicator.Send(jco.ConvertToJson());
        }

        /// <summary>
        /// バトルシーンの終了コマンドを送る。
        /// </summary>
        public void BattleSceneFinish()
        {
            // The finish notification comes first, then the engine is told to go on.
            if (_battleSceneFinishSubject != null)
            {
                _battleSceneFinishSubject.OnNext(Unit.Default);
            }

            var jco = new JSONCommunicateObject();
            jco.SetName("Continue");

            _communicator.Send(jco.ConvertToJson());
        }

        #endregion

        /// <summary>
        /// 自分のターンで呼び出しを行う
        /// </summary>
        public void SetTurnEnd()
        {
            // Example: pressed during this client's turn, TurnEndState is true and End is sent at
            // once. Pressed while TurnEndState is false, for instance during a Play animation, the
            // flag stays set and the next "Turn" state for this client calls TurnEnd.
            isTurnEnd = true;
            turnTimerController.IsUse = false;
            turnTimerController.Reset();
            if (this.TurnEndState)
            {
                TurnEnd();
            }
        }

        /// <summary>
        /// ターン終了コマンドを送る
        /// </summary>
        void TurnEnd()
        {
            //ターン処理が準備ができてない場合は行わない
            if (!_isSetupComplite)
            {
                // Returning here leaves isTurnEnd set, so a request made before setup finished is
                // retried at the next "Turn" state for this client.
                return;
            }

            var jco = new JSONCommunicateObject();
            jco.SetName("End");
            // Host carries this client's controller type as text, so the engine knows whose turn
            // ends.
            jco.SetValue("Host", GameEngine.Instance.GetControllerType("Mine").ToString());

            _communicator.Send(jco.ConvertToJson());
            // Both flags are cleared once End is sent, so a second press has no effect until the
            // next "Turn" state.
            isTurnEnd = false;
            TurnEndState = false;
            //ここでターンを終了させる

            //ターン終了時に手札をロックする
            SingletonMonoBehaviour<ObjectController>.Instance.AllCardLock();

            // Subscribers hear about the turn end only after the message is sent and the cards are
            // locked.
            if (_turnEndSendSubject != null)
            {
                _turnEndSendSubject.OnNext(Unit.Default);
            }
        }

        public void CloseNotice()
        {
            // Closes the modal shown by the "Notice" state and sends the Continue the engine is
            // waiting for.
            modalNotice.SetActive(false);
            var jco = new JSONCommunicateObject();
            jco.SetName("Continue");

            _communicator.Send(jco.ConvertToJson());
        }

        public void GameContinue()
        {
            var jco = new JSONCommunicateObject();
            jco.SetName("Continue");

            _communicator.Send(jco.ConvertToJson());
        }

        /// <summary>
        /// Sends the bare "Exit" command; nothing local is changed here.
        /// </summary>
        public void GameExit()
        {
            var jco = new JSONCommunicateObject();
            jco.SetName("Exit");

            _communicator.Send(jco.ConvertToJson());
        }
        /// <summary>
        /// 相手のターンで呼ばれる処理 これを送るとステートが流れなくなる
        /// </summary>
        public void SelectWait()
        {
			// The opponent-side answer to Target and SelectValue states. The existing summary says
			// states stop flowing after it is sent.
			UnityEngine.Debug.Log("SelectWait()");
            var jco = new JSONCommunicateObject();
            jco.SetName("SelectWait");

            _communicator.Send(jco.ConvertToJson());

        }

        #region ランダム講師処理

        /// <summary>
        /// ギミックの使用前処理を送る
        /// </summary>
        /// <param name="key"></param>
        /// <param name="player"></param>
        public void UseGimmick(string key, string player)
        {
            //ギミック表示を削除
            if (_sendUseGimmickSubject != null)
            {
                // This is the manual path: a "PreGimmick" message with Player and Host both set to
                // the given player, unlike UseAutomaticGimmick, which sends "UseGimmick" directly.
                _sendUseGimmickSubject.OnNext(Unit.Default);
            }

            var jco = new JSONCommunicateObject();
            jco.SetName("PreGimmick");
            jco.SetValue("Key", key);
            jco.SetValue("Player", player);
            jco.SetValue("Host", player);

            _communicator.Send(jco.ConvertToJson());

            //ギミックボタンを隠す
            IsGimmickCheck = false;
        }

        /// <summary>
        /// ギミックを自動発動として送信します
        /// </summary>
        public void UseAutomaticGimmick(string key, string player)
        {
            //ギミック表示を削除
            if (_sendUseGimmickSubject != null)
            {
                _sendUseGimmickSubject.OnNext(Unit.Default);
            }

            var jco = new JSONCommunicateObject();
            jco.SetName("UseGimmick");
            jco.SetValue("Key", key);
            jco.SetValue("Player", player);
            jco.SetValue("Host", player);
            // The flag is sent as the text "True". The command-driven UseGimmick sends "False".
            jco.SetValue("IsAuto", "True");

            _communicator.Send(jco.ConvertToJson());

            //ギミックボタンを隠す
            IsGimmickCheck = false;
        }

        /// <summary>
        /// 対象を追加する。選択数の上限に達している場合は追加しない。
        /// </summary>
        /// <param name="card"></param>
        /// <returns></returns>
        public bool TergetAdd(Core.Data.Object card)
        {
            // After SendTergets, PreCancel or SendValue, _selectMax is -1, so Count 0 >= -1 and
            // every add is refused until a new "Card" or "Deck" target sets a limit. With Max 2,
            // the third add returns false.
            if (TergetSelectReactiveCollection.Count >= _selectMax)
            {
                return false;
            }

            TergetSelectReactiveCollection.Add(card);
            return true;
        }

        /// <summary>
        /// 対象を選択から外す。
        /// </summary>
        /// <param name="card"></param>
        public void TergetRemove(Core.Data.Object card)
        {
            // Removing a card that is not in the collection changes nothing.
            TergetSelectReactiveCollection.Remove(card);
        }

        /// <summary>
        /// 対象を選択が終わったあとに対象を送信する。
        /// </summary>
        /// <param name="datas"></param>
        public void SendTergets(string datas)
        {
            // Hides the loading overlay first, then tells listeners the choice is final before the
            // state is reset.
            _UILoadingObject.SetActive(false);

            //ターゲット選択確定
            if (_sendSelectTergetSubject != null)
            {
                _sendSelectTergetSubject.OnNext(Unit.Default);
            }


            // -1 makes TergetAdd refuse every card until the next Target state sets a new limit.
            _selectMax = -1;

            if (_tergetSelectReactiveCollection != null)
            {
                // The collection is disposed and the field nulled, so the next read of
                // TergetSelectReactiveCollection creates a new, empty one.
                _tergetSelectReactiveCollection.Dispose();
                _tergetSelectReactiveCollection = null;
            }
            IsSelectActive = false;

            var jco = new JSONCommunicateObject();
            jco.SetName("Select");
            jco.SetValue("Cards", datas);
            // The "Cards" value is a comma-joined list; an empty list gives an empty string, which
            // is still sent.
            jco.SetValue("Host", GameEngine.Instance.GetControllerType("Mine").ToString());

            _communicator.Send(jco.ConvertToJson());
        }

        /// <summary>
        /// ターゲット選択を途中で終了させる
        /// </summary>
        public void PreCancel()
        {
            // Resets the same state as SendTergets, but sends "Cancel" with no cards and no Host.
            _UILoadingObject.SetActive(false);

            //ターゲット選択確定
            if (_sendSelectTergetSubject != null)
            {
                _sendSelectTergetSubject.OnNext(Unit.Default);
            }


            _selectMax = -1;

            if (_tergetSelectReactiveCollection != null)
            {
                _tergetSelectReactiveCollection.Dispose();
                _tergetSelectReactiveCollection = null;
            }

            IsSelectActive = false;

            var jco = new JSONCommunicateObject();
            jco.SetName("Cancel");

            _communicator.Send(jco.ConvertToJson());
        }

        public void ChangeGimmickLock(string key, bool state)
        {
            var jco = new JSONCommunicateObject();
            jco.SetName("SetLockGimmick");
            jco.SetValue("Key", key);
            // bool.ToString produces "True" or "False".
            jco.SetValue("State", state.ToString());

            _communicator.Send(jco.ConvertToJson());
        }

        /// <summary>
        /// 対象を選択が終わったあとに対象を送信する。
        /// </summary>
        /// <param name="datas"></param>
        public void SendValue(string datas)
        {
            _UILoadingObject.SetActive(false);
            //ターゲット選択確定
            if (_sendSelectTergetSubject != null)
            {
                _sendSelectTergetSubject.OnNext(Unit.Default);
            }


            _selectMax = -1;

            if (_tergetSelectReactiveCollection != null)
            {
                _tergetSelectReactiveCollection.Dispose();
                _tergetSelectReactiveCollection = null;
            }

            IsSelectActive = false;

            var jco = new JSONCommunicateObject();
            jco.SetName("Select");
            // Same reset as SendTergets, but the result goes under "Value" and not "Cards".
            jco.SetValue("Value", datas);
            jco.SetValue("Host", GameEngine.Instance.GetControllerType("Mine").ToString());

            _communicator.Send(jco.ConvertToJson());
        }
        /// <summary>
        /// ギミック発動にいたさない場合にこの返答を送る
        /// </summary>
        public void GimmickCheckExit()
        {

            var jco = new JSONCommunicateObject();
            // The refusal is sent before the flag is cleared, so the gimmick prompt hides after
            // the engine has been told.
            jco.SetName("CancelGimmick");

            _communicator.Send(jco.ConvertToJson());

            IsGimmickCheck = false;
        }

        #endregion


        #region デバッグ用
        /// <summary>
        /// Sends the lowercase "debug" command with no values.
        /// </summary>
        public void Debug()
        {

            var jco = new JSONCommunicateObject();
            jco.SetName("debug");

            _communicator.Send(jco.ConvertToJson());
        }
        #endregion


        #region 手札関連

        /// <summary>
        /// Only notifies listeners; nothing is sent to the engine.
        /// </summary>
        public void HandCardSet(string key)
        {
            if (_selectHandSubject != null)
            {
                _selectHandSubject.OnNext(key);
            }
        }

        #endregion


        /// <summary>
        /// ギミック発動時にギミック情報をUIに表示する
        /// </summary>
        /// <param name="key"></param>
        public void GimmickCardShow(string key)
        {
            // Only notifies listeners; nothing is sent to the engine.
            if (_gimmickCardShowSubject != null)
            {
                _gimmickCardShowSubject.OnNext(key);
            }
        }

        #region 各能力

        /// <summary>
        /// ランダムでカードを抜き出す処理
        /// </summary>
        public static List<string> RandomSelect(JSONCommunicateObject jco)
        {
            //最大数
            int count = jco.GetValueToInteger("Max");

            //返送するデータ
            var dataSet = new HashSet<Core.Data.Object>();

            //カードの情報を取得する
            var manager = Core.Utility.Singleton<Core.Data.Manager>.Instance;

            // "Data" is a path in the manager's object tree, and every child object under it is a
            // card that can be picked.
            var recvData = manager.GetObject(jco.GetValue("Data"));

            var cardKeys = recvData.GetObjectKeys();
            foreach (var item in cardKeys)
            {
                // The HashSet drops a child object that appears twice, so each card can be picked
                // at most once.
                dataSet.Add(recvData.GetObject(item));
            }

            var result = new List<string>();
            // With no cards the result is an empty list, and SendTergets then sends an empty
            // "Cards" string.
            if (dataSet.Count > 0)
            {
                var wdata = dataSet.ToList();
                var selectData = new List<Core.Data.Object>();
                //ユニークカウントを維持
                while (selectData.Count < wdata.Count && selectData.Count < count)
                {
                    //ランダムで選び、カードを決定する
                    int num = UnityEngine.Random.Range(0, wdata.Count);

                    // Draws that hit an already chosen card are simply retried. Example: 5 cards
                    // and Max 2 give two distinct cards, and Max 10 stops at all 5.
                    Core.Data.Object key = wdata[num];
                    if (!selectData.Exists(x => x == key))
                    {
                        selectData.Add(key);
                    }
                }

                // Only the DataId values are returned, in the order they were picked.
                result.AddRange(selectData.Select(data => data.GetValue("DataId").ValueToString()));
            }

            return result;
        }

        /// <summary>
        /// デッキのシャッフルをここで行う
        /// </summary>
        /// <param name="jco"></param>
        /// <returns></returns>
        public static string[] DeckShuffle(JSONCommunicateObject jco)
        {
            // "Host" and "Position" name a player object and one of its child zones; the keys of
            // that zone's children are the cards to shuffle.
            var host = jco.GetValue("Host");
            var position = jco.GetValue("Position");

            var hostObj = Core.Utility.Singleton<Core.Data.Manager>.Instance.GetObject(host);

            var targetPos = hostObj.GetObject(position);
            var slectIdList = targetPos.GetObjectKeys();

            //index順に並んでいるので改めてシャッフルしておく
            UnityEngine.Debug.Log("シャッフル前:" + string.Join(",", slectIdList));
            // Sorting by a fresh Guid per key gives the keys a random order.
            slectIdList = slectIdList.OrderBy(i => Guid.NewGuid()).ToArray(); // 要素をシャッフルした新しいリストを作成する
            UnityEngine.Debug.Log("シャッフル後:" + string.Join(",", slectIdList));
            return slectIdList;
        }

        /// <summary>
        /// 全体から対象を選択する処理
        /// </summary>
        public static List<string> ShareSelect(JSONCommunicateObject jco)
        {
            //返送するデータ
            var dataSet = new HashSet<Core.Data.Object>();

            //カードの情報を取得する        
            var manager = Core.Utility.Singleton<Core.Data.Manager>.Instance;
            // "Data" is logged, then used as a path in the manager tree, just as in RandomSelect.
            var stringData = jco.GetValue("Data");
            UnityEngine.Debug.Log("Data:" + stringData);
            var recvData = manager.GetObject(stringData);

            var cardKeys = recvData.GetObjectKeys();
            foreach (var item in cardKeys)
            {
                dataSet.Add(recvData.GetObject(item));
            }

            var result = new List<string>();
            if (dataSet.Count > 0)
            {
                // Every card under the path is returned. The order follows HashSet enumeration,
                // which .NET does not guarantee.
                result.AddRange(dataSet.Select(data => data.GetValue("DataId").ValueToString()));
            }

            return result;
        }

        /// <summary>
        /// ランダムで数値を抜きだす処理
        /// </summary>
        public static string RandomSelectValue(JSONCommunicateObject jco)
        {
            //返送するデータ
            var dataSet = new List<string>();

            //カードの情報を取得する
            var manager = Core.Utility.Singleton<Core.Data.Manager>.Instance;

            // This reads the plain values (data keys) under the path, not child objects, and turns
            // each one into a string.
            var recvData = manager.GetObject(jco.GetValue("Data"));
            var dataKeys = recvData.GetDataKeys();
            foreach (var item in dataKeys)
            {
                dataSet.Add(recvData.GetValue(item).ValueToString());
            }

            if (dataSet.Count > 0)
            {
                //ランダムで選び、カードを決定する
                int num = UnityEngine.Random.Range(0, dataSet.Count);
                // Random.Range with int bounds excludes the upper bound, so num runs from 0 to
                // Count - 1, for example 0 to 2 for three values.
                return dataSet[num];
            }

            // With no values the result is an empty string, which SendValue sends as is.
            return string.Empty;
        }

        /// <summary>
        /// 各キーに合わせたギミック処理を呼び分ける
        /// </summary>
        /// <param name="jco"></param>
        public void UseGimmick(JSONCommunicateObject jco)
        {
            // The incoming command is judged from the "Mine" controller, using this instance's
            // communicator.
            this.UseGimmick(jco, "Mine", _communicator);
        }

        /// <summary>
        /// 各キーに合わせたギミック処理を呼び分ける
        /// </summary>
        /// <param name="jco"></param>
        /// <param name="controller"></param>
        /// <param name="_communicator"></param>
        public void UseGimmick(JSONCommunicateObject jco, string controller, Communicator _communicator)
        {
            // The parameter hides the field of the same name, so the check and the send both use
            // the communicator passed in.
            if (_communicator == null)
            {
                throw new ArgumentNullException("_communicator");
            }

            var player = jco.GetValue("Player");
            var key = jco.GetValue("Key");

            // The controller's type is turned into text so it can be compared with the "Player"
            // string from the command.
            string host = GameEngine.Instance.GetControllerType(controller).ToString();

            // Only the owning player confirms the gimmick with IsAuto "False"; other clients send
            // nothing.
            if (player == host)
            {
                var outputJco = new JSONCommunicateObject();
                outputJco.SetName("UseGimmick");
                outputJco.SetValue("Key", key);
                outputJco.SetValue("Player", player);
                outputJco.SetValue("Host", player);
                outputJco.SetValue("IsAuto", "False");

                _communicator.Send(outputJco.ConvertToJson());

           
                //ギミックボタンを隠す
                IsGimmickCheck = false;
            }

            // Listeners get the original command on every call, whether or not this client sent a
            // confirmation.
            if (_useGimmickProcessSubject != null)
            {
                _useGimmickProcessSubject.OnNext(jco);
            }

        }

        #endregion

        IEnumerator WaitSetupLoading()
        {
            TurnEndState = false;

            // The handshake below runs only in networked modes; Single and Tutorial skip straight
            // to the background.
            if (GameEngine.Instance.BattleData.BattleMode != BattleDataContainer.BattleModeEnum.Single
             && GameEngine.Instance.BattleData.BattleMode != BattleDataContainer.BattleModeEnum.Tutorial)
            {
                //相手のStateSetupが通信で届いていない可能性があるため、相手を含めた全員が参照していないかどうかを表すフラグを立てる
                ExitGames.Client.Photon.Hashtable customProperty = PhotonNetwork.player.CustomProperties;
                // "LoadState" is set in this player's Photon custom properties, so other clients
                // can see that this side reached Setup.
                customProperty["LoadState"] = true;
                PhotonNetwork.player.SetCustomProperties(customProperty);

                // Checked once before listening, in case every player was already marked ready.
                bool loadingState = CheckPhotonPlayerLoadingState();

                // Each property change re-checks all players. The using block disposes the
                // subscription as soon as the wait ends.
                using (var checkPropertiesChanged =
                             this.OnPhotonPlayerPropertiesChangedAsObservable()
                                 .TakeUntilDisable(this)
                                 .Subscribe(_ =>
                                 {
                                     loadingState = CheckPhotonPlayerLoadingState();
                                 })
                                 .AddTo(this))
                {
                    // The loop yields one frame at a time until every player in the room reports
                    // LoadState true.
                    while (loadingState == false)
                    {
                        //プレイヤー全員がStateSetupを終了していなければ待つ
                        yield return null;
                    }
                }
            }

            // The pooled "BG" texture becomes a sprite centred on its middle; without it the
            // current background stays.
            Texture2D bg = ImagePool.Instance.GetTexture("BG");
            if (bg != null)
            {
                // 画像(Texture2D)からスプライト(Sprite)を作る
                Sprite bgSprite = Sprite.Create(bg, new Rect(0, 0, bg.width, bg.height), new Vector2(0.5f, 0.5f));
                _bgChanger.ChangeGB(bgSprite);
            }

            // Setup listeners are told first, then IsSetup is raised, each one frame before the
            // quality setting and the fade.
            if (_setupCompleteSubject != null)
            {
                _setupCompleteSubject.OnNext(Unit.Default);
            }
            this.IsSetup = true;
            yield return null;

            // The saved quality preference is applied one frame after setup is reported.
            InitScene.SetGameQuality(PlayerPrefsManager.GameHighQualityMode);
            yield return null;

            // The scene fade is ended, and the coroutine waits until IsFading turns false before
            // showing the cameras.
            FadeSceneTransition.Instance.EndSceneLoading();
            while (FadeSceneTransition.Instance.IsFading.Value)
            {
                yield return null;
            }

            //カメラ表示
            yield return new WaitForSeconds(0.3f);

            // Cameras come on only after the fade plus 0.3 seconds, so the board is not visible
            // during loading.
            cameraObjects.ForEach(x => x.gameObject.SetActive(true));

            // PlayerOne counts as the one who moves first; Setup receives 0 for PlayerOne and 1
            // otherwise.
            bool isPrecedence = GameEngine.Instance.GetControllerType("Mine") == GameEngine.ControllerType.PlayerOne;
            // VS画面エフェクト生成
            var vsEffectObj = Instantiate(_vsScreenPrefab);
            // The VS prefab is placed at a fixed position, x = 300, rather than under a parent.
            vsEffectObj.transform.position = new Vector3(300f, 0f, 0f);
            var ctrl = vsEffectObj.GetComponent<VSController>();

            // The loading image goes fully opaque at once, to cover the scene behind the VS
            // effect.
            _loadingBackImage.CrossFadeAlpha(1f, 0f, false);

            var mineObj = Core.Utility.Singleton<Core.Data.Manager>.Instance.GetObject(GameEngine.Instance.GetControllerType("Mine").ToString());
            var opObj = Core.Utility.Singleton<Core.Data.Manager>.Instance.GetObject(GameEngine.Instance.GetControllerType("Op").ToString());
            var mineName = string.Empty;
            var OpName = string.Empty;
            // Networked modes show each player's "UserName"; Single and Tutorial show the "Name"
            // value.
            if (GameEngine.Instance.BattleData.BattleMode != BattleDataContainer.BattleModeEnum.Single
             && GameEngine.Instance.BattleData.BattleMode != BattleDataContainer.BattleModeEnum.Tutorial)
            {
                mineName = mineObj.GetValue("UserName").ValueToString();
                OpName = opObj.GetValue("UserName").ValueToString();
            }
            else
            {
                mineName = mineObj.GetValue("Name").ValueToString();
                OpName = opObj.GetValue("Name").ValueToString();
            }

            // エフェクト完了まで待つ
            GameEngine.Instance.GameReady = false;
            // The coroutine waits for the whole VS observable, and the loading image starts its
            // 0.3-second fade as each value arrives.
            yield return ctrl.Setup((isPrecedence) ? 0 : 1,
                                _bgChanger.GetNowBG(),
                                mineName,
                                OpName,
                                ImagePool.Instance.GetSprite(string.Format("{0}/1", GameEngine.Instance.GetControllerType("Mine"))).texture,
                                ImagePool.Instance.GetSprite(string.Format("{0}/1", GameEngine.Instance.GetControllerType("op"))).texture,
                                _bgChanger.GetBGEffect())
                     .Do(_ => _loadingBackImage.CrossFadeAlpha(0f, 0.3f, true))
                     .StartAsCoroutine((Unit _) => { });
            yield return new WaitForSeconds(0.5f);
            _loadingBackImage.gameObject.SetActive(false);
            // Only from here on can TurnEnd send an End message.
            _isSetupComplite = true;

            // Continue is the reply to the "Setup" state and lets the engine start the match.
            this.SendContinue();
        }


        private bool CheckPhotonPlayerLoadingState()
        {
            // Every player in the room must have LoadState set to true. All returns true for an
            // empty player list.
            return PhotonNetwork.playerList
                    .Select(x => x.CustomProperties)
                    .All(x => x.ContainsKey("LoadState") && (bool)x["LoadState"]);
        }

        #region エモート

        /// <summary>
        /// Pairs the controller who sent an emote with the id of that emote.
        /// </summary>
        public struct EmotionData
        {
            public GameEngine.ControllerType ControllerType;
            public int EmotionId;
        }

        Subject<EmotionData> _emotionShowSubject;
        public IObservable<EmotionData> EmotionShowSubject
        {
            get
            {
                // Same lazy pattern as the other subjects: SendEmotion emits only after this
                // property has been read.
                return _emotionShowSubject ?? (_emotionShowSubject = new Subject<EmotionData>()).Publish().RefCount();
            }
        }

        /// <summary>
        /// Only notifies listeners; nothing is sent to the engine from here.
        /// </summary>
        public void SendEmotion(GameEngine.ControllerType controllerType, int id)
        {
            if (_emotionShowSubject != null)
            {
                _emotionShowSubject.OnNext(new EmotionData() { ControllerType = controllerType, EmotionId = id });
            }
        }

        //エモート配列
        public int[] EmotionIds;

        //エモートを格納するスプライト群
        public Sprite[] EmotionIcons;

        //コストのスプライト群
        public Sprite[] CostIcons;

        //属性タイプのスプライト群
        public Sprite[] TypeIcons;

        public Sprite[] DamageTextSprites;

        public Sprite[] HealTextSprites;

        public Sprite MinusTextSprite;

        public Sprite PlusTextSprite;

        /// <summary>
        /// ターンテロップテクスチャ
        /// 0 : プレイヤー1のターン
        /// 1 : プレイヤー2のターン
        /// 2 : 一度のみ
        /// 3 : カードひき
        /// </summary>
        public Texture2D[] TurnTelopTextures;

        public Texture2D TelopLimitTexture;

        public Texture2D TelopSpeedTexture;
        #endregion

        [SerializeField]
        private GameObject battlePopWindowPrefab;

        // バトルポップアップの親階層ルート
        [SerializeField]
        private Transform SystemCanvasRoot;

        /// <summary>
        /// バトルポップアップ呼び出し
        /// </summary>
        /// <param name="title"></param>
        /// <param name="message"></param>
        /// <param name="okText"></param>
        /// <param name="ngText"></param>
        /// <returns></returns>
        public IObservable<bool> BattlePopupAsObservable(string title, string message, string okText = "OK", string ngText = "キャンセル")
        {
            // Each call creates a new popup under SystemCanvasRoot. The caller gets the popup's
            // own result observable and never a reference to the object.
            var popObj = GameObject.Instantiate(battlePopWindowPrefab);
            popObj.transform.SetParent(SystemCanvasRoot);
            popObj.transform.localScale = Vector3.one;
            RectTransform rect = popObj.transform as RectTransform;
            rect.anchoredPosition3D = Vector3.zero;
            // Scale one, a zero position and a zero sizeDelta make the popup's rect match its
            // anchors inside the root.
            rect.sizeDelta = Vector2.zero;

            var popup = popObj.GetComponent<BattlePopWindow>();
            // The texts go to the popup; okText and ngText default to "OK" and the existing cancel
            // label.
            return popup.PopupSetupAsObservable(title, message, okText, ngText);
        }

        /// <summary>
        /// Builds a fresh "Card" object from a CardModel. It returns null when the model has no
        /// common card data, and otherwise copies every stat into the object's values.
        /// </summary>
        private static Core.Data.Object SetMonserData(CardModel model, int index)
        {
            var cardData = model.ToCommonCardData();
            if (cardData == null)
            {
                return null;
            }
            // Every card starts from the factory "Card" template, and its DataId is then
            // overwritten with the index passed in.
            var card = Core.Utility.Singleton<Core.Data.Factory>.Instance.Generate("Card", 0);
            var dataId = card.GetValue("DataId");
            dataId.Overwrite(new Integer(index));
            var skillId = cardData.GimmicSkill;
            // An empty gimmick skill id is stored as "dummy", so the Gimmick value is never empty.
            if (string.IsNullOrEmpty(skillId))
            {
                skillId = "dummy";
            }
            card.GetValue("Id").Overwrite(new Core.Data.Value.String(cardData.Id));
            card.GetValue("Image").Overwrite(new Core.Data.Value.String(cardData.ImageId));
            // Silhouette and BasePower use SafeGetValue with a type name and a default value,
            // where the other fields use GetValue.
            card.SafeGetValue("Silhouette", "string", "0xffffff").Overwrite(new Core.Data.Value.String(cardData.SilhouetteColor));
            card.GetValue("Name").Overwrite(new Core.Data.Value.String(cardData.Name));
            card.GetValue("Element").Overwrite(new Core.Data.Value.Enum.Element(cardData.Element));
            card.GetValue("Race").Overwrite(new Core.Data.Value.Enum.Race(cardData.Race));
            ((Core.Data.Value.Buff) card.GetValue("Level")).MasterValue = cardData.Level;
            card.GetValue("ChgCost").Overwrite(new Core.Data.Value.Integer(cardData.ChgCost));
            card.GetValue("AtkCost").Overwrite(new Core.Data.Value.Integer(cardData.AtkCost));
            ((Core.Data.Value.Buff) card.GetValue("Power")).MasterValue = cardData.Power;
            // BasePower keeps the printed power as a plain integer, while Power is stored through
            // the Buff's MasterValue.
            card.SafeGetValue("BasePower", "int", "0").Overwrite(new Core.Data.Value.Integer(cardData.Power));
            card.GetValue("AtkCount").Overwrite(new Core.Data.Value.Integer(cardData.AtkCount));
            // The current attack count starts equal to the full attack count.
            card.GetValue("CurAtkCount").Overwrite(new Core.Data.Value.Integer(cardData.AtkCount));
            card.GetValue("Reach").Overwrite(new Core.Data.Value.Integer(cardData.Reach));
            card.GetValue("AttackPriority").Overwrite(new Core.Data.Value.Integer(cardData.AttackPriority));
            card.GetValue("AntiBattleDestruction").Overwrite(new Core.Data.Value.Integer(cardData.AntiBattleDestruction));
            card.GetValue("Anima").Overwrite(new Core.Data.Value.String(cardData.AnimaSkill));
            card.GetValue("DescA").Overwrite(new Core.Data.Value.String(cardData.AnimaDesc));
            card.GetValue("Gimmick").Overwrite(new Core.Data.Value.String(skillId));
            card.GetValue("DescG").Overwrite(new Core.Data.Value.String(cardData.GimmickDesc));
            card.GetValue("Reality").Overwrite(new Core.Data.Value.Integer(cardData.Reality));

            return card;
        }

        /// <summary>
        /// トークンを生成して指定のゾーンに配置する
        /// </summary>
        /// <param name="jco"></param>
        /// <returns></returns>
        public static List<string> CreateToken(JSONCommunicateObject jco)
        {
            // Creates up to Count copies of CardId for Host, registers each one in "Game/Card" and
            // returns their DataIds as strings.
            var manager = Core.Utility.Singleton<Core.Data.Manager>.Instance;
            List<string> addZoneCardIdList = new List<string>();

            string cardId = jco.GetValue("CardId");
            // int.Parse reads Count as a base-10 integer, for example "2" gives two tokens.
            int count = int.Parse(jco.GetValue("Count")); // 生成枚数
            string host = jco.GetValue("Host");

            // アニマゾーンの最大数を超える場合は、超えないように数を減らす
            int currentAnimaCount = manager.GetObject(host + "/Anima").ObjectCount;
            // The Anima zone holds at most 3. Example: 2 cards already there and Count 3 gives 2 +
            // 3 > 3, so count becomes 1. A full zone gives 0.
            if (currentAnimaCount + count > 3) count = 3 - currentAnimaCount;

            // With no room left, an empty list is returned before the card model is loaded.
            if (count == 0) return new List<string>();

            var cardModel = new CardModel();
            // The model is selected once and reused for every copy.
            cardModel.Select(cardId);

            var cardListObj = manager.GetObject("Game/Card");

            for (int i = 0; i < count; i++)
            {
                // The current number of objects in "Game/Card" is passed as the new card's index;
                // that index becomes its DataId and its key when injected.
                var cardObj = SetMonserData(cardModel, cardListObj.ObjectCount);

                var cardIndex = cardObj.GetValue("DataId");
                cardObj.GetValue("HostName").Overwrite(new Core.Data.Value.String(host));
                // Tokens are marked in their System object and tagged with the host's name, so the
                // data tree knows who owns them.
                cardObj.GetObject("System").GetValue("IsToken").Overwrite(new Core.Data.Value.Boolean(true));
                // The card is registered under its DataId text, and the same text is added to the
                // returned list.
                cardListObj.InstanceInjection(cardIndex.ValueToString(), cardObj);
                addZoneCardIdList.Add(cardIndex.ValueToString());
            }

            return addZoneCardIdList;
        }
    }
}
