/*
 * Asks the peer on the communicator to select cards and stores the chosen cards under an output
 * path. A Cancel reply instead marks any pending summon temp data as cancelled. Setup clears init,
 * so each activation re-expands the argument templates with injected accessors on its first
 * Processing call. That call sends a Target state message carrying the count bounds, six side
 * flags, an optional list of candidate card paths and, when temp data exists, a PreData name, and
 * then returns Break. Later calls return Break until a Select or Cancel command arrives, and then
 * return Running.
 */
using System;
using System.Linq;
using Core.Process;
using Core.Data;
using Core.Data.Value;
using Core.Command.Communication;
using System.Collections.Generic;
using Core.Data.Value.Accessor;
using Core.DependencyInjection;

namespace Game.Battle.Effect.Action
{
    public class SelectCards : Behavior
    {
        private bool init = false;

        private List<IAccessor> formatValues;

        // 画面設定項目
        private string Max = "1";
        private string Min = "1";
        /// <summary>
        /// Formatted path of the object whose children are offered as candidates. When it is empty,
        /// no candidate list is sent.
        /// </summary>
        private string path = string.Empty;

        private string outPath;
        private string host;

        /// <summary>
        /// Side flags read from arguments and sent as the strings "True" or "False". They stay
        /// false when their argument is absent.
        /// </summary>
        private bool MineAnima;
        private bool MineGimmick;
        private bool OpAnima;
        private bool OpGimmick;
        private bool MineHands;
        private bool OpHands;

        /// <summary>
        /// Underscore fields hold the raw argument templates. The plain fields above hold the forms
        /// formatted on the first call of each activation.
        /// </summary>
        private string _path = string.Empty;
        private string _host;
        private string _outPath;
        private string _Max = "1";
        private string _Min = "1";
        /// <summary>
        /// True from sending the request until a Select or Cancel reply is handled.
        /// </summary>
        private bool isWait = false;

        public SelectCards()
        {
        }

        /// <summary>
        /// Clearing init makes every activation redo the first-call formatting instead of reusing
        /// the previous run's paths and bounds.
        /// </summary>
        protected internal override void Setup()
        {
            // 毎回初回実行を行うようにする
            init = false;

            // 親の処理も実行する
            base.Setup();
        }

        protected internal override Behavior.ProcessResult Processing(ProcessingParam param)
        {
            Behavior.ProcessResult state = ProcessResult.Running;

            // 初回実行処理
            if (init == false)
            {
                // Without format values, the raw underscore arguments are used as they are.
                if (formatValues != null)
                {
                    IAccessor[] arg = formatValues.ToArray();
                    // outPath is formatted from the raw argument on every run.
                    outPath = string.Format(_outPath, arg);
                    path = string.Format(_path, arg);
                    host = string.Format(_host, arg);
                    Max = string.Format(_Max, arg);
                    Min = string.Format(_Min, arg);
                }
                else
                {
                    outPath = _outPath;
                    path = _path;
                    host = _host;
                    Max = _Max;
                    Min = _Min;
                }

                init = true;
            }

            if (isWait == true)
            {
                // 選択待ち
                state = ProcessResult.Break;

                // Commands other than Select and Cancel are read and dropped, and isWait stays
                // true.
                if (param.communicator.HasCommand == true)
                {
                    // 対戦相手からコマンドを受信した
                    string command = param.communicator.GetCommand();

                    // JSONオブジェクトへ変換
                    JSONCommunicateObject jsonCommand = new JSONCommunicateObject();
                    jsonCommand.ConvertFromJson(command);

                    if (jsonCommand.name == "Select")
                    {
                        Core.Data.Object obj = Core.Utility.Singleton<Core.Data.Manager>.Instance.GetObject(outPath);

                        // The output object is created if it is missing, even when the reply
                        // carries no cards.
                        if (obj == null)
                        {
                            obj = new Core.Data.Object();
                            Core.Utility.Singleton<Core.Data.Manager>.Instance.Set(outPath, obj);
                        }

                        string cards = jsonCommand.GetValue("Cards");

                        isWait = false; // 処理終了

                        // A Select without a Cards value ends the wait without adding anything.
                        if (cards != null)
                        {
                            // Keys are looked up in Game/Card exactly as received. Unknown keys
                            // are skipped, and found cards are added to the existing contents.
                            string[] selected = cards.Split(',');

                            Core.Data.Object masterObj = Core.Utility.Singleton<Core.Data.Manager>.Instance.GetObject("Game/Card");

                            foreach (string key in selected)
                            {
                                Core.Data.Object targetObj = masterObj.GetObject(key);
                                if (targetObj != null)
                                {
                                    obj.AddObject(key, targetObj);
                                }
                            }
                        }

                        state = ProcessResult.Running;
                    }

                    // Cancel ends the wait and returns Running like Select, but adds no cards.
                    // Instead it sets the Cancel value of each temp object that exists.
                    if (jsonCommand.name == "Cancel")
                    {
                        isWait = false;

                        // カードサモンテンポラリがあれば削除キャンセルを入れる
                        Core.Data.Object cardSummoningTemp = Core.Utility.Singleton<Core.Data.Manager>.Instance.GetObject("CardSummoningTemp");
                        if (cardSummoningTemp != null)
                        {
                            Core.Data.Value.Object cancel = cardSummoningTemp.GetValue("Cancel");
                            cancel.Overwrite(new Core.Data.Value.Boolean(true));
                        }

                        // 事前ギミックテンポラリがあれば削除キャンセルを入れる
                        Core.Data.Object gimmickSummoningTemp = Core.Utility.Singleton<Core.Data.Manager>.Instance.GetObject("PreGimmickTemp");
                        if (gimmickSummoningTemp != null)
                        {
                            Core.Data.Value.Object cancel = gimmickSummoningTemp.GetValue("Cancel");
                            cancel.Overwrite(new Core.Data.Value.Boolean(true));
                        }

                        state = ProcessResult.Running;
                    }
                }
            }
            else
            {
                // Example: path Mine/Hand with children a and b gives "Mine/Hand/a,Mine/Hand/b".
                string keyData = string.Empty;
                if (!string.IsNullOrEmpty(path))
                {
                    keyData = string.Join(",", Core.Utility.Singleton<Core.Data.Manager>.Instance.GetObject(path).GetObjectKeys().Select(x => path + "/" + x).ToArray());
                }

                state = ProcessResult.Break;
                isWait = true;

                // エフェクト用Ｊsonオブジェクトの作成
                JSONCommunicateObject jsonComm = new JSONCommunicateObject();
                jsonComm.SetName("State");
                jsonComm.SetValue("Name", "Target");
                jsonComm.SetValue("Host", host);
                jsonComm.SetValue("Type", "Card");
                jsonComm.SetValue("Max", Max);
                jsonComm.SetValue("Min", Min);
                jsonComm.SetValue("MineAnima", MineAnima.ToString());
                jsonComm.SetValue("MineGimmick", MineGimmick.ToString());
                jsonComm.SetValue("OpAnima", OpAnima.ToString());
                jsonComm.SetValue("OpGimmick", OpGimmick.ToString());
                jsonComm.SetValue("MineHands", MineHands.ToString());
                jsonComm.SetValue("OpHands", OpHands.ToString());
                jsonComm.SetValue("UseCard", OpHands.ToString());
                // Cards is only added when a candidate path was given.
                if (!string.IsNullOrEmpty(path))
                {
                    jsonComm.SetValue("Cards", keyData);
                }


                // カードサモンテンポラリがあればキャンセル処理を有効にする
                Core.Data.Object cardSummoningTemp = Core.Utility.Singleton<Core.Data.Manager>.Instance.GetObject("CardSummoningTemp");
                if (cardSummoningTemp != null)
                {
                    jsonComm.SetValue("PreData", "CardSummoningTemp");
                }

                // 事前ギミックテンポラリがあればキャンセル処理を有効にする
                Core.Data.Object gimmickSummoningTemp = Core.Utility.Singleton<Core.Data.Manager>.Instance.GetObject("PreGimmickTemp");
                // If both temp objects exist, this second SetValue replaces the first, so PreData
                // names PreGimmickTemp.
                if (gimmickSummoningTemp != null)
                {
                    jsonComm.SetValue("PreData", "PreGimmickTemp");
                }

                // isWait is already true, so the next call goes straight to the waiting branch.
                param.communicator.Send(jsonComm.ConvertToJson());

            }

            return state;
        }

