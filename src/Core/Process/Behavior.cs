/*
 * Base of the process chain: Run drives a Ready, Playing, Finish life cycle, calling Setup once on
 * entry, Processing on every call while Playing, and Cleanup when Processing returns anything
 * other than Break. Reset returns the behavior to Ready, so the next Run sets it up again.
 */
using Core.DependencyInjection;
namespace Core.Process
{
    /// <summary>
    /// ビヘイビア基底クラス
    /// </summary>
	public class Behavior : IObject
    {
        /// <summary>
        /// 進行処理列挙型
        /// </summary>
        public enum ProcessResult
		{
			Break,
			Finish,
			Running,
		}

        /// <summary>
        /// 状態列挙型
        /// </summary>
        public enum State
        {
			Ready,
			Playing,
			Finish,
		}

		State state;
		public State GetState { get { return state; } }

		// 全ビヘイビア共通スタート処理
		public State Run(ProcessingParam param)
		{
			if (state == State.Ready)
			{
				Setup();
				state = State.Playing;
			}
			if (state == State.Playing)
			{
				// Both Finish and Running end the behavior here; only Break keeps it Playing, so
				// the next Run resumes Processing without a second Setup.
				if (Processing(param) != ProcessResult.Break)
				{
					Cleanup();
					state = State.Finish;
				}
			}

			return state;
		}

		// サブクラス用のセットアップ
		protected internal virtual void Setup()
		{
		}

		protected internal virtual void Cleanup()
		{
		}

		public void Reset()
		{
			state = State.Ready;
		}

		protected internal virtual ProcessResult Processing(ProcessingParam param)
		{
			return ProcessResult.Finish;
		}


		public virtual void InstanceInjection(string name, object instance)
		{

		}

		public virtual void ArgumentsInjection(Arguments args)
		{

		}
	}
}
