/*
 * Clears the battle data through AttackEndProc.End and sets Game/BattleGameStatus to
 * "StopAttackAnima". It does not touch the attack counters, then returns Running.
 */
using Core.Data.Value;
using Core.Process;

namespace Game.Battle
{
    /// <summary>
    /// 滑って戻っても戦闘終了にする
    /// </summary>
    public class RollbackBattle : Behavior
    {
        protected internal override ProcessResult Processing(ProcessingParam param)
        {
            AttackEndProc.End();
            Core.Utility.Singleton<Core.Data.Manager>.Instance.GetValue("Game/BattleGameStatus").Overwrite(new String("StopAttackAnima"));

            return ProcessResult.Running;
        }
    }
}
