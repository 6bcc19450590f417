/*
 * For each player, writes the comma-joined keys of the Manager object "<player>/Anima" into
 * BattleTemp as the string value "<player>Animas". BattleTemp is created if it is missing. For
 * example, keys "0" and "2" under PlayerOne give PlayerOneAnimas = "0,2". Processing does this in
 * one pass and returns Running.
 */
using System;
using UnityEngine;
using Core.Command.Communication;
using Core.DependencyInjection;
using Core.Process;
using Core.Data;
using Core.Data.Value;
using Core.Data.Value.Accessor;

namespace Game.Battle
{
	public class InitAttack : Behavior
	{
		protected internal override ProcessResult Processing(ProcessingParam param)
		{
			var result = ProcessResult.Running;

            // Creating BattleTemp here lets SetAnimaList find it. SetAnimaList repeats the check
            // so that it also works when called alone.
            var battleTemp = Core.Utility.Singleton<Manager>.Instance.GetObject("BattleTemp");
            if (battleTemp == null)
            {
                battleTemp = new Core.Data.Object();
                Core.Utility.Singleton<Manager>.Instance.Set("BattleTemp", battleTemp);
            }

            this.SetAnimaList(GameEngine.ControllerType.PlayerOne.ToString());
            this.SetAnimaList(GameEngine.ControllerType.PlayerTwo.ToString());

            return result;
		}

		private void SetAnimaList(string path)
		{
			var battleTemp = Core.Utility.Singleton<Manager>.Instance.GetObject("BattleTemp");
            if (battleTemp == null)
            {
                battleTemp = new Core.Data.Object();
                Core.Utility.Singleton<Manager>.Instance.Set("BattleTemp", battleTemp);
            }

			// Precondition: the Manager must hold an object at path + "/Anima", because its keys
			// are read directly.
			var anima = Core.Utility.Singleton<Manager>.Instance.GetObject(path + "/Anima");
            var animaValue = battleTemp.GetValue(path + "Animas");

            // The value is created empty once and overwritten afterwards, so a rerun replaces the
            // list instead of adding to it.
            if (animaValue == null)
            {
                animaValue = new Core.Data.Value.String(string.Empty);
                battleTemp.AddValue(path + "Animas", animaValue);
            }

            animaValue.Overwrite(new Core.Data.Value.String(string.Join(",", anima.GetObjectKeys())));
        }
	}
}
