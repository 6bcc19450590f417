// Stand-in for BestHTTP's Socket.IO client (BestHTTP.SocketIO): the manager, socket and event names the game's
// socket.io wrapper calls, handed on to the NuGet package SocketIOClient. The address goes through the host map (the
// node server's placeholder host is pointed at the socket.io server stand-in, stubs/SocketIOServer); its path is the
// socket.io path. Opening connects in the background: the manager is Opening until the connect comes, then Open
// (and "connect" is told); a close or a lost connection makes it Closed. Handlers are called on the main thread, as
// HTTPManager's update comes, with the event's first argument as a Dictionary<string, object> (nested objects as
// dictionaries, arrays as lists). An event emitted while the manager is not open is dropped.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace BestHTTP.SocketIO
{
    public enum SocketIOEventTypes
    {
        Connect = 0,
        Disconnect = 1,
        Error = 4,
    }

    public sealed class Packet
    {
    }

    public delegate void SocketIOCallback(Socket socket, Packet packet, params object[] args);

    public sealed class SocketOptions
    {
        public bool AutoConnect = true;
    }

    public sealed class Socket
    {
        readonly SocketManager manager;
        readonly List<KeyValuePair<string, SocketIOCallback>> handlers = new List<KeyValuePair<string, SocketIOCallback>>();

        internal Socket(SocketManager manager)
        {
            this.manager = manager;
        }

        public void On(string eventName, SocketIOCallback callback)
        {
            handlers.Add(new KeyValuePair<string, SocketIOCallback>(eventName, callback));
        }

        public void Off()
        {
            handlers.Clear();
        }

        public Socket Emit(string eventName, params object[] args)
        {
            // Nothing is sent while the manager is not open.
            if (manager.State != SocketManager.States.Open)
            {
                return this;
            }
            manager.client.EmitAsync(eventName, args);
            return this;
        }

        internal void Tell(string eventName, object[] args)
        {
            foreach (var handler in handlers.Where(x => x.Key == eventName).ToList())
            {
                handler.Value(this, new Packet(), args);
            }
        }
    }

    public sealed class SocketManager
    {
        public enum States
        {
            Initial,
            Closed,
            Opening,
            Open,
        }

        internal SocketIOClient.SocketIO client;

        public States State { get; private set; }
        public Socket Socket { get; private set; }

        public SocketManager(Uri uri, SocketOptions options)
        {
            State = States.Initial;
            Socket = new Socket(this);
            var address = new Uri(UnityEngine.StandIn.HostMap.Rewrite(uri.OriginalString));
            client = new SocketIOClient.SocketIO(new Uri(address.GetLeftPart(UriPartial.Authority)), new SocketIOClient.SocketIOOptions
            {
                Path = address.AbsolutePath.TrimEnd('/').Length > 0 ? address.AbsolutePath.TrimEnd('/') : "/socket.io",
                Reconnection = false,
            });
            client.OnConnected += (s, e) => Later(() =>
            {
                State = States.Open;
                Socket.Tell("connect", new object[0]);
            });
            client.OnDisconnected += (s, e) => Later(() =>
            {
                if (State != States.Open)
                {
                    return;
                }
                State = States.Closed;
                Socket.Tell("disconnect", new object[0]);
            });
            client.OnAny((name, context) =>
            {
                object[] args = null;
                try
                {
                    args = new[] { Plain(JToken.Parse(context.GetValue<System.Text.Json.JsonElement>(0).GetRawText())) };
                }
                catch (Exception)
                {
                }
                Later(() => Socket.Tell(name, args));
                return System.Threading.Tasks.Task.CompletedTask;
            });
            if (options.AutoConnect)
            {
                Open();
            }
        }

        void Later(Action action)
        {
            HTTPManager.Heartbeats.Enqueue(action);
        }

        static object Plain(JToken token)
        {
            if (token is JObject) return ((JObject)token).Properties().ToDictionary(p => p.Name, p => Plain(p.Value));
            if (token is JArray) return token.Select(Plain).ToList();
            return ((JValue)token).Value;
        }

        public void Open()
        {
            if (State == States.Initial || State == States.Closed)
            {
                State = States.Opening;
                HTTPManager.Setup();
                client.ConnectAsync().ContinueWith(t =>
                {
                    if (t.IsFaulted) Later(() =>
                    {
                        State = States.Closed;
                        Socket.Tell("error", new object[0]);
                    });
                });
            }
        }

        public void Close()
        {
            State = States.Closed;
            client.DisconnectAsync();
        }
    }
}

namespace BestHTTP.SocketIO.Events
{
    public static class EventNames
    {
        public static string GetNameFor(SocketIOEventTypes type)
        {
            switch (type)
            {
                case SocketIOEventTypes.Connect: return "connect";
                case SocketIOEventTypes.Disconnect: return "disconnect";
                case SocketIOEventTypes.Error: return "error";
                default: return type.ToString().ToLowerInvariant();
            }
        }
    }
}
