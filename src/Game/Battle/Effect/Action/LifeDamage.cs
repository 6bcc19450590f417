/*
 * Subtracts damage from a player's Life value and, after the client acknowledges, checks whether
 * either side's life has reached zero. Apply formats the player path and damage value, lowers Life
 * without going below 0, and sends a "Damage" state message. It then returns Break with the wait
 * flag set. When a "Continue" command arrives, a zero Life for the "Mine" controller routes to
 * "BeatLose" and a zero for "Op" routes to "BeatWin". Otherwise the action returns Running.
 */
using System.Collections.Generic;
using System.Linq;
using Core.Command.Communication;
using Core.Data;
using Core.Data.Value;
using Core.Data.Value.Accessor;
using Core.DependencyInjection;
using Core.Process;
using Core.Utility;
using Revolve.Utility.MonoBehaviour;
using Debug = UnityEngine.Debug;

namespace Game.Battle.Effect.Action
{
    /// <summary>
    /// ライフにダメージを与える.
    /// </summary>
    public class LifeDamage : Behavior
    {
        //動的パラメータ格納用
        private List<IAccessor> formatValues;

        /// <summary>
        /// Player path and damage amount as injected; they may hold placeholders filled from the
        /// accessors.
        /// </summary>
        private string _player;
        private string _value;

        /// <summary>
        /// Set by Apply after the damage message is sent, and cleared when Continue arrives.
        /// </summary>
        private bool Wait;

        protected override internal ProcessResult Processing(ProcessingParam param)
        {
            var result = ProcessResult.Running;

            //Continueを受信するまで待つ
            if (this.Wait)
            {
                if (param.communicator.HasCommand)
                {
                    var command = param.communicator.GetCommand();
                    var obj = new JSONCommunicateObject();
                    obj.ConvertFromJson(command);
                    //継続受信
                    if (obj.name == "Continue")
                    {
                        this.Wait = false;
                        // The own side is checked first, so when both lives are 0 the result is
                        // BeatLose.
                        if (Core.Utility.Singleton<Manager>.Instance.GetValue(SingletonMonoBehaviour<GameEngine>.Instance.GetControllerType("Mine") + "/Life").ValueToInteger() == 0)
                        {
                            SingletonMonoBehaviour<GameEngine>.Instance.ButtleEndType = GameEngine.ButtleEndTypeEnum.LifeBeat;
                            // nextProcess, args and Finish together hand control to the named
                            // process, with a "Caption" argument whose Text marks which side lost
                            // its life.
                            param.nextProcess = "BeatLose";
                            param.args = new ArgumentsContainer();
                            var args = new Arguments();
                            args.Add("Text", "string", "自分");
                            param.args.Set("Caption", args);
                            return ProcessResult.Finish;
                        }
                        else if (Core.Utility.Singleton<Manager>.Instance.GetValue(SingletonMonoBehaviour<GameEngine>.Instance.GetControllerType("Op") + "/Life").ValueToInteger() == 0)
                        {
                            SingletonMonoBehaviour<GameEngine>.Instance.ButtleEndType = GameEngine.ButtleEndTypeEnum.LifeBeat;
                            param.nextProcess = "BeatWin";
                            param.args = new ArgumentsContainer();
                            var args = new Arguments();
                            args.Add("Text", "string", "相手");
                            param.args.Set("Caption", args);
                            return ProcessResult.Finish;
                        }

                        // Neither life is 0, so the effect finishes normally.
                        result = ProcessResult.Running;
                    }
                }
            }
            else
            {
                result = this.Apply(param);
            }

            return result;
        }

        private ProcessResult Apply(ProcessingParam param)
        {
            string player = this._player;
            string value = this._value;

            // Formatting is redone on every Apply call; no formatted copy is kept.
            if (this.formatValues != null)
            {
                player = string.Format(this._player, this.formatValues.ToArray());
                value = string.Format(this._value, this.formatValues.ToArray());
            }

            // The formatted value is parsed into an Integer, and Life minus it is written back.
            var damage = new Integer(value);

            var manager = Core.Utility.Singleton<Manager>.Instance;
            var obj = manager.GetObject(player);
            var life = obj.GetValue("Life");
            var prevLife = life.ValueToInteger();
            life.Overwrite(life - damage);
            // Clamp example: Life 3 and damage 5 give -2, which is stored as 0; the message
            // reports PrevValue "3", DamageValue "5" and IsDead "True".
            if (life.ValueToInteger() < 0)
            {
                life.Overwrite(new Integer(0));
            }

            var message = new JSONCommunicateObject();
            message.SetName("State");
            message.SetValue("Name", "Damage");
            message.SetValue("DamagePlayer", player);
            message.SetValue("PrevValue", prevLife.ToString());
            message.SetValue("DamageValue", damage.ValueToString());
            // Invincible and IsDirect are always sent as "False" from here.
            message.SetValue("Invincible", false.ToString());
            message.SetValue("IsDead", (life.ValueToInteger() <= 0).ToString());
            message.SetValue("IsDirect", false.ToString());
            param.communicator.Send(message.ConvertToJson());

            this.Wait = true;

            return ProcessResult.Break;
        }

        /// <summary>
        /// インスタンスをインジェクトします.
        /// </summary>
        /// <param name="name">名称.</param>
        /// <param name="instance">注入するインスタンス.</param>
        public override void InstanceInjection(string name, object instance)
        {
            // Every instance is taken as an IAccessor in injection order, which sets its
            // placeholder index.
            if (this.formatValues == null)
            {
                this.formatValues = new List<IAccessor>();
            }
            this.formatValues.Add((IAccessor)instance);
        }

        /// <summary>
        /// 引数を注入する.
        /// </summary>
        /// <param name="args">引数</param>
        public override void ArgumentsInjection(Arguments args)
        {
            // Only keys present in args replace the templates.
            if (args != null)
            {
                var tmp = args.GetValue("Player");
                if (tmp != null)
                {
                    this._player = tmp.ValueToString();
                }

                tmp = args.GetValue("Value");
                if (tmp != null)
                {
                    this._value = tmp.ValueToString();
                }
            }
        }
    }
}
