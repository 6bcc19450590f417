/*
 * Runs after an attack to decide whether the game is over or a card must be broken. If the own
 * side's Life is 0 it routes to "BeatLose", and if the opponent's Life is 0 it routes to
 * "BeatWin", each with a Caption argument, and returns Finish. Otherwise it walks the card keys
 * listed in BattleTemp's "BreakAnimas". Cards marked AntiBattleDestruction are skipped. The first
 * breakable card gets State "BattleBreakAnima" and control passes to "BreakAnima" with that card's
 * key.
 */
using Core.Data;
using Core.Data.Value;
using Core.Process;
using Core.Utility;

namespace Game.Battle
{
    /// <summary>
    /// 表にしたかードを破壊する
    /// </summary>
    public class BreakAttackAnima : Behavior
    {
        protected internal override ProcessResult Processing(ProcessingParam param)
        {
            ProcessResult ret = ProcessResult.Running;
            Core.Data.Object temp = Singleton<Manager>.Instance.GetObject("BattleTemp");
            if (temp == null)
            {
                UnityEngine.Debug.LogError("BattleTemp Error.");
                return ProcessResult.Finish;
            }

            // The own side is checked first, so if both lives are 0 the result is a loss. Only
            // exactly 0 counts, which matches the clamp to 0 in ApplyDamageAttackAnima.
            if (Singleton<Manager>.Instance.GetValue(Revolve.Utility.MonoBehaviour.SingletonMonoBehaviour<GameEngine>.Instance.GetControllerType("Mine") + "/Life").ValueToInteger() == 0)
            {
                param.nextProcess = "BeatLose";
                // Recorded on the GameEngine so later steps can tell the game ended by Life
                // reaching zero.
                Revolve.Utility.MonoBehaviour.SingletonMonoBehaviour<GameEngine>.Instance.ButtleEndType = GameEngine.ButtleEndTypeEnum.LifeBeat;
                Core.DependencyInjection.Arguments args = new Core.DependencyInjection.Arguments();
                args.Add("Text", "string", "自分");
                param.args = new Core.DependencyInjection.ArgumentsContainer();
                param.args.Set("Caption", args);
                return ProcessResult.Finish;
            }
            if (Singleton<Manager>.Instance.GetValue(Revolve.Utility.MonoBehaviour.SingletonMonoBehaviour<GameEngine>.Instance.GetControllerType("Op") + "/Life").ValueToInteger() == 0)
            {
                param.nextProcess = "BeatWin";
                Revolve.Utility.MonoBehaviour.SingletonMonoBehaviour<GameEngine>.Instance.ButtleEndType = GameEngine.ButtleEndTypeEnum.LifeBeat;
                Core.DependencyInjection.Arguments args = new Core.DependencyInjection.Arguments();
                args.Add("Text", "string", "相手");
                param.args = new Core.DependencyInjection.ArgumentsContainer();
                param.args.Set("Caption", args);
                return ProcessResult.Finish;
            }

            // With no BreakAnimas object there is nothing to break, and the battle flow continues.
            Core.Data.Object breaks = temp.GetObject("BreakAnimas");
            if (breaks == null)
            {
                return ProcessResult.Running;
            }

            string[] keys = breaks.GetDataKeys();
            foreach (string key in keys)
            {
                // Entries are taken with PopValue as they are read, including skipped ones. When
                // this step runs again after BreakAnima, only the remaining keys are left to
                // handle.
                Core.Data.Value.Object breakKey = breaks.PopValue(key);
                Core.Data.Object breakVal = Singleton<Manager>.Instance.GetObject(breakKey.ValueToString());
                if (breakVal.GetValue("AntiBattleDestruction").ValueToInteger() >= 1)
                {
                    UnityEngine.Debug.Log("このカードは戦闘破壊されない");
                    //戦闘破壊されない
                }
                else
                {
                    breakVal.GetValue("State").Overwrite(new String("BattleBreakAnima"));
                    param.nextProcess = "BreakAnima";
                    param.args = new Core.DependencyInjection.ArgumentsContainer();
                    Core.DependencyInjection.Arguments args = new Core.DependencyInjection.Arguments();
                    args.Add("Key", "string", breakKey.ValueToString());
                    param.args.Set("BreakAnima", args);
                    // Stops at the first breakable card; any later keys wait for the next pass
                    // through this step.
                    return ProcessResult.Break;
                }
            }

            // Reached when every listed card was skipped or none remained, so the process
            // continues with Running.
            return ret;
        }
    }
}
