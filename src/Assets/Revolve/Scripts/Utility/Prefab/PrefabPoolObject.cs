/*
 * Pairs an in-use flag with the GameObject's active state; the pool reads IsActive to find free
 * instances, and both setters keep flag and active state matched.
 */
using UnityEngine;

namespace Assets.Revolve.Scripts.Utility.Prefab
{
    public class PrefabPoolObject : MonoBehaviour
    {
        // フラグを用意
        private bool _isActive;
        public bool IsActive
        {
            get
            {
                return _isActive;
            }
        }

        public void SetActiveObject()
        {
            this._isActive = true;
            this.gameObject.SetActive(true);
        }

        public void SetInactiveObject()
        {
            this._isActive = false;
            this.gameObject.SetActive(false);
        }
    }
}
