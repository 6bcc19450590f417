/*
 * Heals a player's life in the shared data, sends the heal to the communicator, and then waits for
 * a Continue reply before checking whether either player's life is zero. The Wait flag splits
 * Processing into two phases. On the first call, Apply updates Life, sends a Heal state message
 * and returns Break. Later calls read incoming commands until Continue arrives. When a Life value
 * is zero, the call sets the battle end type and the next process and returns Finish. The player
 * path and heal amount come from the Player and Value arguments and may hold format placeholders
 * filled from injected accessors.
 */
using System;
using System.Collections.Generic;
using Core.Process;
using Core.DependencyInjection;
using Core.Data;
using Core.Data.Value.Accessor;
using Core.Command.Communication;

namespace Game.Battle.Effect.Action
{
    public class LifeHeal : Behavior
    {
        private List<IAccessor> formatValues;
        private string _player;
        private string _value;

        public LifeHeal()
        {
        }

        /// <summary>
        /// True from the moment the Heal message is sent until a Continue command is received.
        /// </summary>
        private bool Wait = false;

        protected internal override Behavior.ProcessResult Processing(ProcessingParam param)
        {
            Behavior.ProcessResult state = ProcessResult.Running;

            if(Wait)
            {
                if (param.communicator.HasCommand == true)
                {
                    // 対戦相手からコマンドを受信した
                    string command = param.communicator.GetCommand();

                    // JSONオブジェクトへ変換
                    JSONCommunicateObject jsonCommand = new JSONCommunicateObject();
                    jsonCommand.ConvertFromJson(command);

                    // Only a Continue command ends the wait. Any other command is read and
                    // dropped, and Wait stays true.
                    if(jsonCommand.name == "Continue")
                    {
                        Wait = false;

                        // The own side is checked first, so if both lives are zero the result is
                        // BeatLose. The value is read from the controller type path followed by
                        // /Life.
                        if (Core.Utility.Singleton<Manager>.Instance.GetValue(Revolve.Utility.MonoBehaviour.SingletonMonoBehaviour<GameEngine>.Instance.GetControllerType("Mine") + "/Life").ValueToInteger() == 0)
                        {
                            Revolve.Utility.MonoBehaviour.SingletonMonoBehaviour<GameEngine>.Instance.ButtleEndType = GameEngine.ButtleEndTypeEnum.LifeBeat;
                            param.nextProcess = "BeatLose";

                            // The Caption argument travels with param to the process named in
                            // nextProcess.
                            Arguments args = new Arguments();
                            args.Add("Text", "string", "自分");
                            param.args = new ArgumentsContainer();
                            param.args.Set("Caption", args);

                            return ProcessResult.Finish;
                        }

                        if (Core.Utility.Singleton<Manager>.Instance.GetValue(Revolve.Utility.MonoBehaviour.SingletonMonoBehaviour<GameEngine>.Instance.GetControllerType("Op") + "/Life").ValueToInteger() == 0)
                        {
                            Revolve.Utility.MonoBehaviour.SingletonMonoBehaviour<GameEngine>.Instance.ButtleEndType = GameEngine.ButtleEndTypeEnum.LifeBeat;
                            param.nextProcess = "BeatWin";

                            Arguments args = new Arguments();
                            args.Add("Text", "string", "相手");
                            param.args = new ArgumentsContainer();
                            param.args.Set("Caption", args);

                            return ProcessResult.Finish;
                        }

                        state = ProcessResult.Running;
                    }
                }
                else
                {
                    // コマンド受信なし
                }

            }
            else
            { 
                state = Apply(param);
            }


            return state;
        }

        private Behavior.ProcessResult Apply(ProcessingParam param)
        {
            string player = _player;
            string strValue = _value;

            // フォーマット生値が存在する場合は展開する
            if (formatValues != null)
            {
                player = string.Format(_player, formatValues.ToArray());
                strValue = string.Format(_value, formatValues.ToArray());
            }

            // The heal amount is parsed from the formatted string. A negative amount lowers life,
            // because only the upper bound is clamped below.
            Core.Data.Value.Integer calcValue = new Core.Data.Value.Integer(strValue);

            Manager manager = Core.Utility.Singleton<Manager>.Instance;
            Core.Data.Object model = manager.GetObject(player);
            Core.Data.Value.Object nowLifeValue = model.GetValue("Life");
            int maxLife = model.GetValue("MaxLife").ValueToInteger();

            // Life before the heal is captured for the PrevValue field of the message.
            int prevLife = nowLifeValue.ValueToInteger();
            // Example: Life 8, MaxLife 10 and Value 5 give 13, which the next check clamps to 10.
            // The message still reports HealValue 5 and PrevValue 8.
            nowLifeValue.Overwrite(nowLifeValue + calcValue);

            // 最大値を超える場合は最大値をセットする
            if (nowLifeValue.ValueToInteger() > maxLife)
            {
                nowLifeValue.Overwrite(new Core.Data.Value.Integer(maxLife));
            }

            // エフェクト用Ｊsonオブジェクトの作成
            JSONCommunicateObject jsonComm = new JSONCommunicateObject();
            jsonComm.SetName("State");
            jsonComm.SetValue("Name", "Heal");
            jsonComm.SetValue("HealPlayer", player);
            jsonComm.SetValue("HealValue", calcValue.ValueToString());
            jsonComm.SetValue("PrevValue", prevLife.ToString());
            param.communicator.Send(jsonComm.ConvertToJson());

            // Set after sending, so the next Processing call enters the waiting branch.
            Wait = true;

            return Behavior.ProcessResult.Break;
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
                Core.Data.Value.Object player = args.GetValue("Player");
                if (player != null)
                {
                    _player = player.ValueToString();
                }

                Core.Data.Value.Object value = args.GetValue("Value");
                if (value != null)
                {
                    _value = value.ValueToString();
                }
            }
        }
    }
}
