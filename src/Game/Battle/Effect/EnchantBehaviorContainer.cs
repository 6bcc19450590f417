/*
 * Container of granted effects; KillEnchant prunes the children that have expired.
 */
using UnityEngine;
using Core.Utility;
using Core.DependencyInjection;
using Core.Process;
using Core.Data;
using UniRx;
using Core.Data.Value;

namespace Game.Battle.Effect
{
    /// <summary>
    /// 付与した効果を持つ BehaviorContainer
    /// </summary>
    public class EnchantBehaviorContainer : LocalBehaviorContainer
    {
        /// <summary>
        /// 付与した効果が消滅する時の処理
        /// </summary>
        public void KillEnchant()
        {
            // Every child must be a LocalBehaviorContainer whose locals hold IsAlive. Those
            // reading false are dropped, and the rest keep their order.
            this.behaviors.RemoveAll(x => ((LocalBehaviorContainer)x).GetLocalValue("IsAlive").ValueToBoolean() == false);
        }
    }
}
