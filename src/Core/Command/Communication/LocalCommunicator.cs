/*
 * Links communicators inside one process. Each LocalCommunicator registers with the LocalConnector
 * singleton under its url string, and a send calls Recieve on every other communicator registered
 * under that same string, never on the sender.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Core.Command.Communication
{
    /// <summary>
    /// ローカル通信。同じURLを指定した通信機能
    /// </summary>
    public class LocalCommunicator : Communicator
    {
        public LocalCommunicator() { }

        public override void Connect(string url)
        {
            this.url = url;
            // A null or empty url leaves the communicator unregistered and not connected, so its
            // Send does nothing.
            if (!string.IsNullOrEmpty(this.url))
            {
                LocalConnector.Instance.Connect(this);
                connected = true;
            }
        }

        public override void Disconnect()
        {
            connected = false;
            // Needs an earlier registration under the same url; a url never registered makes the
            // dictionary lookup throw KeyNotFoundException.
            LocalConnector.Instance.Disconnect(this);
        }

        public override void Send(string command)
        {
            if (connected)
            {
                LocalConnector.Instance.Send(this, command);
            }
        }
    }

    /// <summary>
    /// ローカル通信の環
    /// </summary>
    public class LocalConnector : Utility.Singleton<LocalConnector>
    {
        private Dictionary<string, Container> communicator = new Dictionary<string, Container>();

        public LocalConnector() { }

        public void Connect(Communicator instance)
        {
            // A channel is created on first use and is kept after its last member leaves.
            if (!communicator.ContainsKey(instance.Url))
            {
                communicator.Add(instance.Url, new Container());
            }
            communicator[instance.Url].Add(instance);
        }

        public void Disconnect(Communicator instance)
        {
            communicator[instance.Url].Remove(instance);
        }

        public void Send(Communicator instance, string command)
        {
            communicator[instance.Url].Send(instance, command);
        }

        /// <summary>
        /// 送信者格納コンテナ
        /// </summary>
        public class Container
        {
            private List<Communicator> container = new List<Communicator>();

            public Container() { }

            public void Add(Communicator instance)
            {
                // Because this is a list, connecting one instance twice registers it twice, so it
                // receives each command twice; Remove drops only one occurrence.
                container.Add(instance);
            }

            /// <summary>
            /// コンテナから自身を除去する
            /// </summary>
            public void Remove(Communicator instance)
            {
                container.Remove(instance);
            }
            
            public void Send(Communicator instance,string command)
            {
                for (int i = 0; i < container.Count; i++)
                {
                    // The sender is skipped by reference comparison.
                    if (container[i] != instance)
                    {
                        container[i].Recieve(command);
                    }
                }
            }
        }
    }
}
