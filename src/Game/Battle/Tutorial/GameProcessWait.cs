/*
 * Runs a tutorial gate that checks an injected condition on each Processing call. It sends no
 * request of its own and discards any queued command. While the condition fails, it sends a
 * "Repeat" JSON command and returns Break on every call. Once the condition passes, or if none was
 * injected, it returns Running and hands on the Next process, resolved once per run from its
 * template and the injected accessors. With no Next, it only logs "Close".
 */
using UnityEngine;
using System.Collections.Generic;

using Core.Data;
using Core.Process;
using Core.Command;
using Core.Command.Communication;
using Core.DependencyInjection;
using Core.Data.Value.Accessor;

using Game.Battle.Animation;

using Game.Battle.Effect.Condition;

namespace Game.Battle.Tutorial
{
	public class GameProcessWait : Behavior
	{
		private string nextProcess = null;
		private List<IAccessor> formatValues;
		/// <summary>
		/// Set through InstanceInjection under the name "Cond". When null, the gate always passes.
		/// </summary>
		protected Game.Battle.Effect.Condition.IModule condition;
		
		private bool init = false;
		private string _nextProcess;
		private bool isWait;
		
		public GameProcessWait()
		{
		}
		
		protected internal  override void Setup()
		{
			base.Setup();
			this.init = false;
		}
		
		protected internal  override ProcessResult Processing(global::Core.Process.ProcessingParam param)
		{
			if (!init) {
				init = true;
				_nextProcess = this.nextProcess;
				if (this.formatValues != null) {
					Core.Data.Value.Accessor.IAccessor[] args = this.formatValues.ToArray ();
					if (!string.IsNullOrEmpty (this.nextProcess)) {
						this._nextProcess = string.Format (this.nextProcess, args);
					}
				}
			}
			
			// At most one pending command is removed per call, and its content is ignored.
			if (param.communicator.HasCommand) {
				param.communicator.GetCommand ();
			}
			
			ProcessResult result = ProcessResult.Running;
			bool check = true;
			if (this.condition != null) {
				check = this.condition.Check ();
			}
			
			// Repeat is sent again on each failing call, not just once.
			if (!check) {
				result = ProcessResult.Break;
				Core.Command.Communication.JSONCommunicateObject jsonObject = new Core.Command.Communication.JSONCommunicateObject ();
				jsonObject.SetName ("Repeat");
				param.communicator.Send (jsonObject.ConvertToJson ());
			} else if (!string.IsNullOrEmpty (this._nextProcess)) {
				param.nextProcess = this._nextProcess;
			} else {
				Debug.Log ("Close");
			}
			return result;
		}
		
		public  override void ArgumentsInjection(Arguments args)
		{
			if (args != null) {
				Core.Data.Value.Object next = args.GetValue("Next");
				if (next != null) {
					this.nextProcess = next.ValueToString();
				}
			}
		}
		
		public  override void InstanceInjection(string name, object instance)
		{
			// "Cond" is routed to the condition. Any other name is treated as a format accessor,
			// and the order of the switch labels does not matter.
			switch (name) {
			default:
				if (this.formatValues == null) {
					this.formatValues = new List<IAccessor> ();
				}
				this.formatValues.Add ((IAccessor)instance);
				break;
			case "Cond":
				this.condition = (Game.Battle.Effect.Condition.IModule)instance;
				break;
			}
		}
	}
}
