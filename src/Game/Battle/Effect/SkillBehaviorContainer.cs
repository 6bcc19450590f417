/*
 * Pairs an optional condition module with an action behavior, injected under the names Cond and
 * Act. SkillProcessing registers the locals and checks the condition only while the stored result
 * is Running. It runs the action when the condition passes and leaves the previous result in place
 * when it fails.
 */
using UnityEngine;
using Core.Utility;
using Core.DependencyInjection;
using Core.Process;
using Core.Data;
using UniRx;
using Core.Data.Value;

namespace Game.Battle.Effect
{
    /// <summary>
    /// スキルの処理を行う BehaviorContainer
    /// </summary>
    public class SkillBehaviorContainer : LocalBehaviorContainer
    {
        /// <summary>
        /// スキル発動の発動条件
        /// </summary>
        protected Condition.IModule condition;

        /// <summary>
        /// スキルの内容
        /// </summary>
        protected Behavior action;

        /// <summary>
        /// 自身の初期化処理
        /// </summary>
        protected override internal void Setup()
        {
            // Base setup resets the result to Running, so the condition is checked again on the
            // next run.
            base.Setup();

            // スキルの処理を初期化
            if (this.action != null)
            {
                this.action.Setup();
            }
        }

        /// <summary>
        /// 自身の処理を実行する
        /// </summary>
        /// <param name="param">処理過程で使用するパラメータ</param>
        /// <returns>実行結果</returns>
        protected ProcessResult SkillProcessing(ProcessingParam param)
        {
            this.StartProcessing();

            var execute = true;
            // After a Break the condition is not checked again, so a waiting action resumes even
            // if the condition would now fail.
            if (this.result == ProcessResult.Running && this.condition != null)
            {
                execute = this.condition.Check();
            }

            // With no condition the action runs every time. With a failing condition the stored
            // result is returned unchanged.
            if (execute && this.action != null)
            {
                this.result = this.action.Processing(param);
            }

            // Local stays registered while the action returns Break and is removed otherwise.
            this.EndProcessing();

            return this.result;
        }

        public override void InstanceInjection(string name, System.Object instance)
        {
            switch (name)
            {
                case "Cond":
                    this.condition = (Condition.IModule)instance;
                    break;

                case "Act":
                    this.action = (Behavior)instance;
                    break;

                // Local and any other name fall through to LocalBehaviorContainer.
                default:
                    base.InstanceInjection(name, instance);
                    break;
            }
        }
    }
}
