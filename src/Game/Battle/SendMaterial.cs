/*
 * Discards a card from a player's hand to a grave and plays the matching animation. When the
 * player's "CurDiscardSetCnt" is above zero it moves the card named by Key, lowers that counter by
 * one, sends a "SendMaterial" play message and waits. While waiting, any command other than
 * "Continue" returns Break.
 */
using UnityEngine;
using Core.Process;
using Core.Data.Value;
using Core.Data;
using Core.Utility;
using Core.DependencyInjection;
using Core.Command.Communication;

namespace Game.Battle
{
	public class SendMaterial : Behavior
	{
		private string Player;
		private string ToPlayer;
		private string Key;
		private bool wait;

        protected internal override void Setup()
		{
			wait = false;
			base.Setup();
		}

		protected internal override ProcessResult Processing(ProcessingParam param)
		{
			var result = ProcessResult.Running;
			if(wait)
			{
				if(param.communicator.HasCommand)
				{
					var com = new JSONCommunicateObject();
					com.ConvertFromJson(param.communicator.GetCommand());
					// On "Continue" the step returns Running and ends; the card is discarded once.
					if(com.name == "Continue")
					{
						// Clearing wait sends the next call through the discard branch again,
						// which runs while the counter stays above zero and Key still resolves.
						wait = false;
					}
					else
					{
						result = ProcessResult.Break;
					}
				}
			}
			else
			{
				var player = Player;
				var toPlayer = ToPlayer;
				var hand = Singleton<Manager>.Instance.GetObject(player + "/Hand");
	            var card = Singleton<Manager>.Instance.GetObject(Key);
	            // Despite its name, this holds ToPlayer's grave.
	            var library = Singleton<Manager>.Instance.GetObject(toPlayer + "/Grave");

		        var setCount = Singleton<Manager>.Instance.GetValue(player + "/CurDiscardSetCnt");
		        // With a counter of zero nothing moves and the step returns Running.
		        if (setCount.ValueToInteger() > 0)
				{
				    card.GetValue("CardState").Overwrite(new String("Grave"));
				    library.AddObject(card.GetValue("DataId").ValueToString(), card);
				    // The card is added and removed by its DataId, so the hand must key the card
				    // by DataId for the removal to find it.
				    hand.RemoveObject(card.GetValue("DataId").ValueToString());
                    // Example: a counter of 2 becomes 1 through the value subtraction.
                    Singleton<Manager>.Instance.GetValue(player + "/CurDiscardSetCnt").Overwrite(setCount - (Core.Data.Value.Object)new Integer(1));

                    var com = new JSONCommunicateObject();
					com.SetName("Play");
					com.SetValue("Prefab", "SendMaterial");
					com.SetValue("Player", Player);
					com.SetValue("ToPlayer", ToPlayer);
					// The client is given the card's path in the receiving grave, not the Key it
					// came from.
					com.SetValue("Key", toPlayer + "/Grave/" + card.GetValue("DataId").ValueToString());
					param.communicator.Send(com.ConvertToJson());
					wait = true;
					result = ProcessResult.Break;
				}
			}

			return result;
		}

        public override void ArgumentsInjection(Arguments args)
		{
			if (args != null)
			{
                var player = args.GetValue("Player");
				if (player != null)
				{
					Player = player.ValueToString();
				}
                var toPlayer = args.GetValue("ToPlayer");
				if (toPlayer != null)
				{
					ToPlayer = toPlayer.ValueToString();
				}
                var key = args.GetValue("Key");
				if (key != null)
				{
					Key = key.ValueToString();
				}
			}
		}
	}
}
