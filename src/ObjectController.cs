/*
 * Drives the battle board's on-screen side for both players: anima slots, gimmick slots, hands,
 * deck and grave counters, drop effects and attack or summon animations. Process and state events
 * from UIController are matched by key ("SendCard", "PlayGimmick", "StartSummoning", "Summoning",
 * "SendMaterial", "Turn", "Damage"); each starts a coroutine that animates the change and in most
 * cases ends with ui.SendContinue so the process can resume. Player input goes the other way:
 * drags highlight legal targets, SetSummon and SetAttack wait for a click through GetTerget, then
 * send a JSON command through the UIController communicator. Board objects are found through keys
 * shaped "<controller>/<zone>/<index>", which OnStart assigns to every slot before any handler can
 * resolve them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Collections;
using Assets;
using SPFX;
using UniRx;
using UniRx.Triggers;
using Core.Data.Value;

/// <summary>
/// カレントのカード管理・操作クラス
/// </summary>
[RequireComponent(typeof(AttackController))]
public class ObjectController : Revolve.Utility.MonoBehaviour.SingletonMonoBehaviour<ObjectController> {

    private enum PlayerTypeEnum {
        Mine,
        Op
    }

    /// <summary>
    /// ターゲットのフラグ
    /// </summary>
    private enum SelectFlagEnum {
        /// <summary>
        /// 自分のアニマ
        /// </summary>
        MineAnima,
        /// <summary>
        /// 自分のギミック
        /// </summary>
        MineGimmick,
        /// <summary>
        /// 相手のアニマ
        /// </summary>
        OpAnima,
        /// <summary>
        /// 相手のギミック
        /// </summary>
        OpGimmick,
        /// <summary>
        /// 空いている自分のアニマ
        /// </summary>
        MineEmptyAnima,
        /// <summary>
        /// 空いている自分のギミック
        /// </summary>
        MineEmptyGimmick,
        /// <summary>
        /// 空いている相手のアニマ
        /// </summary>
        OpEmptyAnima,
        /// <summary>
        /// 空いている相手のギミック
        /// </summary>
        OpEmptyGimmick,
        /// <summary>
        /// 自分のリーダー
        /// </summary>
        Mine,
        /// <summary>
        /// 相手のリーダー
        /// </summary>
        Op,
        /// <summary>
        /// Picks the player's own grave controller as the single target; GetTergetData adds
        /// _mineMaterialCardController whatever its state, unlike the anima and gimmick flags,
        /// which filter by occupancy.
        /// </summary>
        MineMaterial
    }

    /// <summary>
    /// ターゲットのエフェクトの種類
    /// </summary>
    public enum TergetEffectType
    {
        /// <summary>
        /// Each value maps to one highlight call in SetEffectState: Set to SetEffectSet, Attack to
        /// SetEffectAttack, Terget to SetEffectTarget and Random to SetEffectRandom.
        /// </summary>
        Set,
        Attack,
        Terget,
        Random
    }

    /// <summary>
    /// ターゲットの検索FLAG
    /// </summary>
    private struct TergetFindData
    {
        /// <summary>
        /// Pairs which slots to collect with which highlight to show on them; GetTergetData turns
        /// one of these into a TergetData.
        /// </summary>
        public SelectFlagEnum selectFlag;
        public TergetEffectType effectType;
    }

    /// <summary>
    /// ターゲットの格納
    /// </summary>
    private struct TergetData
    {
        /// <summary>
        /// Highlight kind applied to every object in objectDatas when SetEffelct runs on this
        /// entry.
        /// </summary>
        public TergetEffectType effectType;
        /// <summary>
        /// Snapshot filled when GetTergetData runs; later slot changes do not update it, so the
        /// same instance must be kept to switch off exactly the highlights it switched on.
        /// </summary>
        public List<ObjectControllerBase> objectDatas;
    }

    /// <summary>
    /// リスト取得時のUIFLAG
    /// </summary>
    private struct DropDetailData
    {
        /// <summary>
        /// Drop entry as given by the drop model; its DropType and DropNum decide the gold path in
        /// DropAnim.
        /// </summary>
        public Revolve.ModelData.UserDropDetailModelData Data;
        /// <summary>
        /// Chooses the fly-to transform and texture in DropAnim when DropType is not "gold";
        /// LoopDrop sets it from the list the entry came from.
        /// </summary>
        public ModeEmum Mode;
        public enum ModeEmum
        {
            Rare,
            Normal,
            Coin
        }
    }

    /// <summary>
    /// Scene references for the drop effect, filled in the inspector because the class is
    /// serializable.
    /// </summary>
    [Serializable]
    private class DropData
    {
        /// <summary>
        /// Parent for every spawned drop effect; DropAnim resets the local position to zero, so
        /// drops start at this transform.
        /// </summary>
        public Transform _opLifeTransform;
        /// <summary>
        /// Target each drop effect flies to; one per kind, with the coin target used for every
        /// "gold" drop.
        /// </summary>
        public Transform NormalMoveTransform;
        public Transform RareMoveTransform;
        public Transform CointMoveTransform;
        /// <summary>
        /// Textures swapped into slot 0 of the drop effect for normal and rare drops; gold drops
        /// take their texture from ImagePool instead.
        /// </summary>
        public Texture2D NormalTexture2D;
        public Texture2D RareTexture2D;
    }


    /// <summary>
    /// カレントの自分の手札オブジェクト管理
    /// </summary>
    public FieldHandsController _mineHandsController;
    /// <summary>
    /// カレントの相手の手札オブジェクト管理
    /// </summary>
    public FieldHandsController _opHandsController;
    /// <summary>
    /// カレントの自分のアニマ管理
    /// </summary>
    public List<AnimaObjectController> mineAnimaObjectControllers;
    /// <summary>
    /// カレントの相手のアニマ管理
    /// </summary>
    public List<AnimaObjectController> opAnimaObjectControllers;
    /// <summary>
    /// カレントの自分のギミック
    /// </summary>
    public List<GimmickObjectController> _mineGimmickObjectControllers;
    /// <summary>
    /// カレントの相手のギミック
    /// </summary>
    public List<GimmickObjectController> _opGimmickObjectControllers;
    /// <summary>
    /// アニマの生成に必要なprefab
    /// </summary>
    [SerializeField]
    private GameObject _monsterObjectPrefab;
    /// <summary>
    /// 置いた時のエフェクトのprefab
    /// </summary>
    private GameObject SpfxPrefab;
    /// <summary>
    /// 計数オブジェクトのprefab
    /// </summary>
    private GameObject InBuffPrefab;
    /// <summary>
    /// アニマの中にカード要素を持つオブジェクトのprefab
    /// </summary>
    [SerializeField]
    private GameObject CaradObjectPrefab;
    /// <summary>
    /// 召喚時のカットイン管理クラスのprefab
    /// </summary>
    [SerializeField]
    private CutinController cutinController;
    /// <summary>
    /// カレント自分の墓地管理クラスのprefab
    /// </summary>
    [SerializeField]
    public MaterialCardController _mineMaterialCardController;
    /// <summary>
    /// カレント自分のデッキ管理クラスのprefab
    /// </summary>
    [SerializeField]
    public MaterialCardController _mineDeckCardController;
    /// <summary>
    /// Charge animation for the local side, played by Chage when the controller type is the mine
    /// one; _opChageAnimation covers the other side.
    /// </summary>
    [SerializeField]
    private MineChageAnimation _mainChageAnimation;
    [SerializeField]
    private MineChageAnimation _opChageAnimation;
    /// <summary>
    /// キャンセル用のボタンプレーンのprefab
    /// </summary>
    [SerializeField]
    public CancelPlainController cancelPlainController;
    /// <summary>
    /// ドロップ管理クラス
    /// </summary>
    [SerializeField]
    private DropData DropDatas;
    /// <summary>
    /// ドロップ時のエフェクトprefab
    /// </summary>
    private GameObject _dropEffectPrefab;
    /// <summary>
    /// カレント相手の墓地
    /// </summary>
    public MaterialCardController _opMaterialCardController;
    /// <summary>
    /// カレント相手のデッキ管理クラスのprefab
    /// </summary>
    [SerializeField]
    private MaterialCardController _opDeckCardController;

    /// <summary>
    /// カメラ移動クラス
    /// </summary>
    [SerializeField]
    private CameraPosition _cameraPosition;
    /// <summary>
    /// ダメージ表示prefab
    /// </summary>
    [SerializeField]
    private DamageEffectController _dmageEffectPrefab;
    /// <summary>
    /// 破壊時の表示エフェクトprefab
    /// </summary>
    private GameObject _breakEffectPrefab;
    /// <summary>
    /// 目印エフェクトprefab
    /// </summary>
    private GameObject _eyeCatchEffectPrefab;
     /// <summary>
     /// 自分ドロー用の位置
     /// </summary>
    [SerializeField]
    private Transform _mineDrawPosition;
     /// <summary>
     /// 相手ドロー用の位置
     /// </summary>
    [SerializeField]
    private Transform _opDrawPosition;
    /// <summary>
    /// アニマのドラッグ判定オブジェクト
    /// </summary>
    [SerializeField]
    private GameObject _animaDracCollision;
    /// <summary>
    /// ギミックのドラッグ判定オブジェクト
    /// </summary>
    [SerializeField]
    private GameObject _triggerDracCollision;
    /// <summary>
    /// 背景変更管理クラス
    /// </summary>
    [SerializeField]
    private BGChanger _bgChanger;
    /// <summary>
    /// 自分の手札オブジェクト位置
    /// </summary>
    [SerializeField]
    private Transform _mineHandTransform;
    /// <summary>
    /// 相手の手札オブジェクト位置
    /// </summary>
    [SerializeField]
    private Transform _opHandTransform;
    /// <summary>
    /// 自分のライフ管理クラスprefab
    /// </summary>
    [SerializeField]
    private LifeController _mineLifeController;
    /// <summary>
    /// 相手のライフ管理クラス
    /// </summary>
    [SerializeField]
    private LifeController _opLifeController;
    /// <summary>
    /// レジェンドエフェクト時のprefab
    /// </summary>
    private GameObject legendSpfxPrefab;
    /// <summary>
    /// ドロップしたデータ格納用
    /// </summary>
    private List<Revolve.ModelData.UserDropEffectModelData> dropData;
    /// <summary>
    /// ゴールド関係の格納用
    /// </summary>
    private List<Revolve.Models.MasterGoldTypeModel> _masterGoldTypeModel;
    /// <summary>
    /// 自分のレアドロップRX
    /// </summary>
    private readonly UniRx.IntReactiveProperty _dropRareReactiveProperty = new UniRx.IntReactiveProperty(0);
    /// <summary>
    /// Cache for the wrapper below, created on first read and reused.
    /// </summary>
    private UniRx.ReadOnlyReactiveProperty<int> _dropRareReadOnlyReactiveProperty;

    public UniRx.ReadOnlyReactiveProperty<int> DropRareReadOnlyReactiveProperty {
        get {
            // Every reader shares one wrapper over _dropRareReactiveProperty, which DropAnim
            // raises by one for each rare drop after its effect ends.
            return _dropRareReadOnlyReactiveProperty ?? (_dropRareReadOnlyReactiveProperty = _dropRareReactiveProperty.ToReadOnlyReactiveProperty());
        }
    }
    /// <summary>
    /// 自分のノーマルドロップRX
    /// </summary>
    private readonly UniRx.IntReactiveProperty _dropNormalReactiveProperty = new UniRx.IntReactiveProperty(0);
    private UniRx.ReadOnlyReactiveProperty<int> _dropNormalReadOnlyReactiveProperty;

    public UniRx.ReadOnlyReactiveProperty<int> DropNormalReadOnlyReactiveProperty
    {
        get
        {
            // Shares one wrapper over _dropNormalReactiveProperty, raised by one for each normal
            // drop after its effect ends.
            return _dropNormalReadOnlyReactiveProperty ?? (_dropNormalReadOnlyReactiveProperty = _dropNormalReactiveProperty.ToReadOnlyReactiveProperty());
        }
    }
    /// <summary>
    /// 自分のコインRX
    /// </summary>
    private readonly UniRx.IntReactiveProperty _dropCoinReactiveProperty = new UniRx.IntReactiveProperty(0);
    private UniRx.ReadOnlyReactiveProperty<int> _dropCoinReadOnlyReactiveProperty;

    public UniRx.ReadOnlyReactiveProperty<int> DropCoinReadOnlyReactiveProperty
    {
        get
        {
            // Shares one wrapper over _dropCoinReactiveProperty; DropAnim adds the parsed DropNum
            // of each gold drop, so a drop of "50" raises it by 50.
            return _dropCoinReadOnlyReactiveProperty ?? (_dropCoinReadOnlyReactiveProperty = _dropCoinReactiveProperty.ToReadOnlyReactiveProperty());
        }
    }
    /// <summary>
    /// アタックコントローラ
    /// </summary>
    private AttackController _attackController;
    /// <summary>
    /// アタックコントローラ
    /// </summary>
    public AttackController attackController {
        get {
            // Unity's Object bool conversion treats an unassigned or destroyed component as false,
            // so the lookup repeats until a live component is cached; RequireComponent keeps one
            // on this object.
            return (_attackController) ? _attackController : _attackController = this.GetComponent<AttackController>();
        }
    }

    /// <summary>
    /// Keys are assigned before the handlers are subscribed, because GetObjectPosition and
    /// GetCardObject resolve slots by key once events start arriving.
    /// </summary>
    protected override void OnStart() {
        // Printed controller types become the first part of every slot key, so the mine list's
        // slot 4 gets "<mine>/Anima/4".
        string mine = Revolve.Utility.MonoBehaviour.SingletonMonoBehaviour<GameEngine>.Instance.GetControllerType("Mine").ToString();
        string op = Revolve.Utility.MonoBehaviour.SingletonMonoBehaviour<GameEngine>.Instance.GetControllerType("Op").ToString();

        //アニマにキーをつける、0-2は空にする
        for (var i = 0; i < mineAnimaObjectControllers.Count; i++) {
            // List positions 0 to 2 start cleared; positions 3 and up are marked summoned without
            // a card. Elsewhere the entry with Index 3 is the leader target and Index values below
            // 3 form the front row.
            if (i < 3) {
                mineAnimaObjectControllers[i].Remove();
            } else {
                mineAnimaObjectControllers[i].IsSummon = true;
            }

            // Key uses the list position i, not the Index property, so slot lists must stay in
            // board order.
            mineAnimaObjectControllers[i].Key = string.Format("{0}/Anima/{1}", mine, i);
        }

        for (var i = 0; i < opAnimaObjectControllers.Count; i++) {
            if (i < 3) {
                opAnimaObjectControllers[i].Remove();
            } else {
                opAnimaObjectControllers[i].IsSummon = true;
            }

            opAnimaObjectControllers[i].Key = string.Format("{0}/Anima/{1}", op, i);
        }

        // ギミックはすべて空に
        for (var i = 0; i < _mineGimmickObjectControllers.Count; i++) {
            // Every gimmick slot starts cleared and keyed "<controller>/Gimmick/<i>".
            _mineGimmickObjectControllers[i].Remove();
            _mineGimmickObjectControllers[i].Key = string.Format("{0}/Gimmick/{1}", mine, i);
        }

        for (var i = 0; i < _opGimmickObjectControllers.Count; i++) {
            _opGimmickObjectControllers[i].Remove();
            _opGimmickObjectControllers[i].Key = string.Format("{0}/Gimmick/{1}", op, i);
        }

        // Sets the same -1 legend fade that AttackAnim restores after each attack; legend effects
        // later pass a card element here instead.
        _bgChanger.SetLegendFade(-1);
        _bgChanger.SetPower(1, 0);
        // Both drag-collision objects start inactive.
        _animaDracCollision.SetActive(false);
        _triggerDracCollision.SetActive(false);

        // These three only subscribe; SetUpDropData's SetupComplete handler loads drop data later,
        // and StartDrop does nothing until then because dropData is still null.
        SetupUiRx();
        SendCard();

        SetUpDropData();
    }

    /// <summary>
    /// カードを動かすイベント
    /// </summary>
    private void SendCard()
    {
        // Registers the card-move, gimmick-use and per-turn counter handlers on the shared
        // UIController instance.
        var ui = Assets.Revolve.Scripts.Battle.View.UIController.Instance;

        //カードの移動
        ui.PlayProcessAsObservable
            .Where(x => x.Key == "SendCard")
            .Select(x => x.Jco)
            .TakeUntilDestroy(gameObject)
            .Subscribe(x =>
            {
                // Each event gets its own coroutine, which always ends with ui.SendContinue, so
                // overlapping moves can run side by side.
                StartCoroutine(SendCardColutine(x));
            }).AddTo(this);

        //ギミック
        ui.PlayProcessAsObservable
            .Where(x => x.Key == "PlayGimmick")
            .Select(x => x.Jco)
            .Delay(TimeSpan.FromSeconds(0.5f))
            .TakeUntilDestroy(gameObject)
            .Subscribe(x => {
                // Each event is handled 0.5 seconds after it arrives; every branch below ends in
                // ui.SendContinue so the process is never left waiting.
                var key = x.GetValue("Key");
                var pos = GetObjectPosition(key);

                if (pos != null) {
                    // The resolved object must carry a GimmickObjectController; otherwise the
                    // event is passed on with no animation.
                    var gimmickObjectController = pos.GetComponent<GimmickObjectController>();
                    if (gimmickObjectController) {
                        var data = Core.Utility.Singleton<Core.Data.Manager>.Instance.GetObject(x.GetValue("Key"));
                        var hostName = data.GetValue("HostName").ValueToString();
                        // Enum.Parse throws when HostName names no ControllerType member.
                        var controller = (GameEngine.ControllerType)Enum.Parse(typeof(GameEngine.ControllerType), hostName);

                        // Zip emits only once both the voice and the gimmick animation have each
                        // emitted, so the process continues after the longer of the two.
                        Observable.Zip(
                            Revolve.Utility.MonoBehaviour.SingletonMonoBehaviour<Assets.CRISoundPlayer>.Instance.PlayVoiceAsObservable(CRISoundPlayer.VoiceTypeEnum.GimmickUseMyTurn, Revolve.Utility.MonoBehaviour.SingletonMonoBehaviour<Assets.Revolve.Scripts.Battle.View.PlayerVoice>.Instance.GetCueSheet(controller)),
                            Observable.FromCoroutine(()=>ActiveGimmick(gimmickObjectController))
                        ).TakeUntilDestroy(gameObject)
                        .Subscribe(_ => {
                            ui.SendContinue();
                        });
                    } else {
                        ui.SendContinue();
                    }
                } else {
                    ui.SendContinue();
                }
            });

        //ターン時に枚数を更新
        ui.StateProcessAsObservable
            .Where(x => x.Key == "Turn")
            .Where(_ => Revolve.Utility.MonoBehaviour.SingletonMonoBehaviour<GameEngine>.Instance.GameResult == GameEngine.GameResultEnum.None)
            .TakeUntilDestroy(gameObject)
            .Subscribe(_ =>
            {
                _mineDeckCardController.UpdateCount();
                _opDeckCardController.UpdateCount();
                _mineMaterialCardController.UpdateCount();
                _opMaterialCardController.UpdateCount();
            });

    }

    /// <summary>
    /// 相手へのダメージ時のドロップ設定
    /// </summary>
    private void SetUpDropData() {
        // Registers two handlers: one builds the drop list and gold table at setup, the other
        // plays drops whenever the opponent takes damage.
        var ui = Assets.Revolve.Scripts.Battle.View.UIController.Instance;
        ui.SetupCompleteAsObservable
            .TakeUntilDestroy(gameObject)
            .Subscribe(_ =>
            {
                _masterGoldTypeModel = Revolve.Models.MasterGoldTypeModel.GetAllModel();
                // Sorts by Amount from largest to smallest so GetGoldTexturePath can take the
                // first tier not above a count; amounts 1, 100, 10 end up ordered 100, 10, 1.
                _masterGoldTypeModel.Sort((x, y) => {
                    if (x.ModelData.Amount == y.ModelData.Amount) {
                        return 0;
                    }
                    else if (x.ModelData.Amount < y.ModelData.Amount) {
                        return 1;
                    } else {
                        return -1;
                    }
                });

                // Rebuilt on each setup completion; stays empty when BattleData or its
                // DropEffectList is null, so no drops play.
                dropData = new List<Revolve.ModelData.UserDropEffectModelData>();
                if (Revolve.Utility.MonoBehaviour.SingletonMonoBehaviour<GameEngine>.Instance.BattleData != null && Revolve.Utility.MonoBehaviour.SingletonMonoBehaviour<GameEngine>.Instance.BattleData.DropEffectList != null) {
                    foreach (Revolve.Models.UserDropEffectModel model in Revolve.Utility.MonoBehaviour.SingletonMonoBehaviour<GameEngine>.Instance.BattleData.DropEffectList) {
                        // Stores the DataCopy result, since StartDrop removes entries from this
                        // list as they play.
                        dropData.Add(model.DataCopy());
                    }
                }
            });

        ui.StateProcessAsObservable
            .Where(x => x.Key == "Damage")
            .Where(x => x.Jco.GetValue("DamagePlayer") == Revolve.Utility.MonoBehaviour.SingletonMonoBehaviour<GameEngine>.Instance.GetControllerType("Op").ToString())
            .TakeUntilDestroy(gameObject)
            .Subscribe(_ => {
                StartDrop();
            });
    }

    /// <summary>
    /// カードを動かすコルーチン
    /// </summary>
    /// <param name="x"></param>
    /// <returns></returns>
    private IEnumerator SendCardColutine(Core.Command.Communication.JSONCommunicateObject x) {
        var ui = Assets.Revolve.Scripts.Battle.View.UIController.Instance;
        // From and To are board keys; GetObjectPosition maps them to objects, and Anima or Gimmick
        // keys match on card keys.
        var from = x.GetValue("From");
        var to = x.GetValue("To");

        //ObjectControllerのsetupでアニマにkeyが登録されてる
        var fromOjb = GetObjectPosition(from);
        var toObj = GetObjectPosition(to);
        // With both ends found: source break effect, gimmick deactivation and source recount
        // happen first, then the line animation, and the source slot is cleared only after it, so
        // the card stays visible while the line travels.
        if (fromOjb != null && toObj != null) {
            if (IsAnima(from) || IsGimmick(from)) {
                // The break effect prefab is loaded once and cached in _breakEffectPrefab, shared
                // with breakMove, StartSummonAnima and SetGimmick.
                if (_breakEffectPrefab == null) {
                    yield return StartCoroutine(Revolve.Utility.Resource.AssetBundleHelper.Effect.LoadSpfxEffect(
                        "buff_vanishing_00",
                        o =>
                        {
                            _breakEffectPrefab = o;
                        }
                    ));
                }
                var effect = Instantiate(_breakEffectPrefab);
                effect.transform.position = fromOjb.transform.position;
            }

            // ギミックなら無効化する
            if (IsGimmick(from)) {
                var gimmick = fromOjb.GetComponent<GimmickObjectController>();
                gimmick.DeactiveGimmick();
            }

            // デッキか墓地からの移動なら枚数を更新
            if (IsLibrary(from) || IsMaterial(from)) {
                var materialCardController = fromOjb.GetComponent<MaterialCardController>();
                if (materialCardController != null) {
                    materialCardController.UpdateCount(false);
                }
            }

            yield return MoveAnimation(fromOjb.transform, toObj.transform).StartAsCoroutine();

            if (IsAnima(from)) {
                var animaOjbectCtrl = fromOjb.GetComponent<AnimaObjectController>();
                animaOjbectCtrl.Remove();
            } else if (IsGimmick(from)) {
                var gimmcikObjectCtrl = fromOjb.GetComponent<GimmickObjectController>();
                gimmcikObjectCtrl.Remove();
            }

            // デッキか墓地への移動なら枚数を更新
            if (IsLibrary(to) || IsMaterial(to)) {
                var materialCardController = toObj.GetComponent<MaterialCardController>();
                if (materialCardController != null) {
                    materialCardController.UpdateCount(false);
                }
            }
        } else if (fromOjb != null) {
            if (IsAnima(from)) {
                var animaObjectController = fromOjb.GetComponent<AnimaObjectController>();
                animaObjectController.Remove();
            }

            if (IsGimmick(from))
            {
                var gimmickObjectController = fromOjb.GetComponent<GimmickObjectController>();
                gimmickObjectController.Remove();
            }
        }

        // Waits one frame, then continues the process on every path, including when neither key
        // resolves.
        yield return 0;
        ui.SendContinue();
    }
    /// <summary>
    /// オブジェクト位置を取得
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
    private GameObject GetObjectPosition(string key)
    {
        // The key must have at least two '/' parts; a key without a '/' throws here, because
        // keyParts[1] is read without a length check.
        var keyParts = key.Split('/');

        // True when the key's first part names the same controller type as "Mine"; every other
        // value falls to the opponent's objects.
        var isMineType = Revolve.Utility.MonoBehaviour.SingletonMonoBehaviour<GameEngine>.Instance.GetControllerType(keyParts[0]) == Revolve.Utility.MonoBehaviour.SingletonMonoBehaviour<GameEngine>.Instance.GetControllerType("Mine");
        switch (keyParts[1])
        {
            case "Library":
                // Library and Grave keys map straight to the deck and grave counters for the side.
                return isMineType ? _mineDeckCardController.gameObject : _opDeckCardController.gameObject;
            case "Grave":
                return isMineType ? _mineMaterialCardController.gameObject : _opMaterialCardController.gameObject;
            case "Anima":
                if (isMineType)
                {
                    // Matches on the card's Key, not the slot Key, and only among summoned slots
                    // holding card data; no match returns null so callers skip the animation.
                    var mineController = mineAnimaObjectControllers.Where(x => x.IsSummon && x.Card != null && x.Card.Card != null).FirstOrDefault(x => x.Card.Key == key);
                    if (mineController != null)
                        return mineController.transform.gameObject;
                }
                else
                {
                    var opController = opAnimaObjectControllers.Where(x => x.IsSummon && x.Card != null && x.Card.Card != null).FirstOrDefault(x => x.Card.Key == key);
                    if (opController != null)
                        return opController.transform.gameObject;
                }
                return null;
            case "Gimmick":
                if (isMineType)
                {
                    // Gimmick lookup matches the same way, among active slots with card data.
                    var mineController = _mineGimmickObjectControllers.Where(x => x.IsActive && x.Card != null && x.Card.Card != null).FirstOrDefault(x => x.Card.Key == key);
                    if (mineController != null)
                        return mineController.transform.gameObject;
                }
                else
                {
                    var opController = _opGimmickObjectControllers.Where(x => x.IsActive && x.Card != null && x.Card.Card != null).FirstOrDefault(x => x.Card.Key == key);
                    if (opController != null)
                        return opController.transform.gameObject;
                }
                return null;
            case "Hand":
                // Hand keys resolve to the hand anchor transform for the side, giving move
                // animations a fixed point.
                return isMineType ? _mineHandTransform.gameObject : _opHandTransform.gameObject;
            default:
                return null;
        }
    }

    /// <summary>
    /// アニマかどうかをチェック
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
    private bool IsAnima(string key)
    {
        // Reads the second '/' part, the zone; like GetObjectPosition, this expects at least two
        // parts. The three checks below follow the same rule for "Gimmick", "Library" and "Grave".
        var paths = key.Split('/');
        return paths[1] == "Anima";
    }

    /// <summary>
    /// ギミックどうかチェック
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
    private bool IsGimmick(string key)
    {
        var paths = key.Split('/');
        return paths[1] == "Gimmick";
    }

    /// <summary>
    /// デッキかどうかをチェック
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
    private bool IsLibrary(string key)
    {
        var paths = key.Split('/');
        return paths[1] == "Library";
    }

    /// <summary>
    /// マテリアルかどうかをチェック
    /// </summary>
    /// <param name="key"></param>
    /// <returns></returns>
    private bool IsMaterial(string key)
    {
        var paths = key.Split('/');
        return paths[1] == "Grave";
    }

    #region UI

    /// <summary>
    /// UIのUniRX
    /// </summary>
    private void SetupUiRx(){
        var ui = Assets.Revolve.Scripts.Battle.View.UIController.Instance;

        ui.SetupCompleteAsObservable
            .TakeUntilDestroy(gameObject)
            .Subscribe(_ => {
            }).AddTo(this);

        //召喚準備
        ui.PlayProcessAsObservable
            .Where(x => x.Key == "StartSummoning")
            .TakeUntilDestroy(gameObject)
            .Subscribe(x => {
                // "Anima" runs StartSummonAnima and "Gimmick" runs SetGimmick; both coroutines end
                // with ui.SendContinue.
                var type = x.Jco.GetValue("Type");
                if(type == "Anima") {
                    StartCoroutine(StartSummonAnima(x.Jco));
                } else if(type == "Gimmick") {
                    StartCoroutine(SetGimmick(x.Jco));
                }
            }).AddTo(this);

        //アニマ召喚
        ui.PlayProcessAsObservable
            .Where(x => x.Key == "Summoning")
            .TakeUntilDestroy(gameObject)
            .Subscribe(x => {
                // Only anima get a summoning animation here; any other type continues at once,
                // since gimmick placement already ran in SetGimmick.
                var type = x.Jco.GetValue("Type");
                if(type == "Anima") {
                    StartCoroutine(SummonAnima(x.Jco));
                } else {
                    ui.SendContinue();
                }
            }).AddTo(this);

        //素材を送る
        ui.PlayProcessAsObservable
            .Where(x => x.Key == "SendMaterial")
            .TakeUntilDestroy(gameObject)
            .Subscribe(x =>
            {
                // Plays a sound and recounts both graves.
                Revolve.Utility.MonoBehaviour.SingletonMonoBehaviour<Assets.CRISoundPlayer>.Instance.PlaySe(CRISoundPlayer.SeTypeEnum.SE_38);
                _mineMaterialCardController.UpdateCount(false);
                _opMaterialCardController.UpdateCount(false);
            }).AddTo(this);

        HandCardDragRx();
        SetAttackDragRx();
    }

    private void HandCardDragRx() {
        // Held by the closure across events, so each drag event first clears the highlights and
        // drag collisions the previous event switched on.
        List<TergetData> oldTergetDatas = null;

        _mineHandsController.OnDragHandCardAsObservable.TakeUntilDestroy(gameObject)
            .Subscribe(x => {
                // The drag state is read when the event fires; false means the drag ended, so only
                // the clearing part runs.
                var  state = x.DragReadOnlyReactiveProperty.Value;
                if (oldTergetDatas != null) {
                    oldTergetDatas.ForEach(tergets => {
                        SetEffelct(tergets, false);
                        foreach (var obj in tergets.objectDatas) {
                            obj.SetDragCollision(false);
                        }
                    });
                }

                if (state) {
                    List<TergetFindData> findDatas = new List<TergetFindData>();
                    // Targets follow what the card allows; a card that passes CheckAnima and
                    // CheckMaterial highlights every empty mine anima slot and the mine grave,
                    // both with the Set highlight.
                    if (x.CheckAnima()) {
                        findDatas.Add(new TergetFindData() {
                            selectFlag = SelectFlagEnum.MineEmptyAnima,
                            effectType = TergetEffectType.Set
                        });
                    }
                    if (x.CheckGimmick()) {
                        findDatas.Add(new TergetFindData() {
                            selectFlag = SelectFlagEnum.MineEmptyGimmick,
                            effectType = TergetEffectType.Set
                        });
                    }
                    if (x.CheckMaterial()) {
                        findDatas.Add(new TergetFindData()
                        {
                            selectFlag = SelectFlagEnum.MineMaterial,
                            effectType = TergetEffectType.Set
                        });
                    }

                    oldTergetDatas = findDatas.Select(findData =>
                    {
                        return GetTergetData(findData);
                    }).ToList();

                    oldTergetDatas.ForEach(tergets => {
                        SetEffelct(tergets, true);
                        foreach (var obj in tergets.objectDatas) {
                            obj.SetDragCollision(true);
                        }
                    });
                }
            });
    }

    private void SetAttackDragRx() {
        var disposable = new UniRx.CompositeDisposable();
        // For each mine anima, a drag start maps to that anima and a drag end maps to null, so one
        // stream reports both pickup and release.
        List<System.IObservable<AnimaObjectController>> dragObjects = new List<System.IObservable<AnimaObjectController>>();
        mineAnimaObjectControllers.ForEach(x => {
            dragObjects.Add(x.DragStartAsObservable.Select(_ => x));
            dragObjects.Add(x.DragEndAsObservable.Select(_ => (AnimaObjectController)null));
        });
        List<TergetData> oldTergetDatas = null;

        // Amb takes the first of these streams to fire, Take(1) ends that pass, and
        // RepeatUntilDestroy subscribes again, so drags are handled one event at a time until this
        // object is destroyed.
        Observable.Amb(dragObjects.ToArray()).Take(1).RepeatUntilDestroy(gameObject)
            .TakeUntilDestroy(gameObject)
            .Subscribe(x => {
                if (oldTergetDatas != null) {
                    oldTergetDatas.ForEach(tergets => {
                        SetEffelct(tergets, false);
                        foreach (var obj in tergets.objectDatas) {
                            obj.SetDragCollision(false);
                        }
                    });
                }

                // A non-null value is a drag start; null only clears the previous highlights.
                if (x != null) {
                    List<TergetFindData> findDatas = new List<TergetFindData>();
                    var card = x.Card.Card;
                    int reach = card.GetValue("Reach").ValueToInteger();
                    findDatas.Add(new TergetFindData() {
                        selectFlag = SelectFlagEnum.OpAnima,
                        effectType = TergetEffectType.Attack
                    });

                    // First summoned opponent anima with Index below 3; null means the opponent's
                    // front row is empty.
                    AnimaObjectController enemyCheck = opAnimaObjectControllers.Where(opcard => opcard.Index < 3).FirstOrDefault(opcard => opcard.IsSummon);
                    // The leader is added when reach is above 0, or when it is 0 and the front row
                    // is empty; negative reach never adds it. Reach 0 with an opponent anima at
                    // Index 1 highlights only that anima.
                    if (reach >= 0) {
                        if (reach > 0 || enemyCheck == null) {
                            findDatas.Add(new TergetFindData() {
                                selectFlag = SelectFlagEnum.Op,
                                effectType = TergetEffectType.Attack
                            });
                        }
                    }
                    oldTergetDatas = findDatas.Select(findData =>
                    {
                        return GetTergetData(findData);
                    }).ToList();

                    oldTergetDatas.ForEach(tergets => {
                        SetEffelct(tergets, true);
                        foreach (var obj in tergets.objectDatas) {
                            obj.SetDragCollision(true);
                        }
                    });
                }
            });
    }

	/// <summary>
	/// Looks up slots by their own Key as set in OnStart, unlike GetObjectPosition, which matches
	/// card keys. Keys with fewer than two parts, or zones other than Anima and Gimmick, return
	/// null.
	/// </summary>
	public ObjectControllerBase GetCardObject(string key) {
        var paths = key.Split('/');
        if (paths.Length < 2) {
            return null;
        }

        var type = paths[1];

        // Any first part whose controller type differs from the mine type searches the opponent
        // lists.
        if (Revolve.Utility.MonoBehaviour.SingletonMonoBehaviour<GameEngine>.Instance.GetControllerType ("Mine") == Revolve.Utility.MonoBehaviour.SingletonMonoBehaviour<GameEngine>.Instance.GetControllerType (paths [0])) {
			if (type == "Anima") {
				return mineAnimaObjectControllers.FirstOrDefault (x => x.Key == key);
			} else if (type == "Gimmick") {
				return _mineGimmickObjectControllers.FirstOrDefault (x => x.Key == key);
			}
		} else {
			if (type == "Anima") {
				return opAnimaObjectControllers.FirstOrDefault (x => x.Key == key);
			} else if (type == "Gimmick") {
				return _opGimmickObjectControllers.FirstOrDefault (x => x.Key == key);
			}
		}

		return null;
	}

	/// <summary>
	/// Finds the occupied slot holding this exact card data object, searching mine anima, opponent
	/// anima, mine gimmicks, then opponent gimmicks, and returns the first match or null.
	/// </summary>
	public ObjectControllerBase GetCardObject(Core.Data.Object card) {
        ObjectControllerBase obj = mineAnimaObjectControllers.Where(x => x.IsSummon).Where(x => x.Card != null).FirstOrDefault(x => x.Card.Card == card);
        if (obj != null) {
            return obj;
        }
        obj = opAnimaObjectControllers.Where(x => x.IsSummon).Where(x => x.Card != null).FirstOrDefault(x => x.Card.Card == card);
        if (obj != null) {
            return obj;
        }
        obj = _mineGimmickObjectControllers.Where(x => x.IsActive).Where(x => x.Card != null).FirstOrDefault(x => x.Card.Card == card);
        if (obj != null) {
            return obj;
        }
        obj = _opGimmickObjectControllers.Where(x => x.IsActive).Where(x => x.Card != null).FirstOrDefault(x => x.Card.Card == card);
        return obj;
    }

	/// <summary>
	/// Empty means IsSummon is false; any controller type other than the mine one returns the
	/// opponent's empty slots.
	/// </summary>
	public List<AnimaObjectController> FindEmptyAnima(GameEngine.ControllerType contrller) {
        if (contrller == Revolve.Utility.MonoBehaviour.SingletonMonoBehaviour<GameEngine>.Instance.GetControllerType("Mine")) {
            return mineAnimaObjectControllers.FindAll(x => x.IsSummon == false);
        }
        return opAnimaObjectControllers.FindAll (x => x.IsSummon == false);
	}

	/// <summary>
	/// Same rule for gimmicks, using IsActive.
	/// </summary>
	public List<GimmickObjectController> FindEmptyGimmick(GameEngine.ControllerType contrller) {
        if (contrller == Revolve.Utility.MonoBehaviour.SingletonMonoBehaviour<GameEngine>.Instance.GetControllerType("Mine")) {
            return _mineGimmickObjectControllers.FindAll(x => x.IsActive == false);
        }
        return _opGimmickObjectControllers.FindAll(x => x.IsActive == false);
	}
    #endregion

    #region Attack

    /// <summary>
    /// Cleanup runs once the Attack coroutine finishes, whether it sent an attack, was cancelled or
    /// was blocked: the attacker's flag, click and effects are reset, and colliders on summoned
    /// opponent anima are enabled again.
    /// </summary>
    public void SetAttack(AnimaObjectController offenceController, AnimaObjectController terget = null) {
        Observable.FromCoroutine(() => Attack(offenceController, terget)).TakeUntilDestroy(gameObject).Subscribe(_ =>
        {
            offenceController.AttackFlag = false;
            offenceController.CancelClick();
            offenceController.AllEffectRemove();
            offenceController.CheckAttack();
            foreach (var op in opAnimaObjectControllers)
            {
                if (op.IsSummon)
                {
                    ((Collider)op.collider).enabled = true;
                }
            }
        });
    }

    /// <summary>
    /// 攻撃時の動き
    /// </summary>
    /// <param name="offenceController"></param>
    /// <returns></returns>
    private IEnumerator Attack(AnimaObjectController offenceController, AnimaObjectController terget = null) {
        // isLoop ends the wait once a target is picked; the wait also ends if the attacker's
        // AttackFlag is cleared, which AllCardLock does.
        bool isLoop = true;
        var attackTerget = terget;
        // Attacker side decides whether opponent or mine anima and leader become the targets.
        var isMineAnima = mineAnimaObjectControllers.Exists(x => x == offenceController);

        // A target passed in skips the click selection but still goes through the leader check
        // below.
        if (attackTerget == null) {

		    var card = offenceController.Card.Card;

            int reach = card.GetValue("Reach").ValueToInteger();
            List<TergetFindData> tergetDatas = new List<TergetFindData>();

            if(isMineAnima){
                tergetDatas.Add(new TergetFindData() {
                    selectFlag = SelectFlagEnum.OpAnima,
                    effectType = TergetEffectType.Attack
                });

                AnimaObjectController enemyCheck = opAnimaObjectControllers.Where(opcard => opcard.Index < 3).FirstOrDefault(opcard => opcard.IsSummon);
                if (reach >= 0) {
                    if (reach > 0 || enemyCheck == null) {
                        tergetDatas.Add(new TergetFindData() {
                            selectFlag = SelectFlagEnum.Op,
                            effectType = TergetEffectType.Attack
                        });
                    }
                }
            }else{
                tergetDatas.Add(new TergetFindData()
                {
                    selectFlag = SelectFlagEnum.MineAnima,
                    effectType = TergetEffectType.Attack
                });

                // Mirror of the rules for an opponent attacker: the mine front-row anima are
                // always targets, and the mine leader is added when reach is above 0 or the mine
                // front row is empty.
                AnimaObjectController enemyCheck = mineAnimaObjectControllers.Where(opcard => opcard.Index < 3).FirstOrDefault(opcard => opcard.IsSummon);
                if (reach > 0 || enemyCheck == null)
                {
                    tergetDatas.Add(new TergetFindData()
                    {
                        selectFlag = SelectFlagEnum.Mine,
                        effectType = TergetEffectType.Attack
                    });
                }
            }

		    // GetTerget emits the clicked object, or null for the cancel plane, and is cast back
		    // to an anima; every target here is an anima slot, the leader included.
		    GetTerget(tergetDatas.ToArray()).TakeUntilDestroy(gameObject).Subscribe(x => {
			    isLoop = false;
                attackTerget = (AnimaObjectController)x;
            });
		    while(isLoop && offenceController.AttackFlag) {
			    yield return 0;
		    }
		    isLoop = true;
		    // Highlights are switched off on a freshly built target list, taken after the choice
		    // is made.
		    List<TergetData> tergetData = tergetDatas.Select(findData => {
			    return GetTergetData(findData);
		    }).ToList();
		    tergetData.ForEach(x => {
                SetEffelct(x, false);
                x.objectDatas.ForEach(obj => {
                    obj.CancelClick();
                });
            });
        }
        // 撤回した場合はnull
        if (attackTerget == null) {
            yield break;
        }

        // リーダーが対象なら前列のアニマが邪魔をする
        if (attackTerget.Index >= 3)
        {
            // Reach is re-read from the data manager by card key. Example: reach 0 and any
            // summoned anima in the defender's front row ends the coroutine with nothing sent.
            var card = Core.Utility.Singleton<Core.Data.Manager>.Instance.GetObject(offenceController.Card.Key);
            int reach = card.GetValue("Reach").ValueToInteger();
            if(isMineAnima){
                var isFirstParson = opAnimaObjectControllers.Where(opcard => opcard.Index < 3).Any(x => x.IsSummon);
                if (reach <= 0 && isFirstParson) {
                    yield break;
                }
            }else{
                var isFirstParson = mineAnimaObjectControllers.Where(opcard => opcard.Index < 3).Any(x => x.IsSummon);
                if (reach <= 0 && isFirstParson)
                {
                    yield break;
                }
            }
        }

        // Locks all hands, anima and gimmicks before sending, so no new input starts while the
        // attack is processed.
        AllCardLock();

        Core.Command.Communication.JSONCommunicateObject jco = new Core.Command.Communication.JSONCommunicateObject();
        jco.SetName("Attack");
        // 攻撃側
        jco.SetValue("From", offenceController.Card.Key);
        // 受け側
        if (attackTerget.Index < 3) {
			// Only front-row targets are sent as "To"; a leader attack sends "From" alone.
			jco.SetValue("To", attackTerget.Card.Key);
		}
		Assets.Revolve.Scripts.Battle.View.UIController.Instance.Communicator.Send(jco.ConvertToJson());

		yield return 0;
    }

    #endregion
    #region SummonAnima

    public void SetSummon(UIHandCardController handcard) {
        // ToArray forces the lazy Select to run; without it no card would be locked. The same
        // idiom unlocks or relocks below.
        _mineHandsController.CardListAsReactiveCollection.Select(x => x.isLock = true).ToArray();
        // The coroutine reports true once a command was sent and the next "Turn" state arrived, or
        // false when the summon was abandoned; on false the info panel is closed here.
        Observable.FromCoroutine<bool>(observer => SummonAnimation(observer, handcard)).TakeUntilDestroy(gameObject).Subscribe(result => {
            if (!result) {
                Revolve.Utility.MonoBehaviour.SingletonMonoBehaviour<BattleInfoView>.Instance.Close();
            }
            handcard.SummonEnd();

            //チュートリアルの場合は手札をロックする
            if (Revolve.Utility.MonoBehaviour.SingletonMonoBehaviour<GameEngine>.Instance.BattleData.BattleMode ==
                Revolve.DataContainer.BattleDataContainer.BattleModeEnum.Tutorial)
            {
                _mineHandsController.CardListAsReactiveCollection.Select(x => x.isLock = true).ToArray();
            }
            else {//それ以外ならアンロック
                _mineHandsController.CardListAsReactiveCollection.Select(x => x.isLock = false).ToArray();
            }
		});
    }

    /// <summary>
    /// アニマの召喚
    /// </summary>
    private IEnumerator SummonAnimation(System.IObserver<bool> result, UIHandCardController handCard) {

          //召喚時に情報の表示
        Revolve.Utility.MonoBehaviour.SingletonMonoBehaviour<BattleInfoView>.Instance.ShowMonsterInfo(handCard.Card, 0f);

        var isLoop = true;
        var isGimmickSet = false;
        var isSendMatereial = false;
        List<TergetFindData> findDatas = new List<TergetFindData>();
        // Same target rules as the hand-drag highlights in HandCardDragRx.
        if (handCard.CheckAnima()) {
			findDatas.Add(new TergetFindData() {
				selectFlag = SelectFlagEnum.MineEmptyAnima,
				effectType = TergetEffectType.Set
			});
        }
        if (handCard.CheckGimmick()) {
			findDatas.Add(new TergetFindData() {
				selectFlag = SelectFlagEnum.MineEmptyGimmick,
				effectType = TergetEffectType.Set
            });
        }

        if (handCard.CheckMaterial())
        {
            findDatas.Add(new TergetFindData()
            {
                selectFlag = SelectFlagEnum.MineMaterial,
                effectType = TergetEffectType.Set
            });
        }

        ObjectControllerBase summonController = null;
        // A card dropped onto a slot carries DragHitObject, so no click selection is needed.
        if (handCard.DragHitObject != null) {
            summonController = handCard.DragHitObject;
        } else {
            if (findDatas.Count > 0) {
                GetTerget (findDatas.ToArray ()).TakeUntilDestroy (gameObject).Subscribe (x => {
                    isLoop = false;
                    summonController = x;
                });

                // Waits for a click or for the card's summon state to turn false, whichever comes
                // first.
                while (isLoop && handCard.SummonReadOnlyReactiveProperty.Value) {
                    yield return 0;
                }
                isLoop = true;
                List<TergetData> tergetData = findDatas.Select (findData => {
				    return GetTergetData(findData);
			    }).ToList();
			    tergetData.ForEach(x => {
				    SetEffelct(x, false);
				    x.objectDatas.ForEach(obj => {
					    obj.CancelClick();
				    });
			    });

            }
        }

		// No target picked, through cancel or an aborted summon, reports false.
		if (summonController == null) {
            result.OnNext(false);
            result.OnCompleted();
            yield break;
        }

        // Exact type comparison; a subclass of either controller would be treated as an anima
        // slot.
        if (summonController.GetType() == typeof(GimmickObjectController)) {
            isGimmickSet = true;
        }

        if(summonController.GetType() == typeof(MaterialCardController))
        {
            isSendMatereial = true;
        }

        ObjectControllerBase attackTerget = null;

        // The select highlight is switched off only for anima slots.
        if (!isGimmickSet&&!isSendMatereial) {
            summonController.SetEffectSelect(false);
        }
		AllCardLock();

        // Key stays empty for the grave, which is allowed only for material sends; an empty key in
        // any other case reports false.
        string key = string.Empty;
        // アニマの場合
        var summonData = summonController as AnimaObjectController;
        if (summonData != null) {
            key = summonData.Key;
        } else {
            //ギミックの場合
            var gimmickPath = summonController as GimmickObjectController;
            if (gimmickPath != null) {
                key = gimmickPath.Key;
            }
        }

        if (string.IsNullOrEmpty(key) && !isSendMatereial) {
            result.OnNext(false);
            result.OnCompleted();
            yield break;
        }

        Assets.Revolve.Scripts.Battle.View.UIController.Instance.TurnEndState = false;
        Core.Command.Communication.JSONCommunicateObject jco = new Core.Command.Communication.JSONCommunicateObject();
        // Key is the hand card's key; Player, ToPlayer and Host all name the mine controller type.
        jco.SetValue("Key", handCard.Key);
        jco.SetValue("Player", Revolve.Utility.MonoBehaviour.SingletonMonoBehaviour<GameEngine>.Instance.GetControllerType("Mine").ToString());
        jco.SetValue("ToPlayer", Revolve.Utility.MonoBehaviour.SingletonMonoBehaviour<GameEngine>.Instance.GetControllerType("Mine").ToString());
        jco.SetValue("Host", Revolve.Utility.MonoBehaviour.SingletonMonoBehaviour<GameEngine>.Instance.GetControllerType("Mine").ToString());

        if (!string.IsNullOrEmpty(key)) {
            jco.SetValue("ToPosition", key);
        }
        // 素材、アニマ、ギミックでコマンド分岐
        if (!isSendMatereial) {
            //セットならギミック
            if (isGimmickSet) {
                jco.SetName("Set");
                jco.SetValue("Type", "Gimmick");
            } else {//セットじゃないならアニマ
                jco.SetName("PreSet");
                jco.SetValue("UseChage", "true");
                jco.SetValue("Type", "Anima");
                handCard.SetSummon();
            }
        }else{//素材の場合
            jco.SetName("SendMaterial");
        }

        Revolve.Utility.MonoBehaviour.SingletonMonoBehaviour<BattleInfoView>.Instance.Close();

        var ui = Assets.Revolve.Scripts.Battle.View.UIController.Instance;
        ui.Communicator.Send(jco.ConvertToJson());

        // Reporting true waits for the next "Turn" state, so SetSummon keeps the hand locked until
        // then.
        yield return ui.StateProcessAsObservable
          .Where(x => x.Key == "Turn")
          .Take(1)
          .StartAsCoroutine();

        result.OnNext(true);
        result.OnCompleted();
    }

    /// <summary>
    /// ギミックを発動時のアニメーション
    /// </summary>
    /// <param name="gimmickObjectController"></param>
    /// <returns></returns>
    private IEnumerator ActiveGimmick(GimmickObjectController gimmickObjectController) {

		// Locks input for the whole gimmick animation; the buff prefab is loaded once and cached
		// for anima summons too.
		AllCardLock();

        if (InBuffPrefab == null) {
            yield return StartCoroutine(Revolve.Utility.Resource.AssetBundleHelper.Effect.LoadSpfxEffect(
                "buff_summons_00",
                o => {
                    InBuffPrefab = o;
                }
            ));
        }
        var cardData = gimmickObjectController.Card.Card;
        var host = Revolve.Utility.MonoBehaviour.SingletonMonoBehaviour<GameEngine>.Instance.GetControllerType(cardData.GetValue("HostName").ValueToString());

        var hostObj = Core.Utility.Singleton<Core.Data.Manager>.Instance.GetObject(host.ToString());
        var leaderCardId = hostObj.GetValue("LeaderCard");
        var Reality = cardData.GetValue("Reality").ValueToInteger();
        var element = cardData.GetValue("Element").ValueToInteger();

        var id = cardData.GetValue("Id");
        var useCutin = false;

        // Cut-in is only possible the first time the host's leader card is played; LeaderEffectUse
        // is then overwritten to true, so later plays of it skip the cut-in. StartSummonAnima
        // keeps the same rule.
        if (id == leaderCardId) {
            var isUse = hostObj.GetValue("LeaderEffectUse");
            //リーダー効果を使ったならカットイン無し
            if (isUse.ValueToBoolean()) {
                useCutin = false;
            } else {
                //リーダー効果を使ってないならカットイン使用の確認
                useCutin = _cameraPosition.isCutin && Revolve.Utility.PlayerPrefsManager.BattleShowCutIn;
                isUse.Overwrite(new Core.Data.Value.Boolean(true));
            }
        }

        SPFXInstance spfxInst = null;
        // Reality 4 and up gets the legend effect when the player setting allows it; the card's
        // detail sprite texture is swapped into the effect.
        if (Reality >= 4 && Revolve.Utility.PlayerPrefsManager.BattleShowLegend) {
            var objImage = cardData.GetValue("Image").ValueToString();
            Texture2D tex = null;
            yield return StartCoroutine(Revolve.Utility.Resource.AssetBundleHelper.Card.LoadDetail(
                objImage,
                (Sprite s) => {
                    tex = s.texture;
                }
            ));
            yield return StartCoroutine(GetLegendEffect(tex, instance => {
                spfxInst = instance;
            }));

            var spfxObj = spfxInst.gameObject;

            // On the first "electric_stert" spark event while the effect object is active, the
            // background fades using the card's element.
            SparkEvent.SparkEventAsObservable(this).
                Where(_ => spfxObj.activeInHierarchy).
                Where(x => x.StrParam1 == "electric_stert").
                Take(1).
                TakeUntilDestroy(spfxObj).
                Subscribe(_ => {
                    _bgChanger.SetLegendFade(element);
                }).AddTo(this);


            // The loaded texture is destroyed once the effect object is destroyed.
            spfxObj.OnDestroyAsObservable().Take(1).TakeUntilDestroy(gameObject).Subscribe(_ => {
                if (tex) {
                    Destroy(tex);
                    tex = null;
                }
            });
        }

		Sprite mineCharaSprite = Revolve.Utility.MonoBehaviour.SingletonMonoBehaviour<ImagePool>.Instance.GetSprite(host + "/Cutin");
		// spfxInst is null when no legend effect was built.
		yield return gimmickObjectController.ActiveGimmick(spfxInst, InBuffPrefab, cutinController, useCutin, mineCharaSprite, _monsterObjectPrefab, host).StartAsCoroutine();

		yield return 0;
    }

    #endregion


    /// <summary>
    /// Work starts on each subscription: the grave is recounted, the charge animation plays with
    /// the given cards, and on its completion the deck is recounted and one Unit is emitted.
    /// Disposing the subscription does not stop the animation, since Disposable.Empty is returned.
    /// </summary>
    public System.IObservable<UniRx.Unit> Chage(string[] cards, GameEngine.ControllerType ctrlType) {
		return UniRx.Observable.Create<UniRx.Unit>(observable => {
            if (ctrlType == Revolve.Utility.MonoBehaviour.SingletonMonoBehaviour<GameEngine>.Instance.GetControllerType("Mine")) {
                _mineMaterialCardController.UpdateCount(false);
                _mainChageAnimation.ChageAnim(cards).TakeUntilDestroy(gameObject).Subscribe(x =>
                {
                }, () =>
                {
                    _mineDeckCardController.UpdateCount();
                    observable.OnNext(new UniRx.Unit());
                    observable.OnCompleted();
                });
			} else {
                _opMaterialCardController.UpdateCount(false);
                _opChageAnimation.ChageAnim(cards).TakeUntilDestroy(gameObject).Subscribe(x =>
                {
                }, () =>
                {
                    _opDeckCardController.UpdateCount();
                    observable.OnNext(new UniRx.Unit());
                    observable.OnCompleted();
                });
			}
			return UniRx.Disposable.Empty;
		});
	}

    #region UnityGameObject

    /// <summary>
    /// アニマの空いている場所の取得
    /// </summary>
    private System.IObservable<AnimaObjectController> GetSummonTerget() {
        // Highlights every empty mine anima slot and races their clicks against the cancel plane,
        // which yields null.
        List<System.IObservable<AnimaObjectController>> tergetObservable = new List<System.IObservable<AnimaObjectController>>();
        var emptyAreas = mineAnimaObjectControllers.Where(x => x.IsSummon == false).ToList();
        emptyAreas.ForEach(x => {
            x.SetEffectTarget(true);
            tergetObservable.Add(x.SelectClickAsObservable.Select(_ => x));
        });
        tergetObservable.Add(cancelPlainController.CancelClickAsObservable().Select(_ => (AnimaObjectController)null));
        // Publish().RefCount() shares one Amb subscription between the cleanup handler below and
        // the caller, so one click reaches both and highlights are cleared once.
        var tergetResult = Observable.Amb(tergetObservable.ToArray()).Take(1).Publish().RefCount();
        tergetResult.TakeUntilDestroy(gameObject).Subscribe(_ => {
            emptyAreas.ForEach(x => {
                x.SetEffectTarget(false);
                x.CancelClick();
            });
        });
        return tergetResult;
    }

    /// <summary>
    /// ターゲットの取得
    /// </summary>
    /// <param name="findDatas"></param>
    /// <returns></returns>
    private System.IObservable<ObjectControllerBase> GetTerget(TergetFindData[] findDatas) {
        // Collects clickable objects from every find entry, highlights them, and races their
        // clicks; the first click wins.
        List<System.IObservable<ObjectControllerBase>> tergetObservable = new List<System.IObservable<ObjectControllerBase>>();
        List<TergetData> tergetData = findDatas.Select(findData => {
            return GetTergetData(findData);
        }).ToList();

        List<ObjectControllerBase> tergets = new List<ObjectControllerBase>();
        tergetData.ForEach(x =>
        {
            SetEffelct(x, true);
            x.objectDatas.ForEach(obj => {
                tergetObservable.Add(obj.SelectClickAsObservable.Select(_ => obj));
            });
        });

        // Tutorial mode has no cancel option, so a target has to be picked.
        if (Revolve.Utility.MonoBehaviour.SingletonMonoBehaviour<GameEngine>.Instance.BattleData.BattleMode != Revolve.DataContainer.BattleDataContainer.BattleModeEnum.Tutorial) {
			tergetObservable.Add(cancelPlainController.CancelClickAsObservable().Select(_ => (ObjectControllerBase)null));
		}

        var tergetResult = Observable.Amb(tergetObservable.ToArray()).Take(1).Publish().RefCount();

        // Whatever is chosen, null included, every highlight and click state set above is reset.
        tergetResult.TakeUntilDestroy(gameObject).Subscribe(_ => {
            tergetData.ForEach(x => {
                SetEffelct(x, false);
                x.objectDatas.ForEach(obj => {
                    obj.CancelClick();
                });
            });
        });

        return tergetResult;
    }

    /// <summary>
    /// ターゲットの取得
    /// </summary>
    /// <param name="findData"></param>
    /// <returns></returns>
    private TergetData GetTergetData(TergetFindData findData)
    {
        TergetData result = new TergetData()
        {
            objectDatas = new List<ObjectControllerBase>(),
            effectType = findData.effectType
        };

        // Anima flags on occupied slots keep only the front row (Index below 3); gimmick flags use
        // IsActive; Empty flags take every unoccupied slot in any position.
        switch (findData.selectFlag)
        {
            case SelectFlagEnum.MineAnima:
                mineAnimaObjectControllers.Where(x => x.IsSummon).Where(x => x.Index < 3).ToList().ForEach(x => {
                    result.objectDatas.Add(x);
                });
                break;
            case SelectFlagEnum.MineGimmick:
                _mineGimmickObjectControllers.Where(x => x.IsActive).ToList().ForEach(x => {
                    result.objectDatas.Add(x);
                });
                break;
            case SelectFlagEnum.OpAnima:
                opAnimaObjectControllers.Where(x => x.IsSummon).Where(x => x.Index < 3).ToList().ForEach(x =>
                {
                    result.objectDatas.Add(x);
                });
                break;
            case SelectFlagEnum.OpGimmick:
                _opGimmickObjectControllers.Where(x => x.IsActive).ToList().ForEach(x => {
                    result.objectDatas.Add(x);
                });
                break;
            case SelectFlagEnum.MineEmptyAnima:
                mineAnimaObjectControllers.Where(x => x.IsSummon == false).ToList().ForEach(x => {
                    result.objectDatas.Add(x);
                });
                break;
            case SelectFlagEnum.MineEmptyGimmick:
                _mineGimmickObjectControllers.Where(x => x.IsActive == false).ToList().ForEach(x => {
                    result.objectDatas.Add(x);
                });
                break;
            case SelectFlagEnum.OpEmptyAnima:
                opAnimaObjectControllers.Where(x => x.IsSummon == false).ToList().ForEach(x => {
                    result.objectDatas.Add(x);
                });
                break;
            case SelectFlagEnum.OpEmptyGimmick:
                _opGimmickObjectControllers.Where(x => x.IsActive == false).ToList().ForEach(x => {
                    result.objectDatas.Add(x);
                });
                break;
            case SelectFlagEnum.Mine:
                // Adds the entry whose Index is 3, the slot attacks treat as the leader; Find
                // gives null when no entry has that Index.
                result.objectDatas.Add(mineAnimaObjectControllers.Find(x => x.Index == 3));
                break;
            case SelectFlagEnum.Op:
                result.objectDatas.Add(opAnimaObjectControllers.Find(x => x.Index == 3));
                break;
            case SelectFlagEnum.MineMaterial:
                result.objectDatas.Add(_mineMaterialCardController);
                break;
            default:
                break;
        }

        return result;
    }

    /// <summary>
    /// Applies one highlight kind, on or off, to every object in the entry.
    /// </summary>
    private void SetEffelct(TergetData terget, bool state)
    {
        foreach (var obj in terget.objectDatas) {
            SetEffectState(obj, terget.effectType, state);
        }
    }

    /// <summary>
    /// エフェクトの切り替え
    /// </summary>
    /// <param name="objectControllerBase"></param>
    /// <param name="tergetEffectType"></param>
    /// <param name="state"></param>
    public void SetEffectState(ObjectControllerBase objectControllerBase, TergetEffectType tergetEffectType, bool state)
    {
        switch (tergetEffectType)
        {
            case TergetEffectType.Attack:
                objectControllerBase.SetEffectAttack(state);
                break;
            case TergetEffectType.Set:
                objectControllerBase.SetEffectSet(state);
                break;
            case TergetEffectType.Terget:
                objectControllerBase.SetEffectTarget(state);
                break;
            case TergetEffectType.Random:
                objectControllerBase.SetEffectRandom(state);
                break;
            default:
                break;
        }
    }

    #endregion

    /// <summary>
    /// アタック時カメラを回転
    /// </summary>
    /// <param name="index"></param>
    /// <returns></returns>
    private IEnumerator MoveCamera(int index) {
        // Waits for the camera move to the given index to complete.
        yield return _cameraPosition.SetCameraAsObservable(index).StartAsCoroutine();
    }

    /// <summary>
    /// 攻撃時のアニメーション
    /// </summary>
    /// <param name="offenceController"></param>
    /// <param name="defenseController"></param>
    /// <returns></returns>
    public System.IObservable<UniRx.Unit> AttackAsObservable(ObjectControllerBase offenceController, ObjectControllerBase defenseController, bool hitEnd, bool state = true, int attackTypeIndex = 0, int element = 0) {
        // Cold observable: AttackAnim starts only when this is subscribed.
        return UniRx.Observable.FromCoroutine(() => AttackAnim(offenceController, defenseController, hitEnd, state, attackTypeIndex, element));
    }


    /// <summary>
    /// 攻撃時のアニメーション
    /// </summary>
    /// <param name="offenceController"></param>
    /// <param name="defenseController"></param>
    /// <param name="hitEnd">攻撃完了フラグ</param>
    /// <returns></returns>
    private IEnumerator AttackAnim(ObjectControllerBase offenceController, ObjectControllerBase defenseController, bool hitEnd, bool state, int attackTypeIndex, int element) {
        // Closes the info panel, then marks both sides as selected for the duration of the attack.
        Revolve.Utility.MonoBehaviour.SingletonMonoBehaviour<BattleInfoView>.Instance.Close();

        defenseController.SetEffectSelect(true);
        offenceController.SetEffectSelect(true);
        offenceController.SetEffectActive(false);
        var loop = true;
        // With hitEnd set, the wait ends at the first value the attack emits (or its error) instead
        // of at completion, so this coroutine moves on while the attack animation is still running.
        if (hitEnd) {
            attackController.Attack(offenceController.gameObject, defenseController.gameObject, attackTypeIndex, element, state).TakeUntilDestroy(gameObject).Subscribe(_ =>
            {
                loop = false;
            }, ex => loop = false);
            while (loop)
            {
                yield return 0;
            }
        } else {
            // Without hitEnd, the wait lasts until the attack observable completes.
            yield return attackController.Attack(offenceController.gameObject, defenseController.gameObject, attackTypeIndex, element, state).StartAsCoroutine();
        }
        defenseController.SetEffectSelect(false);
        offenceController.SetEffectSelect(false);

        // Background is reset after every attack, undoing any legend fade.
        _bgChanger.SetLegendFade(-1);
        _bgChanger.SetPower(1, 1);
        yield return 0;
    }


    /// <summary>
    /// Runs act, when given, after the delay.
    /// </summary>
    private IEnumerator WaitTime(float time, Action act = null) {
        yield return new WaitForSeconds(time);
        if (act != null) {
            act();
        }
    }

    private void Damage(int damage, Transform trans) {
		// Shows the number as a popup parented to the given transform, 0.5 units above it.
		var damageEffect = Instantiate<DamageEffectController>(_dmageEffectPrefab);
		damageEffect.transform.SetParent(trans);
		damageEffect.transform.localPosition = new Vector3(0f, 0.5f, 0f);
		damageEffect.transform.localScale = Vector3.one;
		damageEffect.transform.rotation = Quaternion.identity;
		damageEffect.Play(damage.ToString());
	}

    /// <summary>
    /// ドロップエフェクトを展開する関数
    /// </summary>
    private void StartDrop() {
        // Opponent life is read when the damage event arrives and compared with each entry's
        // DropHp threshold.
        var op = Core.Utility.Singleton<Core.Data.Manager>.Instance.GetObject(Revolve.Utility.MonoBehaviour.SingletonMonoBehaviour<GameEngine>.Instance.GetControllerType("Op").ToString());
        var enemyLife = op.GetValue("Life").ValueToInteger();

        // dropData is null until setup completes, so earlier damage plays nothing.
        if (dropData == null) {
            return;
        }
        // Every entry whose threshold the life has reached plays. Example: life 40 with DropHp 60,
        // 45 and 20 plays the first two; the third waits for later damage.
        var temp = dropData.FindAll(x => x.DropHp >= enemyLife);
        if (temp.Count <= 0) {
            return;
        }

        StartCoroutine(LoopDrop(temp));
        // Played entries are removed so a later hit does not replay them.
        dropData.RemoveAll(x => x.DropHp >= enemyLife);
    }

    /// <summary>
    /// ドロップエフェクトを展開するループ
    /// </summary>
    /// <param name="modelData"></param>
    /// <returns></returns>
    private IEnumerator LoopDrop(List<Revolve.ModelData.UserDropEffectModelData> modelData) {
        List<DropDetailData> dropDetail = new List<DropDetailData>();
        foreach(var data in modelData) {
            // Each entry adds its rare, then normal, then gold drops, tagged with the matching
            // mode.
            dropDetail.AddRange(data.DropData.RareDrop.Select(userDropDetailModelData =>
            {
                return new DropDetailData()
                {
                    Data = userDropDetailModelData,
                    Mode = DropDetailData.ModeEmum.Rare,
                };
            }).ToArray());

            dropDetail.AddRange(data.DropData.NormalDrop.Select(userDropDetailModelData =>
            {
                return new DropDetailData()
                {
                    Data = userDropDetailModelData,
                    Mode = DropDetailData.ModeEmum.Normal
                };
            }).ToArray());

            dropDetail.AddRange(data.DropData.GoldDrop.Select(userDropDetailModelData =>
            {
                return new DropDetailData()
                {
                    Data = userDropDetailModelData,
                    Mode = DropDetailData.ModeEmum.Coin
                };
            }).ToArray());
        }

        // Drop effects start 0.1 seconds apart, so three drops have all started after 0.3 seconds;
        // each finishes on its own coroutine.
        foreach(var drop in dropDetail) {
            StartCoroutine(DropAnim(drop));
            yield return new WaitForSeconds(0.1f);
        }

        yield return 0;
    }

    /// <summary>
    /// ドロップエフェクトを展開する
    /// </summary>
    /// <param name="dropDetail"></param>
    /// <returns></returns>
    private IEnumerator DropAnim(DropDetailData dropDetail) {
        // Screens taller than the 1.775 height-to-width ratio shrink the effect: a 1125x2436
        // portrait screen gives 2.165 and a scale of about 0.82, while any landscape screen keeps
        // 1.
        float baseAspect = 1.775f;
        float nowAspect = (float)Screen.height / Screen.width;
        float scale = 1f;

        if(baseAspect <= nowAspect) {
            scale = baseAspect / nowAspect;
        }

        if (_dropEffectPrefab == null) {
            yield return StartCoroutine(Revolve.Utility.Resource.AssetBundleHelper.Effect.LoadSpfxEffect(
                "drop",
                o =>
                {
                    _dropEffectPrefab = o;
                }
            ));
        }
        var dropObj = Instantiate(_dropEffectPrefab);
        var spfx = dropObj.GetComponent<SPFXInstance>();
        // Auto release stays off while the effect is set up inactive, and is switched on just
        // before it plays.
        spfx.IsAutoRelease = false;
        spfx.IsSharedResource = false;
        dropObj.SetActive(false);
        Transform targeTransform = null;
        Texture2D texture = null;

        // Any "gold" drop uses the coin target and a texture picked by amount, whatever its mode;
        // int.Parse throws if DropNum is not a whole number.
        if (dropDetail.Data.DropType == "gold") {
            targeTransform = DropDatas.CointMoveTransform;
            var path = GetGoldTexturePath(int.Parse(dropDetail.Data.DropNum));
            if (!string.IsNullOrEmpty(path)) {
                texture = Revolve.Utility.MonoBehaviour.SingletonMonoBehaviour<ImagePool>.Instance.GetTexture(path);
            }
        } else {
            switch (dropDetail.Mode) {
                case DropDetailData.ModeEmum.Rare:
                    targeTransform = DropDatas.RareMoveTransform;
                    texture = DropDatas.RareTexture2D;
                    break;
                case DropDetailData.ModeEmum.Normal:
                    targeTransform = DropDatas.NormalMoveTransform;
                    texture = DropDatas.NormalTexture2D;
                    break;
                // A coin-mode drop whose type is not "gold" ends here without playing.
                default:
                    yield break;
            }
        }

        spfx.TargetTransform = targeTransform;
        if (texture != null) {
            spfx.SwapTexture(0, texture);
        }
        spfx.Load();
        dropObj.transform.SetParent(DropDatas._opLifeTransform, true);
        dropObj.transform.localPosition = Vector3.zero;
        var nowScale = dropObj.transform.localScale;
        dropObj.transform.localScale = nowScale * scale;
        yield return 0;
        spfx.IsAutoRelease = true;
        dropObj.SetActive(true);
        spfx.Play();

        // Unity's overloaded null check becomes true once the effect object is destroyed, so
        // counters change only after the effect finishes.
        while (dropObj != null) {
            yield return 0;
        }



        // Coin drops add their amount; rare and normal drops each add one.
        if (dropDetail.Data.DropType == "gold") {
            _dropCoinReactiveProperty.Value += int.Parse(dropDetail.Data.DropNum);
        } else {
            switch (dropDetail.Mode) {
                case DropDetailData.ModeEmum.Rare:
                    _dropRareReactiveProperty.Value += 1;
                    break;
                case DropDetailData.ModeEmum.Normal:
                    _dropNormalReactiveProperty.Value += 1;
                    break;
            }
        }



        yield return 0;
    }

    /// <summary>
    /// Expects the table sorted by SetUpDropData, largest amount first, and returns the first tier
    /// not above count. With amounts 100, 10, 1: count 35 gives the 10 tier, count 0 matches none
    /// and falls back to the last, smallest tier. An empty table returns null.
    /// </summary>
    private string GetGoldTexturePath(int count) {
        if (_masterGoldTypeModel.Count > 0) {
            for (var i = 0; i < _masterGoldTypeModel.Count; i++) {
                if (_masterGoldTypeModel[i].ModelData.Amount <= count) {
                    return _masterGoldTypeModel[i].ModelData.ImagePath;
                }
            }

            return _masterGoldTypeModel.Last().ModelData.ImagePath;
        } else {
            return null;
        }
    }
    /// <summary>
    /// ライフ関係のアップデート
    /// </summary>
    public void UpdateLife() {
        // Refreshes both life displays.
        _mineLifeController.UpdateLife();
        _opLifeController.UpdateLife();
    }

    /// <summary>
    /// 行動できるものが残っていないかのチェック
    /// </summary>
    /// <returns></returns>
    public bool CheckTurnEnd() {
        //手札チェック
        foreach (var card in _mineHandsController.CardListAsReactiveCollection) {
            // Any hand card that can still go to an anima slot, a gimmick slot or the grave means
            // actions remain.
            if (card.CheckAnima() || card.CheckGimmick() || card.CheckMaterial()) {
                return false;
            }
        }
        //アニマチェック
        foreach (var anima in mineAnimaObjectControllers) {
            if (anima.ChkAttack()) {
                return false;
            }
        }
        //ギミックチェック
        foreach (var gimmick in _mineGimmickObjectControllers) {
            if (gimmick.CheckGimmick()) {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// 選択を中断
    /// </summary>
    public void AllCardLock() {
        // For both sides, hand cards are locked and their drag and summon states ended; occupied
        // anima and gimmick slots drop their click state and effects, and anima lose their
        // AttackFlag, which also ends any Attack coroutine waiting for a target.
        foreach (var card in _mineHandsController.CardListAsReactiveCollection) {
            card.isLock = true;
            card.DragCancel();
            card.SummonEnd();
        }

        foreach (var anima in mineAnimaObjectControllers.Where(x => x.IsSummon)) {
            anima.CancelClick();
            anima.AllEffectRemove();
            anima.AttackFlag = false;
        }

        foreach (var gimmick in _mineGimmickObjectControllers.Where(x => x.IsActive)) {
            gimmick.CancelClick();
            gimmick.AllEffectRemove();
        }

        foreach (var card in _opHandsController.CardListAsReactiveCollection) {
            card.isLock = true;
            card.DragCancel();
            card.SummonEnd();
        }

        foreach (var anima in opAnimaObjectControllers.Where(x => x.IsSummon)) {
            anima.CancelClick();
            anima.AllEffectRemove();
            anima.AttackFlag = false;
        }

        foreach (var gimmick in _opGimmickObjectControllers.Where(x => x.IsActive)) {
            gimmick.CancelClick();
            gimmick.AllEffectRemove();
        }
    }

    #region ドロー関係

    #region ドロー

    /// <summary>
    /// ターンエンド時にドローする
    /// </summary>
    /// <param name="count">ドロー枚数</param>
    /// <returns></returns>
    public System.IObservable<int> Draw(GameEngine.ControllerType controller, int count = 1) {
        // The Subject is returned after the coroutine starts; the coroutine waits one frame
        // before the first OnNext, so a caller that subscribes right after this call sees index 0.
        UniRx.Subject<int> Observable = new UniRx.Subject<int>();
        StartCoroutine(drawWait(Observable, controller, count));
        return Observable;
    }

    /// <summary>
    /// Side is chosen by comparing the controller with the mine type; the deck and grave for that
    /// side are used throughout.
    /// </summary>
    private IEnumerator drawWait(UniRx.Subject<int> Observable, GameEngine.ControllerType controller, int count) {
        var nowType = Revolve.Utility.MonoBehaviour.SingletonMonoBehaviour<GameEngine>.Instance.GetControllerType("Mine");
        bool isMine = nowType == controller;
        MaterialCardController deck;
        MaterialCardController material;
        Transform playerPosition;
        if (isMine) {
            deck = _mineDeckCardController;
            material = _mineMaterialCardController;
            playerPosition = _mineDrawPosition;
        } else {
            deck = _opDeckCardController;
            material = _opMaterialCardController;
            playerPosition = _opDrawPosition;
        }
        // The one-frame wait gives callers of Draw time to subscribe before the first OnNext.
        yield return null;
        var i = 0;
        // For each card, the deck's UpdateOneCount runs, the index is emitted, the line animation
        // plays, then the grave's UpdateOneCount runs. Count 2 emits 0 and 1; count 0 or below
        // emits nothing and only recounts and completes.
        while (count > 0) {
            deck.UpdateOneCount();
            count--;
            Observable.OnNext(i++);
            yield return MoveAnimation(deck.transform, playerPosition).StartAsCoroutine();
            material.UpdateOneCount();
            if (count <= 0) {
                break;
            }
        }
        // Full recount of both after the loop.
        material.UpdateCount();
        deck.UpdateCount();
        Observable.OnCompleted();
    }

    /// <summary>
    /// Cold observable; the line animation starts only on subscription.
    /// </summary>
    private System.IObservable<UniRx.Unit> MoveAnimation(Transform from, Transform to) {
        return UniRx.Observable.FromCoroutine(() => MoveAnimAs(from, to));
    }

    private IEnumerator MoveAnimAs(Transform from, Transform to) {
        // The line effect prefab is loaded once and cached, shared with breakMove.
        if (_eyeCatchEffectPrefab == null) {
            yield return StartCoroutine(Revolve.Utility.Resource.AssetBundleHelper.Effect.LoadSpfxEffect(
                "fx_line_guide_00",
                o =>
                {
                    _eyeCatchEffectPrefab = o;
                }
            ));
        }
        var eyeCatch = Instantiate(_eyeCatchEffectPrefab);
        eyeCatch.transform.position = from.transform.position;
        var eyeInst = eyeCatch.GetComponent<SPFXInstance>();
        eyeInst.TargetTransform = to;
        // Finishes on the first spark event whose StrParam1 is "finish".
        yield return SparkEvent.SparkEventAsObservable(this).
            Where(x => x.StrParam1 == "finish").
            Take(1).
            StartAsCoroutine();

        yield return 0;
    }

    /// <summary>
    /// 素材を破壊して墓地に送る
    /// </summary>
    /// <param name="tergetGameObject">ターゲットのオブジェクト</param>
    /// <param name="moveToPlayer">プレイヤーの情報</param>
    /// <returns></returns>
    public System.IObservable<UniRx.Unit> BreakMoveMaterial(GameObject tergetGameObject, string moveToPlayer) {
        // Subject emits nothing until subscribed and replays nothing, so callers must subscribe
        // right after this call. OnNext fires after the half-second break effect, before the line;
        // OnCompleted fires after the line arrives and the grave is recounted.
        UniRx.Subject<UniRx.Unit> observer = new UniRx.Subject<UniRx.Unit>();
        // Destination grave follows moveToPlayer: the mine grave when its controller type matches
        // the mine one, otherwise the opponent's.
        var isMine = Revolve.Utility.MonoBehaviour.SingletonMonoBehaviour<GameEngine>.Instance.GetControllerType("Mine") == Revolve.Utility.MonoBehaviour.SingletonMonoBehaviour<GameEngine>.Instance.GetControllerType(moveToPlayer);
        var moveToTransform = isMine ? _mineMaterialCardController.transform : _opMaterialCardController.transform;
        StartCoroutine(breakMove(observer, tergetGameObject, moveToTransform));
        return observer;
    }

    private IEnumerator breakMove(UniRx.Subject<UniRx.Unit> subject, GameObject tergetGameObject, Transform moveToTransform) {
        if (_breakEffectPrefab == null) {
            yield return StartCoroutine(Revolve.Utility.Resource.AssetBundleHelper.Effect.LoadSpfxEffect(
                "buff_vanishing_00",
                o => {
                    _breakEffectPrefab = o;
                }
            ));
        }
        var effect = Instantiate(_breakEffectPrefab);
        effect.transform.position = tergetGameObject.transform.position;

        yield return new WaitForSeconds(0.25f);

        Revolve.Utility.MonoBehaviour.SingletonMonoBehaviour<Assets.CRISoundPlayer>.Instance.PlaySe(Assets.CRISoundPlayer.SeTypeEnum.SE_03);

        yield return new WaitForSeconds(0.25f);

        subject.OnNext(UniRx.Unit.Default);

        if (_eyeCatchEffectPrefab == null) {
            yield return StartCoroutine(Revolve.Utility.Resource.AssetBundleHelper.Effect.LoadSpfxEffect(
                "fx_line_guide_00",
                o =>
                {
                    _eyeCatchEffectPrefab = o;
                }
            ));
        }
        var eyeCatch = Instantiate(_eyeCatchEffectPrefab);
        eyeCatch.transform.position = tergetGameObject.transform.position;
        var eyeInst = eyeCatch.GetComponent<SPFXInstance>();
        eyeInst.TargetTransform = moveToTransform;
        yield return SparkEvent.SparkEventAsObservable(this).
            Where(x => x.StrParam1 == "finish").
            Take(1).
            StartAsCoroutine();
        moveToTransform.GetComponent<MaterialCardController>().UpdateCount(false);
        subject.OnCompleted();

        yield return 0;
    }
    #endregion

    #region 召喚
    /// <summary>
    /// 召喚描画
    /// </summary>
    /// <param name="jco"></param>
    /// <returns></returns>
    private IEnumerator SummonAnima(Core.Command.Communication.JSONCommunicateObject jco) {
        // ToPosition is looked up by slot Key; when nothing matches, the first slot on the host
        // side still waiting on its animation (AnimWait) is used instead.
        var key = jco.GetValue("Key");
        var ToPosition = jco.GetValue("ToPosition");

        var cardData = Core.Utility.Singleton<Core.Data.Manager>.Instance.GetObject(key);


        AnimaObjectController summonController = GetCardObject(ToPosition) as AnimaObjectController;
        if (summonController == null) {
            if (Revolve.Utility.MonoBehaviour.SingletonMonoBehaviour<GameEngine>.Instance.GetControllerType(cardData.GetValue("HostName").ToString()) == Revolve.Utility.MonoBehaviour.SingletonMonoBehaviour<GameEngine>.Instance.GetControllerType("Mine")) {
                summonController = mineAnimaObjectControllers.FirstOrDefault(x => {
                    return x.AnimWait;
                });
            } else {
                summonController = opAnimaObjectControllers.FirstOrDefault(x => {
                    return x.AnimWait;
                });
            }
        }

        //次が早いと次に行けるので
        summonController.ChargeWait = false;
        //演出が終わるまで待つ
        while (summonController.AnimWait) {
            yield return 0;
        }

        yield return 0;

        _mineDeckCardController.UpdateCount();
        _opDeckCardController.UpdateCount();
        _mineMaterialCardController.UpdateCount();
        _opMaterialCardController.UpdateCount();

        Assets.Revolve.Scripts.Battle.View.UIController.Instance.SendContinue();
    }


    /// <summary>
    /// 召喚する際の受信側の最初の通信を受け取った時の動作
    /// 主に、破棄演出
    /// </summary>
    /// <param name="jco"></param>
    /// <returns></returns>
    private IEnumerator StartSummonAnima(Core.Command.Communication.JSONCommunicateObject jco)
    {
        // The card key's second part is the card's current zone, and its third part becomes the
        // index in the new anima key.
        var key = jco.GetValue("Key");
        var paths = key.Split('/');
        var ToPosition = jco.GetValue("ToPosition");

        var cardData = Core.Utility.Singleton<Core.Data.Manager>.Instance.GetObject(key);

        // A card already on the board has its slot cleared with a break effect here, and its line
        // animation to the new slot plays further down.
        var obj = GetCardObject(cardData);
        // 存在しているか
        if (obj != null)
        {
            // 破棄されたかどうかのフラグ
            var isBreak = false;
            // remvoe処理をさせるだけなので、typeチェックだけ
            switch (paths[1])
            {
                // アニマの場合
                case "Anima":
                    var animaObj = obj.GetComponent<AnimaObjectController>();
                    animaObj.Remove();
                    isBreak = true;
                    break;
                // ギミックの場合
                case "Gimmick":
                    var gimmickObj = obj.GetComponent<GimmickObjectController>();
                    gimmickObj.Remove();
                    isBreak = true;
                    break;
                default:
                    break;
            }

            // 破棄演出があるのでtrueの場合
            if (isBreak)
            {
                if (_breakEffectPrefab == null)
                {
                    yield return StartCoroutine(Revolve.Utility.Resource.AssetBundleHelper.Effect.LoadSpfxEffect(
                        "buff_vanishing_00",
                        o =>
                        {
                            _breakEffectPrefab = o;
                        }
                    ));
                }
                var effect = Instantiate(_breakEffectPrefab);
                effect.transform.position = obj.transform.position;
            }
        }

        var Reality = cardData.GetValue("Reality").ValueToInteger();
        var element = cardData.GetValue("Element").ValueToInteger();
        SPFXInstance spfxInst = null;
        var id = cardData.GetValue("Id");
        var host = Revolve.Utility.MonoBehaviour.SingletonMonoBehaviour<GameEngine>.Instance.GetControllerType(cardData.GetValue("HostName").ValueToString());
        var hostObj = Core.Utility.Singleton<Core.Data.Manager>.Instance.GetObject(host.ToString());
        var leaderCardId = hostObj.GetValue("LeaderCard");
        var useCutin = false;
        if(id == leaderCardId) {
            var isUse = hostObj.GetValue("LeaderEffectUse");
            //リーダー効果を使ったならカットイン無し
            if (isUse.ValueToBoolean()) {
                useCutin = false;
            } else {
                //リーダー効果を使ってないならカットイン使用の確認
                useCutin = _cameraPosition.isCutin && Revolve.Utility.PlayerPrefsManager.BattleShowCutIn;
                isUse.Overwrite(new Core.Data.Value.Boolean(true));
            }
        }
        //召喚演出
        if (Reality >= 4 && Revolve.Utility.PlayerPrefsManager.BattleShowLegend) {
            var objImage = cardData.GetValue("Image").ValueToString();
            Texture2D tex = null;
            yield return StartCoroutine(Revolve.Utility.Resource.AssetBundleHelper.Card.LoadDetail(
                objImage,
                (Sprite s) => {
                    tex = s.texture;
                }
            ));
            yield return StartCoroutine(GetLegendEffect(tex, instance => {
                spfxInst = instance;
            }));

            var spfxObj = spfxInst.gameObject;

            SparkEvent.SparkEventAsObservable(this).
                Where(_ => spfxObj.activeInHierarchy).
                Where(x => x.StrParam1 == "electric_stert").
                Take(1).
                TakeUntilDestroy(spfxObj).
                Subscribe(_ => {
                    _bgChanger.SetLegendFade(element);
                }).AddTo(this);


            spfxObj.OnDestroyAsObservable().Take(1).TakeUntilDestroy(gameObject).Subscribe(_ => {
                if (tex) {
                    Destroy(tex);
                    tex = null;
                }
            });
        }


        AnimaObjectController summonController = null;

        // Without ToPosition, the first empty slot on the host's side is used.
        if (string.IsNullOrEmpty(ToPosition)) {
            bool checkMine = host == Revolve.Utility.MonoBehaviour.SingletonMonoBehaviour<GameEngine>.Instance.GetControllerType("Mine");
            summonController = checkMine ? mineAnimaObjectControllers.FirstOrDefault(x => x.IsSummon == false) : opAnimaObjectControllers.FirstOrDefault(x => x.IsSummon == false);
        } else {
            summonController = GetCardObject(ToPosition) as AnimaObjectController;
        }


        if (InBuffPrefab == null) {
            yield return StartCoroutine(Revolve.Utility.Resource.AssetBundleHelper.Effect.LoadSpfxEffect(
                "buff_summons_00",
                o => {
                    InBuffPrefab = o;
                }
            ));
        }

        if (SpfxPrefab == null) {
			yield return StartCoroutine (Revolve.Utility.Resource.AssetBundleHelper.Effect.LoadSpfxEffect (
				"03_set",
				o => {
					SpfxPrefab = o;
				}
			));
		}


        Sprite mineCharaSprite = Revolve.Utility.MonoBehaviour.SingletonMonoBehaviour<ImagePool>.Instance.GetSprite(host + "/Cutin");

        // Key is built from the host type plus the index from the card key, e.g. "<host>/Anima/2"
        // for a card key ending in "/2".
        AnimaObjectController.SummonData summonData = new AnimaObjectController.SummonData() {
            spfxPrefab = SpfxPrefab,
            inPrefab = InBuffPrefab,
            cardObject = CaradObjectPrefab,
            legendEffect = spfxInst,
            cutinController = cutinController,
            isCutin = useCutin,
            mineCharaSprite = mineCharaSprite,
            card = cardData,
            prefab = _monsterObjectPrefab,
            useChange = true,
            key = host + "/Anima/" + paths[2],
            controllerType = host
        };
        var isLoop = true;
        // The line animation only plays when the card came from a board slot.
        if (obj != null)
        {
            yield return MoveAnimation(obj.transform, summonController.transform).StartAsCoroutine();
        }
        // Waits for the first emission of Summon, then continues the process.
        summonController.Summon(summonData).TakeUntilDestroy(gameObject).Subscribe(_ =>
        {
            isLoop = false;
        });

        while (isLoop) {
            yield return 0;
        }

        Assets.Revolve.Scripts.Battle.View.UIController.Instance.SendContinue();
    }

    /// <summary>
    /// Mirrors StartSummonAnima for gimmicks; unknown card data skips straight to ui.SendContinue.
    /// </summary>
    private IEnumerator SetGimmick(Core.Command.Communication.JSONCommunicateObject jco) {
        var key = jco.GetValue("Key");
        var cardData = Core.Utility.Singleton<Core.Data.Manager>.Instance.GetObject(key);
        if (cardData != null) {
            var paths = key.Split('/');
            var obj = GetCardObject(cardData);
            if (obj != null) {
                var isBreak = false;
                switch (paths[1]) {
                    case "Anima":
                        var animaObj = obj.GetComponent<AnimaObjectController>();
                        animaObj.Remove();
                        isBreak = true;
                        break;
                    case "Gimmick":
                        var gimmickObj = obj.GetComponent<GimmickObjectController>();
                        gimmickObj.Remove();
                        isBreak = true;
                        break;
                    default:
                        break;
                }


                if (isBreak) {
                    if (_breakEffectPrefab == null) {
                        yield return StartCoroutine(Revolve.Utility.Resource.AssetBundleHelper.Effect.LoadSpfxEffect(
                            "buff_vanishing_00",
                            o =>
                            {
                                _breakEffectPrefab = o;
                            }
                        ));
                    }
                    var effect = Instantiate(_breakEffectPrefab);
                    effect.transform.position = obj.transform.position;
                }
            }

            var toPosition = jco.GetValue("ToPosition");

            //送り先の存在
            var togimmick = GetCardObject(toPosition) as GimmickObjectController;
            if (togimmick == null) {
				if (Revolve.Utility.MonoBehaviour.SingletonMonoBehaviour<GameEngine>.Instance.GetControllerType (cardData.GetValue ("HostName").ToString ()) == Revolve.Utility.MonoBehaviour.SingletonMonoBehaviour<GameEngine>.Instance.GetControllerType ("Mine")) {
					togimmick = _mineGimmickObjectControllers.FirstOrDefault (x => {
						return x.IsActive == false;
					});
				} else {
					togimmick = _opGimmickObjectControllers.FirstOrDefault (x => {
						return x.IsActive == false;
					});
				}
            }

            if (SpfxPrefab == null) {
                yield return StartCoroutine(Revolve.Utility.Resource.AssetBundleHelper.Effect.LoadSpfxEffect(
                    "03_set",
                    o =>
                    {
                        SpfxPrefab = o;
                    }
                ));
            }

            // Key keeps the card key's first part and index under the Gimmick zone, e.g. "<first
            // part>/Gimmick/2".
            GimmickObjectController.GimmickSetData data = new GimmickObjectController.GimmickSetData {
                spfxPrefab = SpfxPrefab,
                CardData = cardData,
                key = paths[0] + "/Gimmick/" + paths[2]
            };

            if (obj != null)
            {
                yield return MoveAnimation(obj.transform, togimmick.transform).StartAsCoroutine();
            }
            // Waits for placement to complete, then recounts every deck and grave.
            yield return togimmick.SetGimmickAsObservable(data).StartAsCoroutine();

            _mineDeckCardController.UpdateCount();
            _opDeckCardController.UpdateCount();
            _mineMaterialCardController.UpdateCount();
            _opMaterialCardController.UpdateCount();

            yield return 0;
        }

        Assets.Revolve.Scripts.Battle.View.UIController.Instance.SendContinue();
    }

    /// <summary>
    /// The legend effect prefab is loaded once and cached; each call creates a new instance.
    /// </summary>
    private IEnumerator GetLegendEffect(Texture2D texture, Action<SPFXInstance> resultAct) {
        if (legendSpfxPrefab == null) {
            yield return StartCoroutine(Revolve.Utility.Resource.AssetBundleHelper.Effect.LoadSpfxEffect(
                "legend_summon",
                o => {
                    legendSpfxPrefab = o;
                }
            ));
        }
        var spfxObj = Instantiate(legendSpfxPrefab);
        spfxObj.transform.localScale = Vector3.one;
        spfxObj.transform.rotation = Quaternion.identity;
        spfxObj.transform.localPosition = Vector3.zero;
        // The instance starts inactive with auto run, auto release and load on awake off; the
        // texture goes into slot 0 and Load runs before the callback receives the instance.
        spfxObj.SetActive(false);

        var spfxInst = spfxObj.GetComponent<SPFXInstance>();
        spfxInst.IsAutoRelease = false;
        spfxInst.IsAutoRun = false;
        spfxInst.IsLoadOnAwake = false;

        spfxInst.SwapTexture(0, texture);
        spfxInst.Load();
        resultAct(spfxInst);
    }
    #endregion
    #endregion
}
