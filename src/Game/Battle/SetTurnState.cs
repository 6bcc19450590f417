/*
 * Writes the configured player string into "Game/TurnPlayer" and can then hand control to a named
 * next process with optional arguments.
 */
using UnityEngine;
using Core.DependencyInjection;
using Core.Process;
using Core.Command.Communication;

namespace Game.Battle
{
    public class SetTurnState : Core.Process.Behavior
    {
        private string nextProcess;
        private Arguments nextArgs;
        private string nextArgsName;

        private string Player;

        /// <summary>
        /// Becomes true once control has been handed on and is never reset in this class, so later
        /// passes only return Running.
        /// </summary>
        private bool Wait = false;

        protected internal override ProcessResult Processing(ProcessingParam param)
        {
            if (!Wait)
            {
                // 変更を監視しているやつがいるのできちんと通知されるように更新する
                Core.Utility.Singleton<Core.Data.Manager>.Instance.GetValue("Game/TurnPlayer").Overwrite(new Core.Data.Value.String(Player));
                // When Next was not given, the turn player is written on every pass and Running is
                // returned each time.
                if (!string.IsNullOrEmpty(nextProcess))
                {
                    param.nextProcess = nextProcess;
                    if (nextArgs != null)
                    {
                        // Replaces param.args with a new container that holds only this single
                        // argument set.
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
                var state = args.GetValue("Player");
                if (state != null)
                {
                    Player = state.ValueToString();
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
                    // The JSON's name becomes the set's name and each listed key becomes a
                    // "string" argument, so name "Turn" with key "Index" produces a "Turn" set
                    // holding Index.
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
