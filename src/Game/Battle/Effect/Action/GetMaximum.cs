/*
 * Narrows the list built by GetList to the entries whose FindKey value is largest. After
 * base.Processing fills the output object, its keys are walked in order. Every entry tied with the
 * current maximum is kept, and the set starts afresh when a larger value appears. The output then
 * holds either all tied entries or, with Random set, one of them picked at random.
 */
using System.Collections.Generic;
using Core.Data;
using Core.Data.Value.Accessor;
using Core.DependencyInjection;
using Core.Process;
using Core.Utility;
using Assets.Revolve.Scripts.Utility.Collections;
using Debug = UnityEngine.Debug;

namespace Game.Battle.Effect.Action
{
    /// <summary>
    /// 最大値を取得するやつ.
    /// </summary>
    public class GetMaximum : GetList
    {
        private string FindKey;
        private bool GetRandom;

        protected override internal ProcessResult Processing(ProcessingParam param)
        {
            base.Processing(param);
            Object outData = Singleton<Manager>.Instance.GetObject(this.outPath);
            Object maxData = new Object();
            List<string> keys = new List<string>(outData.GetObjectKeys());
            Core.Data.Value.Object findParam = null;

            // The first key seeds the maximum; later values are compared with the value type's ==
            // and < operators. Example: values 3, 5, 5, 2 keep the two entries with 5.
            keys.ForEach((key) =>
            {
                if (findParam == null)
                {
                    Object obj = outData.GetObject(key);
                    maxData.AddObject(key, obj);
                    findParam = obj.GetValue(this.FindKey);
                }
                else
                {
                    var obj = outData.GetObject(key);
                    if (findParam == obj.GetValue(this.FindKey))
                    {
                        maxData.AddObject(key, obj);
                    }
                    else if(findParam < obj.GetValue(this.FindKey))
                    {
                        maxData = new Object();
                        maxData.AddObject(key, obj);
                        findParam = obj.GetValue(this.FindKey);
                    }
                }
            });

            if (this.GetRandom && maxData.ObjectCount > 0)
            {
                // Random picks one key of the tie set; the output is cleared and receives only
                // that entry.
                var key = maxData.GetObjectKeys().Random();
                var obj = maxData.GetObject(key);
                outData.Clear();
                outData.AddObject(key,obj);
            }
            else
            {
                // Without Random, or when the list is empty, the tie set is passed to
                // outData.Clone.
                outData.Clone(maxData);
            }

            return ProcessResult.Running;
        }

        public override void ArgumentsInjection(Arguments args)
        {
            if (args != null)
            {
                // 引数から値を取り出す
                var tmp = args.GetValue("Key");
                if (tmp != null)
                {
                    this.FindKey = tmp.ValueToString();
                }

                tmp = args.GetValue("Random");
                if (tmp != null)
                {
                    this.GetRandom = tmp.ValueToBoolean();
                }

            }

            // The base reads Out, Path, Reverse and Limit from the same arguments.
            base.ArgumentsInjection(args);
        }
    }
}
