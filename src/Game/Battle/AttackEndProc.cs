/*
 * Static helpers shared by the steps that end or cancel a battle. End clears leftover battle
 * states on the attack and damage cards and removes those entries. It then deletes "BattleTemp"
 * from the Manager, and does nothing if BattleTemp is absent. CheckField compares, for PlayerOne
 * and PlayerTwo, a comma-separated list kept in BattleTemp against the keys of that player's Anima
 * object.
 */
using Core.Data;
using Core.Data.Value;
using Core.Utility;
using System.Linq;

namespace Game.Battle
{
    public static class AttackEndProc
    {
        public static void End()
        {
            Core.Data.Object temp = Singleton<Manager>.Instance.GetObject("BattleTemp");
            if (temp != null)
            {
                Core.Data.Object anim = temp.GetObject("AttackAnima");
                if (anim != null)
                {
                    DeleteState(anim);
                    temp.RemoveObject("AttackAnima");
                }

                Core.Data.Object dam = temp.GetObject("DamageAnima");
                if (dam != null)
                {
                    DeleteState(dam);
                    temp.RemoveObject("DamageAnima");
                }

                Singleton<Manager>.Instance.Remove("BattleTemp");
            }
        }

        /// <summary>
        /// Returns true only when, for both players, the list has as many entries as there are
        /// Anima keys and every key appears in it. For example, "a,b" against keys {b,a} is true,
        /// while "a,a" against {a,b} is false because b is missing.
        /// </summary>
        public static bool CheckField()
        {
            Core.Data.Object temp = Singleton<Manager>.Instance.GetObject("BattleTemp");
            foreach (var key in new[] { GameEngine.ControllerType.PlayerOne, GameEngine.ControllerType.PlayerTwo }.Select(x => x.ToString()))
            {
                Core.Data.Object anim = Singleton<Manager>.Instance.GetObject(key + "/Anima");
                Core.Data.Value.Object p = temp.GetValue(key + "Animas");
                if (p == null)
                {
                    // A missing list is created as an empty string and stored. An empty string
                    // yields zero entries, so it matches only an Anima object with no keys.
                    p = new String(string.Empty);
                    temp.AddValue(key + "Animas", p);
                }
                string ones = p.ValueToString();
                string[] values = new string[0];
                if (!string.IsNullOrEmpty(ones))
                {
                    values = ones.Split(new[] { ',' });
                }
                string[] anims = anim.GetObjectKeys();

                if (values.Length != anims.Length)
                {
                    return false;
                }

                foreach (var an in anims)
                {
                    string id = an;
                    bool contains = values.Any(x => x == id);
                    if (!contains)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Only the three battle-animation states are blanked. Any other State value on the card is
        /// left unchanged.
        /// </summary>
        private static void DeleteState(Core.Data.Object card)
        {
            Core.Data.Value.Object state = card.GetValue("State");
            if (state.ValueToString() == "BattleAnima" ||
               state.ValueToString() == "BattleLoseAnima" ||
               state.ValueToString() == "BattleBreakAnima")
            {
                //状態が残っていたらブランクにする
                state.Overwrite(new String(string.Empty));
            }
        }
    }
}
