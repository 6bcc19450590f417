/*
 * Keeps a pool of instances of one prefab, each carrying a PrefabPoolObject whose flag marks it as
 * in use. GetObject hands out the first free instance, or creates one while the pool is below
 * MaxCount, and returns null once the cap is reached and all are in use. GetObjectPool finds or
 * creates one pool per prefab, normally on a shared "ObjectPool" object. While enabled, a
 * coroutine trims free instances down to PrepareCount every interval seconds, and every change in
 * pool size renames the instances with their index.
 */
using System.Collections;
using UniRx;
using UnityEngine;
using System.Linq;

namespace Assets.Revolve.Scripts.Utility.Prefab
{
    public class PrefabPool : MonoBehaviour
    {
        /// <summary>
        /// Seconds between trims; at zero or below OnEnable never starts the trimming coroutine.
        /// </summary>
        private int interval = 1;
        /// <summary>
        /// Host for pools created by GetObjectPool, cached across calls and shared by all pools.
        /// </summary>
        public static GameObject poolAttachedObject = null;

        private GameObject _prefab;
        /// <summary>
        /// Caps only GetObject; PreLoadPrefab creates up to PrepareCount without checking it.
        /// </summary>
        private int _maxCount = 10;
        private int _prepareCount;

        private ReactiveCollection<PrefabPoolObject> pooledObjectList = new ReactiveCollection<PrefabPoolObject>();

        public GameObject Prefab {
            get {
                return _prefab;
            }
            set {
                // Instances of the old prefab are destroyed before the switch so the pool never
                // mixes prefabs.
                this.RemoveAllObject();
                _prefab = value;
                this.PreLoadPrefab();
            }
        }

        public int MaxCount {
            get {
                return _maxCount;
            }
            set {
                _maxCount = value;
                // Only free instances are removed, so the pool may stay above the new cap while
                // instances are in use.
                RemoveObject(_maxCount);
            }
        }

        public int PrepareCount
        {
            get
            {
                return _prepareCount;
            }
            set
            {
                // Trims and then fills to the new count: with 3 pooled, setting 5 adds 2 free
                // instances, and setting 1 removes up to 2 free ones.
                _prepareCount = value;
                RemoveObject(_prepareCount);
                this.PreLoadPrefab();
            }
        }

        void Awake() {
            // The subscription ends when the component is disabled.
            this.pooledObjectList.ObserveCountChanged()
                .TakeUntilDisable(this)
                .Subscribe(_ => {
                    this.RenameObjects();
                });
        }

        /// <summary>
        /// 定期破棄処理が入っているコルーチンをスタート
        /// </summary>
        private void OnEnable()
        {
            if (interval>0)
            {
                // Started by name so the StopCoroutine call in OnDisable can stop it by the same
                // name.
                StartCoroutine("RemoveObjectCheck");
            }
        }

        private void OnDisable()
        {
            StopCoroutine("RemoveObjectCheck");
        }

        public void OnDestroy()
        {
            this.RemoveAllObject();
        }

        public static PrefabPool GetObjectPool(GameObject obj)
        {
            if (poolAttachedObject == null)
            {
                poolAttachedObject = GameObject.Find("ObjectPool");
                if (poolAttachedObject == null)
                {
                    poolAttachedObject = new GameObject("ObjectPool");
                }
            }

            // Pools on the host are searched first, then any pool in the scene, and only then a
            // new one is added; its PrepareCount is still 0, so the setter preloads nothing.
            foreach (PrefabPool pool in poolAttachedObject.GetComponents<PrefabPool>())
            {
                if (pool.Prefab == obj)
                {
                    return pool;
                }
            }

            foreach(PrefabPool pool in FindObjectsOfType<PrefabPool>())
            {
                if(pool.Prefab == obj)
                {
                    return pool;
                }
            }

            PrefabPool newpool = poolAttachedObject.AddComponent<PrefabPool>();
            newpool.Prefab = obj;
            return newpool;
        }

        public void RemoveAllObject()
        {
            foreach(PrefabPoolObject pooledObject in this.pooledObjectList)
            {
                if (pooledObject != null && pooledObject.gameObject != null)
                {
                    Destroy(pooledObject.gameObject);
                }
            }
            this.pooledObjectList.Clear();
        }

