/*
 * Stores the attacking anima, and a defending one if given, in the shared BattleTemp object,
 * announces the battle to the other side and waits for its reply. From and To are Manager paths
 * injected as arguments; a null or empty To means a direct attack. The first Processing call runs
 * AttackEndProc.CheckField; if it fails, AttackEndProc.End runs and the process finishes.
 * Otherwise each chosen anima's State becomes BattleAnima and BattleTemp receives AttackAnima,
 * AttackAnimaPos, DamageAnima, DamageAnimaPos and AttackType "Normal" or "Direct". A State
 * "Battle" message is then sent and Break returned. Later calls return Running; a Continue reply
 * clears the wait flag, as does Setup. BattleAttackAnima and MoveAttackAnima read these BattleTemp
 * entries.
 */
using System;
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
	/// 攻撃するアニメを設定する
	/// </summary>
	public class SetAttackAnima : Behavior
	{
		private string from;
		private string to;
        /// <summary>
        /// Set after the State message is sent; cleared by Setup and by a Continue reply.
        /// </summary>
        private bool wait;

        protected internal override void Setup()
        {
            base.Setup();
            this.wait = false;
        }

		protected internal override ProcessResult Processing(ProcessingParam param)
		{
			var result = ProcessResult.Running;

            if (this.wait)
            {
                // Replies with another name are consumed without effect, and the wait flag stays
                // set.
                if (param.communicator.HasCommand)
                {
                    var result_json = param.communicator.GetCommand();
                    var ret = new JSONCommunicateObject();
                    ret.ConvertFromJson(result_json);

                    if (ret.name == "Continue")
                    {
                        result = ProcessResult.Running;
                        this.wait = false;
                    }
                }
            }
            else
            {
                var battleTemp = Core.Utility.Singleton<Manager>.Instance.GetObject("BattleTemp");
                if (battleTemp == null)
                {
                    battleTemp = new Core.Data.Object();
                    Core.Utility.Singleton<Core.Data.Manager>.Instance.Set("BattleTemp", battleTemp);
                }

                if(AttackEndProc.CheckField() == false){
                    AttackEndProc.End();
                    return ProcessResult.Finish;
                }

                // From must name an existing Manager object with a State value, since both are
                // used without checks.
                var animaAtkObj = Core.Utility.Singleton<Manager>.Instance.GetObject(this.from);

                animaAtkObj.GetValue("State").Overwrite(new Core.Data.Value.String("BattleAnima"));
                battleTemp.AddObject("AttackAnima", animaAtkObj);
                battleTemp.AddValue("AttackAnimaPos", new Core.Data.Value.String(this.from));
                
                // For a direct attack no DamageAnima or DamageAnimaPos entry is added here.
                if (!string.IsNullOrEmpty(this.to))
                {
                    var animaDmgObj = Core.Utility.Singleton<Manager>.Instance.GetObject(this.to);
                    animaDmgObj.GetValue("State").Overwrite(new Core.Data.Value.String("BattleAnima"));
                    battleTemp.AddObject("DamageAnima", animaDmgObj);
                    battleTemp.AddValue("DamageAnimaPos", new Core.Data.Value.String(this.to));
                    battleTemp.AddValue("AttackType", new Core.Data.Value.String("Normal"));
                }
                else
                {
                    battleTemp.AddValue("AttackType", new Core.Data.Value.String("Direct"));
                }

                result = ProcessResult.Break;

                var js_obj = new JSONCommunicateObject();
                js_obj.SetName("State");
                js_obj.SetValue("Name", "Battle");
                js_obj.SetValue("From", this.from);

                // To is left out of the message for a direct attack, so the receiver sees only
                // From.
                if (!string.IsNullOrEmpty(this.to))
                {
                    js_obj.SetValue("To", this.to);
                }

                param.communicator.Send(js_obj.ConvertToJson());
                this.wait = true;
            }
			
			return result;
		}

		/// <summary>
		/// A null args, or a missing From or To entry, leaves the matching field unchanged.
		/// </summary>
		public override void ArgumentsInjection(Arguments args)
		{
			if (args != null)
			{
				var f = args.GetValue("From");

				if (f != null)
				{
					this.from = f.ValueToString();
				}

				f = args.GetValue("To");

				if (f != null)
				{
					this.to = f.ValueToString();
				}
			}
		}
	}
}
