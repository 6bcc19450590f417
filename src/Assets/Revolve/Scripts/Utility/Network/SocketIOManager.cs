/*
 * Wraps a BestHTTP Socket.IO SocketManager in a single Unity component and exposes connection
 * state and server events as UniRx observables. Init builds the manager with auto-connect off, so
 * Open must follow before anything connects, and Init must run before any event is requested. Each
 * event name asked for through On gets one socket handler, and every handler pushes into one
 * shared subject that subscribers filter by name. Connect and disconnect notifications come from
 * polling IsConnect, not from socket callbacks. Init and Disconnect both drop the shared subject
 * and the list of registered names, so event streams must be requested again afterwards.
 */
using System;
using System.Collections.Generic;
using BestHTTP.SocketIO;
using UniRx;
using UnityEngine;

namespace Assets.Revolve.Scripts.Utility.Network
{
    [DisallowMultipleComponent]
    public class SocketIOManager : global::Revolve.Utility.MonoBehaviour.SingletonMonoBehaviour<SocketIOManager>
    {
        private Subject<string> _onMessageData;

        private Subject<Unit> _onConnect;
        
        private Subject<Unit> _onDisconnect;

        /// <summary>
        /// Shared stream of (event name, payload) pairs fed by every socket handler registered in
        /// On; null until the first On call.
        /// </summary>
        private Subject<Tuple<string, Dictionary<string, object>>> _onRecievedMessageSubject;
        /// <summary>
        /// Names that already have a socket handler, so each name is registered only once.
        /// </summary>
        private List<string> _onEvList;

        private SocketManager _manager;

        public IObservable<Unit> OnConnectAsObservable()
        {
            // Created lazily; if nobody has asked for it, OnStart has no subject to push to and
            // the change is dropped.
            return _onConnect ?? (_onConnect = new Subject<Unit>());
        }

        public IObservable<Unit> OnDisconnectAsObservable()
        {
            return _onDisconnect ?? (_onDisconnect = new Subject<Unit>());
        }

        public IObservable<Dictionary<string, object>> OnConnectedAsObservable 
        { 
            // Each read calls On, which registers the socket handler on first use and so needs
            // Init to have run.
            get { return On("connected").Select(x => x.Item2).AsObservable(); }
        }

        public IObservable<Dictionary<string, object>> OnMessageAsObservable
        {
            get { return On("message").Select(x => x.Item2).AsObservable(); }
        }

        public bool IsConnect
        {
            get
            {
                if (_manager == null)
                {
                    return false;
                }
                return _manager.State == SocketManager.States.Open;
            }
        }

        protected override void OnStart()
        {
            // Polls IsConnect each frame and emits only on change; Skip(1) drops the initial value
            // so a closed socket at start does not raise a disconnect.
            this.ObserveEveryValueChanged(_ => IsConnect)
                .Skip(1)
                .Subscribe(x =>
                {
                    if (x)
                    {
                        if (_onConnect != null)
                        {
                            _onConnect.OnNext(Unit.Default);
                        }
                    }
                    else
                    {
                        if (_onDisconnect != null)
                        {
                            _onDisconnect.OnNext(Unit.Default);
                        }
                    }
                });
        }

        private void OnDestroy()
        {
            if (_manager != null)
            {
                // Handlers are removed before closing so no callback reaches this component while
                // it is torn down.
                _manager.Socket.Off();
                _manager.Close();
            }
        }

        private void OnApplicationQuit()
        {
            if (_manager != null)
            {
                _manager.Socket.Off();
                _manager.Close();
            }
        }

        public void Init(string url)
        {
            // While a connection is open, Init does nothing, and the existing manager and url stay
            // in use.
            if (IsConnect)
            {
                return;
            }

            var options = new SocketOptions
            {
                AutoConnect = false
            };

            _manager = new SocketManager(new Uri(url), options);
            
            if (_onRecievedMessageSubject != null)
            {
                // Subscribers of the old subject receive nothing more, and the next On call
                // creates a fresh subject and registers handlers on the new manager.
                _onRecievedMessageSubject.Dispose();
            }
            _onRecievedMessageSubject = null;
            
            if (_onEvList != null)
            {
                _onEvList.Clear();
            }
            _onEvList = null;
        }

        public void Open()
        {
            if (IsConnect)
            {
                return;
            }

            _manager.Open();
        }

        public void Disconnect()
        {
            if (!IsConnect)
            {
                return;
            }

            _manager.Socket.Off();
            _manager.Close();

            if (_onRecievedMessageSubject != null)
            {
                _onRecievedMessageSubject.Dispose();
            }
            _onRecievedMessageSubject = null;
            
            if (_onEvList != null)
            {
                _onEvList.Clear();
            }
            _onEvList = null;
        }

        public void Emit(string ev, object param)
        {
            _manager.Socket.Emit(ev, param);
        }

        private IObservable<Tuple<string, Dictionary<string, object>>> On(SocketIOEventTypes type)
        {
            var ev = BestHTTP.SocketIO.Events.EventNames.GetNameFor(type);
            return On(ev);
        }

        /// <summary>
        /// 
        /// evに対するイベントを受け取る
        /// 
        /// </summary>
        private IObservable<Tuple<string, Dictionary<string, object>>> On(string ev)
        {
            if (_onRecievedMessageSubject == null)
            {
                _onRecievedMessageSubject = new Subject<Tuple<String, Dictionary<string, object>>>();
            }

            if (_onEvList == null)
            {
                _onEvList = new List<string>();
            }

            // Without this check a second request for the same name would add another handler and
            // every packet would be pushed twice.
            if (!_onEvList.Exists(x => x == ev))
            {
                _manager.Socket.On(ev, (sock, packet, args) =>
                {
                    Dictionary<string, object> data = null;
                    if (args != null)
                    {
                        // Only the first argument is used; a payload that is not a dictionary
                        // arrives as null.
                        data = args[0] as Dictionary<string, object>;
                    }
                    GetEv(ev, data);
                });
                _onEvList.Add(ev);
            }

            // Filtering the shared stream by name keeps, for example, "connected" pairs out of
            // "message" subscribers.
            return _onRecievedMessageSubject.Where(x => x.Item1 == ev).AsObservable();
        }

        private void GetEv(string ev, Dictionary<string, object> data)
        {
            if (_onRecievedMessageSubject != null)
            {
                _onRecievedMessageSubject.OnNext(new Tuple<string, Dictionary<string, object>>(ev, data));
            }
        }
    }
}
