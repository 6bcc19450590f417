/*
 * Runs a tutorial step that asks the communicator peer to have the player pick a given card from
 * the hand. It sends a "HandSelect" JSON command carrying CardId and then waits for "Continue".
 * The Next and CardId templates are formatted once per run, on the first Processing call after
 * Setup, with the accessors gathered by InstanceInjection in their injection order. Every call
 * returns Break until Continue arrives. That call returns Running and sets the next process.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

using Core.Data;
using Core.Process;
using Core.Command;
using Core.Command.Communication;
using Core.DependencyInjection;
using Core.Data.Value.Accessor;

using Game.Battle.Animation;


namespace Game.Battle.Tutorial
{
	public  class HandSelect : Behavior
	{
		private string nextProcess = null;
		private string cardId = null;
		
		private string _nextProcess;
		private string _cardId;
		
		/// <summary>
		/// Placeholder {n} takes the nth injected accessor.
		/// </summary>
		private List<IAccessor> formatValues;
		
		private bool init = false;
		
		/// <summary>
		/// Cleared only when Continue arrives. Neither Setup nor the first-call block resets it.
		/// </summary>
		private bool isWait;
		
		public HandSelect ()
		{
		}
		
		protected internal override void Setup ()
		{
			base.Setup ();
			this.init = false;
		}
		
		protected internal override ProcessResult Processing (global::Core.Process.ProcessingParam param)
		{
			if (!this.init) {
				this.init = true;
				
				this._nextProcess = this.nextProcess;
				this._cardId = this.cardId;
				
				if (this.formatValues != null) {
					IAccessor[] args = this.formatValues.ToArray ();
					if (!string.IsNullOrEmpty (this.nextProcess)) {
						this._nextProcess = string.Format (this.nextProcess, args);
					}
					// For example, a CardId of "{0}" with one accessor whose string form is 12
					// resolves to "12".
					if (!string.IsNullOrEmpty (this.cardId)) {
						this._cardId = string.Format (this.cardId, args);
					}
				}
			}
			
			ProcessResult result;
			if (isWait) {
				result = ProcessResult.Break;
				if (param.communicator.HasCommand) {
					string command = param.communicator.GetCommand ();
					Core.Command.Communication.JSONCommunicateObject jsonObject = new Core.Command.Communication.JSONCommunicateObject ();
					jsonObject.ConvertFromJson (command);
					if (jsonObject.name == "Continue") {
						this.isWait = false;
						result = ProcessResult.Running;
						// The resolved name is assigned even when null or empty, so it replaces
						// whatever the caller had set.
						param.nextProcess = this._nextProcess;
					}
				}
			} else {
				result = ProcessResult.Break;
				// Set at the same time as the send, so the next call only listens and does not
				// send a second HandSelect.
				this.isWait = true;
				Core.Command.Communication.JSONCommunicateObject jsonObject = new Core.Command.Communication.JSONCommunicateObject ();
				jsonObject.SetName ("HandSelect");
				jsonObject.SetValue ("CardId", this._cardId);
				param.communicator.Send (jsonObject.ConvertToJson ());
			}
			return result;
		}
		
		
		public override void ArgumentsInjection (Arguments args)
		{
			if (args == null) {
				return;
			}
			
			Core.Data.Value.Object obj = args.GetValue ("Next");
			
			if (obj != null) {
				this.nextProcess = obj.ValueToString ();
			}
			
			// Missing keys keep their earlier values.
			obj = args.GetValue ("CardId");
			
			if (obj != null) {
				this.cardId = obj.ValueToString ();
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
