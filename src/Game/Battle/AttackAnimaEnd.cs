/*
 * Ends a battle. It first clears the battle data through AttackEndProc.End and may redirect the
 * next process and its arguments. It then sends a "State"/"BattleEnd" message and returns Break.
 * Later calls keep returning Break until a "Continue" command arrives, and then return Running so
 * the process moves on. The redirect target and its arguments come from ArgumentsInjection.
 */
using Core.Command.Communication;
using Core.Data;
using Core.Data.Value;
using Core.DependencyInjection;
using Core.Process;

namespace Game.Battle
{
    /// <summary>
    /// 戦闘終了
    /// </summary>
    public class AttackAnimaEnd : Behavior
    {
        private string nextProcess;
        private Arguments nextArgs;
        private string nextArgsName;

        /// <summary>
        /// Reset to false in Setup. Once true, the next calls only wait for Continue and do not
        /// repeat the end work.
        /// </summary>
        private bool Wait;

        protected internal override void Setup()
        {
            base.Setup();

            Wait = false;
        }

        protected internal override ProcessResult Processing(ProcessingParam param)
        {
            if (Wait)
            {
                if (param.communicator.HasCommand)
                {
                    var command = param.communicator.GetCommand();
                    var comObj = new JSONCommunicateObject();
                    comObj.ConvertFromJson(command);
                    if (comObj.name == "Continue")
                    {
                        Wait = false;
                        return ProcessResult.Running;
                    }
                }
                // A missing command, or a command other than Continue, keeps the step paused. Any
                // such command read here is dropped.
                return ProcessResult.Break;
            }

            AttackEndProc.End();

            // The injected Next target replaces nextProcess only when a next process is already
            // set, such as BeatWin from the break step, and a Next was injected. If none is set,
            // the process continues normally.
            if (!string.IsNullOrEmpty(param.nextProcess) && !string.IsNullOrEmpty(nextProcess))
            {
                param.nextProcess = nextProcess;
                if (nextArgs != null)
                {
                    // Any arguments already on param are replaced by a single set stored under
                    // nextArgsName.
                    param.args = new ArgumentsContainer();
                    param.args.Set(nextArgsName, nextArgs);
                }
            }

            Wait = true;

            var comObj2 = new JSONCommunicateObject();
            comObj2.SetName("State");
            comObj2.SetValue("Name", "BattleEnd");
            param.communicator.Send(comObj2.ConvertToJson());

            return ProcessResult.Break;
        }

        public override void ArgumentsInjection(Arguments args)
        {
            if (args != null)
            {
                Core.Data.Value.Object next = args.GetValue("Next");
                if (next != null)
                {
                    nextProcess = next.ValueToString();
                }
                // NextArgs holds a JSON message. Its name becomes the argument-set name, and each
                // of its keys is copied in as a string argument.
                next = args.GetValue("NextArgs");
                if (next != null)
                {
                    JSONCommunicateObject comObj = new JSONCommunicateObject();
                    comObj.ConvertFromJson(next.ValueToString());
                    nextArgsName = comObj.name;
                    nextArgs = new Arguments();
                    foreach (var key in comObj.keys)
                    {
                        nextArgs.Add(key, "string", comObj.GetValue(key));
                    }
                }
            }
        }
    }
}
