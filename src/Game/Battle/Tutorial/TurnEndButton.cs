/*
 * Runs a tutorial step that sets the state of the turn-end button through the communicator. It
 * sends a JSON command named "TurnEndState" carrying State, then waits for a "Continue" reply. The
 * Next and State templates are resolved with string.Format once per run, on the first Processing
 * call after Setup, with the injected accessors as arguments. Every call returns Break until
 * Continue arrives. That call returns Running and passes on a non-empty Next.
 */
using UnityEngine;
using System.Collections.Generic;

using Core.Command.Communication;
using Core.Process;
using Core.DependencyInjection;
using Core.Data;
using Core.Data.Value.Accessor;

namespace Game.Battle.Tutorial
{
	public class TurnEndButton : Behavior
	{
		private string nextProcess = null;
		/// <summary>
		/// Template for the button state. Only the formatted _state is sent.
		/// </summary>
		private string state = null;
		
		private string _nextProcess;
		private string _state;
		
		private bool init = false;
		private List<IAccessor> formatValues;
		
		private bool wait = false;
		
		public TurnEndButton ()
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
				this._state = this.state;
				
				// For example, a State of "{1}" with two accessors uses the second accessor's
				// string form. With only one accessor, string.Format throws FormatException.
				if (this.formatValues != null) {
					IAccessor[] args = this.formatValues.ToArray ();
					if (!string.IsNullOrEmpty (this.nextProcess)) {
						this._nextProcess = string.Format (this.nextProcess, args);
					}
					
					if (!string.IsNullOrEmpty (this.state)) {
						this._state = string.Format (this.state, args);
					}
				}
				
				// Reset inside the first-call block so a rerun sends TurnEndState again.
				this.wait = false;
			}
			
			Behavior.ProcessResult result;
			if (wait) {
				result = Behavior.ProcessResult.Break;
				if (param.communicator.HasCommand) {
					string command = param.communicator.GetCommand ();
					Core.Command.Communication.JSONCommunicateObject jsonObject = new Core.Command.Communication.JSONCommunicateObject ();
					jsonObject.ConvertFromJson (command);
					// Any other command name is fetched and ignored, keeping the step at Break.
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
				jsonObject.SetName ("TurnEndState");
				jsonObject.SetValue ("State", this._state);
				param.communicator.Send (jsonObject.ConvertToJson ());
			}
			return result;
		}
		
		/// <summary>
		/// Accessors are added under any name.
		/// </summary>
		public override void InstanceInjection (string name, object instance)
		{
			if (this.formatValues == null) {
				this.formatValues = new List<IAccessor> ();
			}
			this.formatValues.Add ((IAccessor)instance);
		}
		
		/// <summary>
		/// Only keys that are present overwrite the stored strings.
		/// </summary>
		public override void ArgumentsInjection (Arguments args)
		{
			if (args == null) {
				return;
			}
			
			Core.Data.Value.Object obj = args.GetValue ("Next");
			if (obj != null) {
				this.nextProcess = obj.ValueToString ();
			}
			
			obj = args.GetValue ("State");
			if (obj != null) {
				this.state = obj.ValueToString ();
			}
		}
	}
}
