/*
 * Picks the opposing side's next attack in a battle. Processing first ends the battle when either
 * life total is zero, then Attack routes once through "Effect" if the battle status is not
 * "MainProcess". It then walks the opposing animas and routes the first one that can act to
 * "AttackAnima", through param.nextProcess and param.args.
 */
using System.Linq;
using Core.Data;
using Core.Data.Value;
using Core.Utility;
using Core.Command.Communication;
using Core.DependencyInjection;
using Core.Process;


namespace Game.Battle
{
	public class AttackOppositionProcess : Behavior
	{
		public AttackOppositionProcess()
		{
		}

		protected internal override ProcessResult Processing(ProcessingParam param)
		{
			var result = ProcessResult.Running;

			// Own life is checked before the opponent's, so when both are zero the result is
			// "BeatLose". The Caption argument's Text names the side whose life hit zero.
			var myLifeValue = Singleton<Manager>.Instance.GetValue("Mine/Life");
            if (myLifeValue.ValueToInteger() == 0)
            {
                var engine = Revolve.Utility.MonoBehaviour.SingletonMonoBehaviour<GameEngine>.Instance;
                engine.ButtleEndType = GameEngine.ButtleEndTypeEnum.LifeBeat;

                param.nextProcess = "BeatLose";

                var argments = new Arguments();
                argments.Add("Text", "string", "自分");
                param.args = new ArgumentsContainer();
                param.args.Set("Caption", argments);

                return ProcessResult.Finish;
            }

            var opLifeValue = Singleton<Manager>.Instance.GetValue("Op/Life");
            if (opLifeValue.ValueToInteger() == 0)
            {
                var engine = Revolve.Utility.MonoBehaviour.SingletonMonoBehaviour<GameEngine>.Instance;
                engine.ButtleEndType = GameEngine.ButtleEndTypeEnum.LifeBeat;

                param.nextProcess = "BeatWin";

                var argments = new Arguments();
                argments.Add("Text", "string", "相手");
                param.args = new ArgumentsContainer();
                param.args.Set("Caption", argments);

                return ProcessResult.Finish;
            }
            // Only reached while both lives are non-zero.
            result = Attack(param);

			return result;
		}

		private ProcessResult Attack(ProcessingParam param)
		{
			var result = ProcessResult.Running;

			{
				// On a status other than "MainProcess", the status is set and control breaks to
				// "Effect" first. The next call finds "MainProcess" and goes on to the attack
				// search.
				var gameStatus = Singleton<Manager>.Instance.GetValue("Game/BattleGameStatus");
				if(gameStatus.ValueToString() != "MainProcess")
				{
					gameStatus.Overwrite(new String("MainProcess"));
					result = ProcessResult.Break;
					param.nextProcess = "Effect";
					return result;
				}
			}

			// Stays true only when no anima was routed to an attack on this call.
			var end = true;
			var oppositionAnimas = Singleton<Manager>.Instance.GetObject("Op/Anima");
			if(oppositionAnimas.ObjectCount > 0)
			{
				var oppositionKeys = oppositionAnimas.GetObjectKeys();
				foreach(var key in oppositionKeys)
				{
					var oppositionAnima = oppositionAnimas.GetObject(key);
					var curAtkCount = oppositionAnima.GetValue("CurAtkCount").ValueToInteger();
					// Only the first anima (in key order) that has attacks left and finds a direct
					// or anima target is routed; the loop breaks after it, so one attack is set up
					// per call.
					if(curAtkCount > 0)
					{
						var mineAnimas = Singleton<Manager>.Instance.GetObject("Mine/Anima");
						var reach = oppositionAnima.GetValue("Reach").ValueToInteger();
						// A negative Reach skips the direct attack and goes straight to the target
						// search below.
						if(reach >= 0)
						{
							// Reach 1, or an empty own field, gives a direct attack: only "From"
							// is sent, with no "To".
							if(reach == 1 || mineAnimas.ObjectCount == 0)
							{
								//直接攻撃
								end = false;
								var from = "Op/Anima/" + key;
								param.nextProcess = "AttackAnima";
								param.args = new ArgumentsContainer();
		                        {
			                        var args = new Arguments();
			                        args.Add("From", "string", from);
			                        param.args.Set(param.nextProcess, args);
								}
			                    result = ProcessResult.Break;
			                    break;
							}
						}
						//相手モンスター検索
						var power = oppositionAnima.GetValue("Power").ValueToInteger();
                        var targetKey = string.Empty;
                        var mineAnimaKeys = mineAnimas.GetObjectKeys();
						foreach(var mineKey in mineAnimaKeys)
						{
							var mineAnima = mineAnimas.GetObject(mineKey);
                            var defPower = mineAnima.GetValue("Power").ValueToInteger();
							if(power >= defPower)
							{
                                targetKey = mineKey;
                                break;
                            }
						}
						// No anima weak enough to hit, so the next opposing anima is tried.
						if(string.IsNullOrEmpty(targetKey))
						{
							continue;
						}
						//攻撃処理
						end = false;
						var oppositionFrom = "Op/Anima/" + key;
						param.nextProcess = "AttackAnima";
						param.args = new ArgumentsContainer();
                        {
                            var args = new Arguments();
                            args.Add("From", "string", oppositionFrom);
							args.Add("To", "string", "Mine/Anima/" + targetKey);
							param.args.Set(param.nextProcess, args);
						}
	                    result = ProcessResult.Break;
						break;
					}
				}
			}
			if (end)
			{
				// Finish only if nothing else set a next process; a pre-set param.nextProcess
				// keeps the process Running.
				result = string.IsNullOrEmpty(param.nextProcess) ? ProcessResult.Finish : ProcessResult.Running;
			}
			return result;
		}
	}
}
