// Stand-in for PhotonRx (Photon callbacks as UniRx observables): the callbacks the network engine and UI observe,
// fed by the Photon stand-in's local events.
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
    }
}
