/*
 * Plays the opposing side's cards for a turn. After the same life-zero and "MainProcess" checks as
 * the attack step, it routes one anima summon or one gimmick set per call to "CardSummoning". Once
 * neither is possible, it resets the gimmick and discard counters and ends. Setup must run before
 * each turn so the summon budget starts again at 3.
 */
using Core.Data;
using Core.Data.Value;
using Core.Utility;
using Core.Command.Communication;
using Core.DependencyInjection;
using Core.Process;


namespace Game.Battle
{
	public class OppositionProcess : Behavior
	{
		private bool setGimmick;
		/// <summary>
		/// Caps anima summons at 3 each time the process starts; Setup resets it.
		/// </summary>
		private int count = 3;
		public OppositionProcess()
		{
		}

		protected internal override ProcessResult Processing(ProcessingParam param)
		{
			var result = ProcessResult.Running;

            // All work, including the battle-end checks, happens in CardSummoning.
            result = CardSummoning(param);
			
			return result;
		}

        protected internal override void Setup()
        {
            base.Setup();
            setGimmick = false;
            count = 3;
		}

        private ProcessResult CardSummoning(ProcessingParam param)
        {
			var result = ProcessResult.Running;

			// Own life is checked first, so both at zero gives "BeatLose".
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
            {
				var gameStatus = Singleton<Manager>.Instance.GetValue("Game/BattleGameStatus");
				// The first call with any other status only sets "MainProcess" and breaks to
				// "Effect"; summoning starts on the next call.
				if(gameStatus.ValueToString() != "MainProcess")
				{
					gameStatus.Overwrite(new String("MainProcess"));
					result = ProcessResult.Break;
					param.nextProcess = "Effect";
					return result;
				}
			}
			var end = true;
			if(count > 0)
			{
			    //召喚
			    var hand = Singleton<Manager>.Instance.GetObject("Op/Hand");
			    if(hand.ObjectCount > 0)
			    {
			        var playerGrave = Singleton<Manager>.Instance.GetObject("Op/Grave");
			        var graveCount = playerGrave.ObjectCount;
			        var handKeys = hand.GetObjectKeys();
		            var summoKey = string.Empty;
			        // The first hand card in key order whose Level is at most the grave's card
			        // count and whose LockPlayAnima is not positive is chosen. Example: grave of
			        // 2, hand levels 4, 1, 2 gives the level-1 card, unless it is locked.
			        foreach(var key in handKeys)
			        {
			            var card = hand.GetObject(key);
			            var level = card.GetValue("Level").ValueToInteger();
			            var systemObject = card.GetObject("System");
			            var lockValue = systemObject.GetValue("LockPlayAnima").ValueToInteger();
			            var isLock = lockValue > 0;
			            if(level <= graveCount && !isLock)
			            {
			                summoKey = key;
			                break;
			            }
			        }
			        if(!string.IsNullOrEmpty(summoKey))
			        {
			            var opposiotnAnima = Singleton<Manager>.Instance.GetObject("Op/Anima");
			            // With three or more opposing animas nothing is summoned and count is
			            // untouched, so end stays true and the gimmick branch is tried instead.
			            if(opposiotnAnima.ObjectCount < 3)
			            {
			                { this.count--; }
			                end = false;
			                {
			                    param.nextProcess = "CardSummoning";
			                    param.args = new ArgumentsContainer();
			                    var args = new Arguments();
			                    args.Add("Type", "string", "Anima");
			                    args.Add("Key", "string", "Op/Hand/" + summoKey);
			                    args.Add("Player", "string", "Op");
			                    args.Add("ToPlayer", "string", "Op");
			                    // Only anima summons carry this flag; the gimmick request below
			                    // does not.
			                    args.Add("UseChage", "string", "true");
			                    param.args.Set("CardSummoning", args);
			                    result = ProcessResult.Break;
			                }
			            }
			        }
			    }
			}
			if(end)
			{
				var curGimmickSetCount = Singleton<Manager>.Instance.GetValue("Op/CurGmkSetCnt");
			    var gimmickCount = Singleton<Manager>.Instance.GetValue("Op/GimmickCnt");
			    var gimmick = Singleton<Manager>.Instance.GetObject("Op/Gimmick");
			    // A gimmick is set only while this turn's set count is below its cap (the count of sets
			    // made, as CardSummoning raises it) and the gimmick zone is below its capacity.
			    if(curGimmickSetCount.ValueToInteger() < Singleton<Manager>.Instance.GetValue("Op/GmkSetCnt").ValueToInteger() && gimmick.ObjectCount < gimmickCount.ValueToInteger())
			    {
			        // The first hand card with a non-empty "Gimmick" value is routed to be set;
			        // cards with an empty value are skipped.
			        var hand = Singleton<Manager>.Instance.GetObject("Op/Hand");
				    if(hand.ObjectCount > 0)
				    {
				        var handKeys = hand.GetObjectKeys();
				        foreach(var key in handKeys)
				        {
				            var card = hand.GetObject(key);
				            if(string.IsNullOrEmpty(card.GetValue("Gimmick").ValueToString()))
				            {
				                continue;
				            }
						    end = false;
						    {
						        param.nextProcess = "CardSummoning";
						        param.args = new ArgumentsContainer();
						        var args = new Arguments();
						        args.Add("Type", "string", "Gimmick");
						        args.Add("Key", "string", "Op/Hand/" + key);
						        args.Add("Player", "string", "Op");
						        args.Add("ToPlayer", "string", "Op");
						        param.args.Set("CardSummoning", args);
						        result = ProcessResult.Break;
						    }
						    break;
				        }
				    }
			    }
			}
			if(end)
			{
				// Once nothing more can be played, the gimmick set count is put at its cap and the
				// discard uses are refilled from their base count.
				Singleton<Manager>.Instance.GetValue("Op/CurGmkSetCnt").Overwrite(Singleton<Manager>.Instance.GetValue("Op/GmkSetCnt"));
				Singleton<Manager>.Instance.GetValue("Op/CurDiscardSetCnt").Overwrite(Singleton<Manager>.Instance.GetValue("Op/DiscardSetCnt"));
				// Finish only when no next process is already set in param.
				result = string.IsNullOrEmpty(param.nextProcess) ? ProcessResult.Finish : ProcessResult.Running;
			}
			return result;
        }

    }
}
