/*
 * Moves one card, named by an injected slash-separated key, off its field. It plays a break
 * animation on the client and then hands control to an injected next process. The first Processing
 * call runs BreakProcess at once. After a card is moved and the animation command is sent, key is
 * cleared and wait is set, so later calls only read commands until one named "Continue" arrives.
 * That next BreakProcess call finds key empty, clears wait and writes nextProcess and nextArgs
 * into param. Tokens are taken off the field and marked Remove instead of being added to the
 * grave.
 */
using System;
using Core.Utility;
using Core.Command.Communication;
using UnityEngine;

namespace Game.Battle
{
	/// <summary>
	/// 破壊アニメーション制御を行う処理クラス
	/// </summary>
	public class BreakAnima : Core.Process.Behavior
	{
		/// <summary>
		/// Set after an animation command is sent. While true, Processing acts on nothing but a
		/// command named "Continue".
		/// </summary>
		private bool wait;
		/// <summary>
		/// Slash-separated data path: for "A/B/C", A is looked up on the data manager, B on that
		/// object, and the last segment C on B as the card id. It is null once a non-token card has
		/// been handled.
		/// </summary>
		private string key;
		private string nextProcess;
		/// <summary>
		/// Built from the injected NextArgs JSON. nextArgsName, the JSON's command name, is the key
		/// these arguments are stored under in param.args.
		/// </summary>
		private Core.DependencyInjection.Arguments nextArgs;
		private string nextArgsName;


		/// <summary>
		/// 処理
		/// </summary>
		/// <param name="param">処理に必要なパラメータ</param>
		/// <returns>処理結果</returns>
		protected internal override ProcessResult Processing(Core.Process.ProcessingParam param)
		{
			var result = ProcessResult.Running;

			if (wait)
			{
				// While waiting, a command with any other name is read and ignored, so the card
				// step does not run again.
				if (param.communicator.HasCommand)
				{
					var command = param.communicator.GetCommand();
					var commu = new JSONCommunicateObject();
					commu.ConvertFromJson(command);

					if (commu.name == "Continue")
					{
						result = BreakProcess(param);
					}
				}
			}
			else
			{
				result = BreakProcess(param);
			}

			return result;
		}

