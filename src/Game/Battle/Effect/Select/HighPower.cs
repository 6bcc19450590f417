/*
 * Finds the object with the highest Power value among the children of a list in the shared data
 * and stores it at an output path. Data names the list and Out the output, both from arguments.
 * Children without a Power value are ignored.
 */
using System;
using Core.Process;
using Core.DependencyInjection;

namespace Game.Battle.Effect.Select
{
    public class HighPower : Behavior
    {
        private Behavior action;
        private string Out;
        private string Data;
        private Core.Data.Object datas;
        private string[] objKeys;

        public HighPower()
        {
        }

        protected internal override Behavior.ProcessResult Processing(ProcessingParam param)
        {
            Behavior.ProcessResult state = ProcessResult.Running;
            datas = Core.Utility.Singleton<Core.Data.Manager>.Instance.GetObject(Data);
            objKeys = datas.GetObjectKeys();

            // 条件分類に当てはまったオブジェクブを保持する
            Core.Data.Object targetObject = null;
            // The initial zero is replaced by the first candidate's power, so a list whose powers
            // are all negative still yields its highest.
            int maxPower = 0;

            for (int i = 0; i < objKeys.Length; i++)
            {
                Core.Data.Object obj = datas.GetObject(objKeys[i]);

                // 必要なデータがあるか判定
                Core.Data.Value.Object powerObj = obj.GetValue("Power");

                if (powerObj == null)
                {
                    continue;
                }

                if (targetObject == null)
                {
                    targetObject = obj;
                    Core.Data.Value.Object tmpObj = targetObject.GetValue("Power");
                    maxPower = tmpObj.ValueToInteger();
                }
                else
                {
                    int power = powerObj.ValueToInteger();
                    // The comparison is strict, so ties keep the earlier child. Example: powers 3,
                    // 5, 5 select the second child.
                    if (power > maxPower)
                    {
                        maxPower = power;
                        targetObject = obj;
                    }
                }
            }

            // If no child has Power, targetObject is still null, and that null is passed to
            // InsertObject after Out is removed.
            Core.Utility.Singleton<Core.Data.Manager>.Instance.RemoveObject(Out);
            Core.Utility.Singleton<Core.Data.Manager>.Instance.InsertObject(Out, targetObject);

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
