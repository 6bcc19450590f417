/*
 * Sends one "Play" command for an Effect prefab to the communicator, then waits for the reply. On
 * the first Processing call, any accessors from InstanceInjection are used as String.Format
 * arguments for the object key, prefab name and move target, which are sent with the AutoRelease
 * flag, and the call returns Break. Later calls read one reply each: "Continue" keeps the process
 * Running and any other name returns Break. With no reply queued the result stays Running. Setup
 * clears the wait flag, so a reused instance sends again.
 */
using System;
using System.Collections.Generic;
using Core.Process;
using Core.Data.Value.Accessor;
using Core.Command.Communication;
using Core.DependencyInjection;

namespace Game.Battle.Animation
{
	public class Effect : Behavior
	{
        /// <summary>
        /// Accessors in the order InstanceInjection received them; this order decides placeholders
        /// {0}, {1} and so on. While null, the strings are sent unformatted.
        /// </summary>
        private List<IAccessor> formatValues = null;

        /// <summary>
        /// Defaults to true when no AutoRelease argument is given; sent as bool.ToString, "True" or
        /// "False".
        /// </summary>
        private bool AutoRelease = true;
		/// <summary>
		/// Set once the Play command is sent; from then on Processing only reads replies.
		/// </summary>
		private bool wait = false;
		private string ObjctKey;
		private string PrefabName;
		private string MoveTo;

        protected internal override void Setup()
        {
            this.wait = false;
            base.Setup();
        }

		protected internal override ProcessResult Processing(ProcessingParam param)
		{
			var result = ProcessResult.Running;

			if (this.wait)
			{
				if (param.communicator.HasCommand)
				{
					var result_json = param.communicator.GetCommand();
					var ret = new JSONCommunicateObject();
					ret.ConvertFromJson(result_json);

					if (ret.name == "Continue")
					{
						result = ProcessResult.Running;
					}
					else
					{
						result = ProcessResult.Break;
					}
				}
			}
			else
			{
				var format_ObjctKey = ObjctKey;
				var format_PrefabName = PrefabName;
				var format_MoveTo = MoveTo;

                // Each accessor is formatted by its string form, so "{0}" takes the first
                // accessor. A placeholder index beyond the accessor count makes String.Format
                // throw FormatException.
                if (this.formatValues != null)
                {
                    // Null or empty strings skip formatting and are sent as they are.
                    if (!String.IsNullOrEmpty(this.ObjctKey))
                    {
                        format_ObjctKey = String.Format(this.ObjctKey, this.formatValues.ToArray());
                    }

                    if (!String.IsNullOrEmpty(this.PrefabName))
                    {
                        format_PrefabName = String.Format(this.PrefabName, this.formatValues.ToArray());
                    }

                    if (!String.IsNullOrEmpty(this.MoveTo))
                    {
                        format_MoveTo = String.Format(this.MoveTo, this.formatValues.ToArray());
                    }
                }

				var obj = new JSONCommunicateObject();
				obj.SetName("Play");
				obj.SetValue("Prefab", "Effect");
				obj.SetValue("ObjctKey", format_ObjctKey);
				obj.SetValue("PrefabName", format_PrefabName);
				obj.SetValue("MoveTo", format_MoveTo);
                obj.SetValue("AutoRelease", this.AutoRelease.ToString());

				param.communicator.Send(obj.ConvertToJson());
				// Break is returned right after sending; the reply is handled by a later call.
				result = ProcessResult.Break;
				this.wait = true;
			}

			return result;
		}

		public override void ArgumentsInjection(Arguments args)
		{
			// Each argument is optional; a missing one keeps the field's previous value.
			var o = args.GetValue("ObjctKey");
			if (o != null)
			{
				this.ObjctKey = o.ValueToString();
			}
			o = args.GetValue("PrefabName");

			if (o != null)
			{
				this.PrefabName = o.ValueToString();
			}			

			o = args.GetValue("MoveTo");

			if (o != null)
			{
				this.MoveTo = o.ValueToString();
			}

            o = args.GetValue("AutoRelease");

            if (o != null)
            {
                this.AutoRelease = o.ValueToBoolean();
            }

        }

        /// <summary>
        /// The name is ignored; only the call order matters. The cast throws InvalidCastException
        /// if the instance is not an IAccessor.
        /// </summary>
        public override void InstanceInjection(string name, object instance)
        {
            if (this.formatValues == null)
            {
                this.formatValues = new List<IAccessor>();
            }

            this.formatValues.Add((IAccessor)instance);
        }
    }
}
