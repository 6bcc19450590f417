/*
 * Ends a charge for both players. On each call it clears the "Chage" state from every library card
 * of PlayerOne and PlayerTwo, routes to the injected next process, and removes the "ChargeTemp"
 * object from the Manager. It always returns Running.
 */
using UnityEngine;
using Core.Process;
using Core.Data.Value;
using System.Collections.Generic;
using Core.Data;
using Core.Utility;
using Core.DependencyInjection;
using Core.Command.Communication;

namespace Game.Battle
{
    public class PlayChargeEnd : Behavior
    {
        private string nextProcess;
        /// <summary>
        /// Starts as an empty Arguments, so once Next is set param.args is always replaced, even
        /// without injected NextArgs.
        /// </summary>
        private Arguments nextArgs = new Arguments();
        private string nextArgsName;
        /// <summary>
        /// Player object names in the Manager come from these values' ToString.
        /// </summary>
        private GameEngine.ControllerType[] playerKeys = new GameEngine.ControllerType[]{GameEngine.ControllerType.PlayerOne, GameEngine.ControllerType.PlayerTwo};

        public PlayChargeEnd()
        {
        }

        protected internal override ProcessResult Processing(ProcessingParam param)
        {
            var result = ProcessResult.Running;

            var manager = Singleton<Manager>.Instance;
            foreach(var player in playerKeys)
            {
                var playerObj = manager.GetObject(player.ToString());
                var library = playerObj.GetObject("Library");
                var libraryKeys = library.GetObjectKeys();
                foreach(var key in libraryKeys)
                {
                    var card = library.GetObject(key);
                    var chargeState = card.GetValue("State");
                    // Only the exact state "Chage" is cleared to an empty string; other states are
                    // left alone.
                    if(chargeState.ValueToString() == "Chage")
                    {
                        chargeState.Overwrite(new String(string.Empty));
                    }
                }
            }

            // The injected next process is applied only when Next was injected, and then it
            // replaces the current one. When Next is not injected, the current one is kept.
            if (!string.IsNullOrEmpty(nextProcess))
            {
                param.nextProcess = nextProcess;
                if (nextArgs != null)
                {
                    param.args = new ArgumentsContainer();
                    param.args.Set(nextArgsName, nextArgs);
                }
            }

            // Removal is guarded, so a run with no charge snapshot leaves the Manager alone.
            var battonData = Singleton<Manager>.Instance.GetObject("ChargeTemp");
            if(battonData != null)
            {
                Singleton<Manager>.Instance.Remove("ChargeTemp");
            }

            return result;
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
