/*
 * Closes the local player's turn. It resets per-turn counters on every card and on both players,
 * lowers restriction counters, and passes Game/TurnPlayer to the other player. It then rebinds
 * Game/Turn to that player's object and tells the client with a State/TurnEnd message. The first
 * call does all of this and yields with Break. Later calls keep returning Break until a "Continue"
 * command arrives, then hand over to the injected next process, or to FullProcess when none was
 * injected.
 */
using System;
using Core.Utility;
using Core.Command.Communication;
using UnityEngine;

namespace Game.Battle
{
    public class OnMineTurnEnd : Core.Process.Behavior
    {
		private string nextProcess;
		private Core.DependencyInjection.Arguments nextArgs;
		private string nextArgsName;
		/// <summary>
		/// True between sending TurnEnd and receiving Continue. Any other command read in that time
		/// is ignored.
		/// </summary>
		private bool iswait = false;

		protected internal override ProcessResult Processing(Core.Process.ProcessingParam param)
		{
			var result = ProcessResult.Running;

			if (iswait)
			{

				result = ProcessResult.Break;

				if (param.communicator.HasCommand)
				{
					var command = param.communicator.GetCommand();

					var commu = new JSONCommunicateObject();

					commu.ConvertFromJson(command);

					if (commu.name == "Continue")
					{
						iswait = false;

						// nextArgs is applied only together with an injected Next. Without Next,
						// control goes to FullProcess with param.args left as it is.
						if (!string.IsNullOrEmpty(nextProcess))
						{
							param.nextProcess = nextProcess;

							if (nextArgs != null)
							{
								param.args = new Core.DependencyInjection.ArgumentsContainer();

								param.args.Set(nextArgsName, nextArgs);
							}
						}
						else
						{
							param.nextProcess = "FullProcess";
						}

						result = string.IsNullOrEmpty(param.nextProcess) ? ProcessResult.Finish : ProcessResult.Running;
					}
				}
			}

			else
			{
				var allCard = Singleton<Core.Data.Manager>.Instance.GetObject("Game/Card");
				var allCardKeys = allCard.GetObjectKeys();

				foreach (var key in allCardKeys)
				{
					var obj = allCard.GetObject(key);

					// Each card's available attacks return to its AtkCount base, and its per-turn
					// gimmick-set flag is cleared.
					obj.GetValue("CurAtkCount").Overwrite(obj.GetValue("AtkCount"));
					obj.GetValue("IsSetGimmick").Overwrite(new Core.Data.Value.Boolean(false));
				}

				// ターンプレイヤー情報を取得して変更する
				var turnplayer = (GameEngine.ControllerType)System.Enum.Parse(typeof(GameEngine.ControllerType), Core.Utility.Singleton<Core.Data.Manager>.Instance.GetValue("Game/TurnPlayer").ValueToString());

				var mineObj = Singleton<Core.Data.Manager>.Instance.GetObject(GameEngine.ControllerType.PlayerOne.ToString());
				var opObj = Singleton<Core.Data.Manager>.Instance.GetObject(GameEngine.ControllerType.PlayerTwo.ToString());

				// Both players are reset, not only the one whose turn ends. Gimmick sets used go
				// back to 0, and discards available go back to DiscardSetCnt.
				mineObj.GetValue("CurGmkSetCnt").Overwrite(new Core.Data.Value.Integer(0));
				mineObj.GetValue("CurDiscardSetCnt").Overwrite(mineObj.GetValue("DiscardSetCnt"));
				opObj.GetValue("CurGmkSetCnt").Overwrite(new Core.Data.Value.Integer(0));
				opObj.GetValue("CurDiscardSetCnt").Overwrite(opObj.GetValue("DiscardSetCnt"));

				var players = new GameEngine.ControllerType[] { GameEngine.ControllerType.PlayerOne, GameEngine.ControllerType.PlayerTwo };

				foreach (var player in players)
				{
					var pCPObj = Singleton<Core.Data.Manager>.Instance.GetObject(player.ToString() + "/" + GameEngine.ObjectKeyEnum.PlayedCards.ToString());
					pCPObj.Clear();

					var playerSystem = Singleton<Core.Data.Manager>.Instance.GetObject(player.ToString() + "/" + GameEngine.ObjectKeyEnum.System.ToString());

					var restrict_Values = new string[]
					{
						GameEngine.SystemKeyEnum.RestrictPlayGimmick.ToString(),
						GameEngine.SystemKeyEnum.RestrictAttackAnima.ToString(),
						GameEngine.SystemKeyEnum.RestrictCharge.ToString(),
						GameEngine.SystemKeyEnum.RestrictStartDraw.ToString()
					};

					// Each restriction present is lowered by one and never goes below 0: 2 becomes
					// 1, 1 becomes 0, and 0 stays 0. Keys missing from System are skipped.
					foreach (var restrict in restrict_Values)
					{
						var value = playerSystem.GetValue(restrict);

						if (value != null)
						{
							if (value.ValueToInteger() > 0)
							{
								value.Overwrite(new Core.Data.Value.Integer(value.ValueToInteger() - 1));
							}
						}
					}

					var zeroValues = new string[]
					{
						GameEngine.SystemKeyEnum.TurnAttackCount.ToString()
					};

					foreach (var zero in zeroValues)
					{
						var value = playerSystem.GetValue(zero);

						if (value != null)
						{
							value.Overwrite(new Core.Data.Value.Integer(0));
						}
					}
				}

				// Any turn player other than PlayerOne becomes PlayerOne, so the turn alternates
				// between the two.
				if (turnplayer == GameEngine.ControllerType.PlayerOne)
				{
					turnplayer = GameEngine.ControllerType.PlayerTwo;
				}
				else
				{
					turnplayer = GameEngine.ControllerType.PlayerOne;
				}

				Singleton<Core.Data.Manager>.Instance.GetValue("Game/TurnPlayer").Overwrite(new Core.Data.Value.String(turnplayer.ToString()));

				// Game/Turn is removed first and then added again under Game from the new turn
				// player's object.
				Singleton<Core.Data.Manager>.Instance.RemoveObject("Game/Turn");

				Singleton<Core.Data.Manager>.Instance.GetObject(GameEngine.ObjectKeyEnum.Game.ToString()).AddObject("Turn", Singleton<Core.Data.Manager>.Instance.GetObject(turnplayer.ToString()));

				//相手プレイヤーに通知
				var command = new JSONCommunicateObject();
				command.SetName("State");
				command.SetValue("Name", "TurnEnd");
				param.communicator.Send(command.ConvertToJson());

				//相手に合わせる
				iswait = true;
				result = ProcessResult.Break;
			}

			return result;
		}

		/// <summary>
		/// Next and NextArgs are read in the same form as in BreakAnima. NextArgs' name becomes
		/// nextArgsName, and each of its values becomes a string argument.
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

					foreach (var argName in nextArgs.keys)
					{
						this.nextArgs.Add(argName, "string", nextArgs.GetValue(argName));
					}
				}
			}
		}
	}
}
