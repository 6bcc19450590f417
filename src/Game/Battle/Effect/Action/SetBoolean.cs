/*
 * Writes a fixed boolean from the Value argument into the existing data value at the Path argument
 * in the shared data Manager. Path may contain format placeholders that are filled from injected
 * accessors.
 */
using System;
using Core.DependencyInjection;
using Core.Process;
using Core.Data.Value.Accessor;
using System.Collections.Generic;
using Core.Data;

namespace Game.Battle.Effect.Action
{
    public class SetBoolean : Behavior
    {
        private List<IAccessor> formatValues;
        private string Path;
        /// <summary>
        /// Stays false when no Value argument is given.
        /// </summary>
        private bool setValue;

        public SetBoolean()
        {
        }

        protected internal override Behavior.ProcessResult Processing(ProcessingParam param)
        {
            // フォーマット生値が存在する場合は展開する
            if (formatValues != null)
            {
                // The result replaces Path itself. A later run therefore formats the already
                // expanded string, not the original template.
                Path = string.Format(Path, formatValues.ToArray());
            }

            Manager manager = Core.Utility.Singleton<Manager>.Instance;

            // The value must already exist at the path. It is overwritten in place rather than
            // replaced in the Manager.
            Core.Data.Value.Object firstObj = manager.GetValue(Path);
            firstObj.Overwrite(new Core.Data.Value.Boolean(setValue));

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
                Core.Data.Value.Object path = args.GetValue("Path");
                if (path != null)
                {
                    Path = path.ValueToString();
                }

                Core.Data.Value.Object value = args.GetValue("Value");
                if (value != null)
                {
                    setValue = value.ValueToBoolean();
                }
            }
        }
    }
}
