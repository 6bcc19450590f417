/*
 * Turn-start step of the battle process, run as a two-phase behavior. On its first call it checks
 * the turn limit and either ends the battle with a result or sends a StartTurn state message
 * naming the turn player. After sending, it returns Break on each call until a Continue command
 * arrives, then returns Running. Setup clears the wait flag so each turn starts in the first
 * phase.
 */
using UnityEngine;
using Core.Data;
using Core.Process;
using Core.Command.Communication;
using Revolve.Utility.MonoBehaviour;

namespace Game.Battle
{
	public class StartTurn : Core.Process.Behavior
	{
		bool wait;
		
		public StartTurn ()
		{
		}
		
		protected internal override void Setup(){
			wait = false;
			base.Setup();
		}
		
		protected internal override ProcessResult Processing (ProcessingParam param)
		{
			ProcessResult result = ProcessResult.Running;

			// Phase two: Break is the default, so any command other than Continue leaves the step
			// waiting.
			if (this.wait) {
				result = ProcessResult.Break;
				if (param.communicator.HasCommand) {
					JSONCommunicateObject command = new JSONCommunicateObject ();
					command.ConvertFromJson(param.communicator.GetCommand());
					if (command.name == "Continue") {
						this.wait = false;
						result = ProcessResult.Running;
					}
				}
			}else{
				// A LimitTurn of zero disables the limit.
				if (SingletonMonoBehaviour<GameEngine>.Instance.BattleData.LimitTurn != 0) {
					Core.Data.Object gameObject = Core.Utility.Singleton<Core.Data.Manager>.Instance.GetObject("Game");
					int turnCount = gameObject.GetValue("TurnCount").ValueToInteger();
					// The limit trips once the turn count passes the absolute limit: with
					// LimitTurn 10 or -10, turn 10 gives 0 and play continues, while turn 11 gives
					// -1 and ends the battle.
					if ((Mathf.Abs(SingletonMonoBehaviour<GameEngine>.Instance.BattleData.LimitTurn) - turnCount) <= -1) {
						SingletonMonoBehaviour<GameEngine>.Instance.ButtleEndType = GameEngine.ButtleEndTypeEnum.TurnLimit;
						// In single mode the sign of LimitTurn decides the loser: a positive limit
						// makes the local side give up, a negative one the opponent.
						if(SingletonMonoBehaviour<GameEngine>.Instance.BattleData.BattleMode == Revolve.DataContainer.BattleDataContainer.BattleModeEnum.Single){//シングルの場合
							if(SingletonMonoBehaviour<GameEngine>.Instance.BattleData.LimitTurn > 0){//自分が負け
								MineProcess.Giveup(SingletonMonoBehaviour<GameEngine>.Instance.GetControllerType("Mine").ToString(), param);
								param.nextProcess = "TurnLimit";
							}else{//相手の負け
								MineProcess.Giveup(SingletonMonoBehaviour<GameEngine>.Instance.GetControllerType("Op").ToString(), param);
								param.nextProcess = "TurnLimit";
							}
						}else{
							Core.Data.Object player = Core.Utility.Singleton<Core.Data.Manager>.Instance.GetObject(SingletonMonoBehaviour<GameEngine>.Instance.GetControllerType("Mine").ToString());
							Core.Data.Object enemy = Core.Utility.Singleton<Core.Data.Manager>.Instance.GetObject(SingletonMonoBehaviour<GameEngine>.Instance.GetControllerType("Op").ToString());
							int playerLife = player.GetValue("Life").ValueToInteger();
							int enemyLife = enemy.GetValue("Life").ValueToInteger();

							// In other modes the side with higher Life wins and the other gives
							// up; equal Life leads to BattleDraw with no Giveup call.
							if(playerLife == enemyLife){
								param.nextProcess= "BattleDraw";
							}else if(playerLife > enemyLife){
								MineProcess.Giveup(SingletonMonoBehaviour<GameEngine>.Instance.GetControllerType("Op").ToString(), param);
								param.nextProcess = "TurnLimit";
							}else{
                                MineProcess.Giveup(SingletonMonoBehaviour<GameEngine>.Instance.GetControllerType("Mine").ToString(), param);
								param.nextProcess = "TurnLimit";
							}
						}

						// Every limit outcome finishes the step here, before any StartTurn message
						// is sent.
						result = ProcessResult.Finish;
						return result;
					}
				}

				string turnPlayer = Core.Utility.Singleton<Core.Data.Manager>.Instance.GetValue("Game/TurnPlayer").ValueToString();
				JSONCommunicateObject communicate = new JSONCommunicateObject ();
				communicate.SetName ("State");
				communicate.SetValue("Name","StartTurn");
				communicate.SetValue("Player",turnPlayer);
				param.communicator.Send (communicate.ConvertToJson ());
				// Break hands control back until the client replies; the wait flag makes the next
				// call look for Continue.
				result = ProcessResult.Break;
				this.wait = true;
			}
			
			return result;
		}
	}
}
