/*
 * Takes the first child of a list object in the shared data and places it at an output path. Data
 * names the list and Out names the output; both come from ArgumentsInjection. No format
 * placeholders are supported.
 */
using System;
using Core.Process;
using Core.DependencyInjection;

namespace Game.Battle.Effect.Action
{
    public class PopList : Behavior
    {
        private Behavior action;
        private string Out;
        private string Data;
        private Core.Data.Object datas;
        private string[] objKeys;

        public PopList()
        {
        }

        protected internal override Behavior.ProcessResult Processing(ProcessingParam param)
        {
            Behavior.ProcessResult state = ProcessResult.Running;
            // The list and its keys are looked up again on every run, so these fields only hold
            // the latest call's values.
            datas = Core.Utility.Singleton<Core.Data.Manager>.Instance.GetObject(Data);
            objKeys = datas.GetObjectKeys();

            // An empty list leaves Out as it was.
            if (objKeys.Length > 0)
            {
                Core.Data.Object cloneObj;

                // The first key is used, so repeated runs take entries from the front. The entry
                // is obtained through PopObject rather than GetObject.
                cloneObj = datas.PopObject(objKeys[0]);

                Core.Utility.Singleton<Core.Data.Manager>.Instance.RemoveObject(Out);
                Core.Utility.Singleton<Core.Data.Manager>.Instance.InsertObject(Out, cloneObj);
            }

            return state;
        }

        public override void ArgumentsInjection(Arguments args)
        {
            if (args != null)
            {
                Core.Data.Value.Object outArg = args.GetValue("Out");
                if (outArg != null)
                {
                    Out = outArg.ValueToString();
                }

                Core.Data.Value.Object data = args.GetValue("Data");
                if (data != null)
                {
                    Data = data.ValueToString();
                }
            }
        }
    }
}
