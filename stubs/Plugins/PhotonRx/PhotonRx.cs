// Stand-in for PhotonRx (Photon callbacks as UniRx observables): the callbacks the network engine and UI observe,
// fed by the Photon stand-in as the relay's messages come in.
using UniRx;
using UnityEngine;

namespace PhotonRx
{
    public static class PhotonCallbackExtensions
    {
        public static System.IObservable<PhotonPlayer> OnPhotonPlayerConnectedAsObservable(this Component component)
        {
            return PhotonNetwork.PlayerConnected.TakeUntilDestroy(component);
        }

        public static System.IObservable<PhotonPlayer> OnPhotonPlayerDisconnectedAsObservable(this Component component)
        {
            return PhotonNetwork.PlayerDisconnected.TakeUntilDestroy(component);
        }

        public static System.IObservable<Unit> OnDisconnectedFromPhotonAsObservable(this Component component)
        {
            return PhotonNetwork.DisconnectedFromPhoton.TakeUntilDestroy(component);
        }

        public static System.IObservable<Unit> OnJoinedRoomAsObservable(this Component component)
        {
            return PhotonNetwork.JoinedRoom.TakeUntilDestroy(component);
        }

        public static System.IObservable<Unit> OnCreatedRoomAsObservable(this Component component)
        {
            return PhotonNetwork.CreatedRoom.TakeUntilDestroy(component);
        }

        public static System.IObservable<Unit> OnLeftRoomAsObservable(this Component component)
        {
            return PhotonNetwork.LeftRoom.TakeUntilDestroy(component);
        }

        public static System.IObservable<Unit> OnLeftLobbyAsObservable(this Component component)
        {
            return PhotonNetwork.LeftLobby.TakeUntilDestroy(component);
        }

        public static System.IObservable<object[]> OnPhotonRandomJoinFailedAsObservable(this Component component)
        {
            return PhotonNetwork.RandomJoinFailed.TakeUntilDestroy(component);
        }

        public static System.IObservable<object[]> OnPhotonCreateRoomFailedAsObservable(this Component component)
        {
            return PhotonNetwork.CreateRoomFailed.TakeUntilDestroy(component);
        }

        public static System.IObservable<object[]> OnPhotonPlayerPropertiesChangedAsObservable(this Component component)
        {
            return PhotonNetwork.PlayerPropertiesChanged.TakeUntilDestroy(component);
        }

        public static System.IObservable<object[]> OnPhotonJoinRoomFailedAsObservable(this Component component)
        {
            return PhotonNetwork.JoinRoomFailed.TakeUntilDestroy(component);
        }

        public static System.IObservable<Unit> OnJoinedLobbyAsObservable(this Component component)
        {
            return PhotonNetwork.JoinedLobby.TakeUntilDestroy(component);
        }

        public static System.IObservable<Unit> OnConnectedToMasterAsObservable(this Component component)
        {
            return PhotonNetwork.ConnectedToMaster.TakeUntilDestroy(component);
        }

        public static System.IObservable<DisconnectCause> OnFailedToConnectToPhotonAsObservable(this Component component)
        {
            return PhotonNetwork.FailedToConnectToPhoton.TakeUntilDestroy(component);
        }

        public static System.IObservable<DisconnectCause> OnConnectionFailAsObservable(this Component component)
        {
            return PhotonNetwork.ConnectionFail.TakeUntilDestroy(component);
        }
    }
}
