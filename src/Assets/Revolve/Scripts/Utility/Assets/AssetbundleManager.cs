/*
 * Loads asset bundles from the persistent data path in coroutines wrapped as observables, and
 * caches them in a list ordered by last use. A list of in-flight names makes a second request for
 * the same bundle wait until the first one finishes, then take the cached copy. Once the cache
 * holds more than 50 entries, a new load first unloads the entries that report no access. The
 * extension method reaches the manager through its Instance.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UniRx;
using System;

namespace Assets.Revolve.Scripts.Utility.Assets
{
  public class AssetbundleManager : global::Revolve.Utility.MonoBehaviour.Singleton<AssetbundleManager>
  {
    /// <summary>
    /// Cache ordered most recent first: cache hits and new loads are both placed at index 0.
    /// </summary>
    private readonly List<CacheAssetBundle> _loadendAssets = new List<CacheAssetBundle>();
    private readonly List<string> _requestAssetsList = new List<string>();

    public int CacheCount => this._loadendAssets.Count(x => x.IsAccsessAsset());

    public IObservable<CacheAssetBundleData> LoadAssetBundleAsObservable(string name, IProgress<float> progress = null)
    {
      // Each subscription starts its own run of the coroutine; the result is not shared between
      // subscribers here.
      return Observable.FromCoroutine<CacheAssetBundleData>(observer => this.AssetBundleCacheOrLoad(observer, name, progress));
    }
    
    public IEnumerator AssetBundleCacheOrLoad(IObserver<CacheAssetBundleData> callback, string name, IProgress<float> progress = null )
    {
      //別スレッドで取ってきている最中だったら待機する
      while(this._requestAssetsList.Exists(x => x == name))
      {
        // Checks once per frame. When the first load ends, the waiter finds the bundle in the
        // cache; if that load failed, nothing was cached and the waiter loads the bundle itself.
        yield return 0;
      }

      //すでにスレッド上に取ってきてある場合はそれを返して終了
      //そうでない場合は続行
      CacheAssetBundle cacheAssetBundle = this._loadendAssets.Find(x => x.Name == name);
      if (cacheAssetBundle != null) 
      {
        UnityEngine.Debug.Log ("CacheAssetBundle " + name);
        this._loadendAssets.Remove(cacheAssetBundle);
        this._loadendAssets.Insert (0, cacheAssetBundle);
        callback.OnNext (new CacheAssetBundleData(cacheAssetBundle));
        callback.OnCompleted ();

        yield break;
      }

      //loadingのフラグを立てて別のスレッドで同じものを取りに行かないようにする
      this._requestAssetsList.Add(name);
      // The finally block removes the in-flight flag on every exit from the iterator, including
      // yield break and exceptions, so waiting requests are released.
      try
      {

      //キャッシュが50を超えていたら未使用のを捨てる
      if(this._loadendAssets.Count > 50 && this.UnloadAssetBundle())
      {
        // Runs only when UnloadAssetBundle actually removed something; with 51 entries all in use,
        // loading goes ahead without cleanup.
        yield return UnityEngine.Resources.UnloadUnusedAssets();
        System.GC.Collect();
      }

      var filePath = Path.Combine(UnityEngine.Application.persistentDataPath, name);

      UnityEngine.Debug.Log ("LoadAssetBundle " + filePath);

      var createRequest = UnityEngine.AssetBundle.LoadFromFileAsync(filePath);
      while (!createRequest.isDone)
      {
        if (progress != null)
        {
          // Reports the raw request progress, 0 to 1, once per frame while loading.
          progress.Report(createRequest.progress);
        }
        yield return 0;
      }
      
      if (progress != null)
      {
        progress.Report(createRequest.progress);
      }
      
      var reqAssetBundle = createRequest.assetBundle;
      if (reqAssetBundle == null)
      {
        this._requestAssetsList.Remove(name);
        // A missing or unreadable file ends in OnError with a FileNotFoundException, and nothing
        // is cached.
        callback.OnError(new FileNotFoundException("AssetBundle could not be loaded: " + filePath));
        yield break;
      }
      var asset = new CacheAssetBundle(name, reqAssetBundle);

      this._loadendAssets.Insert(0, asset);
      this._requestAssetsList.Remove(name);

      callback.OnNext (new CacheAssetBundleData(asset));
      callback.OnCompleted ();
      }
      finally
      {
        this._requestAssetsList.Remove(name);
      }

    }

    /// <summary>
    /// 未使用のアセットバンドルをアンロードする
    /// </summary>
    /// <returns>アンロードしたらtrueを返す</returns>
    public bool UnloadAssetBundle()
    {
      var unLoadFlg = false;
      // Walks backwards so that RemoveAt does not shift entries that have not been visited yet.
      for (var i = this._loadendAssets.Count - 1; i >= 0; i--)
      {
        if (!this._loadendAssets[i].IsNonAccsessAsset())
        {
          continue;
        }

        this._loadendAssets[i].Unload();
        this._loadendAssets.RemoveAt(i);

        unLoadFlg = true;
      }

      return unLoadFlg;
    }

    /// <summary>
    /// キャッシュしてあるアセットバンドルをすべてアンロードする
    /// </summary>
    /// <returns>アンロードしたらtrueを返す</returns>
    public bool ForceUnloadAssetBundle()
    {
      var unLoadFlg = false;
      for (var i = this._loadendAssets.Count - 1; i >= 0; i--)
      {
        this._loadendAssets[i].Unload();
        this._loadendAssets.RemoveAt(i);

        unLoadFlg = true;
      }

      // With an empty cache it returns false and skips the asset sweep and GC.
      if (!unLoadFlg)
      {
        return false;
      }
      
      UnityEngine.Resources.UnloadUnusedAssets();
      System.GC.Collect();
      return true;
    }
  }

  public static class ExtensionAssetbundle
  {
    /// <summary>
    /// AssetBundleを非同期で返す
    /// </summary>
    /// <param name="name">アセットバンドル名</param>
    public static IObservable<CacheAssetBundleData> LoadAssetBundleAsObservable(this UnityEngine.MonoBehaviour self,
            string name, IProgress<float> progress = null)
    {
      // The call goes to the singleton whichever component invokes it.
      return AssetbundleManager.Instance.LoadAssetBundleAsObservable(name, progress);
    }
  }
}
