/*
 * Instantiates a cut-in prefab by name from the Resources path "Battle/Cutin/" and parents it
 * under this object. Returns null when no such asset exists.
 */
using Revolve.Utility.MonoBehaviour;
using UniRx;
using UnityEngine;

namespace Assets.Revolve.Scripts.Battle.View
{
    public class CutinUi : UnityEngine.MonoBehaviour
    {
        /// <summary>
        /// カットインオブジェクトを作って取得する
        /// </summary>
        /// <param name="name">アセットファイルの名前</param>
        public GameObject GetCutin(string name)
        {
            var original = Resources.Load<GameObject>("Battle/Cutin/" + name);

            if (original == null)
            {
                return null;
            }

            var obj = Instantiate(original);
            // Passing false keeps the prefab's local position, rotation and scale relative to the
            // new parent.
            obj.transform.SetParent(transform, false);
            return obj;
        }
    }
}
