// Stand-in for BestHTTP's Socket.IO client (BestHTTP.SocketIO): the manager, socket and event names the game's
// socket.io wrapper calls. There is no Socket.IO server to reach: a manager that is opened stays Opening, events
// emitted before the socket is open are dropped, and no handler is ever called.
using System;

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

        internal Socket(SocketManager manager)
        {
            this.manager = manager;
        }

        public void On(string eventName, SocketIOCallback callback)
        {
        }

        public void Off()
        {
        }

        public Socket Emit(string eventName, params object[] args)
        {
            // Nothing is sent while the manager is not open.
            if (manager.State != SocketManager.States.Open)
            {
                return this;
            }
            return this;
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

        public States State { get; private set; }
        public Socket Socket { get; private set; }

        public SocketManager(Uri uri, SocketOptions options)
        {
            State = States.Initial;
            Socket = new Socket(this);
            if (options.AutoConnect)
            {
                Open();
            }
        }

        public void Open()
        {
            if (State == States.Initial || State == States.Closed)
            {
                State = States.Opening;
            }
        }

        public void Close()
        {
            State = States.Closed;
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
