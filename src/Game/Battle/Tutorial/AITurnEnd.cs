/*
 * Runs a tutorial step that signals the end of the AI's turn by sending an "AITurnEnd" JSON
 * command with no values, then waits for the peer to answer "Continue". The only setting is Next,
 * a template formatted once per run on the first Processing call after Setup, using the accessors
 * collected by InstanceInjection. Each call returns Break until Continue arrives. That call then
 * returns Running and sets the next process when one is given.
 */
using UnityEngine;
using System.Collections.Generic;

using Core.Data;
using Core.Process;
using Core.Command;
using Core.Data.Value.Accessor;
using Core.DependencyInjection;

using Game.Battle.Animation;
using Game.Battle.Effect.Condition;
using Core.Command.Communication;

namespace Game.Battle.Tutorial
{
	public class AITurnEnd : Behavior
	{
		/// <summary>
		/// Template for the following process name, which is kept raw so it can be re-formatted
		/// after Setup.
		/// </summary>
		private string nextProcess = null;
		
		private string _nextProcess;
		
		private bool init = false;
		private List<IAccessor> formatValues;
		
		private bool wait = false;
		
		public AITurnEnd()
		{
		}
		
		protected internal override void Setup ()
		{
			base.Setup ();
			this.init = false;
		}
		
		protected internal override Behavior.ProcessResult Processing (ProcessingParam param)
		{
			if (!this.init) {
				this.init = true;
				
				this._nextProcess = this.nextProcess;
				
				// Accessor i fills placeholder {i}. An index beyond the list throws
				// FormatException.
				if (this.formatValues != null) {
					IAccessor[] args = this.formatValues.ToArray ();
					if (!string.IsNullOrEmpty (this.nextProcess)) {
						this._nextProcess = string.Format (this.nextProcess, args);
					}
				}
				
				this.wait = false;
			}
			
			Behavior.ProcessResult result;
			if (wait) {
				result = Behavior.ProcessResult.Break;
				// When no command is queued, the step just returns Break and checks again on the
				// next call.
				if (param.communicator.HasCommand) {
					string command = param.communicator.GetCommand ();
					Core.Command.Communication.JSONCommunicateObject jsonObject = new Core.Command.Communication.JSONCommunicateObject ();
					jsonObject.ConvertFromJson (command);
					if (jsonObject.name == "Continue") {
						this.wait = false;
						result = Behavior.ProcessResult.Running;
						if (!string.IsNullOrEmpty (this._nextProcess)) {
							param.nextProcess = this._nextProcess;
						}
					}
				}
			} else {
				result = Behavior.ProcessResult.Break;
				this.wait = true;
				Core.Command.Communication.JSONCommunicateObject jsonObject = new Core.Command.Communication.JSONCommunicateObject ();
				jsonObject.SetName ("AITurnEnd");
				param.communicator.Send (jsonObject.ConvertToJson ());
			}
			return result;
		}
		
		
		/// <summary>
		/// All instances go into the format list whatever their name.
		/// </summary>
		public override void InstanceInjection (string name, object instance)
		{
			if (this.formatValues == null) {
				this.formatValues = new List<IAccessor> ();
			}
			this.formatValues.Add ((IAccessor)instance);
		}
		
		public override void ArgumentsInjection (Arguments args)
		{
			if (args == null) {
				return;
			}
			
			Core.Data.Value.Object obj =	args.GetValue ("Next");
			if (obj != null) {
				this.nextProcess = obj.ValueToString ();
			}
		}
	}
}
