/*
 * Removes every child entry from the object found at the configured Manager path, then reports
 * Running in a single call.
 */
using Core.Data;
using Core.DependencyInjection;
using Core.Process;
using Core.Utility;

namespace Game.Battle.Effect.Action
{
    /// <summary>
    /// 指定したOBJをClearする.
    /// </summary>
    public class ClearObject : Behavior
    {
        /// <summary>
        /// 対象パス.
        /// </summary>
        private string path;

        /// <summary>
        /// アクションが起動された時に呼ばれます.
        /// </summary>
        protected override internal ProcessResult Processing(ProcessingParam param)
        {
            // With no Path argument nothing is touched, and the action still completes.
            if (!string.IsNullOrEmpty(this.path))
            {
                var obj = Singleton<Manager>.Instance.GetObject(this.path);
                string[] objKeys = obj.GetObjectKeys();
                foreach (string key in objKeys)
                {
                    // Each child is removed by key; the object itself stays registered at its
                    // path.
                    obj.RemoveObject(key);
                }
            }

            return ProcessResult.Running;
        }

        /// <summary>
        /// アクション時の引数処理.
        /// </summary>
        /// <param name="args">引数.</param>
        public override void ArgumentsInjection(Arguments args)
        {
            if (args != null)
            {
                var tmp = args.GetValue("Path");
                if (tmp != null)
                {
                    this.path = tmp.ValueToString();
                }
            }
        }
    }
}
