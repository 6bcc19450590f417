/*
 * Wraps Resources.LoadAsync in an observable that reports progress and emits the loaded asset
 * once, cast to T. PublishLast with RefCount shares one load among subscribers that attach while
 * it is running.
 */
using UniRx;
using System;

namespace Assets.Revolve.Scripts.Utility.Assets
{
  public static class ExtensionResources {

    /// <summary>
    /// Load resources async.
    /// </summary>
    /// <returns>The load as observable.</returns>
    /// <param name="name">file path.</param>
    public static IObservable<T> ResourcesAsyncLoadAsObservable<T>(
          this UnityEngine.MonoBehaviour self, string name, IProgress<float> progress = null)
          where T:UnityEngine.Object
    {
      return  Observable
                .FromCoroutine<T>(observer => 
                {
                  return ResourcesAsyncLoadAsCoroutine<T>(observer, name, progress);
                })
                .PublishLast ()
                .RefCount ();
    }
  
    private static System.Collections.IEnumerator ResourcesAsyncLoadAsCoroutine<T> (System.IObserver<T> observer, string name, IProgress<float> progress = null) where T : UnityEngine.Object
    {
      // The path is relative to a Resources folder and is given without a file extension.
      var loadRequest = UnityEngine.Resources.LoadAsync<T> (name);
      while (!loadRequest.isDone)
      {
        if ( progress != null )
        {
          progress.Report(loadRequest.progress);
        }
        yield return 0;
      }
      
      if ( progress != null )
      {
        progress.Report(loadRequest.progress);
      }
      
      // The as cast gives null when nothing is found at the path or the asset is not a T, and
      // OnNext still fires with that null.
      observer.OnNext (loadRequest.asset as T);
      observer.OnCompleted ();
      yield return 0;
    }
  }
}
