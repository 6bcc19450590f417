/*
 * Copies summoning parameters received through ArgumentsInjection into the shared
 * "CardSummoningTemp" object in the Manager, creating that object if it is missing. Each
 * Processing call writes Key, Type, Player, ToPlayer, UseChage, ToPosition and SpecialSet, resets
 * Cancel to false, and adds a GameKey for the card. It then returns Running so the process moves
 * on. The values that reach later steps are those last injected.
 */
using Core.Data;
using Core.Data.Value;
using Core.DependencyInjection;
using Core.Process;
using Core.Utility;

namespace Game.Battle
{
    public class CardSummoningStart : Behavior
    {
        private int Count = 1;

        private string setKey;

        private string setType;
        private string player;
        private string toplayer;

        /// <summary>
        /// Defaults to true when no UseChage argument is given.
        /// </summary>
        private bool useChage = true;
        private string ToPosition;
        private bool specialSet;

        protected internal override ProcessResult Processing(ProcessingParam param)
        {
            ProcessResult ret = ProcessResult.Running;
            Core.Data.Object item = Singleton<Manager>.Instance.GetObject("CardSummoningTemp");
            if (item == null)
            {
                item = new Core.Data.Object();
                Singleton<Manager>.Instance.Set("CardSummoningTemp", item);
            }
            item.AddValue("Key", new String(setKey));
            item.AddValue("Type", new String(setType));
            item.AddValue("Player", new String(player));
            item.AddValue("ToPlayer", new String(toplayer));
            item.AddValue("UseChage", new Boolean(useChage));
            item.AddValue("ToPosition", new String(ToPosition));
            item.AddValue("SpecialSet", new Boolean(specialSet));
            item.AddValue("Cancel", new Boolean(false));

            // Appends the DataId value object of the card at setKey to "Game/Card/" by string
            // concatenation, so the text depends on that type's ToString. The card must exist at
            // setKey, or GetValue is called on null.
            item.AddValue("GameKey", new String("Game/Card/" + Singleton<Manager>.Instance.GetObject(setKey).GetValue("DataId")));

            return ret;
        }

        public override void ArgumentsInjection(Arguments args)
        {
            if (args != null)
            {
                Core.Data.Value.Object method = args.GetValue("Key");
                if (method != null)
                {
                    setKey = method.ValueToString();
                }
                method = args.GetValue("Type");
                if (method != null)
                {
                    setType = method.ValueToString();
                }
                method = args.GetValue("Player");
                if (method != null)
                {
                    player = method.ValueToString();
                    // ToPlayer defaults to Player. An explicit ToPlayer argument, read next,
                    // overrides it, so the order of these two reads matters.
                    toplayer = player;
                }
                method = args.GetValue("ToPlayer");
                if (method != null)
                {
                    toplayer = method.ValueToString();
                }

                method = args.GetValue("UseChage");
                if (method != null)
                {
                    useChage = method.ValueToBoolean();
                }

                method = args.GetValue("SpecialSet");
                if (method != null)
                {
                    specialSet = method.ValueToBoolean();
                }

                method = args.GetValue("ToPosition");
                if (method != null)
                {
                    ToPosition = method.ValueToString();
                }
            }
        }
    }
}
