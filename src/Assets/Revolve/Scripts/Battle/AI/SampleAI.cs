/*
 * Plays one side of a card battle by itself. A local communicator connected to "UI-Engine" is
 * polled each frame, and each JSON command is parsed; State requests (turn start, target
 * selection, value selection) are answered when their Host is this side. A turn runs as the
 * RunTurnAi coroutine, which waits a random thinking time and then tries, in fixed order, a
 * discard, an anima summon, a gimmick use, a gimmick set and an attack, each gated by an SROptions
 * switch. The first step that sends a command ends the coroutine, so each run performs one action,
 * and an End command is sent only when no enabled step acted. Every decision reads the shared
 * Core.Data.Manager singleton through slash-separated paths built from the controller type, and
 * actions go out through UIController's communicator.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UniRx;

using Assets.Revolve.Scripts.Battle.View;
using Core.Command.Communication;
using Core.Utility;

namespace Assets.Revolve.Scripts.Battle.AI
{
    class SampleAI : MonoBehaviour
    {
        /// <summary>
        /// Which side this instance plays. GetController maps Mine to this value's own name and Op
        /// to the other enum name.
        /// </summary>
        public enum AiContoller
        {
            Mine,
            Op,
        }

        /// <summary>
        /// The side this instance plays. Its name is turned into the player key by
        /// GameEngine.GetControllerType, and that key prefixes every data path and outgoing Host
        /// value.
        /// </summary>
        public AiContoller Controller;
        /// <summary>
        /// Checked before and after the thinking wait in RunTurnAi, so clearing it during the wait
        /// stops the turn before any action is sent.
        /// </summary>
        public bool UseAi = true;
        /// <summary>
        /// Created and connected in Start, polled in Update, and also used to send the shuffle
        /// result back.
        /// </summary>
        Core.Command.Communication.Communicator _communicator;
        /// <summary>
        /// Set when a turn starts, either from a "Turn" state or inside RunTurnAi, and cleared only
        /// in OnDisable. While it is true, AiStart will not launch another turn.
        /// </summary>
        bool IsRun;

        /// <summary>
        /// When UIController already reports setup, AiStart runs at once. Otherwise AiStart waits
        /// for the first setup notification, and TakeUntilDestroy drops that wait if this object is
        /// destroyed first. With no UIController instance, nothing is started.
        /// </summary>
        void OnEnable()
        {
            if (UIController.Instance == null) return;
            if (UIController.Instance.IsSetup) // already
                AiStart();
            else // wait to setup.
                UIController.Instance.SetupCompleteAsObservable.Take(1).TakeUntilDestroy(this.gameObject)
                    .Subscribe(_ => { AiStart(); });
        }

        /// <summary>
        /// Picks up a turn that is already under way when the component is enabled. It reads the
        /// "Game" data object and starts RunTurnAi only if all of these hold: the turn player maps
        /// to the same controller type as this side, no run is flagged, and BattleGameStatus is
        /// "MainProcess".
        /// </summary>
        void AiStart()
        {
            Core.Data.Object obj = Singleton<Core.Data.Manager>.Instance.GetObject("Game");
            if (obj == null)
                return;

            Core.Data.Value.Object statusObject = obj.GetValue("BattleGameStatus");
            string turnPlayer = obj.GetValue("TurnPlayer").ValueToString();
            if (GameEngine.Instance.GetControllerType(turnPlayer) == GameEngine.Instance.GetControllerType(Controller.ToString()) && !IsRun && statusObject.ValueToString() == "MainProcess")
            {
                // StopCoroutine by name only stops coroutines that were started by the same name
                // string, so both calls use the string form. Stopping first keeps a single turn
                // coroutine.
                StopCoroutine("RunTurnAi");
                StartCoroutine("RunTurnAi");
            }
        }

        /// <summary>
        /// Clearing the flag lets the next OnEnable restart the turn through AiStart.
        /// </summary>
        void OnDisable()
        {
            IsRun = false;
        }

        /// <summary>
        /// Once setup completes, the object is destroyed unless the battle mode is Single or
        /// Tutorial. The communicator below is created right away, without waiting for that check,
        /// so Update can poll from its first frame.
        /// </summary>
        void Start()
        {
            UIController.Instance.SetupCompleteAsObservable.Take(1).TakeUntilDestroy(this.gameObject)
                    .Subscribe(_ =>
                    {
                        if (GameEngine.Instance.BattleData.BattleMode != global::Revolve.DataContainer.BattleDataContainer.BattleModeEnum.Single && GameEngine.Instance.BattleData.BattleMode != global::Revolve.DataContainer.BattleDataContainer.BattleModeEnum.Tutorial)
                        {
                            Destroy(this.gameObject);
                            return;
                        }
                    });
            this._communicator = Communicator.CreateLocalCommunicator();
            this._communicator.Connect("UI-Engine");
        }

        /// <summary>
        /// Takes at most one command per frame, so a burst of commands is handled over several
        /// frames.
        /// </summary>
        void Update()
        {
            if (this._communicator.HasCommand)
            {
                string command = this._communicator.GetCommand();
                this.UIProcess(command);
            }
        }

        /// <summary>
        /// Only "State" and "UseGimmickUI" are handled; any other name is ignored. "UseGimmickUI"
        /// is acted on only when this instance plays Op, and it passes this side's own controller
        /// name along with this communicator.
        /// </summary>
        void UIProcess(string command)
        {
            JSONCommunicateObject jco = new JSONCommunicateObject();
            jco.ConvertFromJson(command);
            if (jco.name == "State")
            {
                this.State(jco);
            }
            else if (jco.name == "UseGimmickUI")
            {
                if (Controller != AiContoller.Mine)
                {
                    UIController.Instance.UseGimmick(jco, GetController(AiContoller.Mine), this._communicator);
                }
            }
        }

        /// <summary>
        /// Dispatches on the command's Name value. Each case acts only when the command's Host is
        /// this side. "Turn" sets IsRun before restarting the coroutine, so a later AiStart cannot
        /// start a second one.
        /// </summary>
        void State(JSONCommunicateObject jco)
        {
            switch (jco.GetValue("Name"))
            {
                case "Turn":
                    if (this.CheckUser(jco))
                    {
                        IsRun = true;
                        StopCoroutine("RunTurnAi");
                        StartCoroutine("RunTurnAi");
                    }
                    break;
                case "Target":
                    if (this.CheckUser(jco))
                    {
                        StateTarget(jco);
                    }
                    break;
                case "SelectValue":
                    if (this.CheckUser(jco))
                    {
                        StateSelectValue(jco);
                    }
                    break;
            }
        }

        /// <summary>
        /// The Type value picks the answer. "Card" and "Deck" reply after a thinking wait through
        /// coroutines. "Random", "Share" and "Shuffle" reply only when this instance plays Op,
        /// while "Token" replies for either side. Results are comma-joined and sent with
        /// SendTergets, except "Shuffle", which sends its own "shuffle" command carrying the card
        /// list.
        /// </summary>
        public void StateTarget(JSONCommunicateObject jco)
        {
            string type = jco.GetValue("Type");
            switch (type)
            {
                case "Card":
                    if (this.CheckUser(jco))
                        StartCoroutine(CardSelect(jco));
                    break;
                case "Deck":
                    if (this.CheckUser(jco))
                        StartCoroutine(DeckSelect(jco));
                    break;
                case "Random":
                    if (this.CheckUser(jco))
                    {
                        if (this.Controller != AiContoller.Mine)
                        {
                            var result = UIController.RandomSelect(jco);
                            UIController.Instance.SendTergets(string.Join(",", result.ToArray()));
                        }
                    }
                    break;
                case "Share":
                    if (this.CheckUser(jco))
                    {
                        if (this.Controller != AiContoller.Mine)
                        {
                            var result = UIController.ShareSelect(jco);
                            UIController.Instance.SendTergets(string.Join(",", result.ToArray()));
                        }
                    }
                    break;
                case "Token":
                    if (this.CheckUser(jco))
                    {
                        var result = UIController.CreateToken(jco);
                        UIController.Instance.SendTergets(string.Join(",", result.ToArray()));
                    }
                    break;
                case "Shuffle":
                    if (this.CheckUser(jco))
                    {
                        if (this.Controller != AiContoller.Mine)
                        {
                            var result = UIController.DeckShuffle(jco);
                            // The shuffle answer goes out on this component's communicator rather
                            // than UIController's.
                            JSONCommunicateObject res = new JSONCommunicateObject();
                            res.SetName("shuffle");
                            res.SetValue("Cards", string.Join(",", result));
                            _communicator.Send(res.ConvertToJson());
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Only the "Random" type gets a reply; any other type leaves the request unanswered here.
        /// </summary>
        public void StateSelectValue(JSONCommunicateObject jco)
        {
            string type = jco.GetValue("Type");

            switch (type)
            {
                case "Random":
                    if (this.CheckUser(jco))
                    {
                        string result = UIController.RandomSelectValue(jco);
                        UIController.Instance.SendValue(result);
                    }
                    break;
            }
        }

        /// <summary>
        /// True when the command's Host maps to the same controller type as this side. Commands
        /// addressed to the other side are therefore ignored.
        /// </summary>
        bool CheckUser(JSONCommunicateObject command)
        {
            string host = command.GetValue("Host");
            return GameEngine.Instance.GetControllerType(this.GetController(AiContoller.Mine)) == GameEngine.Instance.GetControllerType(host);
        }

        /// <summary>
        /// Example: with Controller = Op, GetController(Mine) returns "Op" and GetController(Op)
        /// returns "Mine". Any value other than Op falls through to the default branch and returns
        /// this side's name.
        /// </summary>
        string GetController(AiContoller aiContoller)
        {
            switch (aiContoller)
            {
                case SampleAI.AiContoller.Op:
                    if (this.Controller == AiContoller.Mine)
                    {
                        return AiContoller.Op.ToString();
                    }
                    else
                    {
                        return AiContoller.Mine.ToString();
                    }
                default:
                    return this.Controller.ToString();
            }
        }

        /// <summary>
        /// Each step returns false once it has sent a command; the coroutine then ends without
        /// TurnEnd. IsUseGimmick is the reverse: true means a gimmick coroutine was started. A step
        /// whose SROptions switch is off is skipped entirely.
        /// </summary>
        IEnumerator RunTurnAi()
        {
            if (!UseAi)
                yield break;
            IsRun = true;
            // 待機
            yield return StartCoroutine(AIThinkingWait());

            // Checked a second time because the wait above can last seconds, and UseAi may have
            // been turned off in that time.
            if (!UseAi)
                yield break;
            // 材料捨てるエリア
            if (SROptions.Current.AIが手札を捨てるか)
            {
                if (!this.SendMaterial())
                {
                    yield break;
                }
            }
            // アニマ錬成エリア
            if (SROptions.Current.AIがアニマ錬成を行うか)
            {
                if (!this.Summoning())
                {
                    yield break;
                }
            }
            // ギミック錬成
            if (SROptions.Current.AIがギミック錬成を使用するか)
            {
                if (IsUseGimmick())
                    yield break;
            }

            // ギミック配置エリア
            if (SROptions.Current.AIがギミックセットを行うか)
            {
                if (!this.GimmickSet())
                {
                    yield break;
                }
            }
            if (SROptions.Current.AIが攻撃を行うか)
            {
                if (!this.Attack())
                {
                    yield break;
                }
            }

            // ターン終了
            this.TurnEnd();

            yield return 0;
        }

        // 捨てる材料
        bool SendMaterial()
        {
            // The controller type of this side, as a string, is the root key of this player's data
            // in the manager.
            string player = GameEngine.Instance.GetControllerType(this.GetController(AiContoller.Mine)).ToString();

            bool check = true;
            var manager = Core.Utility.Singleton<Core.Data.Manager>.Instance;
            var playerData = manager.GetObject(player);
            Core.Data.Value.Object discardSetCntObject = playerData.GetValue("CurDiscardSetCnt");
            // 捨て札が3枚未満
            Core.Data.Object grave = playerData.GetObject("Grave");
            // A discard is considered only while CurDiscardSetCnt is positive and the grave holds
            // fewer than three cards.
            if (discardSetCntObject.ValueToInteger() > 0 && grave.ObjectCount < 3)
            {
                // 手札から捨てるカードを探す
                var hands = playerData.GetObject("Hand");
                // Requires at least two cards in hand, so at least one card stays in hand after
                // the discard.
                if (hands.ObjectCount >= 2)
                {
                    check = false;
                    string[] keys = hands.GetObjectKeys();
                    var datas = keys.Select(x => hands.GetObject(x)).ToList();
                    // Comparing y against x sorts by Level, highest first. Example: levels 1, 3, 2
                    // become 3, 2, 1, and the level 3 card is discarded. List.Sort is not stable,
                    // so among equal levels any of them may come first.
                    datas.Sort(delegate (Core.Data.Object x, Core.Data.Object y)
                    {
                        int i1 = x.GetValue("Level").ValueToInteger();
                        return y.GetValue("Level").ValueToInteger().CompareTo(i1);
                    });
                    var data = datas.First();
                    // 送る
                    var key = player + "/Hand/" + data.GetValue("DataId").ValueToString();
                    // The key sent is built from the card's DataId value, not from the hand's
                    // object key.
                    var json = new JSONCommunicateObject();
                    json.SetName("SendMaterial");
                    json.SetValue("Key", key);
                    json.SetValue("Player", player);
                    json.SetValue("ToPlayer", player);
                    json.SetValue("Host", player);
                    UIController.Instance.Communicator.Send(json.ConvertToJson());
                }
            }
            return check;
        }
        // 錬成するアニマ
        bool Summoning()
        {
            bool check = true;
            string player = GameEngine.Instance.GetControllerType(this.GetController(AiContoller.Mine)).ToString();

            var manager = Core.Utility.Singleton<Core.Data.Manager>.Instance;

            // 手札を調べて錬成可能なカードを探し出す
            var hand = manager.GetObject(player + "/Hand");
            if (hand.ObjectCount > 0)
            {
                var grave = manager.GetObject(player + "/Grave");
                int graveCnt = grave.ObjectCount;
                var sys = manager.GetObject(player + "/System");
                // Despite its name, restrictCharge is true when RestrictCharge is zero or less,
                // that is, when charging is not restricted.
                bool restrictCharge = sys.GetValue("RestrictCharge").ValueToInteger() <= 0;

                // パワーとレベルでソートして選択
                string[] keys = hand.GetObjectKeys();
                // Candidates are hand cards with a non-empty Anima value or a positive Power.
                var datas =
                    keys.Select(x => hand.GetObject(x))
                        .Where(
                            x =>
                                !string.IsNullOrEmpty(x.GetValue("Anima").ValueToString()) ||
                                x.GetValue("Power").ValueToInteger() > 0).ToList();
                // Orders the candidates by Power, highest first, then by Level, highest first,
                // then puts cards that have an Anima value ahead of those without one.
                datas.Sort(delegate (Core.Data.Object x, Core.Data.Object y)
                {
                    string animax = x.GetValue("Anima").ValueToString();
                    string animay = y.GetValue("Anima").ValueToString();
                    int powerx = x.GetValue("Power").ValueToInteger();
                    int levelx = x.GetValue("Level").ValueToInteger();
                    int powery = y.GetValue("Power").ValueToInteger();
                    int levely = y.GetValue("Level").ValueToInteger();
                    int ret = powery.CompareTo(powerx);
                    if (ret == 0)
                    {
                        ret = levely.CompareTo(levelx);
                        if (ret == 0)
                        {
                            if (string.IsNullOrEmpty(animax) == string.IsNullOrEmpty(animay))
                            {
                                ret = 0;
                            }
                            else if (!string.IsNullOrEmpty(animax) && string.IsNullOrEmpty(animay))
                            {
                                ret = -1;
                            }
                            else if (string.IsNullOrEmpty(animax) && !string.IsNullOrEmpty(animay))
                            {
                                ret = 1;
                            }
                        }
                    }
                    return ret;
                });

                string key = string.Empty;
                // Takes the first card in sorted order that passes every check. Example: grave
                // count 2 and cards (Power 5, Level 3), (Power 5, Level 2), (Power 3, Level 0).
                // The first card fails because 3 > 2. The second is chosen if it is not locked and
                // charging is unrestricted. If charging is restricted, only the Level 0 card can
                // qualify.
                for (int i = 0; i < datas.Count; i++)
                {
                    var data = datas[i];
                    var sysData = data.GetObject("System");
                    // As with restrictCharge, true means LockPlayAnima is zero or less, so the
                    // card is not locked.
                    bool lockPlayAnima = sysData.GetValue("LockPlayAnima").ValueToInteger() <= 0;

                    int level = data.GetValue("Level").ValueToInteger();
                    if (level <= graveCnt && lockPlayAnima)
                    {
                        if (restrictCharge || level == 0)
                        {
                            key = data.GetValue("DataId").ValueToString();
                            break;
                        }
                    }
                }

                if (!string.IsNullOrEmpty(key))
                {
                    // When the anima zone already holds three or more, nothing is sent, check
                    // stays true, and the turn moves on to the next step.
                    var anima = manager.GetObject(player + "/Anima");
                    // 3枚確認
                    if (anima.ObjectCount < 3)
                    {
                        // 3枚未満
                        // 空の場所を探す
                        var animaEmptyList =
                            ObjectController.Instance.FindEmptyAnima(
                                GameEngine.Instance.GetControllerType(player));

                        check = false;
                        // 錬成を使う
                        var json = new JSONCommunicateObject();
                        json.SetName("PreSet");
                        json.SetValue("Type", "Anima");
                        json.SetValue("Key", player + "/Hand/" + key);
                        json.SetValue("Player", player);
                        json.SetValue("Host", player);
                        json.SetValue("ToPlayer", player);
                        json.SetValue("UseChage", "true");
                        // A random empty anima slot from FindEmptyAnima becomes the target
                        // position. Random.Range with ints excludes its upper bound, so every
                        // index is in range for a non-empty list.
                        json.SetValue("ToPosition", animaEmptyList[UnityEngine.Random.Range(0, animaEmptyList.Count)].Key);
                        UIController.Instance.Communicator.Send(json.ConvertToJson());
                    }
                }
            }
            return check;
        }
        // ギミックセットエリア
        bool GimmickSet()
        {
            bool check = true;
            string player = GameEngine.Instance.GetControllerType(this.GetController(AiContoller.Mine)).ToString();
            var manager = Core.Utility.Singleton<Core.Data.Manager>.Instance;
            var gimmickSetCntObject = manager.GetValue(player + "/GmkSetCnt");
            var curGimmickSetCntObject = manager.GetValue(player + "/CurGmkSetCnt");
            var gimmickCntObject = manager.GetValue(player + "/GimmickCnt");
            var gimmicks = manager.GetObject(player + "/Gimmick");
            // セットできるギミック数があるものを対象とする
            if (curGimmickSetCntObject.ValueToInteger() < gimmickSetCntObject.ValueToInteger() && gimmicks.ObjectCount < gimmickCntObject.ValueToInteger())
            {
                // 手札を確認
                Core.Data.Object handObject = manager.GetObject(player + "/Hand");
                if (handObject.ObjectCount > 0)
                {
                    string[] handKeys = handObject.GetObjectKeys();

                    foreach (var key in handKeys)
                    {
                        Core.Data.Object hand = handObject.GetObject(key);
                        string level = hand.GetValue("Gimmick").ValueToString();
                        // The variable holds the card's Gimmick value. Cards whose value is
                        // "dummy" are skipped; the first other card in key order is set, and the
                        // break below limits this to one per call.
                        if (level == "dummy")
                        {
                            continue;
                        }

                        check = false;
                        // 配置する
                        var posKeys = ObjectController.Instance.FindEmptyGimmick(GameEngine.Instance.GetControllerType(player));

                        // ギミックセット
                        var json = new JSONCommunicateObject();
                        json.SetName("Set");
                        json.SetValue("Type", "Gimmick");
                        json.SetValue("Key", player + "/Hand/" + key);
                        json.SetValue("Player", player);
                        json.SetValue("Host", player);
                        json.SetValue("ToPlayer", player);
                        // As in Summoning, the position is drawn at random from the empty gimmick
                        // slots.
                        json.SetValue("ToPosition", posKeys[UnityEngine.Random.Range(0, posKeys.Count)].Key);
                        UIController.Instance.Communicator.Send(json.ConvertToJson());
                        break;
                    }
                }
            }
            return check;
        }
        // 攻撃行動エリア
        public bool Attack()
        {
            bool check = true;
            string player = GameEngine.Instance.GetControllerType(this.GetController(AiContoller.Mine)).ToString();
            string opponent = GameEngine.Instance.GetControllerType(this.GetController(AiContoller.Op)).ToString();
            var manager = Core.Utility.Singleton<Core.Data.Manager>.Instance;
            var player21AnimaData = manager.GetObject(player + "/Anima");
            if (player21AnimaData.ObjectCount > 0)
            {
                var keys = player21AnimaData.GetObjectKeys();
                // そのままソート
                var sys = manager.GetObject(player + "/System");
                // When RestrictAttackAnima is positive, checkAttack is false and the filter below
                // leaves no attackers.
                bool checkAttack = sys.GetValue("RestrictAttackAnima").ValueToInteger() <= 0;
                // Attackers need a positive CurAtkCount and a LockAttackAnima of zero or less.
                // They are then sorted by Power, highest first, so the strongest tries first.
                var datas = keys.Select(x => player21AnimaData.GetObject(x)).Where(x =>
                                                x.GetValue("CurAtkCount").ValueToInteger() > 0 && x.GetObject("System").GetValue("LockAttackAnima").ValueToInteger() <= 0 && checkAttack)
                                                .ToList();
                datas.Sort(delegate (Core.Data.Object x, Core.Data.Object y)
                {
                    int i1 = x.GetValue("Power").ValueToInteger();
                    return y.GetValue("Power").ValueToInteger().CompareTo(i1);
                });


                // 攻撃判定

                // 敵サイドのデータ取得
                var opponentAnimasData = manager.GetObject(opponent + "/Anima");
                string[] opponentKeys = opponentAnimasData.GetObjectKeys();
                var opponentDatas = opponentKeys.Select(x => opponentAnimasData.GetObject(x)).ToList();
                // Opponent anima are also sorted by Power, highest first, so the target scan below
                // finds the strongest one the attacker can beat.
                opponentDatas.Sort(delegate (Core.Data.Object x, Core.Data.Object y)
                {
                    int i1 = x.GetValue("Power").ValueToInteger();
                    return y.GetValue("Power").ValueToInteger().CompareTo(i1);
                });
                foreach (var data in datas)
                {
                    var key = data.GetValue("DataId").ValueToString();

                    // The highest AttackPriority among the opponent's anima, or 0 when they have
                    // none.
                    int playerPriority = 0;
                    if (opponentDatas.Count > 0)
                        playerPriority =
                            opponentDatas.Max(x => x.GetValue("AttackPriority").ValueToInteger());

                    int reach = data.GetValue("Reach").ValueToInteger();

                    // A direct attack (an Attack command with From but no To) happens when Reach
                    // is at least 1 and above the opponent's highest priority, or when the
                    // opponent has no anima, provided Reach is not negative. Example: Reach 2
                    // against highest priority 1 attacks directly.
                    if (reach >= 0)
                        if ((reach >= 1 && playerPriority < reach) || opponentAnimasData.ObjectCount == 0)
                        {
                            // 直接攻撃
                            check = false;
                            var json = new JSONCommunicateObject();
                            json.SetName("Attack");
                            json.SetValue("From", player + "/Anima/" + key);
                            UIController.Instance.Communicator.Send(json.ConvertToJson());
                            break;
                        }

                    int power = data.GetValue("Power").ValueToInteger();

                    string opponentKey = string.Empty;
                    // 低い優先順位のアニマがなかった場合失敗
                    foreach (var opponentData in opponentDatas)
                    {
                        // Only anima whose priority equals the highest priority can be targeted.
                        // Example: attacker Power 4 against (Power 6, Prio 1), (Power 3, Prio 1)
                        // and (Power 2, Prio 0). The Power 6 anima is too strong, so the Power 3
                        // anima is chosen, and the Prio 0 anima is never considered.
                        if (opponentData.GetValue("AttackPriority").ValueToInteger() < playerPriority) continue;
                        int myPower = opponentData.GetValue("Power").ValueToInteger();
                        if (power >= myPower)
                        {
                            opponentKey = opponentData.GetValue("DataId").ValueToString();
                            break;
                        }
                    }

                    // With no beatable target, the next attacker is tried. If no attacker finds
                    // one, check stays true and the turn goes on to TurnEnd.
                    if (string.IsNullOrEmpty(opponentKey))
                    {
                        continue;
                    }
                    else
                    {
                        // 攻撃実行
                        check = false;
                        var json = new JSONCommunicateObject();
                        json.SetName("Attack");
                        json.SetValue("From", player + "/Anima/" + key);
                        json.SetValue("To", opponent + "/Anima/" + opponentKey);
                        UIController.Instance.Communicator.Send(json.ConvertToJson());
                        break;
                    }
                }
            }
            return check;
        }

        /// <summary>
        /// Returns false without looking at any card when RestrictPlayGimmick is positive.
        /// Otherwise the field gimmicks are scanned first, then the grave. The first card whose
        /// GimmickCondition is true gets a use coroutine, and the method returns true.
        /// </summary>
        bool IsUseGimmick(bool isAutomatic = false)
        {
            string player = GameEngine.Instance.GetControllerType(this.GetController(AiContoller.Mine)).ToString();
            var manager = Core.Utility.Singleton<Core.Data.Manager>.Instance;
            var playerObject = manager.GetObject(player);
            var sysObject = playerObject.GetObject("System");
            if (sysObject.GetValue("RestrictPlayGimmick").ValueToInteger() > 0)
            {
                return false;
            }
            bool restrictCharge = sysObject.GetValue("RestrictCharge").ValueToInteger() <= 0;
            // ギミック判定
            // 手札にあるものはとりあえず除外
            // ギミックが使用可能な場合使用
            var gimmicks = playerObject.GetObject("Gimmick");
            string[] keys = gimmicks.GetObjectKeys();
            foreach (var key in keys)
            {
                Core.Data.Object data = gimmicks.GetObject(key);
                // 条件を満たすか
                Core.Data.Value.Object conditionObject = data.GetValue("GimmickCondition");
                // Field gimmicks without a GimmickCondition value are skipped.
                if (conditionObject == null)
                    continue;
                bool isCondition = conditionObject.ValueToBoolean();
                if (isCondition)
                {
                    // For field gimmicks, the isAutomatic parameter picks the automatic or the
                    // normal use.
                    if (isAutomatic)
                    {
                        StartCoroutine(AiUseAutomaticGimmick(player + "/Gimmick/" + key, player));
                    }
                    else
                    {
                        StartCoroutine(AiUseGimmick(player + "/Gimmick/" + key, player));
                    }
                    return true;
                }
            }
            // 墓地のギミックを発動
            var grave = playerObject.GetObject("Grave");
            string[] graveKeys = grave.GetObjectKeys();
            foreach (var key in graveKeys)
            {
                Core.Data.Object data = grave.GetObject(key);
                // 条件を満たすか
                bool isCondition = data.GetValue("GimmickCondition").ValueToBoolean();
                // For grave cards, the card's own IsAutoGimmick value picks the use path, and the
                // parameter is not consulted.
                bool isAutomaticGimmick = data.GetValue("IsAutoGimmick").ValueToBoolean();
                if (isCondition)
                {
                    if (isAutomaticGimmick)
                    {
                        StartCoroutine(AiUseAutomaticGimmick(player + "/Grave/" + key, player));
                    }
                    else
                    {
                        StartCoroutine(AiUseGimmick(player + "/Grave/" + key, player));
                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Runs the gimmick search in automatic mode and calls GimmickCheckExit when nothing was
        /// usable.
        /// </summary>
        IEnumerator GimmickCheck()
        {
            bool exit = !IsUseGimmick(true);
            if (exit)
            {
                UIController.Instance.GimmickCheckExit();
            }

            yield return 0;
        }

        IEnumerator CardSelect(JSONCommunicateObject jco)
        {
            // 選択にかかる時間を待機
            yield return StartCoroutine(AIThinkingWait());
            var manager = Core.Utility.Singleton<Core.Data.Manager>.Instance;

            // objectList is a HashSet, so every candidate is distinct. This is what lets the
            // random draw below end.
            HashSet<Core.Data.Object> objectList = new HashSet<Core.Data.Object>();
            HashSet<Core.Data.Object> selectObjects = new HashSet<Core.Data.Object>();

            bool mineAnima = jco.GetValueToBoolean("MineAnima");
            bool mineGimmick = jco.GetValueToBoolean("MineGimmick");
            bool opAnima = jco.GetValueToBoolean("OpAnima");
            bool opGimmick = jco.GetValueToBoolean("OpGimmick");
            bool mineHands = jco.GetValueToBoolean("MineHands");
            bool opHands = jco.GetValueToBoolean("OpHands");
            int min = int.Parse(jco.GetValue("Min"));

            string cardsValue = jco.GetValue("Cards");
            List<Core.Data.Object> selectCards = null;
            // When Cards is non-empty, candidates are limited to the objects its comma-separated
            // keys resolve to; keys that resolve to null are dropped. Matching is by object
            // reference.
            if (!string.IsNullOrEmpty(cardsValue))
            {
                string[] cards = cardsValue.Split(',');
                selectCards = cards.Select(t => { return Core.Utility.Singleton<Core.Data.Manager>.Instance.GetObject(t); }).Where(obj => { return obj != null; }).ToList();
            }

            // Each flag adds every card of one zone, on this side or the opponent's, found under
            // the controller type's Anima, Gimmick or Hand path.
            if (mineAnima)
            {
                Core.Data.Object anima =
                    manager.GetObject(
                        GameEngine.Instance.GetControllerType(this.GetController(AiContoller.Mine)) + "/Anima");
                foreach (string key in anima.GetObjectKeys())
                {
                    Core.Data.Object newObject = anima.GetObject(key);

                    if (selectCards != null && !selectCards.Exists(x => x == newObject))
                        continue;

                    objectList.Add(anima.GetObject(key));
                }
            }
            if (mineGimmick)
            {
                Core.Data.Object anima =
                    manager.GetObject(
                        GameEngine.Instance.GetControllerType(this.GetController(AiContoller.Mine)) + "/Gimmick");
                foreach (string key in anima.GetObjectKeys())
                {
                    Core.Data.Object newObject = anima.GetObject(key);

                    if (selectCards != null && !selectCards.Exists(x => x == newObject))
                        continue;

                    objectList.Add(anima.GetObject(key));
                }
            }
            if (opAnima)
            {
                Core.Data.Object anima =
                    manager.GetObject(
                        GameEngine.Instance.GetControllerType(this.GetController(AiContoller.Op)) + "/Anima");
                foreach (string key in anima.GetObjectKeys())
                {
                    Core.Data.Object newObject = anima.GetObject(key);

                    if (selectCards != null && !selectCards.Exists(x => x == newObject))
                        continue;

                    objectList.Add(anima.GetObject(key));
                }
            }
            if (opGimmick)
            {
                Core.Data.Object anima =
                    manager.GetObject(
                        GameEngine.Instance.GetControllerType(this.GetController(AiContoller.Op)) + "/Gimmick");
                foreach (string key in anima.GetObjectKeys())
                {
                    Core.Data.Object newObject = anima.GetObject(key);

                    if (selectCards != null && !selectCards.Exists(x => x == newObject))
                        continue;

                    objectList.Add(anima.GetObject(key));
                }
            }
            if (mineHands)
            {
                Core.Data.Object anima =
                    manager.GetObject(
                        GameEngine.Instance.GetControllerType(this.GetController(AiContoller.Mine)) + "/Hand");
                foreach (string key in anima.GetObjectKeys())
                {
                    Core.Data.Object newObject = anima.GetObject(key);

                    if (selectCards != null && !selectCards.Exists(x => x == newObject))
                        continue;

                    objectList.Add(anima.GetObject(key));
                }
            }
            if (opHands)
            {
                Core.Data.Object anima =
                    manager.GetObject(
                        GameEngine.Instance.GetControllerType(this.GetController(AiContoller.Op)) + "/Hand");
                foreach (string key in anima.GetObjectKeys())
                {
                    Core.Data.Object newObject = anima.GetObject(key);

                    if (selectCards != null && !selectCards.Exists(x => x == newObject))
                        continue;

                    objectList.Add(anima.GetObject(key));
                }
            }

            if (objectList.Count > 0)
            {
                List<Core.Data.Object> dataList = objectList.ToList();

                List<Core.Data.Object> randomselect = new List<Core.Data.Object>();
                // Redraws random indexes until Min distinct objects are picked, or until every
                // candidate is picked if there are fewer. Example: with 5 candidates and Min 2,
                // the loop stops at the second distinct draw. With no candidates, an empty target
                // string is sent.
                while (randomselect.Count < min && randomselect.Count < dataList.Count)
                {
                    int select = UnityEngine.Random.Range(0, dataList.Count);
                    Core.Data.Object key = dataList[select];
                    if (!randomselect.Exists(x => { return x == key; }))
                    {
                        randomselect.Add(key);
                    }
                }
                foreach (var data in randomselect)
                {
                    selectObjects.Add(data);
                }
            }
            // The reply is the DataId values of the picked objects joined by commas.
            UIController.Instance.SendTergets(string.Join(",", selectObjects.Select(x => { return x.GetValue("DataId").ValueToString(); }).ToArray()));
        }

        IEnumerator DeckSelect(JSONCommunicateObject jco)
        {
            // 選択にかかる時間を待機
            yield return StartCoroutine(AIThinkingWait());
            HashSet<Core.Data.Object> selectObjects = new HashSet<Core.Data.Object>();

            string Cards = jco.GetValue("Cards");
            int min = int.Parse(jco.GetValue("Min"));

            List<string> randomselect = new List<string>();

            // Empty entries are removed, so an input such as "a,,b" yields two keys.
            string[] cards = Cards.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            if (cards.Length > 0)
            {
                int distinctCount = cards.Distinct().Count();
                // The bound is the distinct count, so duplicate keys cannot keep the loop running
                // forever. Example: "a,b,a" with Min 3 stops after picking a and b.
                while (randomselect.Count < min && randomselect.Count < distinctCount)
                {
                    int select = UnityEngine.Random.Range(0, cards.Length);
                    string key = cards[select];
                    if (!randomselect.Exists(x => { return x == key; }))
                    {
                        randomselect.Add(key);
                    }
                }
                foreach (var key in randomselect)
                {
                    // Each picked key is resolved through the manager, and its DataId value is
                    // what gets sent.
                    selectObjects.Add(Core.Utility.Singleton<Core.Data.Manager>.Instance.GetObject(key));
                }
            }
            UIController.Instance.SendTergets(string.Join(",", selectObjects.Select(x => { return x.GetValue("DataId").ValueToString(); }).ToArray()));

            yield return 0;
        }

        /// <summary>
        /// Thin coroutine wrappers that call UIController and then yield one frame.
        /// </summary>
        IEnumerator AiUseGimmick(string key, string player)
        {
            UIController.Instance.UseGimmick(key, player);
            yield return 0;
        }

        IEnumerator AiUseAutomaticGimmick(string key, string player)
        {
            UIController.Instance.UseAutomaticGimmick(key, player);
            yield return 0;
        }

        /// <summary>
        /// Waits a random time between the minimum and maximum thinking times set in SROptions.
        /// Example: with a minimum of 1 and a maximum of 3, a value from 0 to 2 is drawn and 1 is
        /// added, giving 1 to 3 seconds.
        /// </summary>
        IEnumerator AIThinkingWait()
        {
            yield return new WaitForSeconds(UnityEngine.Random.Range(0f, SROptions.Current.AI最大思考時間 - SROptions.Current.AI最低思考時間) + SROptions.Current.AI最低思考時間);
        }

        /// <summary>
        /// Reached only when every enabled step of RunTurnAi sent nothing. It sends End with Host
        /// set to this side.
        /// </summary>
        void TurnEnd()
        {
            JSONCommunicateObject json = new JSONCommunicateObject();

            string player = GameEngine.Instance.GetControllerType(this.GetController(AiContoller.Mine)).ToString();
            json.SetName("End");
            json.SetValue("Host", player);
            UIController.Instance.Communicator.Send(json.ConvertToJson());
        }
    }
}
