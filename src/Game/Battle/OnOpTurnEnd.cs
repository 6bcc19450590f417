/*
 * Runs end-of-turn bookkeeping after the opponent's turn in a single call that returns Running and
 * sends nothing to the client. Both players get the same counter, PlayedCards, restriction and
 * TurnAttackCount resets that OnMineTurnEnd applies. Per-card resets cover only the cards under
 * Op/Hand and Op/Anima, and Game/TurnPlayer is left unchanged.
 */
using System;

using Core.Utility;

namespace Game.Battle
{
    /// <summary>
    /// 敵ターン終了時
    /// </summary>
    public class OnOpTurnEnd : Core.Process.Behavior
    {
		protected internal override ProcessResult Processing(Core.Process.ProcessingParam param)
		{
            var result = ProcessResult.Running;
            var manager = Singleton<Core.Data.Manager>.Instance;

            var mineObj = manager.GetObject(GameEngine.ControllerType.PlayerOne.ToString());
            var opObj = manager.GetObject(GameEngine.ControllerType.PlayerTwo.ToString());

            mineObj.GetValue("CurGmkSetCnt").Overwrite(new Core.Data.Value.Integer(0));
            mineObj.GetValue("CurDiscardSetCnt").Overwrite(mineObj.GetValue("DiscardSetCnt"));
            opObj.GetValue("CurGmkSetCnt").Overwrite(new Core.Data.Value.Integer(0));
            opObj.GetValue("CurDiscardSetCnt").Overwrite(opObj.GetValue("DiscardSetCnt"));

            // Only these two containers are walked, so cards elsewhere keep their CurAtkCount and
            // IsSetGimmick here.
            var keys = new string[] { "Op/Hand", "Op/Anima" };

            for (var i = 0; i < keys.Length; i++)
            {
                var obj = manager.GetObject(keys[i]);

                // Empty containers are skipped before their keys are read.
                if (obj.ObjectCount > 0)
                {
                    var objKeys = obj.GetObjectKeys();

                    for(var ii = 0; ii < objKeys.Length; ii++)
                    {
                        var cardObj = obj.GetObject(objKeys[ii]);

                        // CurAtkCount is refilled from AtkCount; for example, CurAtkCount 0 with
                        // AtkCount 1 becomes 1.
                        cardObj.GetValue("CurAtkCount").Overwrite(cardObj.GetValue("AtkCount"));
                        cardObj.GetValue("IsSetGimmick").Overwrite(new Core.Data.Value.Boolean(false));
                    }
                }
            }

            var playerKeys = new GameEngine.ControllerType[] { GameEngine.ControllerType.PlayerOne, GameEngine.ControllerType.PlayerTwo };

            foreach (var playerKey in playerKeys)
            {
                var pCPObj = manager.GetObject(playerKey.ToString() + "/" + GameEngine.ObjectKeyEnum.PlayedCards.ToString());
                pCPObj.Clear();

                var playerSystem = manager.GetObject(playerKey.ToString() + "/" + GameEngine.ObjectKeyEnum.System.ToString());

                var restrict_Values = new string[]
                {
                    GameEngine.SystemKeyEnum.RestrictPlayGimmick.ToString(),
                    GameEngine.SystemKeyEnum.RestrictAttackAnima.ToString(),
                    GameEngine.SystemKeyEnum.RestrictCharge.ToString(),
                    GameEngine.SystemKeyEnum.RestrictStartDraw.ToString()
                };

                // Restrictions above 0 drop by one, so a RestrictCharge of 1 reaches 0 after this
                // call, while 0 stays 0. Missing keys are skipped.
                foreach (var restrict in restrict_Values)
                {
                    var value = playerSystem.GetValue(restrict);

                    if (value != null)
                    {
                        if (value.ValueToInteger() > 0)
                        {
                            value.Overwrite(new Core.Data.Value.Integer(value.ValueToInteger() - 1));
                        }
                    }
                }

                var zeroValues = new string[]
                {
                    GameEngine.SystemKeyEnum.TurnAttackCount.ToString()
                };

                foreach (var zero in zeroValues)
                {
                    // TurnAttackCount is set to 0 for each player whose System holds it.
                    var value = playerSystem.GetValue(zero);

                    if (value != null)
                    {
                        value.Overwrite(new Core.Data.Value.Integer(0));
                    }
                }
            }

            // No path yields Break or Finish.
            return result;
		}
    }
}
