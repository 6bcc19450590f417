/*
 * Reorders a card container to match a shuffle order supplied by the client. The first Processing
 * call formats the host and position templates and sends a "State" message of type "Shuffle"
 * naming them. It then sets the wait flag and returns Break. Later calls return Break until a
 * "shuffle" command arrives. Its comma-separated "Cards" list is then applied by
 * ShuffleProcessing, and the action returns Running.
 */
using System.Collections.Generic;
using Core.Data;
using Core.Data.Value.Accessor;
using Core.DependencyInjection;
using Core.Process;
using Core.Command.Communication;
using Core.Utility;
using Revolve.Utility.MonoBehaviour;
using Debug = UnityEngine.Debug;

namespace Game.Battle.Effect.Action
{
    public class CardShuffle : Behavior
    {
        /// <summary>
        /// Host path and child position name as injected; they may hold placeholders filled from
        /// the accessors.
        /// </summary>
        private string _host = string.Empty;
        private string _position = string.Empty;

        // 引いた後に引数から変換したもの
        private string HostName = string.Empty;
        private string Position = string.Empty;

        /// <summary>
        /// 変化済みか.
        /// </summary>
        private bool IsInit = false;

        /// <summary>
        /// wait flag.
        /// </summary>
        private bool wait;

        //動的パラメータ格納用
        private List<IAccessor> formatValues;


        /// <summary>
        /// Only IsInit is cleared here, so the next call reformats the templates.
        /// </summary>
        protected override internal void Setup()
        {
            this.IsInit = false;
            base.Setup();
        }

        /// <summary>
        /// Actionの実行メソッド.
        /// </summary>
        /// <param name="param">Param.</param>
        protected override internal ProcessResult Processing(ProcessingParam param)
        {
	        #region 初期化
            //逆変換を行う
            if (!this.IsInit)
            {
                if (this.formatValues != null)
            	{
                    this.HostName = string.Format(_host, formatValues.ToArray());
                    this.Position = string.Format(_position, formatValues.ToArray());
            	}
                else
                {
                    this.HostName = _host;
                    this.Position = _position;
                }
                this.IsInit = true;
            }

            #endregion

            var result = ProcessResult.Running;

            if (wait)
            {
                //Continueが送られるまで待ちます.
                result = ProcessResult.Break;
                // While waiting, commands with any other name are consumed and dropped.
                if (param.communicator.HasCommand)
                {
                    var command = param.communicator.GetCommand();
                    var comobj = new JSONCommunicateObject();
                    comobj.ConvertFromJson(command);
                    if (comobj.name == "shuffle")
                    {
                        this.wait = false;
						//シャッフル
						var cards = comobj.GetValue("Cards");
						result = this.ShuffleProcessing(cards);
                    }
                }
            }
            else
            {
				var refmsg = new JSONCommunicateObject();
                refmsg.SetName("State");
                refmsg.SetValue("Name", "Target");
                refmsg.SetValue("Type", "Shuffle");
                refmsg.SetValue("Host", HostName);
                refmsg.SetValue("Position", this.Position);
                //キーファインダーを開く.
                param.communicator.Send(refmsg.ConvertToJson());

                this.wait = true;
                result = ProcessResult.Break;
            }

            return result;
        }

		/// <summary>
		/// The host is resolved as a Manager path, but the position is looked up as a child of that
		/// host object.
		/// </summary>
		private ProcessResult ShuffleProcessing(string deck)
	    {
	        var decks = deck.Split(',');
	        var host = Core.Utility.Singleton<Core.Data.Manager>.Instance.GetObject(HostName);
	        var position = host.GetObject(this.Position);
	        var keys = position.GetObjectKeys();

		    Debug.Log("シャッフル前:" + string.Join(",", keys));

	        // Walking the list backwards and moving each key to the front leaves the listed keys
	        // first, in list order, followed by unlisted keys in their previous order. Example:
	        // keys [a, b, c, d] with Cards "c,a" become [a, b, c, d] after moving a, then [c, a,
	        // b, d] after moving c.
	        for (int i = decks.Length - 1; 0 <= i; i--)
	        {
	            var key = decks[i];
                var obj = position.PopObject(key);
                position.InsertObject(0, key ,obj);
			}

            keys = position.GetObjectKeys();
            var shuffledDeck = string.Join(",", keys);
            Debug.Log("シャッフル後:" + shuffledDeck);
            // Running ends the action once the order has been applied.
            return ProcessResult.Running;
	    }

        public override void ArgumentsInjection(Arguments args)
        {
	        if (args != null)
            {
                var tmp = args.GetValue("Host");
                if (tmp != null)
                {
                    this._host = tmp.ValueToString();
                }
                tmp = args.GetValue("Position");
                if (tmp != null)
                {
                    this._position = tmp.ValueToString();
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
            // Every injected instance is treated as an IAccessor, and its position in the list is
            // its placeholder index.
            if (this.formatValues == null)
            {
                this.formatValues = new List<IAccessor>();
            }
            this.formatValues.Add((IAccessor)instance);
        }
    }
}
