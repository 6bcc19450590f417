// Stand-in for Photon Unity Networking (a relay service): the behaviour base class the game's networked singletons derive from.
namespace Photon
{
    public class MonoBehaviour : UnityEngine.MonoBehaviour
    {
        /// <summary>The PhotonView on this object, added when there is none.</summary>
        public PhotonView photonView
        {
            get { return GetComponent<PhotonView>() ?? gameObject.AddComponent<PhotonView>(); }
        }
    }
}
