using System.Collections.Generic;
using UnityEngine;

namespace Core.Command.Communication
{
    /// <summary>
    /// コマンド送受信インターフェース
    /// </summary>
    public class Communicator
    {
        protected bool connected;
        protected string url;
        /// <summary>
        /// This is a stack, so GetCommand returns the newest command first. When several commands
        /// are waiting, they are read in reverse order of arrival.
        /// </summary>
        protected Stack<string> commandStack = new Stack<string>();

        protected Communicator() {}

        /// <summary>
        /// 接続状態取得
        /// </summary>
        public bool Connected { get { return connected; } }

        /// <summary>
        /// 接続先取得
        /// </summary>
        public string Url { get { return url; } }

        /// <summary>
        /// 受信データがあるか
        /// </summary>
        public bool HasCommand { get { return commandStack.Count > 0;} }

        /// <summary>
        /// インスタンス生成。ローカルコネクター
        /// </summary>
        /// <returns></returns>
        public static Communicator CreateLocalCommunicator()
        {
            return new LocalCommunicator();
        }

        /// <summary>
        /// インスタンス生成。SocketIOコネクター
        /// </summary>
        /// <param name="RoomName"></param>
        /// <returns></returns>
        public static Communicator CreateSocketIoCommunicator(string RoomName)
        {
            return new SocketIOCommunicator(RoomName);
        }

        /// <summary>
        /// コネクターに接続する
        /// </summary>
        /// <param name="url">この文字列を同じくする者へ送受信できる</param>
        public virtual void Connect(string url) { }

        /// <summary>
        /// 再接続する
        /// </summary>
        public void Reconnect()
        {
            Connect(url);
        }

        /// <summary>
        /// 切断する
        /// </summary>
        public virtual void Disconnect() { }

        /// <summary>
        /// 文字列送信する
        /// </summary>
        /// <param name="command"></param>
        public virtual void Send(string command) { }

        /// <summary>
        /// 文字列受信する
        /// </summary>
        /// <param name="command"></param>
        public void Recieve(string command)
        {
            // Called by the connector for every other member of the same channel. The sender never
            // receives its own commands.
            commandStack.Push(command);
            this.GetCommandStackCount();
        }

        /// <summary>
        /// 受信データを取得する
        /// </summary>
        /// <returns></returns>
        public string GetCommand()
        {
            string command = null;
            if (commandStack.Count > 0)
            {
                command = commandStack.Pop();
                this.GetCommandStackCount();
            }
            return command;
        }

        public void GetCommandStackCount()
        {
        }

    }
}
