/*
 * Condition group that passes as soon as any non-null child passes and stops there. An empty
 * group, or one whose children are all null, fails.
 */
using Core.DependencyInjection;

namespace Game.Battle.Effect.Condition
{
    public class OrContainer : Container, IModule
    {
        public OrContainer() : base()
        {
        }

        public override bool Check()
        {
            var check = false;
            for(int i = 0; i < this.modules.Count; i++)
            {
                if (this.modules[i] == null)
                {
                    continue;
                }
                check = this.modules[i].Check();
                if (check) {break;}
            }
            return check;
        }
    }
}
