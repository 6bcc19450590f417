/*
 * Charges cards from one player's grave to their library, one at a time, with a "Charge" play
 * message for each card. Count and Player come from injected arguments, and each moved card waits
 * for a "Continue" command before the next. The first pass records a "ChargeTemp" object in the
 * Manager, and that object lives until PlayChargeEnd removes it. When the count is used up, the
 * step routes to the injected next process.
 */
using System.Collections.Generic;
using Core.Data;
using Core.Data.Value;
using Core.Utility;
using Core.Command.Communication;
using Core.DependencyInjection;
using Core.Process;


namespace Game.Battle
{
    public class PlayCharge : Behavior
    {
        /// <summary>
        /// Cards still to move; replaced by the injected Count.
        /// </summary>
        private int count = 1;
        private bool wait;
        private string nextProcess;
        private string player;
        private Arguments nextArgs;
        private string nextArgsName;

        public PlayCharge()
        {
        }

        protected internal override ProcessResult Processing(ProcessingParam param)
        {
            var result = ProcessResult.Running;

            // While waiting, only a "Continue" command moves on; with no command or another name
            // the result stays Running.
            if (wait)
            {
                if (param.communicator.HasCommand)
                {
                    var command = param.communicator.GetCommand();
                    var commObj = new JSONCommunicateObject();
                    commObj.ConvertFromJson(command);

                    if (commObj.name == "Continue")
                    {
                        result = ChargeProcess(param);
                    }
                }
            }
            else
            {
                result = ChargeProcess(param);
            }

            return result;
        }

        private ProcessResult ChargeProcess(ProcessingParam param)
        {
            var result = ProcessResult.Running;

            if(count > 0)
            {
                var manager = Singleton<Manager>.Instance;
                var playerObj = manager.GetObject(player);
                var grave = playerObj.GetObject("Grave");
                var library = playerObj.GetObject("Library");
                var temp = manager.GetObject("ChargeTemp");
                // On the first pass, a "ChargeTemp" snapshot of the player, the cost and the first
                // Count grave cards is recorded, and later steps reuse it. If the grave holds fewer
                // than Count cards, all of them are recorded.
                if(temp == null)
                {
                    temp = new Core.Data.Object();
                    manager.Set("ChargeTemp", temp);
                    temp.AddValue("Player", new String(player));
                    temp.AddValue("Cost", new Integer(count));
                    var tempCard = new Core.Data.Object();
                    temp.AddObject("Card", tempCard);
                    // Only the first Min(count, grave size) keys are taken, so GetRange never runs
                    // past the grave.
                    var graveKeys = new List<string>(grave.GetObjectKeys()).GetRange(0, System.Math.Min(count, grave.GetObjectKeys().Length));
                    foreach(var key in graveKeys)
                    {
                        var graveCard = grave.GetObject(key);
                        tempCard.AddObject(key, graveCard);
                    }
                }
                var graveKeyArray = grave.GetObjectKeys();
                // The size check comes after the snapshot, so a grave smaller than the count still
                // leaves a ChargeTemp recording what was there. Example: Count 2 with one grave
                // card records that card and then finishes without moving it.
                if(graveKeyArray.Length < count)
                {
                    return ProcessResult.Finish;
                }
                // Takes the grave's first key each time and re-keys the card in the library by its
                // DataId, not by the grave key.
                var card = grave.PopObject(graveKeyArray[0]);
                card.GetValue("CardState").Overwrite(new String("Library"));
                card.GetValue("State").Overwrite(new String("Chage"));
                var dataId = card.GetValue("DataId").ValueToString();
                library.AddObject(dataId, card);

                var communication = new JSONCommunicateObject();
                communication.SetName("Play");
                communication.SetValue("Host", player);
                communication.SetValue("Prefab", "Charge");
                // The client is pointed at the card's new library path.
                communication.SetValue("Card", string.Format("{0}/Library/{1}", player, dataId));
                param.communicator.Send(communication.ConvertToJson());

                // Example with Count 2 and three grave cards: two cards move on two calls, count
                // reaches 0, and the next "Continue" enters the else branch.
                count--;
                wait = true;
                result = ProcessResult.Break;
            }
            else
            {
                // Clearing wait means later calls come straight back to this branch and set the
                // same routing again.
                wait = false;
                if (!string.IsNullOrEmpty(nextProcess))
                {
                    param.nextProcess = nextProcess;
                    if (nextArgs != null)
                    {
                        param.args = new ArgumentsContainer();
                        param.args.Set(nextArgsName, nextArgs);
                    }
                }
                result = ProcessResult.Running;
            }
            return result;
        }

        public override void ArgumentsInjection(Arguments args)
        {
            if (args != null)
            {
                var countValue = args.GetValue("Count");
                if (countValue != null)
                {
                    count = countValue.ValueToInteger();
                }
                var playerValue = args.GetValue("Player");
                if (playerValue != null)
                {
                    player = playerValue.ValueToString();
                }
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
