/*
 * Asks the peer to choose a value at random and writes the returned value into an existing data
 * value at the output path. The first call sends a SelectValue state message with the data path
 * and host, then returns Break. Later calls wait for a Select reply and read its Value field. Out,
 * Data and Host come from arguments and are expanded once per instance with injected accessors.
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
    public class RandomSelectValue : Behavior
    {
        /// <summary>
        /// Guards the one-time formatting and is never cleared in this class, so later runs reuse
        /// the first expansion.
        /// </summary>
        private bool init = false;

        private List<IAccessor> formatValues;

        /// <summary>
        /// Raw argument templates. The underscore fields hold their formatted forms.
        /// </summary>
        private string outPath;
        private string Data;
        private string host;

        private string _outPath;
        private string _data;
        private string _host;
        /// <summary>
        /// True from sending the request until a Select reply is handled.
        /// </summary>
        private bool isWait = false;

        public RandomSelectValue()
        {
        }

        protected internal override Behavior.ProcessResult Processing(ProcessingParam param)
        {
            Behavior.ProcessResult state = ProcessResult.Running;

            if (init == false)
            {
                // Without injected format values, the argument values are used as they are.
                if (formatValues != null)
                {
                    IAccessor[] arg = formatValues.ToArray();
                    _outPath = string.Format(outPath, arg);
                    _data = string.Format(Data, arg);
                    _host = string.Format(host, arg);
                }
                else
                {
                    _outPath = outPath;
                    _data = Data;
                    _host = host;
                }

                init = true;
            }

            if (isWait == true)
            {
                state = ProcessResult.Break;
                if (param.communicator.HasCommand == true)
                {
                    // 対戦相手からコマンドを受信した
                    string command = param.communicator.GetCommand();

                    // JSONオブジェクトへ変換
                    JSONCommunicateObject jsonCommand = new JSONCommunicateObject();
                    jsonCommand.ConvertFromJson(command);

                    // Other command names leave isWait true, so the step keeps waiting for a
                    // Select.
                    if (jsonCommand.name == "Select")
                    {
                        string num = jsonCommand.GetValue("Value");

                        // Unlike the card selection, the output is not created here. It must
                        // already exist, and a missing value is only logged.
                        Core.Data.Value.Object obj = Core.Utility.Singleton<Core.Data.Manager>.Instance.GetValue(_outPath);

                        if (obj == null)
                        {
                            UnityEngine.Debug.Log("Unknown Object => path:" + _outPath);
                        }
                        else
                        {
                            // The reply is stored as a String value even when its text is a
                            // number.
                            obj.Overwrite(new Core.Data.Value.String(num));
                        }

                        // The wait ends even when the output path was missing, so the step
                        // finishes without writing.
                        isWait = false;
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
                jsonComm.SetValue("Name", "SelectValue");
                jsonComm.SetValue("Type", "Random");
                jsonComm.SetValue("Data", _data);
                jsonComm.SetValue("Host", _host);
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
            }
        }
    }
}
