/*
 * Condition group that passes only when every non-null child passes. It stops at the first
 * failure, and an empty group passes.
 */
using Core.DependencyInjection;

namespace Game.Battle.Effect.Condition
{
    public class AndContainer : Container, IModule
    {
        public AndContainer() : base()
        {
        }

        public override bool Check()
        {
            var allchecked = true;
            for(int i = 0; i < modules.Count; i++)
            {
                if (modules[i] == null)
                {
                    continue;
                }
                allchecked = modules[i].Check();
                if (!allchecked) { break; }
            }
            return allchecked;
        }
    }
}
