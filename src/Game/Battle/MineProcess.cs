/*
 * Runs the local player's side of a turn as a loop: it announces the turn state to the client,
 * then turns each incoming command into the next process to run. A pending give-up is checked
 * first on every call. Until the first State/Turn message is sent, recieve is false and no command
 * is read. After that, each arriving command is first checked against both players' Life. It is
 * then dispatched by name to a process such as PreSummon, CardSummoning, AttackAnima, SendMaterial
 * or Effect, with its arguments stored under that process name. Whenever Game/BattleGameStatus is
 * not "MainProcess", it is set and Effect runs first.
 */
using UnityEngine;

namespace Game.Battle
{
	/// <summary>
	/// 自分の行動制御を行う処理クラス
	/// </summary>
	public class MineProcess : Core.Process.Behavior
	{
		/// <summary>
		/// 受信したか
		/// </summary>
		private bool recieve;

		/// <summary>
		/// 初期化時
		/// </summary>
		protected internal override void Setup()
		{
			base.Setup();

		}

		/// <summary>
		/// 処理
		/// </summary>
		/// <param name="param">処理に必要なパラメータ</param>
		/// <returns>処理結果</returns>
		protected internal override ProcessResult Processing(Core.Process.ProcessingParam param)
		{

			var result = ProcessResult.Running;

			// GiveupControllerType holds a controller key string. Every pending command is read
			// and dropped before handing over to Giveup, so none is acted on after a give-up.
			if (!string.IsNullOrEmpty(GameEngine.Instance.GiveupControllerType))
			{
				while (param.communicator.HasCommand)
				{
					var command = param.communicator.GetCommand();
				}

				GameEngine.Instance.ButtleEndType = GameEngine.ButtleEndTypeEnum.Giveup;

				return Giveup(GameEngine.Instance.GiveupControllerType, param);
			}

			if (recieve)
			{
				if (param.communicator.HasCommand)
				{
					var command = param.communicator.GetCommand();

					var commu = new Core.Command.Communication.JSONCommunicateObject();

					commu.ConvertFromJson(command);

					// Life is read at "<controller>/Life", for example "PlayerOne/Life" when Mine
					// maps to PlayerOne.
					var lifeKey = GameEngine.Instance.GetControllerType("Mine").ToString() + "/" + "Life";

					var life = Core.Utility.Singleton<Core.Data.Manager>.Instance.GetValue(lifeKey);

					// The local player's Life is checked before the opponent's, so with both at 0
					// the result is BeatLose. These checks run only when a command arrives, and
					// they end the process before that command is handled.
					if (life.ValueToInteger() == 0)
					{
						GameEngine.Instance.ButtleEndType = GameEngine.ButtleEndTypeEnum.LifeBeat;

						param.nextProcess = "BeatLose";

						var arg = new Core.DependencyInjection.Arguments();

						arg.Add("Text", "string", "自分");

						param.args = new Core.DependencyInjection.ArgumentsContainer();

						param.args.Set("Caption", arg);

						return ProcessResult.Finish;
					}
					else
					{
						lifeKey = GameEngine.Instance.GetControllerType("Op").ToString() + "/" + "Life";

						life = Core.Utility.Singleton<Core.Data.Manager>.Instance.GetValue(lifeKey);

						if (life.ValueToInteger() == 0)
						{
							GameEngine.Instance.ButtleEndType = GameEngine.ButtleEndTypeEnum.LifeBeat;

							param.nextProcess = "BeatWin";

							var arg = new Core.DependencyInjection.Arguments();

							arg.Add("Text", "string", "相手");

							param.args = new Core.DependencyInjection.ArgumentsContainer();

							param.args.Set("Caption", arg);

							return ProcessResult.Finish;
						}
					}


					// Each dispatching branch builds a new ArgumentsContainer keyed by the chosen
					// process name and returns Break. Values are passed on exactly as received.
					switch (commu.name)
					{
						case "PreSet":
							{
								param.nextProcess = "PreSummon";

								param.args = new Core.DependencyInjection.ArgumentsContainer();

								var arg = new Core.DependencyInjection.Arguments();

								arg.Add("Key", "string", commu.GetValue("Key"));
								arg.Add("Type", "string", commu.GetValue("Type"));
								arg.Add("Player", "string", commu.GetValue("Player"));
								arg.Add("ToPlayer", "string", commu.GetValue("ToPlayer"));
								arg.Add("UseChage", "string", commu.GetValue("UseChage"));
								arg.Add("ToPosition", "string", commu.GetValue("ToPosition"));
								// SpecialSet is the only value given a default; when absent it is
								// passed as the string "false".
								arg.Add("SpecialSet", "string", commu.GetValue("SpecialSet") != null? commu.GetValue("SpecialSet") : "false");

								param.args.Set(param.nextProcess, arg);

								result = ProcessResult.Break;
								break;
							}
						case "Set":
							{
								// Set carries the same fields as PreSet but goes to CardSummoning
								// instead of PreSummon.
								param.nextProcess = "CardSummoning";

								param.args = new Core.DependencyInjection.ArgumentsContainer();

								var arg = new Core.DependencyInjection.Arguments();

								arg.Add("Key", "string", commu.GetValue("Key"));
								arg.Add("Type", "string", commu.GetValue("Type"));
								arg.Add("Player", "string", commu.GetValue("Player"));
								arg.Add("ToPlayer", "string", commu.GetValue("ToPlayer"));
								arg.Add("UseChage", "string", commu.GetValue("UseChage"));
								arg.Add("ToPosition", "string", commu.GetValue("ToPosition"));
								arg.Add("SpecialSet", "string", commu.GetValue("SpecialSet") != null ? commu.GetValue("SpecialSet") : "false");

								param.args.Set(param.nextProcess, arg);

								result = ProcessResult.Break;

								break;
							}
						case "Attack":
							{
								var from = commu.GetValue("From");
								var to = commu.GetValue("To");

								// The From and To values read into locals above are passed on
								// again from commu, not from those locals.
								param.nextProcess = "AttackAnima";

								param.args = new Core.DependencyInjection.ArgumentsContainer();

								var arg = new Core.DependencyInjection.Arguments();

								arg.Add("From", "string", commu.GetValue("From"));
								arg.Add("To", "string", commu.GetValue("To"));

								param.args.Set(param.nextProcess, arg);

								result = ProcessResult.Break;
								break;
							}
						case "SendMaterial":
							{
								param.nextProcess = "SendMaterial";

								param.args = new Core.DependencyInjection.ArgumentsContainer();

								var arg = new Core.DependencyInjection.Arguments();

								arg.Add("Player", "string", commu.GetValue("Player"));
								arg.Add("ToPlayer", "string", commu.GetValue("ToPlayer"));
								arg.Add("Key", "string", commu.GetValue("Key"));

								param.args.Set(param.nextProcess, arg);

								result = ProcessResult.Break;
								break;
							}
						case "End":
							{
								//ターンプレイヤーからのリクエストか
								if (commu.GetValue("Host") == Core.Utility.Singleton<Core.Data.Manager>.Instance.GetValue("Game/TurnPlayer").ValueToString())
								{
									// For an End from the turn player, the result is Finish when
									// no next process is set and Running when one already is. An
									// End from any other host only re-sends the turn state.
									result = string.IsNullOrEmpty(param.nextProcess) ? ProcessResult.Finish : ProcessResult.Running;
								}
								else
								{
									//ゲーム進行状態を更新し、相手のプロセスを起動
									result = SendStateTurn(param);
								}
								break;
							}
						case "PreGimmick":
							{
								// PreGimmick and UseGimmick both go to Effect and differ only in
								// their argument names: PreGimmick* versus RunGimmick*.
								param.nextProcess = "Effect";

								param.args = new Core.DependencyInjection.ArgumentsContainer();
								var arg = new Core.DependencyInjection.Arguments();
								arg.Add("PreGimmickKey", "string", commu.GetValue("Key"));
								arg.Add("PreGimmickPlayer", "string", commu.GetValue("Player"));

								param.args.Set(param.nextProcess, arg);
								result = ProcessResult.Break;

								break;
							}
						case "UseGimmick":
							{
								param.nextProcess = "Effect";

								param.args = new Core.DependencyInjection.ArgumentsContainer();
								var arg = new Core.DependencyInjection.Arguments();
								arg.Add("RunGimmickKey", "string", commu.GetValue("Key"));
								arg.Add("RunGimmickPlayer", "string", commu.GetValue("Player"));
						
								param.args.Set(param.nextProcess, arg);
								result = ProcessResult.Break;

								break;
							}
						case "SetLockGimmick":
							{
								// SetLockGimmick returns Setlock's result directly instead of
								// falling through to the shared return.
								return Setlock(commu, param);
							}
						default:
							{
								//ゲーム進行状態を更新し、相手のプロセスを起動
								result = SendStateTurn(param);
								break;
							}
					}
				}
				else
				{
					// With no command pending, the status check from the first call runs again.
					// Otherwise the turn state is re-sent, so every idle call repeats the
					// State/Turn message.
					var status = Core.Utility.Singleton<Core.Data.Manager>.Instance.GetValue("Game/BattleGameStatus");

					if (status.ValueToString() != "MainProcess")
					{
						status.Overwrite(new Core.Data.Value.String("MainProcess"));

						result = ProcessResult.Break;

						param.nextProcess = "Effect";
					}
					else
					{
						//ゲーム進行状態を更新し、相手のプロセスを起動
						result = SendStateTurn(param);
					}
				}
			}
			else
			{
				var status = Core.Utility.Singleton<Core.Data.Manager>.Instance.GetValue("Game/BattleGameStatus");

				if (status.ValueToString() != "MainProcess")
				{
					status.Overwrite(new Core.Data.Value.String("MainProcess"));

					result = ProcessResult.Break;


					param.nextProcess = "Effect";
				}
				else
				{
					// SendStateTurn always returns Break, so recieve is set after this first send.
					result = SendStateTurn(param);

					//通信が終わって初めて受信できる。
					if (result == ProcessResult.Break)
					{
						recieve = true;
					}
				}
			}

			return result;
		}

