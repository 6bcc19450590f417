/*
 * Shows an effect on the client and waits for it to finish. Setup turns the step on only when both
 * Text and Prefab were injected. An active step formats the text, sends one "Play" message, and
 * then waits for a "Continue" command before routing to Next. Accessors added through
 * InstanceInjection become the format arguments in the order they were injected.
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
	public class PlayEffect : Behavior
	{
		private string displayText;
		private string prefabName;
		private string nextProcess;
        private bool wait;

        private bool active;
        private List<IAccessor> formatValues;

        protected internal override void Setup()
		{
            // Computed from injected values, so ArgumentsInjection has to run before Setup; an
            // inactive step returns Running without sending anything.
            active = !(string.IsNullOrEmpty(displayText) || string.IsNullOrEmpty(prefabName));
            wait = false;
		}

		protected internal override ProcessResult Processing(ProcessingParam param)
		{
			var result = ProcessResult.Running;

            if(active)
            {
                if(wait)
                {
                    if (param.communicator.HasCommand)
                    {
                        var command = param.communicator.GetCommand();
                        var commObj = new JSONCommunicateObject();
                        commObj.ConvertFromJson(command);
                        if (commObj.name == "Continue")
                        {
                            param.nextProcess = nextProcess;
                            // Finish when no Next was injected, otherwise Running with the next
                            // process set.
                            result = string.IsNullOrEmpty(param.nextProcess) ? ProcessResult.Finish : ProcessResult.Running;
                        }
                    }
                }
                else
                {
                    var text = displayText;
                    if (formatValues != null)
                    {
                        // Accessors fill {0}, {1} and so on in injection order.
                        text = string.Format(displayText, formatValues.ToArray());
                    }
                    // Turns a literal backslash-n in the text into a real newline and drops a
                    // literal backslash-r, so "A\nB" written in data shows as two lines.
                    text = text.Replace("\\n", "\n");
                    text = text.Replace("\\r", string.Empty);
                    {
                        var commObj = new JSONCommunicateObject();
                        commObj.SetName("Play");
                        commObj.SetValue("Prefab", prefabName);
                        commObj.SetValue("Text", text);
                        param.communicator.Send(commObj.ConvertToJson());
                        result = ProcessResult.Break;
                        wait = true;
                    }
                }
            }

            return result;
		}

        public override void InstanceInjection(string name, object instance)
        {
            if(formatValues == null)
            {
                formatValues = new List<IAccessor>();
            }
            formatValues.Add((IAccessor)instance);
        }

        public override void ArgumentsInjection(Arguments args)
		{
            var prefab = args.GetValue("Prefab");
			if (prefab != null)
			{
                prefabName = prefab.ValueToString();
			}
			var text = args.GetValue("Text");
			if (text != null)
			{
				displayText = text.ValueToString();
			}
            var next = args.GetValue("Next");
			if (next != null)
			{
				nextProcess = next.ValueToString();
			}
		}
	}
}
