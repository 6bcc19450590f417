/*
 * Asks the client to show a card through the command channel and then waits for a reply. The first
 * Processing call after Setup formats the Key and Type arguments with the injected accessors and
 * sends a Play command with prefab PlayCard, then returns Break. Later calls return Break until a
 * command arrives, then Running if it is named Continue. Setup must run before each use to clear
 * the wait flag.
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
    /// カード表示を行うための Behavior
    /// </summary>
    public class CardCaption : Behavior
    {
        /// <summary>
        /// カードのキー情報
        /// </summary>
        private string key;

        /// <summary>
        /// 表示するカードの種類
        /// </summary>
        private string type;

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
        public CardCaption()
        {
        }

        /// <summary>
        /// Clearing wait makes the next Processing call send the card request again.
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
            // Break is also what a waiting call returns while no command has arrived.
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
                // 表示カードのキー情報
                string CardKey = this.key;
                // 表示カードの種類情報
                string CardType = this.type;
                if (this.formatValues != null)
                {
                    // Each field is formatted only when it is non-empty. A Key of Card/{0} with
                    // one injected accessor becomes Card/ followed by that accessor's string form.
                    if (!string.IsNullOrEmpty(this.key))
                    {
                        CardKey = string.Format(this.key, this.formatValues.ToArray());
                    }
                    if (!string.IsNullOrEmpty(this.type))
                    {
                        CardType = string.Format(this.type, this.formatValues.ToArray());
                    }
                }

                // コマンド通信でカード表示を依頼
                var jco = new JSONCommunicateObject();
                jco.SetName("Play");
                jco.SetValue("Prefab", "PlayCard");
                // Empty or null Key and Type are left out of the command entirely.
                if (!string.IsNullOrEmpty(CardKey))
                {
                    jco.SetValue("Key", CardKey);
                }
                if (!string.IsNullOrEmpty(CardType))
                {
                    jco.SetValue("Type", CardType);
                }
                param.communicator.Send(jco.ConvertToJson());

                // 応答待ちへ移行
                result = ProcessResult.Break;
                this.wait = true;
            }
            return result;
        }

        public override void ArgumentsInjection(Core.DependencyInjection.Arguments args)
        {
            // A missing Key or Type argument leaves that field unchanged.
            var key = args.GetValue("Key");
            if (key != null)
            {
                this.key = key.ValueToString();
            }

            var type = args.GetValue("Type");
            if (type != null)
            {
                this.type = type.ValueToString();
            }
        }

        public override void InstanceInjection(string name, System.Object instance)
        {
            // The list is created on first injection; the name is ignored and order decides the
            // placeholder index.
            if (this.formatValues == null)
            {
                this.formatValues = new List<IAccessor>();
            }
            this.formatValues.Add((IAccessor)instance);
        }
    }
}
