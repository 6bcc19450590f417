using System.Collections.Generic;
using Revolve.Utility.MonoBehaviour;
using UnityEngine;

namespace Assets.Revolve.Scripts.Utility.Assets
{
	/// <summary>
	/// Reference-counted holder for one loaded AssetBundle. Each GetAssetBundle call should be
	/// matched by one UnloadAssetBundle call.
	/// </summary>
	public class CacheAssetBundle
	{

		private int _accsess;
		private AssetBundle _assetBundle;
		private readonly List<GameObject> _accsessObjectList = new List<GameObject>();

		public CacheAssetBundle(string name,AssetBundle asset)
		{
			Name = name;
			_assetBundle = asset;
		}

		public string Name { get; private set; }

		/// <summary>
		/// AssetBundle取得処理
		/// </summary>
		/// <param name="gameObject">Game object.</param>
		public AssetBundle GetAssetBundle (GameObject gameObject)
		{
			// The counter counts calls, not distinct objects, so the same GameObject asking twice
			// holds two references.
			_accsessObjectList.Add(gameObject);
			_accsess++;
			return _assetBundle;
		}

		/// <summary>
		/// AssetBundle開放処理
		/// </summary>
		public void UnloadAssetBundle(GameObject gameObject)
		{
			_accsessObjectList.Remove(gameObject);
			_accsess--;
			// When the last holder releases, the manager is asked to unload.
			if (_accsess <= 0) {
				Singleton<AssetbundleManager>.Instance.UnloadAssetBundle();
			}
		}

		/// <summary>
		/// アセットがアクセスされているか
		/// </summary>
		/// <returns><c>true</c>, if accsess asset was ised, <c>false</c> otherwise.</returns>
		public bool IsAccsessAsset(){
			return _accsess > 0;
		}

		/// <summary>
		/// アセットがアクセスされていないか
		/// </summary>
		/// <returns><c>true</c>, if accsess asset was noned, <c>false</c> otherwise.</returns>
		public bool IsNonAccsessAsset()
		{
			return !IsAccsessAsset();
		}

		/// <summary>
		/// AssetBundle解放処理
		/// </summary>
		public void Unload ()
		{
			// assetBundle解放
			Debug.Log("UnloadAssetBundle " + Name);
			_assetBundle.Unload(true);
			// Cleared so later GetAssetBundle calls return null instead of the unloaded bundle.
			_assetBundle = null;
		}
	}
}