        private void PreLoadPrefab()
        {
            // With PrepareCount 5 and 2 pooled, 3 instances are created.
            int diff = _prepareCount - this.pooledObjectList.Count;
            if (diff > 0)
            {
                for (int i = 0; i < diff; i++)
                {
                    PrefabPoolObject poolObject = this.CreatePrefabObject(this.transform);
                    if (poolObject != null)
                    {
                        // CreatePrefabObject marks new instances in use, so preloaded ones are
                        // switched back to free.
                        poolObject.SetInactiveObject();
                    }
                }
            }
        }

        public GameObject GetObject()
        {
            return GetObject(this.transform);
        }

        /// <summary>
        /// Get an inactive pool object from pool and activate it.
        /// Create a new pool object if no inactive object is left.
        /// </summary>
        public GameObject GetObject(Transform parent)
        {
            // 使われていないオブジェクトを探す
            PrefabPoolObject poolObject = this.pooledObjectList.FirstOrDefault(x => !x.IsActive);

            // 見つからなければ新規追加
            if (poolObject == null && this.pooledObjectList.Count < this.MaxCount)
            {
                poolObject = this.CreatePrefabObject(parent);
            }

            if (poolObject == null)
            {
                return null;
            }

            poolObject.SetActiveObject();

            // Reused instances may sit under another parent; passing false keeps their local
            // position, rotation and scale.
            if(poolObject.transform.parent != parent)
            {
                poolObject.transform.SetParent(parent, false);
            }

            // Unity's bool conversion also treats a destroyed instance as missing and returns null
            // for it.
            return poolObject ? poolObject.gameObject : null;
        }

        private PrefabPoolObject CreatePrefabObject(Transform parent)
        {
            // Prefab must be set before any instance can be created.
            GameObject obj = GameObject.Instantiate(this.Prefab);
            obj.transform.SetParent(parent, false);

            // A PrefabPoolObject already on the prefab is reused rather than duplicated.
            PrefabPoolObject poolObject = obj.GetComponent<PrefabPoolObject>();
            if (poolObject == null)
            {
                poolObject = obj.AddComponent<PrefabPoolObject>();
            }

            poolObject.SetActiveObject();
            // Adding changes the count, which triggers RenameObjects.
            this.pooledObjectList.Add(poolObject);
            return poolObject;
        }

        private IEnumerator RemoveObjectCheck()
        {
            while (true)
            {
                // Trims to PrepareCount, not MaxCount, so extra instances created on demand are
                // destroyed once they are free.
                this.RemoveObject(_prepareCount);
                yield return new WaitForSeconds(this.interval);
            }
        }


        /// <summary>
        /// 定期的に実行され、余剰分を削除する
        /// </summary>
        public void RemoveObject(int max)
        {
            if (this.pooledObjectList.Count > max)
            {
                int removeNum = this.pooledObjectList.Count - max;
                // Iterates a copy so items can be removed during the loop; free instances go first
                // in list order, for example 8 pooled with max 5 removes the first 3 free ones, or
                // fewer if fewer are free.
                foreach (var poolObject in this.pooledObjectList.ToArray())
                {
                    if(removeNum == 0)
                    {
                        break;
                    }
                    if (!poolObject.IsActive)
                    {
                        this.pooledObjectList.Remove(poolObject);
                        if (poolObject.gameObject != null)
                            Destroy(poolObject.gameObject);
                        removeNum--;
                    }
                }
            }
        }

        private void RenameObjects()
        {
            for (int i = 0; i < this.pooledObjectList.Count; i++)
            {
                // The instance at index 2 is named after the prefab followed by "[2]".
                this.pooledObjectList[i].name = string.Format("{0}[{1}]", Prefab.name, i);
            }
        }

        public void SetParent(Transform parent)
        {
            for (int i = 0; i < this.pooledObjectList.Count; i++)
            {
                // Moves every pooled instance, in use or free.
                this.pooledObjectList[i].transform.SetParent(parent, false);
            }
        }
    }
}
