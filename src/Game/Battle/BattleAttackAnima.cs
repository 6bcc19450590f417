/*
 * Resolves one attack between the anima that SetAttackAnima stored in the shared BattleTemp
 * object, across several Processing calls driven by replies from the communicator. The first call
 * sends a State "OpAttackSet" message and waits. Each "Continue" reply triggers a check of both
 * players' Life values; a zero ends the process with BeatLose or BeatWin and a caption argument.
 * The first Continue that passes the check runs the power comparison once. That comparison marks
 * losers as BattleLoseAnima, appends their positions to BreakAnimas, records DamageValue and
 * DamagePlayer, sends a "Play" message for the Battle prefab and waits again. The next Continue
 * that passes the check returns Running and ends this step.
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
	/// 攻撃するアニメのバトル(勝敗反映)
	/// </summary>
	public class BattleAttackAnima : Behavior
	{
    /// <summary>
    /// Set on the first call, right after the OpAttackSet message is sent.
    /// </summary>
    private bool Init;
    /// <summary>
    /// True while a reply is awaited; in that time every call without a Continue returns Break.
    /// </summary>
    private bool Wait;
    /// <summary>
    /// Keeps the comparison to a single run, since a normal battle passes the life check twice:
    /// once after OpAttackSet and once after the Play message.
    /// </summary>
    private bool isCalc;

		protected internal override ProcessResult Processing(ProcessingParam param)
		{
			var result = ProcessResult.Running;
                
            if (!this.Init)
            {
                this.Init = true;

                var obj = new JSONCommunicateObject();              
                obj.SetName("State");
                obj.SetValue("Name", "OpAttackSet");

                param.communicator.Send(obj.ConvertToJson());

                this.Wait = true;

                return ProcessResult.Break;
            }

            if (this.Wait)
            {
                // A reply with another name is consumed and ignored; Wait stays true and Break is
                // returned below.
                if (param.communicator.HasCommand)
                {
                    var result_json = param.communicator.GetCommand();
                    var ret = new JSONCommunicateObject();
                    ret.ConvertFromJson(result_json);

                    if (ret.name == "Continue")
                    {
                        // Own Life is checked first, so if both sides are at zero the result is
                        // BeatLose.
                        var myLife = Core.Utility.Singleton<Manager>.Instance.GetValue(GameEngine.Instance.GetControllerType("Mine") + "/Life").ValueToInteger();
                        if(myLife == 0){
                            GameEngine.Instance.ButtleEndType = GameEngine.ButtleEndTypeEnum.LifeBeat;

                            //ライフ_ビート負け
                            var caption_args = new Arguments();
                            caption_args.Add("Text","string","自分");

                            // A new ArgumentsContainer replaces any earlier args; the next process
                            // receives the caption under the key "Caption".
                            param.args = new ArgumentsContainer();
                            param.args.Set("Caption", caption_args);
                            param.nextProcess = "BeatLose";
                            return ProcessResult.Finish;
                        }

                        var opLife = Core.Utility.Singleton<Manager>.Instance.GetValue(GameEngine.Instance.GetControllerType("Op") + "/Life").ValueToInteger();
                         if(opLife == 0){
                            var caption_args = new Arguments();
                            caption_args.Add("Text","string","相手");

                            param.args = new ArgumentsContainer();       
                            param.args.Set("Caption", caption_args);
                            GameEngine.Instance.ButtleEndType = GameEngine.ButtleEndTypeEnum.LifeBeat;

                            param.nextProcess = "BeatWin";
                            return ProcessResult.Finish;
                        }

                        // Both lives nonzero. After the first Continue, this leads into the
                        // comparison. After the second, isCalc is already set, so the call returns
                        // Running.
                        this.Wait = false;
                    }
                }
            }

            if (this.Wait)
            {
                return ProcessResult.Break;
            }

            //計算
            if (!this.isCalc)
            {
                this.isCalc = true;

                var battleTemp = Core.Utility.Singleton<Manager>.Instance.GetObject("BattleTemp");
                // With no BattleTemp nothing can be compared, so the error is logged and the
                // process finishes; isCalc is already true.
                if (battleTemp == null)
                {
                    Debug.LogError("BattleTemp Error.");
                    return ProcessResult.Finish;
                }

                // BreakAnimas holds positions of losing anima, keyed "0", "1", ... by the value
                // count at insertion, so existing entries keep their keys and new ones append.
                var breakAnimas = battleTemp.GetObject("BreakAnimas");
                if (breakAnimas == null)
                {
                    breakAnimas = new Core.Data.Object();
                    battleTemp.AddObject("BreakAnimas", breakAnimas);
                }

                var js_obj = new JSONCommunicateObject();
                js_obj.SetName("Play");
                js_obj.SetValue("Prefab", "Battle");

                var atkAnima = battleTemp.GetObject("AttackAnima");
                var dmgAnima = battleTemp.GetObject("DamageAnima");
                var atkPower = atkAnima.GetValue("Power").ValueToInteger();
                var atkPos = battleTemp.GetValue("AttackAnimaPos");
                // The first slash-separated segment of AttackAnimaPos must name a
                // GameEngine.ControllerType, or Enum.Parse throws. If it is PlayerOne the defender
                // is PlayerTwo; any other value makes the defender PlayerOne.
                var atkPosArray = atkPos.ValueToString().Split(new char[] { '/' });
                var atkHost = (GameEngine.ControllerType)Enum.Parse(typeof(GameEngine.ControllerType), atkPosArray[0]);
                var dmgHost = GameEngine.ControllerType.PlayerOne;
                if (atkHost == GameEngine.ControllerType.PlayerOne)
                {
                    dmgHost = GameEngine.ControllerType.PlayerTwo;
                }
                else
                {
                    dmgHost = GameEngine.ControllerType.PlayerOne;
                }

                // Anima are identified to the receiver as HostName/Anima/DataId, built from each
                // anima's own values.
                js_obj.SetValue("AttackAnima", string.Format("{0}/Anima/{1}", atkAnima.GetValue("HostName").ValueToString(), atkAnima.GetValue("DataId").ValueToString()));

                if (dmgAnima != null)
                {
                    js_obj.SetValue("DamageAnima", string.Format("{0}/Anima/{1}", dmgAnima.GetValue("HostName").ValueToString(), dmgAnima.GetValue("DataId").ValueToString()));
                }
                else
                {
                    // For a direct attack, with no DamageAnima, the defending controller's name is
                    // sent in place of an anima path.
                    js_obj.SetValue("DamageAnima", dmgHost.ToString());
                }

                if (dmgAnima != null)
                {
                    var dmgPos = battleTemp.GetValue("DamageAnimaPos");
                    var dmgPosArray = dmgPos.ValueToString().Split(new char[] { '/' });
                    var dmgPower = dmgAnima.GetValue("Power").ValueToInteger();

                    // Example: attacker Power 5 against defender Power 3 makes the defender lose,
                    // appends its position to BreakAnimas and records Damage 2 against the
                    // defending controller.
                    if (atkPower > dmgPower)
                    {
                        dmgAnima.GetValue("State").Overwrite(new Core.Data.Value.String("BattleLoseAnima"));
                        var diffPower = new Core.Data.Value.Integer(atkPower - dmgPower);
                        if (diffPower.ValueToInteger() < 0)
                        {
                            diffPower.Overwrite(new Core.Data.Value.Integer(0));
                        }

                        breakAnimas.AddValue(breakAnimas.ValueCount.ToString(), dmgPos);
                        js_obj.SetValue("AttackWin", "true");
                        js_obj.SetValue("DamageWin", "false");
                        js_obj.SetValue("Damage", diffPower.ValueToString());

                        // The damage and the controller it applies to are stored in BattleTemp
                        // next to the anima entries.
                        battleTemp.AddValue("DamageValue", diffPower);
                        battleTemp.AddValue("DamagePlayer", new Core.Data.Value.String(dmgHost.ToString()));
                    }
                    else if (atkPower < dmgPower)
                    {
                        // Defender stronger: the attacker loses, and the difference is charged to
                        // the attacking controller. For example, 3 against 5 gives Damage 2 to the
                        // attacker's side.
                        atkAnima.GetValue("State").Overwrite(new Core.Data.Value.String("BattleLoseAnima"));
                        var diffPower = new Core.Data.Value.Integer(dmgPower - atkPower);
                        if (diffPower.ValueToInteger() < 0)
                        {
                            diffPower.Overwrite(new Core.Data.Value.Integer(0));
                        }

                        breakAnimas.AddValue(breakAnimas.ValueCount.ToString(), atkPos);
                        js_obj.SetValue("AttackWin", "false");
                        js_obj.SetValue("DamageWin", "true");
                        js_obj.SetValue("Damage", (dmgPower - atkPower).ToString());

                        battleTemp.AddValue("DamageValue", diffPower);
                        battleTemp.AddValue("DamagePlayer", new Core.Data.Value.String(atkHost.ToString()));
                    }
                    else
                    {
                        // Equal Power: both anima lose and both positions are appended, defender
                        // first. No Damage, DamageValue or DamagePlayer is recorded.
                        atkAnima.GetValue("State").Overwrite(new Core.Data.Value.String("BattleLoseAnima"));
                        dmgAnima.GetValue("State").Overwrite(new Core.Data.Value.String("BattleLoseAnima"));
                        breakAnimas.AddValue(breakAnimas.ValueCount.ToString(), dmgPos);
                        breakAnimas.AddValue(breakAnimas.ValueCount.ToString(), atkPos);
                        js_obj.SetValue("AttackWin", "false");
                        js_obj.SetValue("DamageWin", "false");
                    }
                }
                else
                {
                    // Direct attack: the attacker's full Power becomes the damage to the defending
                    // controller.
                    var diffPower = new Core.Data.Value.Integer(atkPower);
                    if (diffPower.ValueToInteger() < 0)
                    {
                        diffPower.Overwrite(new Core.Data.Value.Integer(0));
                    }

                    js_obj.SetValue("AttackWin", "true");
                    js_obj.SetValue("DamageWin", "false");
                    js_obj.SetValue("Damage", diffPower.ToString());
                    
                    battleTemp.AddValue("DamageValue", diffPower);
                    battleTemp.AddValue("DamagePlayer", new Core.Data.Value.String(dmgHost.ToString()));
                }

                // Wait is set so the reply to this Play message is awaited and then passes through
                // the life checks again.
                this.Wait = true;
                param.communicator.Send(js_obj.ConvertToJson());
                result = ProcessResult.Break;
            }

			return result;
        }
	}
}
