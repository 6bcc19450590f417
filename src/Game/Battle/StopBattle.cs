/*
 * Cancels an attack in progress. While BattleTemp exists, it increments the turn player's
 * System/TurnAttackCount and decrements CurAtkCount on the card named by AttackAnimaPos. It then
 * clears the battle data and sets the status to "StopAttackAnima". Unlike RollbackBattle, it
 * changes both counters.
 */
using Core.Data.Value;
using Core.Process;

namespace Game.Battle
{
    /// <summary>
    /// 戦闘終了にする
    /// ※ドラッグで戻った場合此方を利用す
    /// </summary>
    public class StopBattle : Behavior
    {
        protected internal override ProcessResult Processing(ProcessingParam param)
        {
            var temp = Core.Utility.Singleton<Core.Data.Manager>.Instance.GetObject("BattleTemp");
            if (temp != null)
            {
                var player = Core.Utility.Singleton<Core.Data.Manager>.Instance.GetValue("Game/TurnPlayer").ValueToString();
                var sys = Core.Utility.Singleton<Core.Data.Manager>.Instance.GetObject(player).GetObject("System");
                // TurnAttackCount is requested with a default of Integer "0".
                Core.Data.Value.Object time = sys.SafeGetValue("TurnAttackCount", "Integer", "0");
                time.Increment();

                // Read before AttackEndProc.End, because End removes BattleTemp.
                var cardkey = temp.GetValue("AttackAnimaPos");
                var card = Core.Utility.Singleton<Core.Data.Manager>.Instance.GetObject(cardkey.ValueToString());
                Core.Data.Value.Object cur = card.GetValue("CurAtkCount");
                cur.Overwrite(cur - (Core.Data.Value.Object)new Integer(1));
            }

            AttackEndProc.End();

            Core.Utility.Singleton<Core.Data.Manager>.Instance.GetValue("Game/BattleGameStatus").Overwrite(new String("StopAttackAnima"));

            return ProcessResult.Running;
        }
    }
}
