/*
 * Debug screen for a socket.io chat. It builds one button per room id and ten message buttons,
 * connects to the node server, and shows the latest received message as name:message. Choosing a
 * room sends an init event with the room and a random user name, and choosing another room later
 * reconnects first. Message buttons emit a message event to the joined room, and disabling the
 * object ends the subscriptions and disconnects.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using System.Collections.Generic;

using Revolve.Utility;
using Assets.Revolve.Scripts.Utility.Network;

/// <summary>
/// Debug socket.io connection information
/// </summary>
public class SocketIODebug : MonoBehaviour {
    [SerializeField]
    private GameObject RoomsParent;

    [SerializeField]
    private GameObject MessagesParent;

    [SerializeField]
    private GameObject ButtonObject;

    [SerializeField]
    private Text MessageField;

    [SerializeField]
    private Text RoomName;

    /// <summary>
    /// JoinRoom holds an index into these ids; -1 means no room has been joined yet.
    /// </summary>
    private string[] RoomIds = { "1111", "2222", "AAAA", "BBBB", "A123", "A_123" };
    private int JoinRoom = -1;
    private string UserName;

    /// <summary>
    /// Since the communication to occur on the basis of this user name, be sure to make room.
    /// </summary>
    private void Start() {

        SetRoomButton();
        SetMessageButton();

        // Random.Range with ints excludes the upper bound, which gives names from User0 to
        // User99999.
        this.UserName = "User" + Random.Range(0, 100000);

		SocketIOManager.Instance.Init(Revolve.Config.Config.NodeUrl);
		SocketIOManager.Instance.OnConnectedAsObservable
			.TakeUntilDisable(this)
			.Subscribe(x => {

			});

		// TakeUntilDisable ends this subscription when the object is disabled, and the text is set
		// on the main thread because Unity UI must be updated there.
		SocketIOManager.Instance.OnMessageAsObservable
			.SubscribeOn(Scheduler.ThreadPool)
			.ObserveOn(Scheduler.ThreadPool)
			.TakeUntilDisable(this)
			.ObserveOnMainThread()
			.Subscribe(x => {
				// Each received message is read through its name and message keys; only the latest
				// one is shown.
				this.MessageField.text = x["name"].ToString() + ":" + x["message"].ToString();
			});
        // Opens only when not already connected, so an existing connection is reused.
        if (SocketIOManager.Instance.IsConnect == false) {
			SocketIOManager.Instance.Open();
        }
    }

    private void OnDisable() {
		// Paired with the Open in Start, so leaving the screen closes the connection.
		if (SocketIOManager.Instance.IsConnect) {
			SocketIOManager.Instance.Disconnect();
        }
    }

    private void Update(){ }

    /// <summary>
    /// Room names to be addressed
    /// </summary>
    /// <param name="n"></param>
    private void OnRoomButton(int n) {
		if (!SocketIOManager.Instance.IsConnect) {
            return;
        }

        // Clicking the room that is already joined does nothing.
        if (JoinRoom == n) {
            return;
        }

        // If a room was already joined, ConnectRoom reconnects before joining the new one; the
        // first join emits init directly.
        if (JoinRoom >= 0) {
            this.JoinRoom = n;
            StartCoroutine(this.ConnectRoom());
        } else {
            this.JoinRoom = n;
            var jsonObject = new Dictionary<string, object>();
            jsonObject.Add("room", RoomIds[JoinRoom]);
            jsonObject.Add("name", UserName);
			SocketIOManager.Instance.Emit("init", jsonObject);
            RoomName.text = RoomIds[JoinRoom] + "/MyName:" + UserName;
        }
    }

    /// <summary>
    /// The connection room
    /// </summary>
    private IEnumerator ConnectRoom() {
		// Waits one frame at a time until the disconnect completes, then opens and waits for the
		// new connection, so init is only emitted on a live socket.
		SocketIOManager.Instance.Disconnect();
		while (SocketIOManager.Instance.IsConnect == true) {
            yield return null;
        }
		SocketIOManager.Instance.Open();
		while (SocketIOManager.Instance.IsConnect == false) {
            yield return null;
        }

		// The message stream is subscribed again after reconnecting, in the same way as in Start.
		SocketIOManager.Instance.OnMessageAsObservable
			.SubscribeOn(Scheduler.ThreadPool)
			.ObserveOn(Scheduler.ThreadPool)
			.TakeUntilDisable(this)
			.ObserveOnMainThread()
			.Subscribe(x => {
				this.MessageField.text = x["name"].ToString() + ":" + x["message"].ToString();
			});

        var jsonObject = new Dictionary<string, object>();
        jsonObject.Add("room", RoomIds[JoinRoom]);
        jsonObject.Add("name", UserName);
		SocketIOManager.Instance.Emit("init", jsonObject);
        // Example: after choosing AAAA as User42, the label reads AAAA/MyName:User42.
        RoomName.text = RoomIds[JoinRoom] + "/MyName:" + UserName;
    }

	/// <summary>
	/// Send message to room
	/// </summary>
	/// <param name="n"></param>
	private void OnMessageButton(int n){
		// Clicks are ignored while disconnected; button 3 sends the text "Message => 3".
		if (SocketIOManager.Instance.IsConnect) {
			var jsonObject = new Dictionary<string, object>();
			jsonObject.Add("message", "Message => " + n);
			SocketIOManager.Instance.Emit("message",jsonObject);
		}
	}

	private void SetRoomButton() {
		for (int i = 0; i < RoomIds.Length; i++) {
			// Copy of i so each listener keeps its own index instead of the loop's final value.
			int num = i;
			GameObject newObject = Instantiate (ButtonObject);
			newObject.SetActive(true);
			// Assigning parent keeps the world transform, so the local scale is reset to one
			// afterwards.
			newObject.transform.parent = RoomsParent.transform;
			newObject.transform.localScale = Vector3.one;
			newObject.GetComponentInChildren<Text>().text = RoomIds[i];
			newObject.GetComponentInChildren<Button> ().onClick.AddListener (() => OnRoomButton(num));
		}
	}

	private void SetMessageButton() {
		// Ten buttons labelled Message0 to Message9.
		for (int i = 0; i < 10; i++) {
			int num = i;
			GameObject newObject = Instantiate (ButtonObject);
			newObject.SetActive(true);
			newObject.transform.parent = MessagesParent.transform;
			newObject.transform.localScale = Vector3.one;
			newObject.GetComponentInChildren<Text>().text = "Message" + i;
			newObject.GetComponentInChildren<Button> ().onClick.AddListener (() => OnMessageButton(num));
		}
	}
}
