/*
 * Copies the last child of a data object in the shared data Manager to another path, as one step
 * of a battle effect. The source and target paths come from the From and To arguments. They may
 * contain format placeholders, which are filled from injected accessors. ArgumentsInjection must
 * run before Processing, or the paths are unset.
 */
using Core.DependencyInjection;
using Core.Process;
using Core.Data.Value.Accessor;
using System.Collections.Generic;
using Core.Data;

namespace Game.Battle.Effect.Action
{
    public class GetCardsBottom : Behavior
    {
        /// <summary>
        /// Accessors are kept in injection order, so the first fills {0}, the second {1}, and so
        /// on. It stays null until the first injection, and null means no formatting is done.
        /// </summary>
        private List<IAccessor> formatValues;
        private string from;
        private string to;

        public GetCardsBottom()
        {
        }

        protected internal override Behavior.ProcessResult Processing(ProcessingParam param)
        {
            // Locals receive the formatted paths, so the fields keep their raw templates and every
            // run formats from the same template.
            string from = this.from;
            string to = this.to;
            // フォーマット生値が存在する場合は展開する
            if (formatValues != null)
            {
                from = string.Format(this.from, formatValues.ToArray());
                to = string.Format(this.to, formatValues.ToArray());
            }

            Manager manager = Core.Utility.Singleton<Manager>.Instance;

            Core.Data.Object fromObj = manager.GetObject(from);

            string[] keys = fromObj.GetObjectKeys();

            // If the source has no children, nothing happens and To keeps its old content.
            if (keys.Length > 0)
            {
                manager.RemoveObject(to);
                // The last entry of GetObjectKeys counts as the bottom, so with keys A, B, C the
                // object under C goes to To. The old To entry is removed first so that the insert
                // replaces it.
                manager.InsertObject(to, fromObj.GetObject(keys[keys.Length - 1]));
            }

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