        public override void InstanceInjection(string name, object instance)
        {
            // フォーマット生値インジェクションの場合は
            // 引数ではなくリストに格納する
            if (formatValues == null)
            {
                formatValues = new List<IAccessor>();
            }
            formatValues.Add((IAccessor)instance);

        }

        public override void ArgumentsInjection(Arguments args)
        {
            if (args != null)
            {
                // outPath is also set here so that it has a value before the first formatting run.
                Core.Data.Value.Object outArg = args.GetValue("Out");
                if (outArg != null)
                {
                    _outPath = outArg.ValueToString();
                    outPath = _outPath;
                }

                Core.Data.Value.Object hostArg = args.GetValue("Host");
                if (hostArg != null)
                {
                    this._host = hostArg.ValueToString();
                }

                Core.Data.Value.Object maxArg = args.GetValue("Max");
                if (maxArg != null)
                {
                    this._Max = maxArg.ValueToString();
                }

                Core.Data.Value.Object minArg = args.GetValue("Min");
                if (minArg != null)
                {
                    this._Min = minArg.ValueToString();
                }

                Core.Data.Value.Object mineAnimaArg = args.GetValue("MineAnima");
                if (mineAnimaArg != null)
                {
                    this.MineAnima = mineAnimaArg.ValueToBoolean();
                }

                Core.Data.Value.Object mineGimmickArg = args.GetValue("MineGimmick");
                if (mineGimmickArg != null)
                {
                    this.MineGimmick = mineGimmickArg.ValueToBoolean();
                }

                Core.Data.Value.Object opAnimaArg = args.GetValue("OpAnima");
                if (opAnimaArg != null)
                {
                    this.OpAnima = opAnimaArg.ValueToBoolean();
                }

                Core.Data.Value.Object opGimmickArg = args.GetValue("OpGimmick");
                if (opGimmickArg != null)
                {
                    this.OpGimmick = opGimmickArg.ValueToBoolean();
                }

                Core.Data.Value.Object mineHandsArg = args.GetValue("MineHands");
                if (mineHandsArg != null)
                {
                    this.MineHands = mineHandsArg.ValueToBoolean();
                }

                Core.Data.Value.Object opHandsArg = args.GetValue("OpHands");
                if (opHandsArg != null)
                {
                    this.OpHands = opHandsArg.ValueToBoolean();
                }

                // The Cards argument is stored as the raw candidate path template, not as a list
                // of cards.
                Core.Data.Value.Object cards = args.GetValue("Cards");
                if (cards != null)
                {
                    this._path = cards.ValueToString();
                }
            }
        }
    }
}
