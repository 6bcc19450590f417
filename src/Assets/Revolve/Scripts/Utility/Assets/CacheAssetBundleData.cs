/*
 * Gives one owner at most one counted reference to a shared CacheAssetBundle: the first
 * GetAssetBundle registers the caller's game object and raises the shared access count, later
 * calls reuse the cached bundle, and Dispose gives that one reference back.
 */
using System;
using UnityEngine;

namespace Assets.Revolve.Scripts.Utility.Assets
{
	public class CacheAssetBundleData : IDisposable
	{
		private CacheAssetBundle _cacheAssetBundle;
		private AssetBundle _assetBundle;       
		private GameObject _accessGameObject;
		public CacheAssetBundleData(CacheAssetBundle cacheAssetBundle)
		{
			_cacheAssetBundle = cacheAssetBundle;
		}

		// AssetBundleを取得
		public AssetBundle GetAssetBundle(GameObject gameObject)
		{
			//既に取得済みならそのまま返す。
			if (_assetBundle != null)
			{
				return _assetBundle;
			}

			_accessGameObject = gameObject;
			// Only this first call raises the shared count, so Dispose lowers it just once.
			_assetBundle = _cacheAssetBundle.GetAssetBundle(gameObject);
			return _assetBundle;
		}

		/// <summary>
		/// AssetBundle開放処理
		/// </summary>
		public void Dispose()
		{
			//参照を渡している場合はアンロードを行う
			if (_assetBundle != null) {
				_cacheAssetBundle.UnloadAssetBundle(_accessGameObject);
			}
			_cacheAssetBundle = null;
		}
	}
}
