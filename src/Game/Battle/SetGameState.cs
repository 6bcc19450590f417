/*
 * Writes the configured state string into "Game/BattleGameStatus" and can then pass control to a
 * named next process with optional arguments.
 */
using UnityEngine;
using Core.DependencyInjection;
using Core.Process;
using Core.Command.Communication;

namespace Game.Battle
{
    public class SetGameState : Core.Process.Behavior
    {
        private string nextProcess;
        private Arguments nextArgs;
        private string nextArgsName;

        private string state;

        /// <summary>
        /// Turns true after the hand-off and is never cleared in this class, so the status write
        /// happens only up to that point.
        /// </summary>
        private bool Wait = false;

        protected internal override ProcessResult Processing(ProcessingParam param)
        {
            if (!Wait)
            {
                // 変更を監視しているやつがいるのできちんと通知されるように更新する
                Core.Utility.Singleton<Core.Data.Manager>.Instance.GetValue("Game/BattleGameStatus").Overwrite(new Core.Data.Value.String(state));
                // If no next process is configured, every pass rewrites the status and returns
                // Running.
                if (!string.IsNullOrEmpty(nextProcess))
                {
                    param.nextProcess = nextProcess;
                    if (nextArgs != null)
                    {
                        // The new container carries just the one named argument set, replacing any
                        // arguments already in param.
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
                    // The JSON's name labels the argument set, and every key it lists is added as
                    // a "string" argument; for example, name "Phase" with key "Step" yields a
                    // "Phase" set containing Step.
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
