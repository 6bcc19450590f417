/*
 * Opens the tutorial by sending an "Entry" JSON command and waiting for the peer's "Continue"
 * reply, which selects the Next process. No template formatting is done here.
 */
using Core.Process;
using Core.DependencyInjection;

namespace Game.Battle.Tutorial
{
	public class Entry : Behavior
	{
		private string nextProcess = null;
		private bool wait;
		
		public Entry ()
		{
		}
		
		protected internal override void Setup ()
		{
			// Cleared before base.Setup, so every run begins by sending Entry again.
			this.wait = false;
			base.Setup ();
		}
		
		protected internal override Behavior.ProcessResult Processing (ProcessingParam param)
		{
			Behavior.ProcessResult result = Behavior.ProcessResult.Running;
			if (this.wait) {
				result = Behavior.ProcessResult.Break;
				if (param.communicator.HasCommand) {
					string command = param.communicator.GetCommand ();
					Core.Command.Communication.JSONCommunicateObject jsonObject = new Core.Command.Communication.JSONCommunicateObject ();
					jsonObject.ConvertFromJson (command);
					if (jsonObject.name == "Continue") {
						this.wait = false;
						result = Behavior.ProcessResult.Running;
						// Assigned even when Next was never given, so param.nextProcess may become
						// null.
						param.nextProcess = this.nextProcess;
					}
				}
			} else {
				result = Behavior.ProcessResult.Break;
				this.wait = true;
				Core.Command.Communication.JSONCommunicateObject jsonObject = new Core.Command.Communication.JSONCommunicateObject ();
				jsonObject.SetName ("Entry");
				param.communicator.Send (jsonObject.ConvertToJson ());
			}
			return result;
		}
		
		public override void ArgumentsInjection (Arguments args)
		{
			// args must be non-null here. A missing Next leaves nextProcess unchanged.
			global::Core.Data.Value.Object next = args.GetValue ("Next");
			if (next != null) {
				this.nextProcess = next.ValueToString ();
			}
		}
	}
}
