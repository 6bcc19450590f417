/*
 * Writes the configured state string into "Game/ManageGameStatus" and can hand control to a named
 * next process, with optional arguments.
 */
using UnityEngine;
using Core.DependencyInjection;
using Core.Process;
using Core.Command.Communication;

namespace Game.Battle
{
    public class SetEngineState : Core.Process.Behavior
    {
        private string nextProcess;
        private Arguments nextArgs;
        private string nextArgsName;

        private string state;

        /// <summary>
        /// Set once the hand-off has happened and never cleared in this class, so every later pass
        /// skips the write and just returns Running.
        /// </summary>
        private bool Wait = false;

        protected internal override ProcessResult Processing(ProcessingParam param)
        {
            if (!Wait)
            {
                // 変更を監視しているやつがいるのできちんと通知されるように更新する
                Core.Utility.Singleton<Core.Data.Manager>.Instance.GetValue("Game/ManageGameStatus").Overwrite(new Core.Data.Value.String(state));
                // With no next process, the status is written again on every pass and the step
                // keeps returning Running.
                if (!string.IsNullOrEmpty(nextProcess))
                {
                    param.nextProcess = nextProcess;
                    if (nextArgs != null)
                    {
                        // A fresh container holds only this one argument set and replaces whatever
                        // param.args held before.
                        param.args = new ArgumentsContainer();
                        param.args.Set(nextArgsName, nextArgs);
                    }
                    Wait = true;
                    return ProcessResult.Break;
                }
            }
            return ProcessResult.Running;
        }

        public override void ArgumentsInjection(Arguments args)
        {
            if (args != null)
            {
                var state = args.GetValue("State");
                if (state != null)
                {
                    this.state = state.ValueToString();
                }
                var next = args.GetValue("Next");
                if (next != null)
                {
                    nextProcess = next.ValueToString();
                }
                var nextArgs = args.GetValue("NextArgs");
                if (nextArgs != null)
                {
                    JSONCommunicateObject jParam = new JSONCommunicateObject();
                    // NextArgs holds JSON: its name becomes the argument-set name and each key is
                    // copied in as a "string" argument, so name "Turn" with key "Count" gives a
                    // "Turn" set holding Count.
                    jParam.ConvertFromJson(nextArgs.ValueToString());
                    nextArgsName = jParam.name;
                    this.nextArgs = new Arguments();
                    foreach (var key in jParam.keys)
                    {
                        this.nextArgs.Add(key, "string", jParam.GetValue(key));
                    }
                }
            }
        }
    }
}
