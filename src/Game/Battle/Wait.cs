/*
 * Pause step that sends a Wait state message with a random time, then waits for a Continue command
 * before moving to the configured next process.
 */
using UnityEngine;
using Core.Data;
using Core.Command.Communication;

namespace Game.Battle
{
	public class Wait : Core.Process.Behavior
	{
		int min = 1;
		int max = 2;
		
		bool wait;
		
		string nextProcess;
		
		public Wait ()
		{
		}
		
		protected internal override void Setup(){
			// With Min 1 and Max 2, max becomes 3, so Random.Range returns 1 or 2; Setup adds one
			// to whatever max holds when it runs.
			this.max += 1;//RangeはMax値は不等値なので
			this.wait = false;
		}
		
		protected internal override ProcessResult Processing (Core.Process.ProcessingParam param)
		{

			Core.Process.Behavior.ProcessResult result = Core.Process.Behavior.ProcessResult.Running;
			
			if (this.wait) {
				if (param.communicator.HasCommand) {
					string text = param.communicator.GetCommand();

					JSONCommunicateObject command = new JSONCommunicateObject ();
					command.ConvertFromJson (text);
					if (command.name == "Continue") {
						param.nextProcess = this.nextProcess;
						// Without a Next argument, nextProcess stays empty and the step returns
						// Running instead of Finish.
						result = string.IsNullOrEmpty(param.nextProcess) ? Core.Process.Behavior.ProcessResult.Running : Core.Process.Behavior.ProcessResult.Finish;
					}					
				}
			}else{
				int time = 0;

				// When min is not below the raised max, as with Min 5 and Max 2, the time is
				// simply min.
				if(this.min < this.max){
					time = Random.Range(this.min,this.max);
				}else{
					time = this.min;
				}

				JSONCommunicateObject communicate = new JSONCommunicateObject ();
				communicate.SetName ("State");
				communicate.SetValue("Name","Wait");
				communicate.SetValue("Time",time.ToString());
				param.communicator.Send (communicate.ConvertToJson ());
				this.wait = true;
				result = Core.Process.Behavior.ProcessResult.Break;
			}
			
			return result;
		}

		/// <summary>
		/// Arguments are optional; missing ones keep the defaults 1 and 2 and leave no next
		/// process.
		/// </summary>
		public override void ArgumentsInjection (Core.DependencyInjection.Arguments args)
		{	
			if(args!=null){
				Core.Data.Value.Object val;
				
				if ((val = args.GetValue ("Min")) != null) {
					this.min = val.ValueToInteger ();
				}
				if ((val = args.GetValue ("Max")) != null) {
					this.max = val.ValueToInteger ();
				}
				if ((val = args.GetValue ("Next")) != null) {
					this.nextProcess = val.ValueToString();
				}
			}
		}
	}
}
