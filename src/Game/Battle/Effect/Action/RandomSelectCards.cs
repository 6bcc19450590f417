/*
 * Asks the peer on the communicator to pick cards at random and stores the chosen cards under an
 * output path. The first call sends a Target state message of type Random with the host, the count
 * bounds and the data path, then returns Break. Later calls wait for a Select reply whose Cards
 * value is a comma-separated list of keys. Each key found under Game/Card is added to the output
 * object, which is created if it is missing. Argument templates are expanded with injected
 * accessors once per instance, on the first call.
 */
using System;
using Core.Process;
using Core.Data;
using Core.Data.Value;
using Core.Command.Communication;
using System.Collections.Generic;
using Core.Data.Value.Accessor;
using Core.DependencyInjection;

namespace Game.Battle.Effect.Action
{
    public class RandomSelectCards : Behavior
    {
        /// <summary>
        /// Set on the first Processing call and never cleared in this class, so formatting happens
        /// only once per instance.
        /// </summary>
        private bool init = false;
        private List<IAccessor> formatValues;

        // 画面設定項目
        private string Max = "1";
        /// <summary>
        /// Max and Min default to "1" when no argument overrides them. They are sent as strings
        /// without any numeric check.
        /// </summary>
        private string Min = "1";

        /// <summary>
        /// These fields hold the raw argument templates. The underscore fields below hold the
        /// formatted forms used in messages and lookups.
        /// </summary>
        private string outPath;
        private string Data;
        private string host;

        private string _outPath;
        private string _data;
        private string _host;
        private string _Max;
        private string _Min;

        /// <summary>
        /// True after the request is sent and until a Select reply is handled.
        /// </summary>
        private bool isWait = false;

        public RandomSelectCards()
        {
        }

        protected internal override Behavior.ProcessResult Processing(ProcessingParam param)
        {
            Behavior.ProcessResult state = ProcessResult.Running;

            if (init == false)
            {
                // Without injected format values, the configured values are used as they are.
                if (formatValues != null)
                {
                    IAccessor[] arg = formatValues.ToArray();
                    _outPath = string.Format(outPath, arg);
                    _host = string.Format(host, arg);
                    _Max = string.Format(Max, arg);
                    _Min = string.Format(Min, arg);
                    _data = string.Format(Data, arg);
                }
                else
                {
                    _outPath = outPath;
                    _host = host;
                    _Max = Max;
                    _Min = Min;
                    _data = Data;
                }

                init = true;
            }

            if (isWait == true)
            {
                // Break is returned while waiting, whether or not a command is present.
                state = ProcessResult.Break;
                if (param.communicator.HasCommand == true)
                {
                    // 対戦相手からコマンドを受信した
                    string command = param.communicator.GetCommand();

                    // JSONオブジェクトへ変換
                    JSONCommunicateObject jsonCommand = new JSONCommunicateObject();
                    jsonCommand.ConvertFromJson(command);

                    // Any other command name is treated as a cancel: Break is returned and isWait
                    // stays true, so the next call keeps waiting.
                    if (jsonCommand.name == "Select")
                    {
                        // 配列を作る
                        List<string> selectCards = new List<string>();
                        // Example: Cards "c1,c3" yields the keys c1 and c3.
                        string[] cards = jsonCommand.GetValue("Cards").Split(',');

                        for (int i = 0; i < cards.Length; i++)
                        {
                            selectCards.Add(cards[i]);
                        }

                        Core.Data.Object obj = Core.Utility.Singleton<Core.Data.Manager>.Instance.GetObject(_outPath);

                        // A missing output object is created and registered with Set, so the
                        // output path exists even when no key matches.
                        if (obj == null)
                        {
                            obj = new Core.Data.Object();
                            Core.Utility.Singleton<Core.Data.Manager>.Instance.Set(_outPath, obj);
                        }

                        isWait = false;

                        Core.Data.Object masterObj = Core.Utility.Singleton<Core.Data.Manager>.Instance.GetObject("Game/Card");

                        foreach (string key in selectCards)
                        {
                            // Keys that are absent from Game/Card are skipped. Found cards are
                            // added to whatever the object already holds, because nothing is
                            // cleared first.
                            Core.Data.Object targetObj = masterObj.GetObject(key);
                            if (targetObj != null)
                            {
                                obj.AddObject(key, targetObj);
                            }
                        }

                        // Running marks the step as done once the selection is stored.
                        state = ProcessResult.Running;
                    }
                    else
                    {
                        // キャンセル
                        state = ProcessResult.Break;
                    }
                }
            }
            else
            {
                state = ProcessResult.Break;
                isWait = true;

                // エフェクト用Ｊsonオブジェクトの作成
                JSONCommunicateObject jsonComm = new JSONCommunicateObject();
                jsonComm.SetName("State");
                jsonComm.SetValue("Name", "Target");
                jsonComm.SetValue("Host", _host);
                jsonComm.SetValue("Type", "Random");
                jsonComm.SetValue("Max", _Max);
                jsonComm.SetValue("Min", _Min);
                jsonComm.SetValue("Data", _data);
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
                Core.Data.Value.Object outArg = args.GetValue("Out");
                if (outArg != null)
                {
                    outPath = outArg.ValueToString();
                }

                Core.Data.Value.Object data = args.GetValue("Data");
                if (data != null)
                {
                    Data = data.ValueToString();
                }

                Core.Data.Value.Object hostArg = args.GetValue("Host");
                if (hostArg != null)
                {
                    this.host = hostArg.ValueToString();
                }

                Core.Data.Value.Object maxArg = args.GetValue("Max");
                if (maxArg != null)
                {
                    this.Max = maxArg.ValueToString();
                }

                Core.Data.Value.Object minArg = args.GetValue("Min");
                if (minArg != null)
                {
                    this.Min = minArg.ValueToString();
                }
            }
        }
    }
}
