/*
 * Hands control to the process named Charge, passing the number of cards and the player as its
 * arguments. Cost and Player come either as constants from the arguments or as accessors injected
 * by name. Both must be set before Processing evaluates them.
 */
using Core.Command.Communication;
using Core.Data;
using Core.Data.Value;
using Core.Data.Value.Accessor;
using Core.DependencyInjection;
using Core.Process;
using Core.Utility;

namespace Game.Battle.Effect.Action
{
    /// <summary>
    /// カードのチャージを行う
    /// </summary>
    public class Charge : Behavior
    {
        /// <summary>
        /// チャージを行うプレイヤー
        /// </summary>
        private IAccessor Player;

        /// <summary>
        /// チャージする枚数
        /// </summary>
        private IAccessor Cost;

        public Charge()
        {
        }

        protected override internal void Setup()
        {
        }

        protected override internal ProcessResult Processing(ProcessingParam param)
        {
            // The caller switches to the Charge process; a fresh argument container is built on
            // each call.
            param.nextProcess = "Charge";

            param.args = new ArgumentsContainer();
            var args = new Arguments();
            // Values are read at run time, so injected accessors reflect current data; both are
            // passed as strings with type tags int and string.
            args.Add("Count", "int", Cost.Value().ValueToString());
            args.Add("Player", "string", Player.Value().ValueToString());

            param.args.Set("Charge", args);
            return ProcessResult.Running;
        }

        public override void ArgumentsInjection(Core.DependencyInjection.Arguments args)
        {
            if (args == null)
            {
                return;
            }

            var temp = args.GetValue("Cost");
            if (temp != null)
            {
                // Argument values are wrapped as constants; a later injection under the same name
                // replaces them.
                this.Cost = new Constant("int", temp.ValueToString());
            }

            temp = args.GetValue("Player");
            if (temp != null)
            {
                this.Player = new Constant("String", temp.ValueToString());
            }
        }

        public override void InstanceInjection(string name, System.Object instance)
        {
            switch (name)
            {
                case "Cost":
                    this.Cost = (IAccessor)instance;
                    break;

                case "Player":
                    this.Player = (IAccessor)instance;
                    break;
            }
        }
    }
}
