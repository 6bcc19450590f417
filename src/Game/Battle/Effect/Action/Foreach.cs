/*
 * Runs a child action once for each entry of a shared container. On the first call the Data and
 * Out templates are formatted, the container at the Data path is fetched and its keys are
 * captured. For each key, the current entry is registered at the Out path and the child action is
 * run. Running moves on to the next key after resetting the child with Setup, and Finish stops the
 * loop. Any other result is returned, so the same entry is resumed on the next call.
 */
using System.Collections.Generic;
using Core.Data;
using Core.Data.Value.Accessor;
using Core.DependencyInjection;
using Core.Process;
using Core.Utility;

namespace Game.Battle.Effect.Action
{
    /// <summary>
    /// 共有Objectを回すためのやつ.
    /// </summary>
    public class Foreach : Behavior
    {
        /// <summary>
        /// 実装された時にセットされるAction.
        /// </summary>
        private Behavior action;

        //引数の値
        private string Out;
        private string Data;

        //節遷移情報
        private int index = 0;
        /// <summary>
        /// index and init persist between calls so a paused child resumes on the same entry; Setup
        /// clears both.
        /// </summary>
        private bool init = false;
        private Object datas;
        /// <summary>
        /// Keys are captured once, so entries added to the container during the loop are not
        /// visited.
        /// </summary>
        private string[] objKeys;


        //変換後情報
        private string _Out;
        private string _Data;

        //動的パラメータ格納用
        private List<IAccessor> _formatValues;

        /// <summary>
        /// セットアップが起動された時に呼ばれます.
        /// </summary>
        protected override internal void Setup()
        {
            // The child is reset as well, so it does not carry wait state into a new run.
            base.Setup();
            if (this.action != null)
            {
                this.action.Setup();
            }
            this.index = 0;
            this.init = false;
        }

        /// <summary>
        /// アクションが起動された時に呼ばれます.
        /// </summary>
        protected override internal ProcessResult Processing(ProcessingParam param)
        {
            ProcessResult result = ProcessResult.Running;

            // 変換処理は最初の一回だけでいい
            if (!this.init)
            {
                // 何も設定されていない場合、コピーする.
                this._Data = this.Data;
                this._Out = this.Out;

                // 置換可能なパラメータが登録されているならパラメータ置換を行う
                if (this._formatValues != null)
                {
                    var formatArray = this._formatValues.ToArray();
                    this._Data = string.Format(this.Data, formatArray);
                    this._Out = string.Format(this.Out, formatArray);
                }

                // データ待受用の共有Objectを用意しておく
                this.datas = Singleton<Manager>.Instance.GetObject(this._Data);

                // データ読み込み用の変数にObjectKeyを用意しておく.
                this.objKeys = this.datas.GetObjectKeys();

                this.init = true;
            }

            // Without an "Act" instance the loop is skipped and the action ends at once.
            if (this.action == null)
            {
                return ProcessResult.Running;
            }

            // An empty container leaves result at Running, so no child call is made and the action
            // completes.
            while (this.index < this.objKeys.Length)
            {
                // 既に登録されているかもしれないものを消しこむ
                Singleton<Manager>.Instance.RemoveObject(this._Out);

                // 次に読み込むObjectKeyの値が入ったObjectを登録する
                Singleton<Manager>.Instance.InsertObject(this._Out, this.datas.GetObject(this.objKeys[this.index]));

                // Actionを呼び出して結果を取得する
                result = this.action.Processing(param);

                // Actionの内容が成功なら繰り返し続けるため、indexをインクリメントして再度ループ
                if (result == ProcessResult.Running)
                {
                    this.index++;
                    // The child is reset before the next entry so it starts fresh for it.
                    this.action.Setup();
                }
                else
                {
                    if (result == ProcessResult.Finish)
                    {
                        // Pushing index past the end makes any later call skip the loop until
                        // Setup runs.
                        this.index = this.objKeys.Length;
                    }

                    // For Break or any other non-Running result, index stays unchanged. The next
                    // call therefore re-registers the same entry and calls the child again without
                    // Setup.
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// 引数を注入する.
        /// </summary>
        /// <param name="args">引数.</param>
        public override void ArgumentsInjection(Arguments args)
        {
            if (args != null)
            {
                // 引数から値を取り出す
                var tmp = args.GetValue("Out");
                if (tmp != null)
                {
                    this.Out = tmp.ValueToString();
                }

                tmp = args.GetValue("Data");
                if (tmp != null)
                {
                    this.Data = tmp.ValueToString();
                }
            }
        }

        /// <summary>
        /// インスタンスをインジェクトします.
        /// </summary>
        /// <param name="name">名称.</param>
        /// <param name="instance">注入するインスタンス.</param>
        public override void InstanceInjection(string name, object instance)
        {
            // The instance named "Act" becomes the child action; every other name is taken as an
            // IAccessor and added in injection order.
            switch (name)
            {
                // アクションならセット
                case "Act":
                    this.action = (Behavior)instance;
                    break;
                default:
                        // 文字列置換用のアクセサならまとめて持っておく
                        if (this._formatValues == null)
                        {
                        this._formatValues = new List<IAccessor>();
                        }

                        this._formatValues.Add((IAccessor)instance);
                        break;
            }
        }
    }
}
