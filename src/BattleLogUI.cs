/*
 * Builds the battle log panel from text commands. A local communicator joined to the "UI-Engine"
 * channel receives JSON strings, Update takes one per frame, and UIProcess routes each by name to
 * the Play or State handlers. Handlers read card and player data from Core.Data.Manager and
 * GameEngine controller types, then add a turn, value, card or skill entry through the Add*
 * methods. Each entry is cloned from a hidden template under the scroll content and also recorded
 * as a (tag, data) pair in BattleLog, so SetUpBattleLog can clear the panel and rebuild it from a
 * saved list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BestHTTP.Extensions;
using UniRx;
using UniRx.Triggers;
using UnityEngine;
using UnityEngine.UI;
using Revolve;
using Revolve.Utility.MonoBehaviour;
using Object = UnityEngine.Object;

public class BattleLogUI : SingletonMonoBehaviour<BattleLogUI>
{
    /// <summary>バトルログのアイコン</summary>
    public Sprite[] logIcons;
    /// <summary>カードのアイコン</summary>
    public Sprite[] CardPlayerImageSprites;
    /// <summary>カードの詳細の背景</summary>
    public Sprite[] CardDetailBg;
    /// <summary>カードのブレイクの背景</summary>
    public Sprite CardDetailBreakBg;
    /// <summary>バトルのログの回復の画像</summary>
    public Sprite CardHealSprite;
    /// <summary>バトルのログのダメージの画像</summary>
    public Sprite CardDamageSprite;
    /// <summary>バトル中の各プレイヤーの色</summary>
    public Color[] ControllerColors;

    /// <summary>
    /// These three are templates: OnStart hides them and AddObject clones them, so the templates
    /// themselves never appear as entries.
    /// </summary>
    [SerializeField] private LogUiTurn _logUiTurn;
    [SerializeField] private LogUiCard _logUiCard;
    [SerializeField] private LogUiSkill _logUiSkill;
    /// <summary>
    /// Parent of every cloned entry; OnStart re-anchors it to the bottom once the scrollbar first
    /// becomes active.
    /// </summary>
    [SerializeField] private RectTransform _allLogContent;
    /// <summary>
    /// Placeholder shown while _logs is empty and hidden otherwise, driven by the count watcher in
    /// OnStart.
    /// </summary>
    [SerializeField] public GameObject NotContentObject;

    /// <summary>
    /// The first frame this object is active in the hierarchy triggers the one-time re-anchoring of
    /// _allLogContent.
    /// </summary>
    [SerializeField] private GameObject scrollbarGameObject;

    /// <summary>
    /// Joined to the local "UI-Engine" channel in OnStart; Update drains one command from it per
    /// frame.
    /// </summary>
    Core.Command.Communication.Communicator communicator;
    /// <summary>
    /// Every spawned entry object. Its count drives NotContentObject, and Clear destroys all of
    /// them.
    /// </summary>
    private readonly List<GameObject> _logs = new List<GameObject>();

    private BattleLogView.BattleIconEnum icon;
    /// <summary>
    /// Reset to false by the StartTurn, Turn and BattleEnd states, and set true after an Anima
    /// summon or a Battle attacker entry. Entries that read it afterwards are indented under that
    /// leading entry until the next reset.
    /// </summary>
    private bool isIndentFlag;

    /// <summary>
    /// Set once UI setup completes. The colour and sprite getters compare against it to choose
    /// index 0 (own side) or 1 (other side).
    /// </summary>
    private GameEngine.ControllerType mineType;

    /// <summary>
    /// Each value is an index into logIcons: HpHeal is 0 and Death is 6.
    /// </summary>
    public enum LogIconEnum
    {
        HpHeal = 0,
        HpDamage,
        EffectTrigger,
        EffectAnima,
        P1Summon,
        P2Summon,
        Death
    }
    /// <summary>
    /// Replay record of each Add* call in display order, holding a tag such as "LogUiCard" and the
    /// data passed in. SetUpBattleLog accepts a list of this same shape.
    /// </summary>
    public List<System.Tuple<string, object>> BattleLog = new List<System.Tuple<string, object>>();


    protected override void OnStart()
    {
        // Templates stay inactive here; AddObject activates each clone after instantiating it.
        this.NotContentObject.SetActive(true);
        _logUiTurn.gameObject.SetActive(false);
        _logUiCard.gameObject.SetActive(false);
        _logUiSkill.gameObject.SetActive(false);

        // A local communicator only receives commands sent by other communicators that connected
        // with the same "UI-Engine" string.
        communicator = Core.Command.Communication.Communicator.CreateLocalCommunicator();
        communicator.Connect("UI-Engine");

        // ObserveEveryValueChanged polls the count every frame, and DistinctUntilChanged passes on
        // changes only, so the placeholder toggles just when the panel moves between empty and
        // non-empty.
        this.ObserveEveryValueChanged(_ => _logs.Count).DistinctUntilChanged().Subscribe(x => { 
            this.NotContentObject.SetActive(x <= 0); // ログがない状況ならログは非表示
        });


        // Waits for the first frame in which the scrollbar is active, then pins the content's
        // anchors and pivot to the bottom edge once. Growing content then extends upward from the
        // bottom.
        this.UpdateAsObservable().Where(_ => scrollbarGameObject.activeInHierarchy).
                        Take(1).TakeUntilDestroy(gameObject).
                        Subscribe(x => {
                            Vector2 min = _allLogContent.anchorMin;
                            Vector2 max = _allLogContent.anchorMax;
                            min.y = max.y = 0;
                            _allLogContent.anchorMin = min;
                            _allLogContent.anchorMax = max;
                            _allLogContent.pivot = new Vector2(0.5f, 0f);
                        });

        // After the battle UI reports that setup is complete, replays any saved log list and then
        // records which controller type is "Mine".
        Assets.Revolve.Scripts.Battle.View.UIController.Instance.SetupCompleteAsObservable
            .Take(1).TakeUntilDisable(this)
            .Subscribe(_ => {
                if (Revolve.Utility.MonoBehaviour.SingletonMonoBehaviour<GameEngine>.Instance.BattleData.BattleLogDataList != null)
                {
                    this.SetUpBattleLog(Revolve.Utility.MonoBehaviour.SingletonMonoBehaviour<GameEngine>.Instance.BattleData.BattleLogDataList);
                }
                this.mineType = Revolve.Utility.MonoBehaviour.SingletonMonoBehaviour<GameEngine>.Instance.GetControllerType("Mine");
            });
    }

    private void Update()
    {
        // At most one command is handled per frame. GetCommand pops the communicator's stack, so
        // the most recently received pending command is taken first.
        if (communicator.HasCommand)
        {
            string command = communicator.GetCommand();
            UIProcess(command);
        }
    }
    /// <summary>
    /// UI用のメソッド
    /// </summary>
    /// <param name="command"></param>
    private void UIProcess(string command)
    {
        // A fresh object is made for each command because FromJsonOverwrite keeps any field that
        // the text does not mention.
        Core.Command.Communication.JSONCommunicateObject json = new Core.Command.Communication.JSONCommunicateObject();
        json.ConvertFromJson(command);

        // Only the "State" and "Play" names are handled; any other command is dropped.
        switch (json.name)
        {
            case "State":
                this.State(json);
                break;
            case "Play":
                this.Play(json);
                break;
        }
    }
    /// <summary>
    /// カードをプレイした際の処理
    /// </summary>
    /// <param name="jco"></param>
    private void Play(Core.Command.Communication.JSONCommunicateObject jco)
    {
        // Prefab selects the kind of play; a value not listed below adds nothing.
        string prefab = jco.GetValue("Prefab");
        switch (prefab)
        {
            case "PlayGimmick":
                Core.Data.Object dataObject = Core.Utility.Singleton<Core.Data.Manager>.Instance.GetObject(jco.GetValue("Key"));

                Core.Data.Value.Object card = dataObject.GetValue("HostName");
                Core.Data.Value.Object name = dataObject.GetValue("Name");
                Core.Data.Value.Object timing = dataObject.GetValue("TimingG");
                Core.Data.Value.Object desc = dataObject.GetValue("DescG");
                // Trigger effect entry whose text joins TimingG and DescG with a newline, shown
                // with the EffectTrigger icon.
                this.AddLogUiCardSkill(new LogUiSkill.LogUiSkillConf()
                {
                    CardImageSprite = this.GetCardImage(dataObject.GetValue("Image").ValueToString()),
                    CardNameText = dataObject.GetValue("Name").ValueToString(),
                    ControllerType = GameEngine.Instance.GetControllerType(card.ValueToString()),
                    EffectText = string.Format("{0}\n{1}", timing.ValueToString(), desc.ValueToString()),
                    IconSprite = this.GetIcon(LogIconEnum.EffectTrigger)
                });
                break;
            case "Summoning":
                // Anima summon entry that shows the card's Power. It uses the P1Summon icon when
                // the card's controller is the viewer's own and P2Summon otherwise.
                if (jco.GetValue("Type") == "Anima")
                {
                    dataObject = Core.Utility.Singleton<Core.Data.Manager>.Instance.GetObject(jco.GetValue("Key"));
                    name = dataObject.GetValue("Name");
                    card = dataObject.GetValue("HostName");
                    Core.Data.Value.Object cardDesc = dataObject.GetValue("DescA");
                    SendLog(string.Format("{0}をアニマ錬成", name), cardDesc.ValueToString(),
                        card.ValueToString(), BattleLogView.BattleTitleIconEnum.Anima);
                    GameEngine.ControllerType cardType = GameEngine.Instance.GetControllerType(card.ValueToString());
                    this.AddLogUiCard(new LogUiCard.LogUiCardConf()
                    {
                        ControllerType = cardType,
                        CardImageSprite = this.GetCardImage(dataObject.GetValue("Image").ValueToString()),
                        IconSprite = this.GetIcon(
                            cardType == GameEngine.Instance.GetControllerType("Mine") ? LogIconEnum.P1Summon : LogIconEnum.P2Summon),
                        CardNameText = dataObject.GetValue("Name").ValueToString(),
                        NowValue = dataObject.GetValue("Power").ValueToInteger(),
                        ApplayValue = 0,
                        IsVs = false,
                        IsIndent = this.isIndentFlag
                    });
                    // Entries that read the flag are indented under this summon until the next
                    // StartTurn, Turn or BattleEnd state.
                    this.isIndentFlag = true;

                }
                else if (jco.GetValue("Type") == "Gimmick")
                {
                    dataObject = Core.Utility.Singleton<Core.Data.Manager>.Instance.GetObject(jco.GetValue("Key"));
                    int iPosition = 0;
                    // Takes the last '/'-separated segment of ToPosition as the slot index, so a
                    // value ending in "/2" gives index 2.
                    iPosition = jco.GetValue("ToPosition").Split('/').Last().ToInt32(0);

                    string posutionText = string.Empty;

                    // Without the data object no placement entry is added.
                    if (dataObject == null)
                    {
                        return;
                    }
                    else
                    {
                        card = dataObject.GetValue("HostName");
                        // Compares HostName with the viewer's controller type in string form.
                        // Slots 0 to 2 read left, middle, right for the viewer and are mirrored
                        // for the opponent, so the opponent's slot 0 reads as right. Any other
                        // index leaves the text empty.
                        if (card.ValueToString() == GameEngine.Instance.GetControllerType("Mine").ToString())
                        {
                            switch (iPosition)
                            {
                                case 0:
                                    posutionText = "左";
                                    break;

                                case 1:
                                    posutionText = "真ん中";
                                    break;

                                case 2:
                                    posutionText = "右";
                                    break;

                            }
                        }
                        else
                        {
                            switch (iPosition)
                            {
                                case 0:
                                    posutionText = "右";
                                    break;

                                case 1:
                                    posutionText = "真ん中";
                                    break;

                                case 2:
                                    posutionText = "左";
                                    break;
                            }
                        }

                        // The placement entry names only the slot, not the card, and carries no
                        // sprites.
                        this.AddLogUiCard(new LogUiCard.LogUiCardConf()
                        {
                            CardNameText = string.Format("{0}にトリガーを設置", posutionText),
                            ControllerType = GameEngine.Instance.GetControllerType(card.ValueToString()),
                            IsIndent = this.isIndentFlag,
                            CardImageSprite = null,
                            IconSprite = null,
                            IsVs = false,
                            IsBreak = false,
                            NowValue = -1,
                            ApplayValue = 0
                        });
                    }
                }
                break;
            case "PlayCard":
                this.PlayCard(jco);
                break;
            case "SendMaterial":
                SendMaterial(jco);
                break;
            case "Break":
                this.OnBreakCard(jco);
                break;
        }
    }

    /// <summary>
    /// Stateメソッド
    /// </summary>
    /// <param name="jco"></param>
    private void State(Core.Command.Communication.JSONCommunicateObject jco)
    {
        // The GimmickCheck and Target branches choose their wording through CheckUser, which is
        // true when Host is the viewer's side.
        switch (jco.GetValue("Name"))
        {
            case "GimmickCheck":
                if (CheckUser(jco))
                {
                    SendLog("発動できるトリガーがあります", string.Empty, "Mine", BattleLogView.BattleTitleIconEnum.None);
                }
                else
                {
                    SendLog("相手がトリガーを発動するか思考中", string.Empty, "Op", BattleLogView.BattleTitleIconEnum.None);
                }
                break;
            case "Target":
                this.StateTarget(jco);
                break;
            case "Damage":
                this.Damage(jco);
                break;
            case "Heal":
                this.Heal(jco);
                break;
            case "Battle":
                this.Battle(jco);
                break;
            case "StartTurn":
                // Resets indentation before adding the turn header, so that header and the entry
                // after it start flush.
                this.isIndentFlag = false;
                StartTurn(jco);
                break;
            case "Turn":
                this.isIndentFlag = false;
                break;
            case "BattleEnd":
                this.isIndentFlag = false;
                break;
            case "GameSet":
                this.GameSet(jco);
                break;
        }
    }

    /// <summary>
    /// ターゲットを選択した際の挙動
    /// </summary>
    /// <param name="jco"></param>
    public void StateTarget(Core.Command.Communication.JSONCommunicateObject jco)
    {
        // Deck and Card targets share one branch; other target types add nothing.
        string type = jco.GetValue("Type");
        switch (type)
        {
            case "Deck":
            case "Card":
                if (CheckUser(jco))
                {
                    SendLog("自分がカードを選択", string.Empty, "Mine", BattleLogView.BattleTitleIconEnum.None);
                }
                else
                {
                    SendLog("相手がカードを選択", string.Empty, "Op", BattleLogView.BattleTitleIconEnum.None);
                }
                break;
        }
    }

    /// <summary>
    /// カードをプレイした際の処理
    /// </summary>
    /// <param name="jco"></param>
    private void PlayCard(Core.Command.Communication.JSONCommunicateObject jco)
    {
        // Only a Type of "Anima" produces an entry: a skill entry joining TimingA and DescA with a
        // newline, with indentation taken from the shared flag. The Type check reads the keys
        // array directly, so only keys that came from parsed JSON count.
        Core.Data.Object dataObject = Core.Utility.Singleton<Core.Data.Manager>.Instance.GetObject(jco.GetValue("Key"));
        Core.Data.Value.Object name = dataObject.GetValue("Name");
        List<string> keys = jco.keys.ToList();
        if (keys.Exists(x => x == "Type"))
        {
            string type = jco.GetValue("Type");

            switch (type)
            {
                case "Anima":
                    Core.Data.Value.Object card = dataObject.GetValue("HostName");
                    Core.Data.Value.Object cardTiming = dataObject.GetValue("TimingA");
                    Core.Data.Value.Object cardDesc = dataObject.GetValue("DescA");

                    this.AddLogUiCardSkill(new LogUiSkill.LogUiSkillConf()
                    {
                        CardImageSprite = this.GetCardImage(dataObject.GetValue("Image").ValueToString()),
                        CardNameText = dataObject.GetValue("Name").ValueToString(),
                        ControllerType = GameEngine.Instance.GetControllerType(card.ValueToString()),
                        EffectText = string.Format("{0}\n{1}", cardTiming.ValueToString(), cardDesc.ValueToString()),
                        IconSprite = this.GetIcon(LogIconEnum.EffectAnima),
                        IsIndent = this.isIndentFlag
                    });
                    break;
            }
        }
    }

    /// <summary>
    /// マイプレイヤーかどうか確認
    /// </summary>
    private bool CheckUser(Core.Command.Communication.JSONCommunicateObject command)
    {
        // True when Host maps to the same controller type as "Mine".
        string player = command.GetValue("Host");
        return (GameEngine.Instance.GetControllerType("Mine") == GameEngine.Instance.GetControllerType(player));
    }

    /// <summary>
    /// ダメージを与えた際の処理
    /// </summary>
    /// <param name="jco"></param>
    private void Battle(Core.Command.Communication.JSONCommunicateObject jco)
    {
        // Adds the attacker as a leading entry without the indent flag and then sets the flag.
        // Next it adds the defender as an indented versus entry: the card named by To if that key
        // is present, otherwise the opposing player.
        Core.Data.Object from = Core.Utility.Singleton<Core.Data.Manager>.Instance.GetObject(jco.GetValue("From"));
        List<string> keys = jco.keys.ToList();
        Core.Data.Value.Object hostPlayer = from.GetValue("HostName");

        LogUiCard.LogUiCardConf logUiCardConf;
        logUiCardConf = new LogUiCard.LogUiCardConf();
        logUiCardConf.ControllerType = GameEngine.Instance.GetControllerType(from.GetValue("HostName").ValueToString());
        logUiCardConf.CardImageSprite = this.GetCardImage(from.GetValue("Image").ValueToString());
        logUiCardConf.IconSprite = null;
        logUiCardConf.CardNameText =from.GetValue("Name").ValueToString();
        logUiCardConf.NowValue = from.GetValue("Power").ValueToInteger();
        logUiCardConf.ApplayValue = 0;
        logUiCardConf.IsVs = false;

        this.AddLogUiCard(logUiCardConf);
        this.isIndentFlag = true;

        if (keys.Exists(x => x == "To")) // カードにあたった場合
        {
            Core.Data.Object to = Core.Utility.Singleton<Core.Data.Manager>.Instance.GetObject(jco.GetValue("To"));
            logUiCardConf = new LogUiCard.LogUiCardConf();
            logUiCardConf.ControllerType = GameEngine.Instance.GetControllerType(to.GetValue("HostName").ValueToString());
            logUiCardConf.CardImageSprite = this.GetCardImage(to.GetValue("Image").ValueToString());
            logUiCardConf.IconSprite = null;
            logUiCardConf.CardNameText = to.GetValue("Name").ValueToString();
            logUiCardConf.NowValue = to.GetValue("Power").ValueToInteger();
            logUiCardConf.ApplayValue = 0;
            logUiCardConf.IsVs = true;
            logUiCardConf.IsBreak = false;
            logUiCardConf.IsIndent = true;
            this.AddLogUiCard(logUiCardConf);
        }
        else
        {
            // With no To key the attack hits the player opposite the attacker's host: Op when the
            // host is Mine, otherwise Mine. That player's record is looked up under the controller
            // type's string form, and its icon under "{type}/Icon".
            GameEngine.ControllerType target = GameEngine.Instance.GetControllerType("Mine") == GameEngine.Instance.GetControllerType(hostPlayer.ValueToString()) ? GameEngine.Instance.GetControllerType("Op") : GameEngine.Instance.GetControllerType("Mine");
            Core.Data.Object player = null;
            player = Core.Utility.Singleton<Core.Data.Manager>.Instance.GetObject(target.ToString());
            logUiCardConf = new LogUiCard.LogUiCardConf();

            logUiCardConf.ControllerType = target;
            logUiCardConf.CardImageSprite = Revolve.Utility.MonoBehaviour.SingletonMonoBehaviour<ImagePool>.Instance.GetSprite(string.Format("{0}/Icon", target));
            logUiCardConf.IconSprite = null;
            logUiCardConf.CardNameText = player.GetValue("Name").ValueToString();
            logUiCardConf.NowValue = player.GetValue("Life").ValueToInteger();
            logUiCardConf.ApplayValue = 0;
            logUiCardConf.IsVs = true;
            logUiCardConf.IsBreak = false;
            logUiCardConf.IsIndent = true;
            this.AddLogUiCard(logUiCardConf);
        }
    }

    /// <summary>
    /// ダメージを受けた際の処理
    /// </summary>
    /// <param name="jco"></param>
    private void Damage(Core.Command.Communication.JSONCommunicateObject jco)
    {
        // Shows life before the hit and the change as a negative number, so PrevValue 20 and
        // DamageValue 3 give NowValue 20 and ApplayValue -3. A missing Invincible key reads as
        // false, so the damage entry is the default path.
        string damagePlayer = jco.GetValue("DamagePlayer");
        int damgeValue = jco.GetValueToInteger("DamageValue");
        int prevValue = jco.GetValueToInteger("PrevValue");
        bool isInv = jco.GetValueToBoolean("Invincible");
        Core.Data.Object player = Core.Utility.Singleton<Core.Data.Manager>.Instance.GetObject(damagePlayer);
        Core.Data.Value.Object name = player.GetValue("Name");
        if (!isInv)
        {
            int life = player.GetValue("Life").ValueToInteger();
            LogUiCard.LogUiCardConf logUiCardConf;
            logUiCardConf = new LogUiCard.LogUiCardConf();
            logUiCardConf.ControllerType = GameEngine.Instance.GetControllerType(damagePlayer);
            logUiCardConf.CardImageSprite = Revolve.Utility.MonoBehaviour.SingletonMonoBehaviour<ImagePool>.Instance.GetSprite(string.Format("{0}/Icon", damagePlayer));
            logUiCardConf.IconSprite = this.GetIcon(LogIconEnum.HpDamage);
            logUiCardConf.CardNameText = name.ValueToString();
            logUiCardConf.NowValue = prevValue;
            logUiCardConf.ApplayValue = -damgeValue;
            logUiCardConf.IsVs = false;
            logUiCardConf.IsIndent = true;
            this.AddLogUiCard(logUiCardConf);
        }
        else
        {
            SendLogSystem(string.Format("{0}に攻撃、しかしダメージは発生しない！", name));
        }
    }

    /// <summary>
    /// 回復した時の処理
    /// </summary>
    /// <param name="jco"></param>
    private void Heal(Core.Command.Communication.JSONCommunicateObject jco)
    {
        // Same shape as Damage but with a positive change: PrevValue 10 and HealValue 4 give
        // NowValue 10 and ApplayValue 4. There is no invincible branch.
        string healPlayer = jco.GetValue("HealPlayer");
        int healValue = jco.GetValueToInteger("HealValue");
        int prevValue = jco.GetValueToInteger("PrevValue");
        Core.Data.Object player = Core.Utility.Singleton<Core.Data.Manager>.Instance.GetObject(healPlayer);
        Core.Data.Value.Object name = player.GetValue("Name");
        int life = player.GetValue("Life").ValueToInteger();

        LogUiCard.LogUiCardConf logUiCardConf;
        logUiCardConf = new LogUiCard.LogUiCardConf();
        logUiCardConf.ControllerType = GameEngine.Instance.GetControllerType(healPlayer);
        logUiCardConf.CardImageSprite = Revolve.Utility.MonoBehaviour.SingletonMonoBehaviour<ImagePool>.Instance.GetSprite(string.Format("{0}/Icon", healPlayer));
        logUiCardConf.IconSprite = this.GetIcon(LogIconEnum.HpHeal);
        logUiCardConf.CardNameText = player.GetValue("Name").ValueToString();
        logUiCardConf.NowValue = prevValue;
        logUiCardConf.ApplayValue = healValue;
        logUiCardConf.IsVs = false;
        logUiCardConf.IsIndent = true;
        this.AddLogUiCard(logUiCardConf);
    }

    /// <summary>
    /// マテリアルへ
    /// </summary>
    /// <param name="jco"></param>
    private void SendMaterial(Core.Command.Communication.JSONCommunicateObject jco)
    {
        string player = jco.GetValue("Player");
        string toPlayer = jco.GetValue("ToPlayer");
        string key = jco.GetValue("Key");
        Core.Data.Object dataObject = Core.Utility.Singleton<Core.Data.Manager>.Instance.GetObject(key);
        Core.Data.Value.Object hostName = dataObject.GetValue("HostName");
        // Compares Player with the viewer's controller type in string form. The card's name is
        // included only when the viewer sent it; the opponent's version leaves the card unnamed.
        if (GameEngine.Instance.GetControllerType("Mine").ToString() == player)
        {
            SendLog(string.Format("手札から{0}をマテリアルに送った", dataObject.GetValue("Name")), string.Empty, hostName.ValueToString(),
                BattleLogView.BattleTitleIconEnum.None);
        }
        else
        {
            SendLog("手札からカードをマテリアルに送った", string.Empty, hostName.ValueToString(),
                BattleLogView.BattleTitleIconEnum.None);
        }
    }

    /// <summary>
    /// ターン開始時の処理
    /// </summary>
    /// <param name="jco"></param>
    private void StartTurn(Core.Command.Communication.JSONCommunicateObject jco)
    {
        string player = jco.GetValue("Player");
        // Player is mapped to a controller type, which the turn header is built from.
        this.AddTurnLog(GameEngine.Instance.GetControllerType(player));
    }

    /// <summary>
    /// ログを送る
    /// </summary>
    /// <param name="title"></param>
    /// <param name="text"></param>
    private void SendLog(string title, string text, BattleLogView.BattleTitleIconEnum battleTitleIconEnum)
    {
    }

    /// <summary>
    /// ログを送る
    /// </summary>
    /// <param name="title"></param>
    /// <param name="text"></param>
    private void SendLog(string title, string text, string hostName, BattleLogView.BattleTitleIconEnum battleTitleIconEnum)
    {
    }

    /// <summary>
    /// ログを送る
    /// </summary>
    /// <param name="text"></param>
    private void SendLogSystem(string text)
    {
    }

    /// <summary>
    /// Clones a template under the log content with worldPositionStays false, so the clone keeps
    /// its local layout values. It activates the clone because templates are inactive, records it
    /// in _logs so the placeholder and Clear can see it, and returns the clone's T component.
    /// </summary>
    private T AddObject<T>(GameObject prefab)
    {
        GameObject goObject = null;
        goObject = Instantiate(prefab);

        goObject.transform.SetParent(this._allLogContent, false);
        goObject.SetActive(true);

        T t = goObject.GetComponent<T>();
        this._logs.Add(goObject);

        return t;
    }

    /// <summary>
    /// ターンのログを追加する
    /// </summary>
    /// <param name="controllerType"></param>
    public void AddTurnLog(GameEngine.ControllerType controllerType)
    {
        // Each Add* method pairs the visible entry with a BattleLog record, and the record's tag
        // must match a case in SetUpBattleLog for replay to work.
        var logUiTurn = this.AddObject<LogUiTurn>(_logUiTurn.gameObject);
        logUiTurn.SetText(controllerType);

        this.AddLogData("TurnLog", controllerType);
    }

    /// <summary>
    /// 値を出力
    /// </summary>
    /// <param name="value"></param>
    public void AddValueLog(string value)
    {
        LogUiTurn logUiTurn = this.AddObject<LogUiTurn>(_logUiTurn.gameObject);
        logUiTurn.SetText(value);

        this.AddLogData("ValueLog", value);
    }

    /// <summary>
    /// カードによるログを出す
    /// </summary>
    /// <param name="cardConf"></param>
    public void AddLogUiCard(LogUiCard.LogUiCardConf cardConf)
    {
        var logUiCard = this.AddObject<LogUiCard>(_logUiCard.gameObject);
        logUiCard.Setup(cardConf);

        this.AddLogData("LogUiCard", cardConf);
    }

    /// <summary>
    /// カードによるスキルのログを出す
    /// </summary>
    /// <param name="cardConf"></param>
    public void AddLogUiCardSkill(LogUiSkill.LogUiSkillConf cardConf)
    {
        var logUiSkill = this.AddObject<LogUiSkill>(_logUiSkill.gameObject);
        logUiSkill.Setup(cardConf);

        this.AddLogData("LogUiCardSkill", cardConf);
    }

    public Sprite GetIcon(LogIconEnum iconEnum)
    {
        // Casts the enum to an array index; for example, LogIconEnum.Death is 6 and so reads
        // logIcons[6].
        return this.logIcons[(int)iconEnum];
    }

    private Sprite GetCardImage(string id)
    {
        // Thumbnails come from ImagePool under a "ThumbSmall/" prefix, so id X becomes the key
        // "ThumbSmall/X".
        string value = string.Format("ThumbSmall/{0}", id);
        return Revolve.Utility.MonoBehaviour.SingletonMonoBehaviour<ImagePool>.Instance.GetSprite(value);
    }

    private void OnBreakCard(Core.Command.Communication.JSONCommunicateObject jco)
    {
        // FromPos needs at least two '/'-separated segments. Its last segment is the card id,
        // looked up as "Game/Card/{id}", and a Death entry is added only when segment 1 is
        // "Anima". For FromPos "A/Anima/7" the key is "Game/Card/7" and an entry is logged.
        string fromPos = jco.GetValue("FromPos");
        
        var splitFromPos = fromPos.Split('/');
        string toPos = jco.GetValue("ToPos");
        var splitToPos = toPos.Split('/');

        Core.Data.Object dataObject = Core.Utility.Singleton<Core.Data.Manager>.Instance.GetObject(
            string.Format("Game/Card/{0}", splitFromPos[splitFromPos.Length - 1]));
        
        ObjectControllerBase objectController = Revolve.Utility.MonoBehaviour.SingletonMonoBehaviour<ObjectController>.Instance.GetCardObject(dataObject);

        if (splitFromPos[1] == "Anima")
        {
            LogUiCard.LogUiCardConf logUiCardConf;
            logUiCardConf = new LogUiCard.LogUiCardConf();
            logUiCardConf.ControllerType = GameEngine.Instance.GetControllerType(dataObject.GetValue("HostName").ValueToString());
            logUiCardConf.CardImageSprite = this.GetCardImage(dataObject.GetValue("Image").ValueToString());
            logUiCardConf.IconSprite = this.GetIcon(LogIconEnum.Death);
            logUiCardConf.CardNameText = dataObject.GetValue("Name").ValueToString();
            logUiCardConf.NowValue = dataObject.GetValue("Power").ValueToInteger();
            logUiCardConf.ApplayValue = 0;
            logUiCardConf.IsVs = false;
            logUiCardConf.IsBreak = true;
            // Unlike the Battle and Damage entries, a break entry is indented only when the shared
            // flag is set.
            logUiCardConf.IsIndent = this.isIndentFlag;
            this.AddLogUiCard(logUiCardConf);
        }
    }

    /// <summary>
    /// ゲーム終了時のメソッド
    /// </summary>
    /// <param name="jco"></param>
    private void GameSet(Core.Command.Communication.JSONCommunicateObject jco)
    {
        string result = jco.GetValue("Result");
        // Only Win and Lose add a result line; any other result adds nothing.
        switch (result)
        {
            case "Win":
                AddValueLog("勝利");
                break;
            case "Lose":
                AddValueLog("敗北");
                break;
        }
    }

    public void Clear()
    {
        // Templates are never added to _logs, so only clones are destroyed here. Destroy takes
        // effect at the end of the frame, but _logs is emptied at once, so the count watcher sees
        // zero on its next poll.
        foreach (var log in this._logs)
        {
            Object.Destroy(log.gameObject);
        }
        this._logs.Clear();
        this.BattleLog.Clear();
    }

    private void AddLogData(string type, object data)
    {
        this.BattleLog.Add(new System.Tuple<string, object>(type, data));
    }

    public void SetUpBattleLog(List<System.Tuple<string, object>> battleLogData)
    {
        // Clears the panel, then replays each record through the same Add* methods, which record
        // it again, so BattleLog ends up in the input order. Records with unknown tags are
        // skipped, and each Item2 must be the type its tag names or the cast throws.
        this.Clear();
        foreach (var log in battleLogData)
        {
            switch (log.Item1)
            {
                case "TurnLog":
                    this.AddTurnLog((GameEngine.ControllerType)log.Item2);
                    break;
                case "ValueLog":
                    this.AddValueLog((string)log.Item2);
                    break;
                case "LogUiCard":
                    this.AddLogUiCard((LogUiCard.LogUiCardConf)log.Item2);
                    break;
                case "LogUiCardSkill":
                    this.AddLogUiCardSkill((LogUiSkill.LogUiSkillConf)log.Item2);
                    break;
            }
        }
    }

    public Color GetControllerColor(GameEngine.ControllerType controllerType)
    {
        // Index 0 goes to the viewer's own controller and 1 to any other. The next two getters use
        // the same rule, so each of these arrays needs two entries.
        return this.ControllerColors[this.mineType == controllerType ? 0 : 1];
    }

    public Sprite GetCardPlayerImageSprite(GameEngine.ControllerType controllerType)
    {
        return this.CardPlayerImageSprites[this.mineType == controllerType ? 0 : 1];
    }

    public Sprite GetCardDetailBg(GameEngine.ControllerType controllerType)
    {
        return this.CardDetailBg[this.mineType == controllerType ? 0 : 1];
    }
}
