/*
 * Counts one attack for the turn player and uses up one attack of the attacking anima. Under the
 * player named by Game/TurnPlayer, System/TurnAttackCount is created as 0 if absent and
 * incremented. The increment comes before AttackEndProc.CheckField, so it counts even when the
 * check fails, AttackEndProc.End runs and the process finishes. Otherwise, CurAtkCount of the
 * anima at BattleTemp's AttackAnimaPos drops by one and Running is returned.
 */
using UnityEngine;
using Core.Utility;
using Core.Process;
using Core.Data;
using Core.Data.Value;
using Core.Data.Value.Accessor;
using Core.Command;
using Core.Command.Communication;
using Core.DependencyInjection;

namespace Game.Battle
{
	/// <summary>
	/// 攻撃するアニメを移動する
	/// </summary>
	public class MoveAttackAnima : Behavior
	{
		protected internal override ProcessResult Processing(ProcessingParam param)
		{
			var result = ProcessResult.Running;

            var battleTemp = Core.Utility.Singleton<Manager>.Instance.GetObject("BattleTemp");
            if (battleTemp == null)
            {
                return ProcessResult.Finish;
            }

            var turnPlayer = Core.Utility.Singleton<Manager>.Instance.GetValue("Game/TurnPlayer").ValueToString();
            var turnAttackCountValue = Core.Utility.Singleton<Manager>.Instance.GetObject(turnPlayer).GetObject("System").SafeGetValue("TurnAttackCount", "Integer", "0");
            turnAttackCountValue.Increment();

            if (AttackEndProc.CheckField() == false)
            {
                AttackEndProc.End();
                return ProcessResult.Finish;
            }

            var animaAtkPos = battleTemp.GetValue("AttackAnimaPos");
            var animaAtkObj = Core.Utility.Singleton<Manager>.Instance.GetObject(animaAtkPos.ValueToString());
            animaAtkObj.GetValue("CurAtkCount").Overwrite(animaAtkObj.GetValue("CurAtkCount") - new Integer(1));

            return result;
		}
	}
}
