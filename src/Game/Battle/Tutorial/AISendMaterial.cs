/*
 * Runs one tutorial step that tells the communicator peer to send a material, identified by a Key
 * for a Player, then blocks until the peer replies "Continue". On the first Processing call after
 * Setup, the Next, Key and Player templates are formatted once with the injected accessors. The
 * "AISendMaterial" JSON command then goes out, and the step returns Break. Later calls stay at
 * Break, reading one pending command per call, until Continue turns the result to Running and
 * passes on the next process.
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
	public class AISendMaterial : Behavior
	{
		/// <summary>
		/// Unformatted values from ArgumentsInjection. They are reused as the source for every run.
		/// </summary>
		private string nextProcess = null;
		private string key = null;
		private string player = null;
		
		private string _nextProcess;
		private string _key;
		private string _player;
		
		private bool init = false;
		/// <summary>
		/// Filled by InstanceInjection, with the list position giving the placeholder index.
		/// </summary>
		private List<IAccessor> formatValues;
		
		private bool wait = false;
		
		public AISendMaterial()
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
				this._key = this.key;
				this._player = this.player;
				
				// A Key of "{0}_{1}" with two accessors whose string forms are "A" and "7"
				// resolves to "A_7". Without accessors, any braces stay literal.
				if (this.formatValues != null) {
					IAccessor[] args = this.formatValues.ToArray ();
					if (!string.IsNullOrEmpty (this.nextProcess)) {
						this._nextProcess = string.Format (this.nextProcess, args);
					}
					
					if (!string.IsNullOrEmpty (this.key)) {
						this._key = string.Format (this.key, args);
					}
					
					if (!string.IsNullOrEmpty (this.player)) {
						this._player = string.Format (this.player, args);
					}
				}
				
				// Cleared here so a step reused after Setup always sends its command again instead
				// of waiting straight away.
				this.wait = false;
			}
			
			Behavior.ProcessResult result;
			if (wait) {
				result = Behavior.ProcessResult.Break;
				if (param.communicator.HasCommand) {
					string command = param.communicator.GetCommand ();
					Core.Command.Communication.JSONCommunicateObject jsonObject = new Core.Command.Communication.JSONCommunicateObject ();
					jsonObject.ConvertFromJson (command);
					if (jsonObject.name == "Continue") {
						this.wait = false;
						result = Behavior.ProcessResult.Running;
						// If Next is missing or empty, param.nextProcess is left as the caller set
						// it.
						if (!string.IsNullOrEmpty (this._nextProcess)) {
							param.nextProcess = this._nextProcess;
						}
					}
				}
			} else {
				result = Behavior.ProcessResult.Break;
				this.wait = true;
				Core.Command.Communication.JSONCommunicateObject jsonObject = new Core.Command.Communication.JSONCommunicateObject ();
				jsonObject.SetName ("AISendMaterial");
				jsonObject.SetValue ("Key", this._key);
				jsonObject.SetValue ("Player", this._player);
				param.communicator.Send (jsonObject.ConvertToJson ());
			}
			return result;
		}
		
		
		public override void InstanceInjection (string name, object instance)
		{
			if (this.formatValues == null) {
				this.formatValues = new List<IAccessor> ();
			}
			this.formatValues.Add ((IAccessor)instance);
		}
		
		/// <summary>
		/// A null args leaves all three values unchanged.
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
			
			obj = args.GetValue ("Key");
			if (obj != null) {
				this.key = obj.ValueToString ();
			}
			
			obj = args.GetValue ("Player");
			if (obj != null) {
				this.player = obj.ValueToString ();
			}
		}
	}
}
