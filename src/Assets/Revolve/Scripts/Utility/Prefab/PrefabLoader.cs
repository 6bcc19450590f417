/*
 * Instantiates a serialized prefab once as a child of this object, either in Awake, in Start, or
 * only when PrefabLoad is called, as IsLoadAwake selects.
 */
using UnityEngine;

namespace Assets.Revolve.Scripts.Utility.Prefab
{
    public class PrefabLoader : MonoBehaviour
    {
        private enum LoadType
        {
            Awake,
            Start,
            Manual,
        }
        [SerializeField]
        private GameObject LoadPrefab;
        [SerializeField]
        private LoadType IsLoadAwake;

        private GameObject Instance;

        private void Awake()
        {
            if (IsLoadAwake == LoadType.Awake)
            {
                this.PrefabLoad();
            }
        }

        private void Start()
        {
            if (IsLoadAwake == LoadType.Start)
            {
                this.PrefabLoad();
            }
        }

        public void PrefabLoad()
        {
            // A second call keeps the existing instance instead of creating another.
            if (Instance == null)
            {
                this.Instance = (GameObject)Instantiate(LoadPrefab, Vector3.zero, Quaternion.identity);
                // SetParent keeps the world transform by default, so scale and local position are
                // reset afterwards to sit exactly at this object's origin.
                this.Instance.transform.SetParent(transform);
                this.Instance.transform.localScale = Vector3.one;
                this.Instance.transform.localPosition = Vector3.zero;
            }
        }

        public GameObject GetInstance()
        {
            return Instance;
        }

        public T GetScript<T>()
        {
            // Requires PrefabLoad to have run; the search includes the instance root itself.
            return Instance.GetComponentInChildren<T>();
        }
    }
}
