/*
 * Runs one tutorial step that asks the peer on the other end of the communicator to play an attack
 * animation between two targets, then pauses until the peer answers. ArgumentsInjection stores the
 * Next, From and To strings as templates, and InstanceInjection collects accessors that fill their
 * placeholders. The first Processing call after Setup resolves the templates, sends an
 * "AIAttackAnima" JSON command and returns Break. Later calls keep returning Break until a
 * "Continue" command arrives.
 */
using UnityEngine;
using System.Collections.Generic;

using Core.Data;
using Core.Process;
using Core.Data.Value.Accessor;
using Core.DependencyInjection;

using Game.Battle.Animation;
using Game.Battle.Effect.Condition;

namespace Game.Battle.Tutorial
{
	public class AIAttackAnima : Behavior
	{
		/// <summary>
		/// Raw templates. The underscored fields hold the resolved copies, so each run after Setup
		/// formats these unchanged templates again.
		/// </summary>
		private string nextProcess = null;
		private string from = null;
		private string to = null;
		
		private string _nextProcess;
		private string _from;
		private string _to;
		
		private bool init = false;
		/// <summary>
		/// Format arguments in injection order. The first accessor fills {0} and the second fills
		/// {1}.
		/// </summary>
		private List<IAccessor> formatValues;
		
		private bool wait = false;
		
		public AIAttackAnima ()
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
				this._from = this.from;
				this._to = this.to;
				
				// With no accessors, the templates are used as given. With accessors, a From of
				// "Card{0}" and one accessor whose string form is 3 becomes "Card3". A placeholder
				// index past the list's end makes string.Format throw FormatException.
				if (this.formatValues != null) {
					IAccessor[] args = this.formatValues.ToArray ();
					if (!string.IsNullOrEmpty (this.nextProcess)) {
						this._nextProcess = string.Format (this.nextProcess, args);
					}
					
					if (!string.IsNullOrEmpty (this.from)) {
						this._from = string.Format (this.from, args);
					}
					
					if (!string.IsNullOrEmpty (this.to)) {
						this._to = string.Format (this.to, args);
					}
				}
				
				this.wait = false;
			}
			
			Behavior.ProcessResult result;
			if (wait) {
				result = Behavior.ProcessResult.Break;
				// A command with any other name is still fetched but ignored, and the call stays
				// at Break.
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
				jsonObject.SetName ("AIAttackAnima");
				jsonObject.SetValue ("From", this._from);
				jsonObject.SetValue ("To", this._to);
				param.communicator.Send (jsonObject.ConvertToJson ());
			}
			return result;
		}
		
		
		/// <summary>
		/// The name is ignored. Every instance must be an IAccessor, or the cast throws
		/// InvalidCastException.
		/// </summary>
		public override void InstanceInjection (string name, object instance)
		{
			if (this.formatValues == null) {
				this.formatValues = new List<IAccessor> ();
			}
			this.formatValues.Add ((IAccessor)instance);
		}
		
		/// <summary>
		/// Absent keys keep their previous values.
		/// </summary>
		public override void ArgumentsInjection (Arguments args)
		{
			if (args == null) {
				return;
			}
			
			Core.Data.Value.Object obj =	args.GetValue ("Next");
			if (obj != null) {
				this.nextProcess = obj.ValueToString ();
			}
			
			obj = args.GetValue ("From");
			if (obj != null) {
				this.from = obj.ValueToString ();
			}
			
			obj = args.GetValue ("To");
			if (obj != null) {
				this.to = obj.ValueToString ();
			}
		}
	}
}
