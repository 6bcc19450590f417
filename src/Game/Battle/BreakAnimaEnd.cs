/*
 * Ends a break sequence by clearing the break-in-progress state from every card under Game/Card,
 * then optionally redirecting to an injected next process. Only BattleBreakAnima, BreakAnima and
 * BreakGimmick are cleared to an empty string, so a state such as AntiBreak survives.
 * IsBreakGimmick is reset to false on each card regardless of its state. Next and NextArgs are
 * read in the same form BreakAnima reads them.
 */
using System;

using Core.Utility;
using Core.Command.Communication;

namespace Game.Battle
{
	/// <summary>
	/// 破壊アニメーション終了制御を行う処理クラス
	/// </summary>
	public class BreakAnimaEnd : Core.Process.Behavior
	{
		private string nextProcess;
		private Core.DependencyInjection.Arguments nextArgs;
		private string nextArgsName;

		private GameEngine.ControllerType[] playerKeys = { GameEngine.ControllerType.PlayerOne, GameEngine.ControllerType.PlayerTwo };

		/// <summary>
		/// 処理
		/// </summary>
		/// <param name="param">処理に必要なパラメータ</param>
		/// <returns>処理結果</returns>
		protected internal override ProcessResult Processing(Core.Process.ProcessingParam param)
		{
			ProcessResult result = ProcessResult.Running;

			// 破壊される状態を解除
			var manager = Singleton<Core.Data.Manager>.Instance;
			var allCard = manager.GetObject("Game/Card");
			// The key list is taken once before the loop. The loop only overwrites values and
			// never adds or removes cards.
			var allCardKeys = allCard.GetObjectKeys();

			foreach (var key in allCardKeys)
			{
				var obj = allCard.GetObject(key);
				var state = obj.GetValue("State");
				if (state.ValueToString() == GameEngine.BreakStateEnum.BattleBreakAnima.ToString() ||
					state.ValueToString() == GameEngine.BreakStateEnum.BreakAnima.ToString() ||
					state.ValueToString() == GameEngine.BreakStateEnum.BreakGimmick.ToString())
				{
					state.Overwrite(new Core.Data.Value.String(string.Empty));
				}
				obj.GetValue("IsBreakGimmick").Overwrite(new Core.Data.Value.Boolean(false));
			}

			// The injected Next replaces a next process that is already set; with no Next injected
			// the one already set is kept.
			if (!string.IsNullOrEmpty(param.nextProcess) && !string.IsNullOrEmpty(nextProcess))
			{
				param.nextProcess = nextProcess;

				if (nextArgs != null)
				{
					// A fresh container holds only nextArgs, under nextArgsName, and drops any
					// arguments set earlier.
					param.args = new Core.DependencyInjection.ArgumentsContainer();
					param.args.Set(nextArgsName, nextArgs);
				}
			}

			// Always returns Running; no path here yields Break or Finish.
			return result;
		}

		/// <summary>
		/// NextArgs is JSON whose name becomes nextArgsName and whose values are each added as a
		/// string argument.
		/// </summary>
		public override void ArgumentsInjection(Core.DependencyInjection.Arguments args)
		{
			if (args != null)
			{
				var next_Value = args.GetValue("Next");

				if (next_Value != null)
				{
					nextProcess = next_Value.ValueToString();
				}

				var nextArgs_Value = args.GetValue("NextArgs");

				if (nextArgs_Value != null)
				{
					var nextArgs = new JSONCommunicateObject();

					nextArgs.ConvertFromJson(nextArgs_Value.ValueToString());

					nextArgsName = nextArgs.name;

					this.nextArgs = new Core.DependencyInjection.Arguments();

					foreach(var argName in nextArgs.keys)
					{
						this.nextArgs.Add(argName, "string", nextArgs.GetValue(argName));
					}
				}
			}
		}
	}
}
