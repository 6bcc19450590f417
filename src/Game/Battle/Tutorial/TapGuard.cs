/*
 * Runs a tutorial step that tells the communicator peer to apply a tap-guard State, then waits
 * until the peer replies "Continue". The Next and State arguments are templates formatted once per
 * run, on the first Processing call after Setup, with the injected accessors. That call sends a
 * "TapGuard" JSON command and returns Break. Later calls return Break until Continue, which yields
 * Running and, if Next resolved to a non-empty name, sets it as the next process.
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
	public class TapGuard : Behavior
	{
		private string nextProcess = null;
		/// <summary>
		/// Raw State template. The formatted copy goes into _state.
		/// </summary>
		private string state = null;
		
		private string _nextProcess;
		private string _state;
		
		private bool init = false;
		private List<IAccessor> formatValues;
		
		private bool wait = false;
		
		public TapGuard ()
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
				
				// With no accessors the State is sent as written. With accessors, a State of "{0}"
				// and an accessor whose string form is "On" gives "On".
				if (this.formatValues != null) {
					IAccessor[] args = this.formatValues.ToArray ();
					if (!string.IsNullOrEmpty (this.nextProcess)) {
						this._nextProcess = string.Format (this.nextProcess, args);
					}
					
					if (!string.IsNullOrEmpty (this.state)) {
						this._state = string.Format (this.state, args);
					}
				}
				
				// Cleared once per run, so the send branch always runs first.
				this.wait = false;
			}
			
			Behavior.ProcessResult result;
			if (wait) {
				result = Behavior.ProcessResult.Break;
				// If nothing is queued, the call returns Break and polls again later.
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
				jsonObject.SetName ("TapGuard");
				jsonObject.SetValue ("State", this._state);
				param.communicator.Send (jsonObject.ConvertToJson ());
			}
			return result;
		}
		
		/// <summary>
		/// Accessors are appended in arrival order, which sets their placeholder indexes.
		/// </summary>
		public override void InstanceInjection (string name, object instance)
		{
			if (this.formatValues == null) {
				this.formatValues = new List<IAccessor> ();
			}
			this.formatValues.Add ((IAccessor)instance);
		}
		
		/// <summary>
		/// A null args or a missing key leaves the stored strings unchanged.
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
