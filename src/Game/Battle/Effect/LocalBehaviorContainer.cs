using System.Collections.Generic;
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
    /// ローカル変数を持つ BehaviorContainer
    /// </summary>
    public class LocalBehaviorContainer : Core.Process.BehaviorContainer
    {
        /// <summary>
        /// このBehaviorに設定されているローカル変数
        /// </summary>
        protected Core.Data.Object localValues;

        /// <summary>
        /// 処理の実行結果
        /// </summary>
        protected ProcessResult result = ProcessResult.Running;

        /// <summary>
        /// ローカル変数の値を取得する
        /// </summary>
        /// <param name="name">ローカル変数の名前</param>
        /// <returns>ローカル変数の値</returns>
        public virtual Core.Data.Value.Object GetLocalValue(string name)
        {
            // Reads only this container's own values. Nested paths such as "Local/Card" resolve
            // through the shared data manager once StartProcessing has registered these values.
            return this.localValues.GetValue(name);
        }

        /// <summary>
        /// ローカル変数のオブジェクトを取得する
        /// </summary>
        /// <param name="name">ローカル変数オブジェクトの名前</param>
        /// <returns>名前の示すローカル変数オブジェクト</returns>
        public virtual Core.Data.Object GetLocalObject(string name)
        {
            return this.localValues.GetObject(name);
        }

        /// <summary>
        /// ローカル変数オブジェクトを設定する
        /// </summary>
        /// <param name="name">ローカル変数オブジェクトの名前</param>
        /// <param name="obj">設定するローカル変数オブジェクト</param>
        public virtual void AddLocalObject(string name, Core.Data.Object obj)
        {
            // Created on first add. A container that never adds a value keeps this null and never
            // registers "Local" in the shared data manager.
            if (this.localValues == null)
            {
                this.localValues = new Core.Data.Object();
            }

            this.localValues.AddObject(name, obj);
        }

        /// <summary>
        /// ローカル変数値を設定する
        /// </summary>
        /// <param name="name">ローカル変数の名前</param>
        /// <param name="obj">設定するローカル変数値</param>
        public virtual void AddLocalValue(string name, Core.Data.Value.Object obj)
        {
            if (this.localValues == null)
            {
                this.localValues = new Core.Data.Object();
            }

            this.localValues.AddValue(name, obj);
        }

        /// <summary>
        /// 自身の実行前準備
        /// </summary>
        protected void LocalSetup()
        {
            // 処理の結果を初期化
            this.result = ProcessResult.Running;

            // 下位の要素へ処理を委譲
            base.Setup();
        }

        /// <summary>
        /// Behaviorの初期化処理
        /// </summary>
        protected override internal void Setup()
        {
            // Resets the result to Running before the children are set up, so a chain that had
            // stopped starts over.
            this.LocalSetup();
        }

        /// <summary>
        /// 自身の処理開始時の準備を行う
        /// </summary>
        protected void StartProcessing()
        {
            // コンテナの処理を開始
            if (this.localValues != null)
            {
                // スタック開始
                Singleton<Core.Data.Manager>.Instance.Set("Local", this.localValues);
            }
        }

        /// <summary>
        /// 自身の処理終了時の開放を行う
        /// </summary>
        protected void EndProcessing()
        {
            // コンテナの処理が終了しているかチェック
            if (this.localValues != null && this.result != ProcessResult.Break)
            {
                // The "Local" entry is removed once the children have ended (Running or Finish).
                // While they wait (Break), it stays registered: the battle UI reads Local/Card.
                Singleton<Core.Data.Manager>.Instance.Remove("Local");
            }
        }

        /// <summary>
        /// 自身の処理を実行する
        /// </summary>
        /// <param name="param">処理過程で使用するパラメータ</param>
        protected ProcessResult ContainerProcessing(ProcessingParam param)
        {
            // 開始準備
            this.StartProcessing();

            // 下位の要素へ処理を委譲
            this.result = base.Processing(param);

            // 開放処理
            this.EndProcessing();

            return this.result;
        }

        protected override internal ProcessResult Processing(ProcessingParam param)
        {
            // Runs the child behaviors in order between registering and removing this container's
            // local values.
            return this.ContainerProcessing(param);
        }

        public override void InstanceInjection(string name, System.Object instance)
        {
            switch (name)
            {
                case "Local":
                    // The "Local" key is handled here and is not passed on to the base injection.
                    this.localValues = (Core.Data.Object)instance;
                    break;

                default:
                    base.InstanceInjection(name, instance);
                    break;
            }
        }

        /// <summary>
        /// Arguments are ignored here, so the base argument handling never runs for this container.
        /// </summary>
        public override void ArgumentsInjection(Core.DependencyInjection.Arguments args)
        {
        }
    }
}
