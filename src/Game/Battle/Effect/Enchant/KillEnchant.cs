/*
 * Two process steps act on shared game data through the data manager singleton, and each finishes
 * in a single call. KillEnchant overwrites "Local/IsAlive" with false. AddEnchant looks up the
 * target and source card objects by path and evaluates its parameter references. It takes the
 * owner from the target card's "HostName" and passes all of these to EnchantProcess.AddEnchant.
 * Its enchant id can come from a string argument or an injected accessor, and whichever injection
 * runs later replaces the other.
 */
using Assets.Revolve.Scripts.Utility.Collections;
using Core.Data;
using Core.Data.Value;
using Core.Data.Value.Accessor;
using System.Collections.Generic;
using Core.Utility;

namespace Game.Battle.Effect.Enchant
{
    class KillEnchant: Core.Process.Behavior
    {
        public KillEnchant()
        {
        }
        protected internal override ProcessResult Processing(Core.Process.ProcessingParam param)
        {
            Singleton<Core.Data.Manager>.Instance.GetValue("Local/IsAlive").Overwrite(new Core.Data.Value.Boolean(false));
            return ProcessResult.Running;
        }
    }
    class AddEnchant: Core.Process.Behavior
    {
        protected string cardTo;
        protected string cardDir;
        protected IAccessor enchantId;
        protected List<Reference> enchantParams;
        /// <summary>
        /// The parameter list is created here so that "Param" injections, which can arrive before
        /// Processing, have a list to append to.
        /// </summary>
        public AddEnchant():
            base()
        {
            enchantParams = new List<Reference>();
        }
        protected internal override ProcessResult Processing(Core.Process.ProcessingParam param)
        {
            Core.Data.Object cardTo = Singleton<Core.Data.Manager>.Instance.GetObject(this.cardTo);
            Core.Data.Object cardDir = Singleton<Core.Data.Manager>.Instance.GetObject(this.cardDir);
            // References are evaluated at Processing time, not at injection, and they keep the
            // order in which they were injected.
            List<Core.Data.Value.Object> enchantParams = this.enchantParams.Map(x => x.Value());
            // "HostName" must spell a ControllerType member name, because Enum.Parse throws on any
            // other text.
            GameEngine.ControllerType owner = (GameEngine.ControllerType)System.Enum.Parse(typeof(GameEngine.ControllerType),cardTo.GetValue("HostName").ValueToString());
            EnchantProcess.AddEnchant(owner, cardTo, cardDir, enchantId.Value().ValueToString(), enchantParams);
            return ProcessResult.Running;
        }
        public override void InstanceInjection(string name, object instance)
        {
            switch (name)
            {
                case "Param":
                    // "Param" injections accumulate, so several parameters can be supplied. Other
                    // names are ignored.
                    this.enchantParams.Add((Reference)instance);
                    break;
                case "EnchantId":
                    this.enchantId = (IAccessor)instance;
                    break;
            }
        }
        public override void ArgumentsInjection(Core.DependencyInjection.Arguments args)
        {
            if (args != null)
            {
                Core.Data.Value.Object tempValue = args.GetValue("EnchantId");
                if (tempValue != null)
                {
                    // The argument is wrapped in a Constant so that both routes leave enchantId as
                    // an IAccessor that Processing reads the same way.
                    this.enchantId = new Constant("String", tempValue.ValueToString());
                }
                tempValue = args.GetValue("CardTo");
                if (tempValue != null)
                {
                    this.cardTo = tempValue.ValueToString();
                }
                tempValue = args.GetValue("CardDir");
                if (tempValue != null)
                {
                    this.cardDir = tempValue.ValueToString();
                }
            }
        }
    }
}
