/*
 * Places the data object found at one path of the shared data Manager under another path,
 * replacing whatever was there. From and To come from arguments and may contain format
 * placeholders filled from injected accessors.
 */
using System;
using Core.DependencyInjection;
using Core.Process;
using Core.Data.Value.Accessor;
using System.Collections.Generic;
using Core.Data;

namespace Game.Battle.Effect.Action
{
    public class SetReference : Behavior
    {
        private List<IAccessor> formatValues;
        private string from;
        private string to;

        public SetReference()
        {
        }

        protected internal override Behavior.ProcessResult Processing(ProcessingParam param)
        {
            // フォーマット生値が存在する場合は展開する
            if (formatValues != null)
            {
                // The formatted paths overwrite the argument fields. A later run therefore formats
                // the already expanded strings.
                from = string.Format(this.from, formatValues.ToArray());
                to = string.Format(this.to, formatValues.ToArray());
            }

            Manager manager = Core.Utility.Singleton<Manager>.Instance;

            // 参照元のオブジェクトを取得する
            Core.Data.Object fromObj = manager.GetObject(from);

            // 参照先を差し替える
            manager.RemoveObject(to);
            // Removing first lets the insert replace an existing entry at To. After that, To
            // resolves to the object that was retrieved from From.
            manager.InsertObject(to, fromObj);

            return ProcessResult.Running;
        }

        public override void InstanceInjection(string name, object instance)
        {
            // フォーマット生値インジェクションの場合は
            // 引数ではなくリストに格納する
            if (formatValues == null)
            {
                formatValues = new List<IAccessor>();
            }
            formatValues.Add((IAccessor)instance);

        }

        public override void ArgumentsInjection(Arguments args)
        {
            if (args != null)
            {
                Core.Data.Value.Object fromArg = args.GetValue("From");
                if (fromArg != null)
                {
                    this.from = fromArg.ValueToString();
                }

                Core.Data.Value.Object toArg = args.GetValue("To");
                if (toArg != null)
                {
                    this.to = toArg.ValueToString();
                }
            }
        }
    }
}