		/// <summary>
		/// Returns Break after sending an animation, so the process yields until the client
		/// answers. Returns Running once there is nothing left to do, after the next process has
		/// been written into param.
		/// </summary>
		private ProcessResult BreakProcess(Core.Process.ProcessingParam param)
		{
			ProcessResult result = ProcessResult.Running;

			bool isFinish = true;

			// With no key, either never injected or cleared after a card was handled, the method
			// goes straight to the hand-over below.
			if (!string.IsNullOrEmpty(key))
			{
				isFinish = false;

				// 対象のカードの中身を空にする
				var manager = Singleton<Core.Data.Manager>.Instance;
				var objKeys = key.Split('/');
				var playerObj = manager.GetObject(objKeys[0]);

				var graveObject = playerObj.GetObject(GameEngine.ObjectKeyEnum.Grave.ToString());
				var playerField = playerObj.GetObject(objKeys[1]);
				// Only the last segment is the card id. A key with more than three segments still
				// takes the player from the first segment and the field from the second.
				var card = playerField.GetObject(objKeys[objKeys.Length - 1]);

				if(card == null)
				{
					// A missing card is treated as already gone and finishes without any
					// animation.
					isFinish = true;
				}
				// トークンだった場合はゲームから削除
				else if (card.GetObject("System").GetValue("IsToken").ValueToBoolean())
				{
					card.GetValue("CardState").Overwrite(new Core.Data.Value.String(GameEngine.CardStateEnum.Remove.ToString()));
					card.GetValue("State").Overwrite(new Core.Data.Value.String(GameEngine.BreakStateEnum.Remove.ToString()));

					// A token is popped from the field but not added to the grave. key stays set
					// and wait stays false, so the following call looks the card up again.
					playerField.PopObject(objKeys[objKeys.Length - 1]);

					var command = new JSONCommunicateObject();
					command.SetName("Play");
					command.SetValue("Prefab", "Break");
					command.SetValue("FromPos", key);
					command.SetValue("ToPos", string.Format("{0}/{1}", objKeys[0], GameEngine.ObjectKeyEnum.Grave));

					param.communicator.Send(command.ConvertToJson());
				}

				else
				{
					var playerBreakState = card.GetValue("State");
					var card_Field = card.GetValue("CardState");

					// A gimmick card is always flagged with IsBreakGimmick. It gets BreakGimmick
					// only if no break state was set earlier, so a state such as BattleBreakAnima
					// is not replaced.
					if (card_Field.ValueToString() == "Gimmick")
					{
						card.GetValue("IsBreakGimmick").Overwrite(new Core.Data.Value.Boolean(true));

						if (string.IsNullOrEmpty(playerBreakState.ValueToString()))
						{
							playerBreakState.Overwrite(new Core.Data.Value.String(GameEngine.BreakStateEnum.BreakGimmick.ToString()));
						}
					}

					bool isBreak = true;

					if (string.IsNullOrEmpty(playerBreakState.ValueToString()))
					{
						// An Anima with a nonzero AntiEffectDestruction resists. State becomes
						// AntiBreak, the card stays on its field, and the client is sent BreakMiss
						// instead of Break.
						if(card_Field.ValueToString() == "Anima" && card.GetValue("AntiEffectDestruction").ValueToInteger() != 0)
						{
							isBreak = false;
							playerBreakState.Overwrite(new Core.Data.Value.String(GameEngine.BreakStateEnum.AntiBreak.ToString()));
						}

						if(isBreak)
						{
							playerBreakState.Overwrite(new Core.Data.Value.String(GameEngine.BreakStateEnum.BreakAnima.ToString()));
						}
					}

					// Only these three states move the card into the grave under its same id. With
					// any other State already present, the card stays where it is.
					if (playerBreakState.ValueToString() == GameEngine.BreakStateEnum.BreakGimmick.ToString()
						|| playerBreakState.ValueToString() == GameEngine.BreakStateEnum.BreakAnima.ToString()
							|| playerBreakState.ValueToString() == GameEngine.BreakStateEnum.BattleBreakAnima.ToString()
						)
					{
						playerField.PopObject(objKeys[objKeys.Length - 1]);

						card_Field.Overwrite(new Core.Data.Value.String(GameEngine.CardStateEnum.Grave.ToString()));

						graveObject.AddObject(objKeys[objKeys.Length - 1], card);
					}

					var command = new JSONCommunicateObject();

					if (isBreak)
					{

						command.SetName("Play");
						command.SetValue("Prefab", "Break");
						command.SetValue("FromPos", key);
						command.SetValue("ToPos", string.Format("{0}/{1}", objKeys[0], GameEngine.ObjectKeyEnum.Grave));
					}
					else
					{
						command.SetName("Play");
						command.SetValue("Prefab", "BreakMiss");

						command.SetValue("FromPos", key);
					}
					

					param.communicator.Send(command.ConvertToJson());

					// Clearing key and setting wait makes the hand-over the next step, which runs
					// only once the client sends Continue.
					key = null;

					wait = true;
					result = ProcessResult.Break;

					//クライアントの完了したら、Continueコマンドを送ってきてくれ
				}
			}

			if (isFinish)
			{
				// nextArgs replaces param.args only when NextArgs was injected. Otherwise
				// param.args is left as it is, even though nextProcess is written.
				wait = false;

				if (!string.IsNullOrEmpty(nextProcess))
				{
					param.nextProcess = nextProcess;

					if (nextArgs != null)
					{
						param.args = new Core.DependencyInjection.ArgumentsContainer();
						param.args.Set(nextArgsName, nextArgs);
					}
				}

				result = ProcessResult.Running;
			}


			return result;
		}

		/// <summary>
		/// Key, Next and NextArgs are each optional; an absent one leaves its field unchanged. For
		/// NextArgs JSON named X with key Count set to "1", the hand-over later stores set X
		/// holding Count = "1" as a string argument.
		/// </summary>
		public override void ArgumentsInjection(Core.DependencyInjection.Arguments args)
		{
			if (args != null)
			{
				var key_Value = args.GetValue("Key");

				if (key_Value != null)
				{
					key = key_Value.ValueToString();
				}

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
