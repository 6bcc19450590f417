// Photon PUN stand-in (part): the Photon.MonoBehaviour base class that PhotonSingleton derives from. The rest of the
// Photon stand-in belongs with the online part.
namespace Photon
{
    public class MonoBehaviour : UnityEngine.MonoBehaviour
    {
    }
}
