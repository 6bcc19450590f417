/*
 * Asks the client to pick token cards and collects the picked cards into an output container. The
 * first Processing call formats the four templates, sends a "State" message of type "Token" with
 * the card id, count and host, and returns Break with the wait flag set. Later calls return Break
 * until a "Select" command arrives. Each comma-separated key in its "Cards" value is then looked
 * up under "Game/Card" and added to the object at the output path, and the action returns Running.
 */
using System.Collections.Generic;
using System.Linq;
using Core.Command.Communication;
using Core.Data;
using Core.Data.Value.Accessor;
using Core.DependencyInjection;
using Core.Process;
using Core.Utility;

namespace Game.Battle.Effect.Action
{
    /// <summary>
    /// トークンを生成する.
    /// </summary>
    public class CreateToken : Behavior
    {
        /// <summary>
        /// Templates hold the injected arguments. The underscored copies hold them after formatting,
        /// or as they are when no accessors exist.
        /// </summary>
        private bool init = false;
        /// <summary>
        /// Stays null until InstanceInjection is called; only then are the templates run through
        /// string.Format.
        /// </summary>
        private List<IAccessor> formatValues = null;
        private string cardId;
        private string count;
        private string host;
        private string outPath;

        private string _cardId;
        private string _count;
        private string _host;
        private string _outPath;

        /// <summary>
        /// Set once the request message is sent, and cleared when a Select reply is handled.
        /// </summary>
        private bool isWait = false;

        protected override internal ProcessResult Processing(ProcessingParam param)
        {

            var result = ProcessResult.Running;

            // Formatting happens once; later calls reuse the underscored values.
            if (!this.init)
            {
                if (this.formatValues != null)
                {
                    IAccessor[] tmp = this.formatValues.ToArray();
                    this._cardId = string.Format(this.cardId, tmp);
                    this._count = string.Format(this.count, tmp);
                    this._host = string.Format(this.host, tmp);
                    this._outPath = string.Format(this.outPath, tmp);
                }
                else
                {
                    this._cardId = this.cardId;
                    this._count = this.count;
                    this._host = this.host;
                    this._outPath = this.outPath;
                }

                this.init = true;
            }

            if (this.isWait)
            {
                result = ProcessResult.Break;
                if (param.communicator.HasCommand)
                {
                    var command = param.communicator.GetCommand();
                    var comObj = new JSONCommunicateObject();
                    comObj.ConvertFromJson(command);

                    if (comObj.name == "Select")
                    {
                        var cards = new List<string>();
                        // The whole "Cards" value is split on commas, and each part is treated as
                        // a card key.
                        var selectCards = comObj.GetValue("Cards").Split(',');
                        var outCards = new HashSet<Object>();
                        for (int i = 0; i < selectCards.Length; i++)
                        {
                            cards.Add(selectCards[i]);
                        }

                        var outObject = Core.Utility.Singleton<Manager>.Instance.GetObject(this._outPath);
                        // When no object exists at the output path, a new one is created and
                        // registered with Set, so later actions can read it at that path.
                        if (outObject == null)
                        {
                            outObject = new Object();
                            Core.Utility.Singleton<Manager>.Instance.Set(this._outPath, outObject);
                        }

                        this.isWait = false;
                        var cardObj = Core.Utility.Singleton<Manager>.Instance.GetObject("Game/Card");
                        foreach (var key in cards)
                        {
                            // Keys with no matching entry under "Game/Card" are skipped silently.
                            var item = cardObj.GetObject(key);
                            if (item != null)
                            {
                                outObject.AddObject(key, item);
                            }
                        }

                        // Running lets the process move on once the picked cards are stored.
                        result = ProcessResult.Running;

                    }
                    else
                    {
                        // Replies with another name are consumed without effect, and the action
                        // keeps waiting.
                        result = ProcessResult.Break;
                    }

                }

            }
            else
            {
                result = ProcessResult.Break;
                this.isWait = true;

                var refmsg = new JSONCommunicateObject();
                refmsg.SetName("State");
                refmsg.SetValue("Name", "Target");
                refmsg.SetValue("Type", "Token");
                // CardId, Count and Host are only passed on to the client; the count is not
                // checked here.
                refmsg.SetValue("CardId", this._cardId);
                refmsg.SetValue("Count", this._count);
                refmsg.SetValue("Host", this._host);
                //キーファインダーを開く.
                param.communicator.Send(refmsg.ConvertToJson());
            }

            return result;
        }

        /// <summary>
        /// インスタンスをインジェクトします.
        /// </summary>
        /// <param name="name">名称.</param>
        /// <param name="instance">注入するインスタンス.</param>
        public override void InstanceInjection(string name, object instance)
        {
            // Every injected instance is cast to IAccessor, and its order sets its placeholder
            // index.
            if (this.formatValues == null)
            {
                this.formatValues = new List<IAccessor>();
            }
            this.formatValues.Add((IAccessor)instance);
        }

        /// <summary>
        /// 引数を注入する.
        /// </summary>
        /// <param name="args">引数.</param>
        public override void ArgumentsInjection(Arguments args)
        {
            if (args != null)
            {
                // Only keys present in args replace a template; the output path comes from the
                // "Out" key.
                var tmp = args.GetValue("Out");
                if (tmp != null)
                {
                    this.outPath = tmp.ValueToString();
                }

                tmp = args.GetValue("CardId");
                if (tmp != null)
                {
                    this.cardId = tmp.ValueToString();
                }

                tmp = args.GetValue("Host");
                if (tmp != null)
                {
                    this.host = tmp.ValueToString();
                }

                tmp = args.GetValue("Count");
                if (tmp != null)
                {
                    this.count = tmp.ValueToString();
                }
            }
        }
    }
}