		/// <summary>
		/// 状態送信兼ターン再開
		/// </summary>
		/// <returns>待機</returns>
		private ProcessResult SendStateTurn(Core.Process.ProcessingParam param)
		{
			// Outside tutorial mode, every pending command is read and dropped before the message
			// is sent; in tutorial mode they stay queued for later calls. The message is a State
			// named Turn whose Host is the current Game/TurnPlayer. The method always returns
			// Break.
			if(GameEngine.Instance.BattleData.BattleMode != Revolve.DataContainer.BattleDataContainer.BattleModeEnum.Tutorial)
			{
				while (param.communicator.HasCommand)
				{
					var command = param.communicator.GetCommand();
				}
			}

			var commu = new Core.Command.Communication.JSONCommunicateObject();

			commu.SetName("State");

			commu.SetValue("Name", "Turn");
			commu.SetValue("Host", Core.Utility.Singleton<Core.Data.Manager>.Instance.GetValue("Game/TurnPlayer").ValueToString());

			param.communicator.Send(commu.ConvertToJson());

			return ProcessResult.Break;
		}

		/// <summary>
		/// 強制勝利
		/// </summary>
		/// <param name="param">引数</param>
		/// <returns>処理結果</returns>
		private ProcessResult ForceWin(Core.Process.ProcessingParam param)
		{
			var jco = new Core.Command.Communication.JSONCommunicateObject();

			jco.SetValue("Player", GameEngine.ControllerType.PlayerTwo.ToString());

			var c = jco.ConvertToJson();

			var c2 = new Core.Command.Communication.JSONCommunicateObject();

			c2.ConvertFromJson(c);

			// Ends the battle through Giveup with the key "Op". The JSON built and re-parsed above
			// does not feed into that call.
			return Giveup("Op", param);
		}

