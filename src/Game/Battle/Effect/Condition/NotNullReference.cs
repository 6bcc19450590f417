/*
 * Condition that reports whether a data object exists at the Path argument in the shared data
 * Manager. Check expands format placeholders in Path once, on its first call, using the injected
 * accessors. It then looks the path up on every call.
 */
using System;
using Core.DependencyInjection;
using Core.Data.Value;
using Core.Data.Value.Accessor;
using System.Collections.Generic;
using Core.Data;

namespace Game.Battle.Effect.Condition
{
    public class NotNullReference : IObject, IModule
    {
        private List<IAccessor> formatValues;
        private string Path;
        /// <summary>
        /// Set on the first Check, after which the expanded Path is reused. Accessors injected
        /// after that call have no effect.
        /// </summary>
        private bool init;

        public NotNullReference()
        {
        }

        public bool Check()
        {           
            if (init == false)
            {
                // フォーマット生値が存在する場合は展開する
                if (formatValues != null)
                {
                    Path = string.Format(Path, formatValues.ToArray());
                }
                init = true;
            }

            Manager manager = Core.Utility.Singleton<Manager>.Instance;

            Core.Data.Object targetCard = manager.GetObject(Path);

            // False exactly when GetObject returns null for the path.
            return targetCard != null ? true : false;
        }

        public void InstanceInjection(string name, object instance)
        {
            // フォーマット生値インジェクションの場合は
            // 引数ではなくリストに格納する
            if (formatValues == null)
            {
                formatValues = new List<IAccessor>();
            }
            formatValues.Add((IAccessor)instance);
        }

        public void ArgumentsInjection(Arguments args)
        {
            if (args != null)
            {
                Core.Data.Value.Object path = args.GetValue("Path");
                if (path != null)
                {
                    Path = path.ValueToString();
                }
            }
        }
    }
}
