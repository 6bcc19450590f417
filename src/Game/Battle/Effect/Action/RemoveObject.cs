/*
 * Deletes the entry at the Path argument from the shared data and always returns Running. A null
 * or empty path skips the removal. No format placeholders are supported.
 */
using System;
using Core.Process;
using Core.DependencyInjection;

namespace Game.Battle.Effect.Action
{
    public class RemoveObject : Behavior
    {
        string path;

        public RemoveObject()
        {
        }

        protected internal override Behavior.ProcessResult Processing(ProcessingParam param)
        {
            if (!string.IsNullOrEmpty(path))
            {
                Core.Utility.Singleton<Core.Data.Manager>.Instance.RemoveObject(path);
            }

            return ProcessResult.Running;
        }


        public override void ArgumentsInjection(Arguments args)
        {
            if (args != null)
            {
                Core.Data.Value.Object pathArg = args.GetValue("Path");
                if (pathArg != null)
                {
                    path = pathArg.ValueToString();
                }
            }
        }
    }
}
