/*
 * Runs a tutorial step that asks the communicator peer to highlight or select a field zone. It
 * sends a "SelectFieldZone" JSON command with Position and Effect strings, then blocks until
 * "Continue". The Next, Position and Effect settings are templates resolved once per run, on the
 * first Processing call after Setup, with the injected accessors as string.Format arguments. The
 * step returns Break while waiting, and returns Running on Continue, when the next process is
 * passed on if given.
 */
using System.Collections.Generic;

using Core.Command.Communication;
using Core.Process;
using Core.DependencyInjection;
using Core.Data.Value.Accessor;

namespace Game.Battle.Tutorial
{
	public class SelectFieldZone : Behavior
	{
		private string nextProcess = null;
		/// <summary>
		/// Raw template. _position holds the formatted result that is actually sent.
		/// </summary>
		private string position = null;
		private string effect = null;
		
		private string _nextProcess;
		private string _position;
		private string _effect;
		
		private bool init = false;
		private List<IAccessor> formatValues;
		
		private bool wait = false;
		
		public SelectFieldZone ()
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
				this._position = this.position;
				this._effect = this.effect;
				
				// When no accessors were injected, the strings are sent exactly as supplied. Empty
				// or null templates are never formatted.
				if (this.formatValues != null) {
					IAccessor[] args = this.formatValues.ToArray ();
					if (!string.IsNullOrEmpty (this.nextProcess)) {
						this._nextProcess = string.Format (this.nextProcess, args);
					}
					
					// A Position of "{0}-{1}" with accessors whose string forms are 2 and 3
					// becomes "2-3".
					if (!string.IsNullOrEmpty (this.position)) {
						this._position = string.Format (this.position, args);
					}
					
					if (!string.IsNullOrEmpty (this.effect)) {
						this._effect = string.Format (this.effect, args);
					}
				}
				
				// Resetting here makes each run after Setup start by sending its command.
				this.wait = false;
			}
			
			Behavior.ProcessResult result;
			if (wait) {
				result = Behavior.ProcessResult.Break;
				// A queued command that is not Continue is consumed without effect.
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
				jsonObject.SetName ("SelectFieldZone");
				jsonObject.SetValue ("Position", this._position);
				jsonObject.SetValue ("Effect", this._effect);
				param.communicator.Send (jsonObject.ConvertToJson ());
			}
			return result;
		}
		
		/// <summary>
		/// The injection name is not used, and the list only grows across calls.
		/// </summary>
		public override void InstanceInjection (string name, object instance)
		{
			if (this.formatValues == null) {
				this.formatValues = new List<IAccessor> ();
			}
			this.formatValues.Add ((IAccessor)instance);
		}
		
		/// <summary>
		/// A null args is ignored, and an absent key leaves that field unchanged.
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
			
			obj = args.GetValue ("Position");
			if (obj != null) {
				this.position = obj.ValueToString ();
			}
			
			obj = args.GetValue ("Effect");
			if (obj != null) {
				this.effect = obj.ValueToString ();
			}
		}
	}
}
