/*
 * Asks the client to play a sound and waits for it. On the first call after Setup it resolves
 * Name, Player, Type and Wait, using the injected accessors as string.Format arguments when there
 * are any. It then sends one "Sound" play message and routes to Next once a "Continue" command
 * arrives.
 */
using UnityEngine;
using Core.Process;
using Core.Data.Value;
using System.Collections.Generic;
using Core.Data;
using Revolve.Utility.MonoBehaviour;
using Core.Utility;
using Core.DependencyInjection;
using Core.Command.Communication;
using Core.Data.Value.Accessor;

namespace Game.Battle
{
	public class PlaySound : Behavior
	{
		private string nextProcess;
		private string Name;
		private string Player;
		private string type;
		private string waitState;
		private bool isWait;
		private string valueName;
		private string valuePlayer;
		private string valueType;
		private string valuewaitState;
		/// <summary>
		/// Reset by Setup, so the format values are read again on every run and not only once per
		/// instance.
		/// </summary>
		private bool init;
		List<IAccessor> formatValues;

        protected internal override void Setup()
		{
			base.Setup();
			isWait = false;
			init = false;
		}

		protected internal override ProcessResult Processing(ProcessingParam param)
		{
			if (!init)
			{
				init = true;
				valueName = Name;
				valuePlayer = Player;
				valueType = type;
				valuewaitState = waitState;
				// Each field is formatted with the same arguments. Example: Name "Hit{0}" with one
				// accessor becomes "Hit" followed by that accessor's text.
				if (formatValues != null)
				{
					var array = formatValues.ToArray();
					valueName = string.Format(Name, array);
					valuePlayer = string.Format(Player, array);
					valueType = string.Format(type, array);
					valuewaitState = string.Format(waitState, array);
				}
			}

			var result = ProcessResult.Running;

			if (isWait)
			{
				if (param.communicator.HasCommand)
				{
					var command = param.communicator.GetCommand();
					var commObj = new JSONCommunicateObject();
					commObj.ConvertFromJson(command);
					// The step waits for "Continue" whatever Wait value was sent; that value only
					// goes to the client.
					if (commObj.name == "Continue")
					{
						param.nextProcess = nextProcess;
						result = string.IsNullOrEmpty(param.nextProcess) ? ProcessResult.Finish : ProcessResult.Running;
					}
				}
			}
			else
			{
				var commObj = new JSONCommunicateObject();
				commObj.SetName("Play");
				commObj.SetValue("Prefab", "Sound");
				commObj.SetValue("Player", valuePlayer);
				commObj.SetValue("Name", valueName);
				commObj.SetValue("Type", valueType);
				commObj.SetValue("Wait", valuewaitState);
				param.communicator.Send(commObj.ConvertToJson());
				isWait = true;
				result = ProcessResult.Break;
			}
			return result;
		}

        public override void ArgumentsInjection(Arguments args)
		{
            var next = args.GetValue("Next");
            if (next != null)
			{
				nextProcess = next.ValueToString();
			}

            var player = args.GetValue("Player");
			if (player != null)
			{
				Player = player.ValueToString();
			}
            var name = args.GetValue("Name");
			if (name != null)
			{
				Name = name.ValueToString();
			}
            var _type = args.GetValue("Type");
			if (_type != null)
			{
				type = _type.ValueToString();
			}
			var wait = args.GetValue("Wait");
			if (wait != null)
			{
				waitState = wait.ValueToString();
			}
		}

		public override void InstanceInjection(string name, object instance)
		{
			if (formatValues == null)
			{
				formatValues = new List<IAccessor>();
			}
			formatValues.Add((IAccessor)instance);
		}

	}
}
