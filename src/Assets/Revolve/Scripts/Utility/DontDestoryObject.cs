/*
 * Keeps one instance alive across scene loads: in Start, a later copy destroys its whole
 * GameObject at once, the first is marked DontDestroyOnLoad, and the static slot clears when that
 * kept instance is destroyed.
 */
using UnityEngine;

namespace Assets.Revolve.Scripts.Utility
{
    public class DontDestoryObject : MonoBehaviour
    {
        static DontDestoryObject _instance = null;

        void Start()
        {
            if(_instance != null && _instance != this)
            {
                DestroyImmediate(gameObject);

                return ;
            }
            _instance = this;

            DontDestroyOnLoad(this.transform.gameObject);
        }

        void OnDestroy()
        {
            if (_instance == this)
            {
                _instance = null;
            }
        }
    }
}
