using LANLEDOR.TransitionSystem;
using UnityEngine;

namespace Revolve.Utility.MonoBehaviour
{
    /// <summary>
    /// T must be the deriving class itself, so each subclass gets its own static instance.
    /// </summary>
    public class SingletonMonoBehaviour<T> : UnityEngine.MonoBehaviour where T : SingletonMonoBehaviour<T>
    {
        public static T Instance
        {
            get
            {
                if (_instance != null)
                {
                    return _instance;
                }

                // The lookup runs on first access. When no object is found, a warning is logged
                // and null is returned, and the next access searches the scene again.
                _instance = (T) FindObjectOfType(typeof (T));

                if (_instance == null) UnityEngine.Debug.LogWarning(typeof (T) + " is Not instance");

                return _instance;
            }
        }

        private static T _instance;

        public static void Remove()
        {
            _instance = null;
        }

        /// <summary>
        /// Subclasses put their setup in OnAwake. Awake is not virtual, so hiding it with a new
        /// Awake would skip the duplicate check.
        /// </summary>
        protected void Awake()
        {
            // A second copy destroys its whole GameObject at once, and its OnAwake never runs.
            if (Instance != null && Instance != this)
            {
                DestroyImmediate(gameObject);
                return;
            }

            OnAwake();
        }

        protected virtual void OnAwake()
        {
        }

        protected void Start()
        {
            OnStart();
        }

        protected virtual void OnStart()
        {
        }

        private UnityEngine.Transform _DontDestoryObject;

        private UnityEngine.Transform DontDestoryObject
        {
            get
            {
                if (_DontDestoryObject != null) return _DontDestoryObject;

                // All singletons share a single persistent parent, found by this name and created
                // with DontDestroyOnLoad only if it is missing.
                var obj = GameObject.Find("DontDestoryObject");
                if (obj == null)
                {
                    obj = new GameObject("DontDestoryObject");
                    DontDestroyOnLoad(obj);
                }
                _DontDestoryObject = obj.transform;
                return _DontDestoryObject;
            }
        }

        private bool IsKeep;
        private UnityEngine.Transform OldParent;

        /// <summary>
        /// Moving the object under the persistent parent keeps it across scene loads. A repeated
        /// call keeps the parent saved the first time.
        /// </summary>
        public void KeepDestory()
        {
            if (!IsKeep)
            {
                IsKeep = true;

                OldParent = transform.parent;
                transform.SetParent(DontDestoryObject, false);
            }
        }

        public void UnKeepDestory()
        {
            if (IsKeep)
            {
                transform.SetParent(OldParent, false);
                IsKeep = false;
            }
        }

        /// <summary>
        /// Any destroyed copy clears the static, including a rejected duplicate. The next Instance
        /// access then searches the scene again.
        /// </summary>
        private void OnDestroy()
        {
            _instance = null;
        }
    }

    /// <summary>
    /// This class follows the same singleton rules as above, but derives from Photon.MonoBehaviour.
    /// </summary>
    public class PhotonSingleton<T> : Photon.MonoBehaviour where T : PhotonSingleton<T>
    {
        public static T Instance
        {
            get
            {
                if (_instance != null)
                {
                    return _instance;
                }

                _instance = (T)FindObjectOfType(typeof(T));

                if (_instance == null) UnityEngine.Debug.LogWarning(typeof(T) + " is Not instance");

                return _instance;
            }
        }

        private static T _instance;

        protected void Awake()
        {
            if (Instance != null && Instance != this)
            {
                DestroyImmediate(gameObject);
                return;
            }

            OnAwake();
        }

        protected virtual void OnAwake()
        {
        }

        protected void Start()
        {
            OnStart();
        }

        protected virtual void OnStart()
        {
        }

        private UnityEngine.Transform _DontDestoryObject;

        private UnityEngine.Transform DontDestoryObject
        {
            get
            {
                if (_DontDestoryObject != null) return _DontDestoryObject;

                var obj = GameObject.Find("DontDestoryObject");
                if (obj == null)
                {
                    obj = new GameObject("DontDestoryObject");
                    DontDestroyOnLoad(obj);
                }
                _DontDestoryObject = obj.transform;
                return _DontDestoryObject;
            }
        }

        private bool IsKeep;
        private UnityEngine.Transform OldParent;

        public void KeepDestory()
        {
            if (!IsKeep)
            {
                IsKeep = true;

                OldParent = transform.parent;
                transform.SetParent(DontDestoryObject, false);
            }
        }

        public void UnKeepDestory()
        {
            if (IsKeep)
            {
                transform.SetParent(OldParent, false);
                IsKeep = false;
            }
        }

        private void OnDestroy()
        {
            _instance = null;
        }
    }
}
