/*
 * Runs a tutorial step that tells the communicator peer to use a gimmick by sending a value-less
 * "UseGimmick" JSON command, then waits for a "Continue" reply. The only setting, Next, is a
 * template formatted once per run, on the first Processing call after Setup, with the injected
 * accessors. Calls return Break while waiting. Continue makes the call return Running and sets the
 * next process when Next resolved to a non-empty name.
 */
using System.Collections.Generic;

using Core.Command.Communication;
using Core.Process;
using Core.DependencyInjection;
using Core.Data.Value.Accessor;

namespace Game.Battle.Tutorial
{
	public class UseGimmick : Behavior
	{
		private string nextProcess = null;
		
		private string _nextProcess;
		
		private bool init = false;
		private List<IAccessor> formatValues;
		
		/// <summary>
		/// True after the command is sent, and false again once Continue is received.
		/// </summary>
		private bool wait = false;
		
		public UseGimmick ()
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
				
				// A Next of "Step{0}" with one accessor whose string form is 5 becomes "Step5".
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
				// At most one command is read per call.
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
				jsonObject.SetName ("UseGimmick");
				param.communicator.Send (jsonObject.ConvertToJson ());
			}
			return result;
		}
		
		
		/// <summary>
		/// The list keeps growing if instances are injected again.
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
