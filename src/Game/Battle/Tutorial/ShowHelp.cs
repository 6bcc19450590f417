/*
 * Runs a tutorial step that shows a help image through the communicator. It sends a "Help" JSON
 * command with the resolved ImageName, then waits for the peer's "Continue". The Next and
 * ImageName templates are formatted once per run, on the first Processing call after Setup, using
 * the accessors collected by InstanceInjection. Each call returns Break until Continue arrives.
 * That call then returns Running and, when a Next was given, sets the following process.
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
	public class ShowHelp : Behavior
	{
		private string nextProcess = null;
		/// <summary>
		/// Template for the image name. The formatted value goes to _imageName.
		/// </summary>
		private string ImageName = null;
		
		private bool init = false;
		/// <summary>
		/// Accessors in injection order, used as {0}, {1} and so on.
		/// </summary>
		private List<IAccessor> formatValues;
		private bool isWait = false;
		
		private string _nextProcess;
		private string _imageName;
		
		public ShowHelp ()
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
				this._imageName = this.ImageName;
				
				// An ImageName of "Help{0}" with one accessor whose string form is 4 resolves to
				// "Help4". An out-of-range placeholder throws FormatException.
				if (this.formatValues != null) {
					IAccessor[] args = this.formatValues.ToArray ();
					if (!string.IsNullOrEmpty (this.nextProcess)) {
						this._nextProcess = string.Format (this.nextProcess, args);
					}
					
					if (!string.IsNullOrEmpty (this.ImageName)) {
						this._imageName = string.Format (this.ImageName, args);
					}
				}
				
				this.isWait = false;
			}
			
			// Running is only a default, because both branches below overwrite it.
			Behavior.ProcessResult result = Behavior.ProcessResult.Running;
			if (isWait) {
				result = Behavior.ProcessResult.Break;
				if (param.communicator.HasCommand) {
					string command = param.communicator.GetCommand ();
					Core.Command.Communication.JSONCommunicateObject jsonObject = new Core.Command.Communication.JSONCommunicateObject ();
					jsonObject.ConvertFromJson (command);
					if (jsonObject.name == "Continue") {
						this.isWait = false;
						result = Behavior.ProcessResult.Running;
						// Without a Next, param.nextProcess keeps the caller's value.
						if (!string.IsNullOrEmpty (this._nextProcess)) {
							param.nextProcess = this._nextProcess;
						}
					}
				}
			} else {
				JSONCommunicateObject jsonObject = new Core.Command.Communication.JSONCommunicateObject ();
				jsonObject.SetName ("Help");
				jsonObject.SetValue ("ImageName", _imageName);
				param.communicator.Send (jsonObject.ConvertToJson ());
				// Setting the flag after sending still takes effect before the next call, so Help
				// is sent once per run.
				this.isWait = true;
				result = Behavior.ProcessResult.Break;
			}
			return result;
		}
		
		public override void ArgumentsInjection (Arguments args)
		{
			if (args != null) {
				global::Core.Data.Value.Object next = args.GetValue ("Next");
				if (next != null) {
					this.nextProcess = next.ValueToString ();
				}
				
				global::Core.Data.Value.Object value = args.GetValue ("ImageName");
				if (value != null) {
					this.ImageName = value.ValueToString ();
				}
			}
		}
		
		public override void InstanceInjection (string name, object instance)
		{
			if (this.formatValues == null) {
				this.formatValues = new List<IAccessor> ();
			}
			this.formatValues.Add ((IAccessor)instance);
		}
	}
}
