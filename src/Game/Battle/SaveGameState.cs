/*
 * Saves the current battle status so LoadGameState can restore it. On its first active call it
 * copies "BattleGameStatus" into the Game object's "SaveGameState" value, creating that value if
 * it is absent. It then routes to the injected next process; Wait is never cleared in this class,
 * so later calls only return Running.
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
	public class SaveGameState : Behavior
	{
		private string nextProcess;
		private Arguments nextArgs;
		private string nextArgsName;
		private string state;
		private bool Wait;

		public SaveGameState()
		{
		}

		protected internal override ProcessResult Processing(ProcessingParam param)
		{
            if(!Wait)
            {
                var game = Singleton<Manager>.Instance.GetObject("Game");
                var curState = game.GetValue("BattleGameStatus").ValueToString();
                var zaveValue = game.GetValue("SaveGameState");
                // Only the first save adds the value; later saves overwrite it, so one saved
                // status exists at a time.
                if(zaveValue == null)
                {
                    zaveValue = new String(curState);
                    game.AddValue("SaveGameState", zaveValue);
                }
                else
                {
                    zaveValue.Overwrite(new String(curState));
                }

                // Without Next, Wait stays false and each call saves the status again.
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
                var nextValue = args.GetValue("Next");
                if (nextValue != null)
                {
                    nextProcess = nextValue.ValueToString();
                }

                // NextArgs is a JSON command: its name becomes the argument-set name, and each key
                // becomes a string argument.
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
