/*
 * Runs a list of child behaviors in sequence as one behavior, calling their Setup, Processing and
 * Cleanup hooks directly rather than going through their Run.
 */
using System.Collections.Generic;

namespace Core.Process
{
    /// <summary>
    /// ビヘイビアコンテナ
    /// </summary>
    public class BehaviorContainer : Behavior
	{
        /// <summary>
        /// ビヘイビアの実行インデックス
        /// </summary>
		protected int behaviorIndex;
        /// <summary>
        /// ビヘイビアコンテナの格納先リスト
        /// </summary>
		protected List<Behavior> behaviors = new List<Behavior>();

        /// <summary>
        /// 指定したビヘイビアを追加します。
        /// </summary>
        /// <param name="behavior">指定したビヘイビア</param>
		public void Add(Behavior behavior)
		{
			if (behavior != null)
			{
				behaviors.Add(behavior);
			}
		}

        /// <summary>
        /// 指定したビヘイビアを削除します。
        /// </summary>
        /// <param name="behavior">指定したビヘイビア</param>
		public void Remove(Behavior behavior)
		{
			if (behavior != null)
			{
				behaviors.Remove(behavior);
			}
		}

        /// <summary>
        /// 格納しているビヘイビアリストを取得します。
        /// </summary>
        /// <returns>ビヘイビアリスト</returns>
		public List<Behavior> GetBehaviorList()
		{
			return behaviors;
		}

        /// <summary>
        /// 格納しているビヘイビアのセットアップを実行し、実行インデックスを初期化します。
        /// </summary>
        protected internal override void Setup()
		{
			// Every child is set up together at the start, not when its turn comes; the index then
			// restarts at the first child.
			for (int i = 0; i < behaviors.Count; i++)
			{
				behaviors[i].Setup();
			}
			behaviorIndex = 0;
		}

        protected internal override void Cleanup()
		{
			for (int i = 0; i < behaviors.Count; i++)
			{
				behaviors[i].Cleanup();
			}
		}

		/// <summary>
		/// Running from a child moves on to the next child within the same call; Break pauses on
		/// that child so the next call retries it; Finish skips all remaining children. Example:
		/// with three children returning Running, then Break, the index stops at 1 and Break is
		/// returned. An empty list returns Running, which Run treats as finished.
		/// </summary>
		protected internal override ProcessResult Processing(ProcessingParam param)
		{
			var result = ProcessResult.Running;
			while (behaviorIndex < behaviors.Count)
			{
				result = behaviors[behaviorIndex].Processing(param);
				if (result == ProcessResult.Running)
				{
					behaviorIndex++;
				}
				else
				{
					if(result == ProcessResult.Finish)
                    {
						behaviorIndex = behaviors.Count;
					}
					break;
				}

			}

			return result;
		}

		public override void InstanceInjection(string name, object instance)
		{
			// A null instance passes the cast and is skipped; an instance that is not a Behavior
			// makes the cast throw.
			Behavior item = (Behavior)instance;

			if(item != null)
            {
				behaviors.Add(item);
            }
		}
	} 
}
