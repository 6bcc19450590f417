/*
 * Narrows the list built by GetList to the entries whose FindKey value is smallest. After
 * base.Processing fills the output object, its keys are walked in order. Every entry tied with the
 * current minimum is kept, and the set starts afresh when a smaller value appears. With Random set
 * the output ends up with one of the tied entries, otherwise with all of them.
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
    /// 最小値を取得するやつ.
    /// </summary>
    public class GetMinimum : GetList
    {
        private string FindKey;
        private bool GetRandom;

        protected override internal ProcessResult Processing(ProcessingParam param)
        {
            base.Processing(param);
            Object outData = Singleton<Manager>.Instance.GetObject(this.outPath);
            Object minData = new Object();
            List<string> keys = new List<string>(outData.GetObjectKeys());
            Core.Data.Value.Object findParam = null;

            // The first key seeds the minimum; later values are compared with the value type's ==
            // and > operators. Example: values 4, 2, 7, 2 keep the two entries with 2.
            keys.ForEach((key) =>
            {
                if (findParam == null)
                {
                    Object obj = outData.GetObject(key);
                    minData.AddObject(key, obj);
                    findParam = obj.GetValue(this.FindKey);
                }
                else
                {
                    var obj = outData.GetObject(key);
                    if (findParam == obj.GetValue(this.FindKey))
                    {
                        minData.AddObject(key, obj);
                    }
                    else if (findParam > obj.GetValue(this.FindKey))
                    {
                        minData = new Object();
                        minData.AddObject(key, obj);
                        findParam = obj.GetValue(this.FindKey);
                    }
                }
            });

            if (this.GetRandom && minData.ObjectCount > 0)
            {
                // One key of the tie set is picked at random; the output is cleared and receives
                // only that entry.
                var key = minData.GetObjectKeys().Random();
                var obj = minData.GetObject(key);
                outData.Clear();
                outData.AddObject(key, obj);
            }
            else
            {
                // Without Random, or when the list is empty, the tie set is passed to
                // outData.Clone.
                outData.Clone(minData);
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
