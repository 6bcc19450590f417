/*
 * Singleton, marked obsolete, that stores a room ID, a node ID and a match mode through setters
 * and exposes them read-only. Both IDs start as the text "Obsolete" rather than null. matchMode
 * holds the enum's default value until SetMatchMode runs.
 */
using Revolve.Utility.MonoBehaviour;
using UnityEngine;

namespace Revolve.DataContainer
{
    /// <summary>
    /// マッチング情報を保持するクラス
    /// </summary>
    [System.Obsolete]
	public class MatchRoomDataContainer
        : SingletonMonoBehaviour<MatchRoomDataContainer>
	{

        string roomId = "Obsolete";

        string nodeId = "Obsolete";

        MatchRoom.MatchRoomMode matchMode;

        public string RoomId
        {
            get { return roomId; }
        }

        public string NodeId
        {
            get { return nodeId; }
        }

        public MatchRoom.MatchRoomMode MatchMode
        {
            get { return matchMode; }
        }

        public void SetRoomId(string roomId)
        {
            this.roomId = roomId;
        }

        public void SetNodeId(string nodeId)
        {
            this.nodeId = nodeId;
        }

        public void SetMatchMode(MatchRoom.MatchRoomMode mode)
        {
            this.matchMode = mode;
        }
    }
}
