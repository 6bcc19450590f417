/*
 * Runs as a process step that sends a "State" share request over the communicator, then waits for
 * a "Select" reply and copies the chosen cards from "Game/Card" into a data object at a configured
 * path. The "Out", "Data" and "Host" strings come in through ArgumentsInjection. Any accessors
 * from InstanceInjection serve as string.Format arguments for all three on the first Processing
 * call. The isWait flag carries the phase between calls. Processing returns Break while the
 * request is pending and Running once a Select reply has been handled.
 */
using System.Collections.Generic;
using Core.Data;
using Core.Data.Value;
using Core.Data.Value.Accessor;
using Core.Command.Communication;
using Core.DependencyInjection;
using Assets.Revolve.Scripts.Utility.Collections;
using Core.Utility;

namespace Game.Battle.Effect.Action
{
    //卡组显示：构建卡组，发送共享状态，等待选择
    class ShareSelectCards : Core.Process.Behavior
    {
        //参数常量化标志
        private bool init = false;

        //需要格式化的参数列表
        private List<IAccessor> formatValues = null;

        //卡组输出地
        private string outPath = null;

        //状态共享数据
        private string Data = null;

        //卡组选择宿主名
        private string host = null;

        //格式化后的卡组输出地
        private string _outPath;

        //格式化后的状态共享数据
        private string _data;

        //格式化后的选择宿主名
        private string _host;

        //等待指令标志
        private bool isWait = false;

        public ShareSelectCards()
        {
        }
        protected internal override ProcessResult Processing(Core.Process.ProcessingParam param)
        {
            ProcessResult res = ProcessResult.Running;

            // Formatting runs once per instance, so the accessors are read only on the first call.
            // Without injected accessors the raw arguments are used as they are.
            if(!init)
            {
                if(formatValues!=null)
                {
                    // The accessors go in as the format argument array in the order they were
                    // injected, so {0} takes the first injected accessor and {1} the second.
                    IAccessor[] fvs = formatValues.ToArray();
                    _outPath = string.Format(outPath, fvs);
                    _host = string.Format(host, fvs);
                    _data = string.Format(Data, fvs);
                }
                else
                {
                    _outPath = outPath;
                    _host = host;
                    _data = Data;
                }
                init = true;
            }
            // Two phases. The first call sends the share request and returns Break. Later calls
            // poll for the reply and stay in Break while no command is queued.
            if(isWait)
            {
                res = ProcessResult.Break;
                if(param.communicator.HasCommand)
                {
                    string res_str = param.communicator.GetCommand();
                    JSONCommunicateObject res_com = new JSONCommunicateObject();
                    res_com.ConvertFromJson(res_str);
                    // A reply with any other name is still taken off the queue. It is dropped, and
                    // the step stays in Break, polling for the next command.
                    if(res_com.name=="Select")
                    {
                        List<string> selectCards = new List<string>();
                        // "Cards" holds a comma-separated id list. For example, "a,b" gives two
                        // ids. Parts are not trimmed, so "a, b" yields the id " b".
                        string[] temp = res_com.GetValue("Cards").Split(',');
                        for (int i = 0; i < temp.Length; i++)
                        {
                            selectCards.Add(temp[i]);
                        }

                        // The selection target is created empty when nothing exists at the
                        // formatted path, so the chosen cards always have an object to land in.
                        Core.Data.Object cardDeck = Singleton<Core.Data.Manager>.Instance.GetObject(_outPath);
                        if(cardDeck==null)
                        {
                            cardDeck = new Core.Data.Object();
                            Singleton<Core.Data.Manager>.Instance.Set(_outPath, cardDeck);
                        }
                        // Clearing the flag means a later call on this instance starts over and
                        // sends a fresh share request.
                        isWait = false;
                        Core.Data.Object localCards = Singleton<Core.Data.Manager>.Instance.GetObject("Game/Card");
                        foreach (string item in selectCards)
                        {
                            // Ids that have no entry under "Game/Card" are skipped silently.
                            Core.Data.Object obj = localCards.GetObject(item);
                            if(obj!=null)
                            cardDeck.AddObject(item, obj);
                        }
                        res = ProcessResult.Running;
                    }
                    else
                    {
                        res = ProcessResult.Break;
                    }
                }
            }
            else
            {
                // This is the first phase. The flag is set before sending, so the next call only
                // polls for the reply.
                res = ProcessResult.Break;
                isWait = true;
                JSONCommunicateObject command = new JSONCommunicateObject();
                command.SetName("State");
                command.SetValue("Name", "Target");
                command.SetValue("Host", _host);
                command.SetValue("Type", "Share");
                command.SetValue("Data", _data);
                param.communicator.Send(command.ConvertToJson());
            }
            return res;
        }
        /// <summary>
        /// Every injected instance is appended whatever its name. Injection order alone decides
        /// which format placeholder each accessor fills.
        /// </summary>
        public override void InstanceInjection(string name, object instance)
        {
            if (formatValues==null)
            {
                formatValues = new List<IAccessor>();
            }
            formatValues.Add((IAccessor)instance);
        }
        /// <summary>
        /// A key missing from the arguments leaves its field null.
        /// </summary>
        public override void ArgumentsInjection(Arguments args)
        {
            if (args != null)
            {
                Core.Data.Value.Object val = args.GetValue("Out");
                if (val != null)
                {
                    outPath = val.ValueToString();
                }
                val = args.GetValue("Data");
                if (val != null)
                {
                    Data = val.ValueToString();
                }
                val = args.GetValue("Host");
                if (val != null)
                {
                    host = val.ValueToString();
                }
            }
        }
    }
}
