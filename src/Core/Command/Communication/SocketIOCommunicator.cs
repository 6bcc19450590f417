/*
 * Carries command strings between this client and others in a named room over a Socket.IO
 * connection owned by the singleton SocketIOManager. Connect initializes the manager with the URL,
 * points its connect, disconnect and message streams at this instance, then opens the socket. The
 * connect handler emits an "init" join with the room and the local controller type, and only after
 * that does Send emit anything. Incoming messages are rebuilt as MessageData and passed to Recieve
 * unless they carry the local controller type as sender or are not commands.
 */
using System;
using System.Collections.Generic;
using Assets.Revolve.Scripts.Utility.Network;
using static NetworkEngine;
using Revolve.Utility.MonoBehaviour;
using UniRx;
using UnityEngine;

namespace Core.Command.Communication
{
    public class SocketIOCommunicator : Communicator
    {
        private string RoomName;

        // Shared across instances because the manager they subscribe to is a singleton.
        private static CompositeDisposable subscriptions = new CompositeDisposable();

        public SocketIOCommunicator(string RoomName)
        {
            this.RoomName = RoomName;
        }

        public override void Connect(string url)
        {
            SocketIOManager.Instance.Init(url);

            // Clearing disposes the previous subscriptions, so an earlier instance or an earlier
            // Connect call stops receiving the manager's events before the new handlers are added.
            subscriptions.Clear();
            subscriptions.Add(SocketIOManager.Instance.OnConnectedAsObservable.Subscribe(x => OnConnected(x)));
            subscriptions.Add(SocketIOManager.Instance.OnDisconnectAsObservable().Subscribe(_ => OnClose()));
            subscriptions.Add(SocketIOManager.Instance.OnMessageAsObservable.Subscribe(x => OnMessage(x)));

            SocketIOManager.Instance.Open();
        }

        public override void Disconnect()
        {
            SocketIOManager.Instance.Disconnect();
            connected = false;
        }

        public override void Send(string command)
        {
            // Commands sent before JoinRoom has set connected are dropped silently, not queued.
            if (connected)
            {
                MessageData message = new MessageData { Type = MessageType.Command, Message = command };
                var emitDic=new Dictionary<string, object>();
                emitDic.Add("message",message.ToObject(RoomName));
                
                SocketIOManager.Instance.Emit("message", emitDic);
            }
        }

        public void OnConnected(Dictionary<string, object> data)
        {
            Debug.Log("接続されました");
            JoinRoom();
        }

        void JoinRoom()
        {
            var joinDic=new Dictionary<string, object>();
            joinDic.Add("room",RoomName);
            joinDic.Add("name",SingletonMonoBehaviour<GameEngine>.Instance.GetControllerType("Mine").ToString());
            SocketIOManager.Instance.Emit("init",joinDic);

            // connected becomes true as soon as the init emit is issued, without waiting for any
            // reply.
            connected = true;
        }

        public void OnMessage(Dictionary<string, object> data)
        {
            UserMessage userMessage = new UserMessage();
            userMessage.name=data["name"] as string;
            userMessage.message=new MessageData(data["message"] as Dictionary<string,object>,RoomName);
            // Skips messages whose sender name equals the local controller type, so this client's
            // own commands coming back are not received again, and skips every non-command type.
            if(userMessage.name != SingletonMonoBehaviour<GameEngine>.Instance.GetControllerType("Mine").ToString() && userMessage.message.Type == MessageType.Command)
            Recieve(userMessage.message.Message);
        }

        void OnClose()
        {
            Debug.Log("切断されました");
            connected = false;
        }
    }
}
