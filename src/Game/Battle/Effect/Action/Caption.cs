/*
 * Shows a caption through the command channel and then waits for a reply. The first Processing
 * call after Setup formats the Text argument with the injected accessors. It sends a Play command
 * with prefab Caption, the text and a card path read from Local/Card, then returns Break. Later
 * calls return Break until a command arrives, then Running if that command is named Continue.
 * Setup has to run before each use to clear the wait flag.
 */
using Core.Command.Communication;
using Core.Data.Value;
using Core.Data.Value.Accessor;
using Core.DependencyInjection;
using Core.Process;
using Core.Utility;
using System.Collections.Generic;

namespace Game.Battle.Effect.Action
{
    /// <summary>
    /// テロップ表示を行うための Behavior
    /// </summary>
    public class Caption : Behavior
    {
        /// <summary>
        /// 表示テキスト
        /// </summary>
        private string displayText;

        /// <summary>
        /// 応答待機中
        /// </summary>
        private bool wait;

        /// <summary>
        /// 表示テキストの置換値一覧
        /// </summary>
        private List<IAccessor> formatValues;

        /// <summary>
        /// constructor
        /// </summary>
        public Caption()
        {
        }

        /// <summary>
        /// Clearing wait makes the next Processing call send the caption again.
        /// </summary>
        protected override internal void Setup()
        {
            // 待機フラグを初期化
            this.wait = false;
        }

        /// <summary>
        /// 自身の処理を実行する
        /// </summary>
        /// <param name="param">処理過程で使用するパラメータ</param>
        /// <returns>実行結果</returns>
        protected override internal ProcessResult Processing(ProcessingParam param)
        {
            // Break is also what a waiting call returns when no command has arrived yet.
            var result = ProcessResult.Break;
            if (this.wait)
            {
                //　応答待ち
                if (param.communicator.HasCommand)
                {
                    string command = param.communicator.GetCommand();

                    var jco = new JSONCommunicateObject();
                    jco.ConvertFromJson(command);

                    // Any other command is consumed and the behavior keeps waiting.
                    if (jco.name == "Continue")
                    {
                        result = ProcessResult.Running;
                    }
                    else
                    {
                        result = ProcessResult.Break;
                    }
                }
            }
            else
            {
                // 表示メッセージ
                var message = (string)this.displayText;
                if (this.formatValues != null)
                {
                    // Injected accessors fill the placeholders in injection order, so {0} takes
                    // the first one injected.
                    message = string.Format(this.displayText, this.formatValues.ToArray());
                }
                // Turns literal backslash-n sequences from the data into line breaks and drops
                // literal backslash-r sequences.
                message = message.Replace("\\n", "\n").Replace("\\r", string.Empty);

                // コマンド通信でテロップ表示を依頼
                var jco = new JSONCommunicateObject();
                // Local/Card has to resolve here, which requires an enclosing container to have
                // registered its locals under Local.
                var LocalData = Core.Utility.Singleton<Core.Data.Manager>.Instance.GetObject("Local/Card");
                var Host = LocalData.GetValue("HostName");
                var Field = LocalData.GetValue("CardState");
                var CardId = LocalData.GetValue("DataId");
                jco.SetName("Play");
                jco.SetValue("Prefab", "Caption");
                jco.SetValue("Text", message);
                // Card becomes host/state/id; host P1, state Hand and id 12 give P1/Hand/12.
                jco.SetValue("Card", string.Format("{0}/{1}/{2}", Host, Field, CardId));
                param.communicator.Send(jco.ConvertToJson());

                // 応答待ちへ移行
                result = ProcessResult.Break;
                this.wait = true;
            }
            return result;
        }

        public override void ArgumentsInjection(Core.DependencyInjection.Arguments args)
        {
            var temp = args.GetValue("Text");
            if (temp != null)
            {
                this.displayText = temp.ValueToString();
            }
        }

        public override void InstanceInjection(string name, System.Object instance)
        {
            // The list is created on first injection, and the name is ignored.
            if (this.formatValues == null)
            {
                this.formatValues = new List<IAccessor>();
            }
            this.formatValues.Add((IAccessor)instance);
        }
    }
}
