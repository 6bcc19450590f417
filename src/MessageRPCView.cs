/*
 * Sends text to the other clients in the room through a Photon RPC and passes each received text,
 * with its sender info, to one registered callback.
 */
using System;
using Photon;
using UnityEngine;
using UnityEngine.UI;

public class MessageRPCView : Photon.MonoBehaviour {
    public class RpcMessage {
        public RpcMessage(string text, PhotonMessageInfo info) {
            this.text = text;
            this.info = info;
        }

        public string text;
        public PhotonMessageInfo info;
    }
    Action<RpcMessage> onMessageRPC;

    public void SendMessageRPC(string text) {
        // Others excludes the sender, so it never receives its own message.
        photonView.RPC("MessageRPC", PhotonTargets.Others, text);
    }

    public void SetRPCCallback(Action<RpcMessage> callback) {
        onMessageRPC = callback;
    }

    [PunRPC]
    public void MessageRPC(string text, PhotonMessageInfo info) {
        // With no callback set, incoming messages are dropped.
        if(onMessageRPC != null) {
            onMessageRPC(new RpcMessage(text, info));
        }
    }

    void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info) {
        // これは呼ばなくてもいいかと思ったが、いちおう書いておく。
        // 呼ばないで送信すると警告が出るので（エラーになっているかも）。
    }
}
