/*
 * Restores the battle status that SaveGameState stored. On its first active call it pops
 * "SaveGameState" from the Game object, writes it back into "BattleGameStatus", and routes to the
 * injected next process with its arguments. Wait is never cleared in this class, so after one
 * routing this instance only returns Running.
 */
using UnityEngine;
using Core.Data;
using Core.Data.Value;
using Core.Process;
using Core.Utility;
using Core.DependencyInjection;
using Core.Command.Communication;

namespace Game.Battle
{
	public class LoadGameState : Behavior
	{
		private string nextProcess;
		private Arguments nextArgs;
		private string nextArgsName;
		private string state;
		private bool Wait;

		public LoadGameState()
		{
		}

		protected internal override ProcessResult Processing(ProcessingParam param)
		{
            if(!Wait)
            {
                var game = Singleton<Manager>.Instance.GetObject("Game");
                var gameState = game.GetValue("BattleGameStatus");
                // The popped value is gone from Game afterwards, so later calls find null and
                // leave the status as it is.
                var saveState =  game.PopValue("SaveGameState");
                if(saveState != null)
                {
                    gameState.Overwrite(new String(saveState.ValueToString()));
                }
                // Without an injected Next, Wait stays false and every call repeats the restore
                // step.
                if (!string.IsNullOrEmpty(nextProcess))
                {
                    param.nextProcess = nextProcess;
                    if (nextArgs != null)
                    {
                        param.args = new ArgumentsContainer();
                        param.args.Set(nextArgsName, nextArgs);
                    }
                    Wait = true;
				    return ProcessResult.Break;
                }
            }
			return ProcessResult.Running;
		}


        public override void ArgumentsInjection(Arguments args)
		{
            if (args != null)
            {
                // Next names the process to route to. NextArgs is a JSON command whose name
                // becomes the argument-set name, and each of its keys is added as a string
                // argument.
                var nextValue = args.GetValue("Next");
                if (nextValue != null)
                {
                    nextProcess = nextValue.ValueToString();
                }

                var nextArgsValue = args.GetValue("NextArgs");
                if (nextArgsValue != null)
                {
                    var JSONObj = new JSONCommunicateObject();
                    JSONObj.ConvertFromJson(nextArgsValue.ValueToString());
                    nextArgsName = JSONObj.name;
                    nextArgs = new Arguments();
                    foreach(var key in JSONObj.keys)
                    {
                        nextArgs.Add(key, "string", JSONObj.GetValue(key));
                    }
                }
            }
		}
	}
}
