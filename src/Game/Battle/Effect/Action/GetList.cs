/*
 * Copies the child entries of the object at one Manager path into an output object at another
 * path. The copy can be reversed, cut to a limit and passed through filters. The paths and limit
 * are formatted on the first call. Every call then fetches both objects, creating the output if
 * missing, and adds each surviving entry by its key. GetMaximum and GetMinimum call this first and
 * then narrow the output.
 */
using System.Collections.Generic;
using Core.Data;
using Core.Data.Value.Accessor;
using Core.DependencyInjection;
using Core.Process;
using Core.Utility;
using Debug = UnityEngine.Debug;

namespace Game.Battle.Effect.Action
{
    /// <summary>
    /// オブジェクトのListを取得する.
    /// </summary>
    public class GetList : Behavior
    {
        private List<IAccessor> formatValues;

        /// <summary>
        /// Every filter must accept an entry for it to be copied; null means no filtering.
        /// </summary>
        protected List<Filter> Filters;

        /// <summary>
        /// Read by subclasses to find the list this class filled.
        /// </summary>
        protected string outPath { get; private set; }

        private bool init;
        private string path;
        private bool reverse;
        private int limit;

        /// <summary>
        /// Default of "0" means no limit. It is formatted with the injected accessors when there
        /// are any.
        /// </summary>
        private string _limit = "0";

        protected override internal ProcessResult Processing(ProcessingParam param)
        {
            if (!this.init)
            {
                if (formatValues != null)
                {
                    // formatValues is also created when only Filter instances are injected; an
                    // empty array leaves placeholder-free templates unchanged.
                    this.outPath = string.Format(this.outPath, this.formatValues.ToArray());
                    this.path = string.Format(this.path, this.formatValues.ToArray());
                    this.limit = int.Parse(string.Format(this._limit, this.formatValues.ToArray())) ;
                }
                else
                {
                    // int.Parse throws on non-numeric text.
                    this.limit = int.Parse(this._limit);
                }
                this.init = true;
            }

            Object targetObj = Singleton<Manager>.Instance.GetObject(this.path);
            Object outObj = Singleton<Manager>.Instance.GetObject(this.outPath);

            //ListのOutがnullであった場合（ほぼ使い捨てコンテナなのでそれっぽく書き変える）
            if (outObj == null)
            {
                // A missing output object is created and registered with Set. An existing one is
                // not cleared, so entries are added to whatever it already holds.
                outObj = new Object();
                Singleton<Manager>.Instance.Set(this.outPath, outObj);
            }

            var targetKeys = new List<string>(targetObj.GetObjectKeys());

            if (this.reverse)
            {
                targetKeys.Reverse();
            }

            if (this.limit > 0)
            {
                // The limit applies after reversing. Example: keys [a, b, c, d] with Reverse and
                // Limit 2 give [d, c]; a limit of 0 or less keeps every key.
                targetKeys = targetKeys.GetRange(0, System.Math.Min(this.limit, targetKeys.Count));
            }

            foreach (var key in targetKeys)
            {
                var addObj = targetObj.GetObject(key);
                if (this.Filters != null)
                {
                    bool isMatch = true;
                    // All filters run even after one fails, since the results are combined with
                    // &=.
                    this.Filters.ForEach(filter => { isMatch &= filter.check(addObj); });
                    if (!isMatch)
                    {
                        continue;
                    }
                }
                outObj.AddObject(key, addObj);
            }

            return ProcessResult.Running;
        }

        public override void InstanceInjection(string name, object instance)
        {
            if (this.formatValues == null)
            {
                this.formatValues = new List<IAccessor>();
            }

            // "Filter" instances go to Filters, and any other name is cast to IAccessor.
            switch (name)
            {
                case "Filter":
                    if (this.Filters == null)
                    {
                        this.Filters = new List<Filter>();
                    }
                    this.Filters.Add((Filter)instance);
                    break;
                default:
                    this.formatValues.Add((IAccessor)instance);
                    break;
            }

            // Base injection is still called after the instance is stored here.
            base.InstanceInjection(name,instance);
        }

        public override void ArgumentsInjection(Arguments args)
        {
            if (args != null)
            {
                var tmp = args.GetValue("Out");
                if (tmp != null)
                {
                    this.outPath = tmp.ValueToString();
                }

                tmp = args.GetValue("Path");
                if (tmp != null)
                {
                    this.path = tmp.ValueToString();
                }

                tmp = args.GetValue("Reverse");
                if (tmp != null)
                {
                    this.reverse = tmp.ValueToBoolean();
                }

                tmp = args.GetValue("Limit");
                if (tmp != null)
                {
                    this._limit = tmp.ValueToString();
                }
            }
        }
    }
}
