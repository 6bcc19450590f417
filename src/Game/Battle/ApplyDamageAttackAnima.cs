/*
 * Applies the pending battle damage recorded in the shared "BattleTemp" object to the damaged
 * player's Life. It then sends a "State"/"Damage" message through the communicator and pauses
 * until a "Continue" command arrives. Processing runs Apply at once when not waiting, or after
 * that Continue when it is. Apply consumes the damage by writing -1 into DamageValue, so the run
 * after Continue finds no positive damage and returns Running.
 */
using Core.Command.Communication;
using Core.Data;
using Core.Data.Value;
using Core.Process;
using Core.Utility;

namespace Game.Battle
{
    /// <summary>
    /// 攻撃アニメを適用する
    /// </summary>
    public class ApplyDamageAttackAnima : Behavior
    {
        /// <summary>
        /// Set once a damage message is sent. While true, Processing ignores everything but a
        /// "Continue" command and returns Running.
        /// </summary>
        private bool Wait;
        protected internal override ProcessResult Processing(ProcessingParam param)
        {
            ProcessResult ret = ProcessResult.Running;
            if (Wait)
            {
                if (param.communicator.HasCommand)
                {
                    var command = param.communicator.GetCommand();
                    var comObj = new JSONCommunicateObject();
                    comObj.ConvertFromJson(command);
                    if (comObj.name == "Continue")
                    {
                        Wait = false;
                        ret = Apply(param);
                    }
                }
            }
            else
            {
                ret = Apply(param);
            }
            return ret;
        }

        private ProcessResult Apply(ProcessingParam param)
        {
            ProcessResult ret = ProcessResult.Running;
            Core.Data.Object temp = Singleton<Manager>.Instance.GetObject("BattleTemp");
            if (temp == null)
            {
                UnityEngine.Debug.LogError("BattleTemp Error.");
                return ProcessResult.Finish;
            }

            Core.Data.Value.Object dv = temp.GetValue("DamageValue");
            // Only positive damage is applied. A null value, zero, or the -1 marker written below
            // all skip the block and return Running.
            if (dv != null && dv.ValueToInteger() > 0)
            {
                Core.Data.Value.Object dp = temp.GetValue("DamagePlayer");

                Core.Data.Object damagePlayer = Singleton<Manager>.Instance.GetObject(dp.ValueToString());
                Core.Data.Value.Object iv = damagePlayer.GetValue("Invincible");

                Core.Data.Value.Object life = damagePlayer.GetValue("Life");
                // Life before any change, sent as PrevValue so the receiver sees the old and new
                // values.
                int prev = life.ValueToInteger();
                if (iv.ValueToInteger() >= 1)
                {
                    UnityEngine.Debug.Log("無敵だった");
                    //無敵
                }
                else
                {
                    // Life is clamped at zero: Life 3 with damage 5 gives -2, which is overwritten
                    // with 0, so IsDead is sent as True.
                    life.Overwrite(life - dv);
                    if (life.ValueToInteger() < 0)
                    {
                        life.Overwrite(new Integer(0));
                    }
                }

                // ダメージアニメを適用する
                var comObj = new JSONCommunicateObject();
                comObj.SetName("State");
                comObj.SetValue("Name", "Damage");
                comObj.SetValue("DamagePlayer", dp.ValueToString());
                comObj.SetValue("PrevValue", prev.ToString());
                comObj.SetValue("DamageValue", dv.ValueToString());
                comObj.SetValue("Invincible", (iv.ValueToInteger() >= 1).ToString());
                comObj.SetValue("IsDead", (life.ValueToInteger() <= 0).ToString());
                // IsDirect is True when BattleTemp holds no DamageAnima object.
                comObj.SetValue("IsDirect", (temp.GetObject("DamageAnima") == null).ToString());

                Wait = true;

                param.communicator.Send(comObj.ConvertToJson());
                // The -1 marks this damage as used, so the next Apply does not subtract it again.
                dv.Overwrite(new Integer(-1));
                // Break pauses this step until the receiver answers with Continue.
                ret = ProcessResult.Break;
            }

            return ret;
        }
    }
}