		/// <summary>
		/// playerKey must name both a data-manager object holding Life and a key that
		/// GetControllerType accepts, e.g. "Op". It sets Giveup as the next process, with a
		/// DamageLife set holding Player and that player's current Life as a string. It also adds a
		/// Caption of 自分 when that player maps to the same controller as Mine, otherwise 相手.
		/// Returns Finish.
		/// </summary>
		public static ProcessResult Giveup(string playerKey, Core.Process.ProcessingParam param)
		{
			var lifeValue = Core.Utility.Singleton<Core.Data.Manager>.Instance.GetObject(playerKey);

			param.nextProcess = "Giveup";

			param.args = new Core.DependencyInjection.ArgumentsContainer();

			var args = new Core.DependencyInjection.Arguments();

			args.Add("Player", "string", playerKey);
			args.Add("Value", "string", lifeValue.GetValue("Life").ValueToString());

			param.args.Set("DamageLife", args);

			var isMine = GameEngine.Instance.GetControllerType("Mine") == GameEngine.Instance.GetControllerType(playerKey);
			var arg2 = new Core.DependencyInjection.Arguments();

			arg2.Add("Text", "string", isMine? "自分" : "相手");

			param.args.Set("Caption", arg2);

			return ProcessResult.Finish;
		}

		/// <summary>
		/// Key is used as a full data path to the card, and State is read as a boolean and written
		/// to IsLockGimmick. The turn state is then re-sent and Break returned.
		/// </summary>
		private ProcessResult Setlock(Core.Command.Communication.JSONCommunicateObject jco, Core.Process.ProcessingParam param)
		{
			var key = jco.GetValue("Key");
			var state = jco.GetValueToBoolean("State");

			var card = Core.Utility.Singleton<Core.Data.Manager>.Instance.GetObject(key);

			card.GetValue("IsLockGimmick").Overwrite(new Core.Data.Value.Boolean(state));

			return SendStateTurn(param);
		}
	}
}
