/*
 * Copies assets from a source path to a destination file and exposes each copy as a UniRx
 * observable that emits one Unit and completes, or fails with the error. Three back ends are
 * offered: a CriFsUtility install request, ObservableWWW and UniWebRx. For each back end, a
 * single-file method does the work and a list method runs it file by file, in order. The list
 * coroutines share one ScheduledNotifier that turns each file's 0–1 progress into overall
 * progress, using a captured index that advances only after a file finishes. Cancelling a
 * subscription ends the coroutine without a completion or error notification.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UniRx;
using System.Threading;

namespace Assets.Revolve.Scripts.Utility.File
{
	/// <summary>
	/// These are extension methods on MonoBehaviour. Only the CRI path uses the MonoBehaviour,
	/// passing it to request.WaitForDone; the WWW and UniWeb single-file variants receive it but do
	/// not use it.
	/// </summary>
	public static class AssetInstaller
	{
		/// <summary>
		/// One source/destination pair. The list methods handle entries strictly in list order and
		/// start the next only after the previous one reports success.
		/// </summary>
		public class InstallData
		{
			public string SrcPath;
			public string DstPath;

			public InstallData( string srcPath, string dstPath )
			{
				SrcPath = srcPath;
				DstPath = dstPath;
			}
		}

		/// <summary>
		/// Installs every entry through the CRI single-file path. Unlike the WWW and UniWeb list
		/// versions, it is not shared through PublishLast, so each subscription starts its own run
		/// of the whole list.
		/// </summary>
		public static IObservable<Unit> AssetInstallAyncAsObservable( this MonoBehaviour self, List<InstallData> installList, IProgress<float> progress = null )
		{
			return Observable.FromCoroutine<Unit>( ( observer, cancellationToken ) => AssetInstallAyncAsCoroutine( observer, cancellationToken, self, installList, progress ) );
		}

		/// <summary>
		/// Subscribes to one file's install and polls once per frame until that file succeeds or
		/// fails, then moves on. The first error stops the list and is forwarded; if all entries
		/// succeed, it yields one Unit and then completes. With an empty list no file runs, so it
		/// completes at once without reporting any progress.
		/// </summary>
		private static IEnumerator AssetInstallAyncAsCoroutine( IObserver<Unit> observer, CancellationToken cancellationToken, MonoBehaviour self, List<InstallData> installList, IProgress<float> progress = null )
		{
			var notifier = new ScheduledNotifier<float>();
			// Each file gets an equal share of the overall range; with 4 files the share is 0.25.
			var progressRate = 1f / installList.Count;
			var index = 0;

			// 各ファイルの進捗を全体の0.0f ~ 1.0fの間でScaleする
			var progressDisposable = notifier.Subscribe( notify =>
				{
					// index is read at report time, so it is the position of the file now running.
					// Example: with 4 files, the third file (index 2) at 0.5 reports 0.25 * 0.5 +
					// 0.25 * 2 = 0.625.
					var progressCurrent = progressRate * notify;
					var progressStart = progressRate * index;
					if( progress != null )
					{
						progress.Report( progressCurrent + progressStart );
					}
				} );

			foreach( var installData in installList )
			{
				Exception error = null;
				var isDone = false;

				// The notifier is passed in as the per-file progress sink, so every file's raw
				// progress goes through the scaling subscription above.
				var installDisposable = self.AssetInstallAyncAsObservable( installData.SrcPath, installData.DstPath, notifier ).Subscribe( _ => isDone = true, ex => error = ex );

				// isDone and error are set by the inner subscription's callbacks; the loop waits
				// one frame at a time until either of them changes.
				while( isDone == false && error == null )
				{
					if( cancellationToken.IsCancellationRequested )
					{
						// On cancellation both subscriptions are released, so the running install
						// is disposed and no further progress is reported; the outer observer
						// receives nothing.
						installDisposable.Dispose();
						progressDisposable.Dispose();
						yield break;
					}

					yield return null;
				}

				installDisposable.Dispose();

				// The progress subscription is dropped before the error is forwarded, so no late
				// report follows the error.
				if( error != null )
				{
					progressDisposable.Dispose();
					observer.OnError( error );
					yield break;
				}

				// Advanced only after success, which moves later progress reports into the next
				// file's share.
				index++;
			}

			progressDisposable.Dispose();
			observer.OnNext( Unit.Default );
			observer.OnCompleted();
		}


		//
		// srcPathからAssetをダウンロードして保存する
		//
		public static IObservable<Unit> AssetInstallAyncAsObservable( this MonoBehaviour self, string srcPath, string dstPath, IProgress<float> progress = null )
		{
			return Observable.FromCoroutine<Unit>( ( observer, cancellationToken ) => AssetInstallAyncAsCoroutine( observer, cancellationToken, self, srcPath, dstPath, progress ) );
		}

		/// <summary>
		/// Ensures the destination folder exists and starts a CriFsUtility install. It then either
		/// reports progress each frame or, with no progress sink, waits on request.WaitForDone.
		/// </summary>
		private static IEnumerator AssetInstallAyncAsCoroutine( IObserver<Unit> observer, CancellationToken cancellationToken, MonoBehaviour self, string srcPath, string dstPath, IProgress<float> progress = null )
		{
			var dstDirectoryRoot = Path.GetDirectoryName( dstPath );
			if( Directory.Exists( dstDirectoryRoot ) == false )
			{
				Directory.CreateDirectory( dstDirectoryRoot );
			}

			using( var request = CriFsUtility.Install( srcPath, dstPath ) )
			{
				// With a sink, the loop polls once per frame and also stops on cancellation; any
				// exception thrown by the sink becomes the observer's error.
				if( progress != null )
				{
					while( request.isDone == false && cancellationToken.IsCancellationRequested == false )
					{
						try
						{
							progress.Report( request.progress );
						}
						catch( Exception ex )
						{
							observer.OnError( ex );
							yield break;
						}

						yield return 0;
					}
				}
				else
				{
					if( request.isDone == false )
					{
						yield return request.WaitForDone( self );
					}
				}

				// After a cancellation, the request is still waited on until it is done before
				// leaving, so the using block only disposes a finished request; no notification is
				// sent.
				if( cancellationToken.IsCancellationRequested )
				{
					if( request.isDone == false )
					{
						yield return request.WaitForDone( self );
					}
					yield break;
				}

				// One last report after the loop, so the sink sees the request's final progress
				// value, which the per-frame loop skips once isDone turns true.
				if( progress != null )
				{
					try
					{
						progress.Report( request.progress );
					}
					catch( Exception ex )
					{
						observer.OnError( ex );
						yield break;
					}
				}

				// A non-empty error string from the request means failure and is wrapped in a
				// plain Exception; a null or empty string means success.
				if( string.IsNullOrEmpty( request.error ) == false )
				{
					observer.OnError( new Exception( request.error ) );
				}
				else
				{
					observer.OnNext( Unit.Default );
					observer.OnCompleted();
				}
			}

			// Yields one more frame after the notification has been sent.
			yield return 0;
		}

		//
		// UnityWWW+UniRxにより、アセットのダウンロード
		//
		// uniRx-master\Scripts\Unity\UnityEngineBridge\ObservableWWW.cs
		//
		// WWWはrevolveでは利用非推奨 => UnityWebRocquest\UniWebRx.csを使用する事
		//
		public static IObservable<Unit> AssetInstallAyncWwwAsObservable( this MonoBehaviour self, string srcPath, string dstPath, IProgress<float> progress = null )
		{
			// Downloads the bytes with ObservableWWW, writes them to dstPath and maps the result
			// to Unit. Unlike the CRI path, no destination folder is created here. The Catch steps
			// pass each error on unchanged, so timeouts or WWWErrorException reach the subscriber
			// as they are. Results are observed on the main thread, and PublishLast with RefCount
			// lets concurrent subscribers share a single download and write.
			return ObservableWWW.GetAndGetBytes( srcPath, null, progress )
													 .SubscribeOnMainThread()
													// Error時にはこちらから(接続エラー、404エラー)
													 .Catch<byte[], System.TimeoutException>( error => Observable.Throw<byte[]>( error ) )
													 .Catch<byte[], WWWErrorException>( error => Observable.Throw<byte[]>( error ) )
													 .Catch<byte[], System.Exception>( error => Observable.Throw<byte[]>( error ) )
													 .Do( x => System.IO.File.WriteAllBytes( dstPath, x ) ) // 文字列の場合はByte配列に変換済みのため、ここでファイルの書き込みを行う。
													 .SubscribeOn( Scheduler.ThreadPool )
													 .ObserveOnMainThread()
													 .Select( _ => Unit.Default )
													 .PublishLast()
													 .RefCount();
		}

		/// <summary>
		/// Same sequential list install as the CRI version, but over the WWW single-file method. It
		/// is shared through PublishLast and RefCount, so concurrent subscribers see one run and
		/// its final result.
		/// </summary>
		public static IObservable<Unit> AssetInstallAyncWwwAsObservable( this MonoBehaviour self, List<InstallData> installList, IProgress<float> progress = null )
		{
			return Observable.FromCoroutine<Unit>( ( observer, cancellationToken ) => AssetInstallWwwAyncAsCoroutine( observer, cancellationToken, self, installList, progress ) )
													 .PublishLast()
													 .RefCount();
		}

		/// <summary>
		/// Uses the same loop, scaling and cancellation rules as the CRI list coroutine; only the
		/// per-file call differs.
		/// </summary>
		private static IEnumerator AssetInstallWwwAyncAsCoroutine( IObserver<Unit> observer, CancellationToken cancellationToken, MonoBehaviour self, List<InstallData> installList, IProgress<float> progress = null )
		{
			var notifier = new ScheduledNotifier<float>();
			var progressRate = 1f / installList.Count;
			var index = 0;

			// 各ファイルの進捗を全体の0.0f ~ 1.0fの間でScaleする
			var progressDisposable = notifier.Subscribe( notify =>
				{
					var progressCurrent = progressRate * notify;
					var progressStart = progressRate * index;
					if( progress != null )
					{
						progress.Report( progressCurrent + progressStart );
					}
				} );

			foreach( var installData in installList )
			{
				Exception error = null;
				var isDone = false;

				var installDisposable = self.AssetInstallAyncWwwAsObservable( installData.SrcPath, installData.DstPath, notifier ).Subscribe( _ => isDone = true, ex => error = ex );

				while( isDone == false && error == null )
				{
					if( cancellationToken.IsCancellationRequested )
					{
						installDisposable.Dispose();
						progressDisposable.Dispose();
						yield break;
					}

					yield return null;
				}

				installDisposable.Dispose();

				if( error != null )
				{
					progressDisposable.Dispose();
					observer.OnError( error );
					yield break;
				}

				index++;
			}

			progressDisposable.Dispose();
			observer.OnNext( Unit.Default );
			observer.OnCompleted();
		}

		//
		// UnityWebRequest+UniRxにより、アセットのダウンロード
		//
		// uniRx-master\Scripts\Unity\UnityEngineBridge\UniWebRx.cs
		//
		//
		public static IObservable<Unit> AssetInstallAyncUniWebAsObservable( this MonoBehaviour self, string srcPath, string dstPath, IProgress<float> progress = null )
		{
			// Same pipeline as the WWW variant, with UniWebRx.GetBytes supplying the bytes; the
			// destination folder is not created here either.
			return UniWebRx.GetBytes( srcPath, progress )
													 .SubscribeOnMainThread()
													// Error時にはこちらから(接続エラー、404エラー)
													 .Catch<byte[], System.TimeoutException>( error => Observable.Throw<byte[]>( error ) )
													 .Catch<byte[], WWWErrorException>( error => Observable.Throw<byte[]>( error ) )
													 .Catch<byte[], System.Exception>( error => Observable.Throw<byte[]>( error ) )
													 .Do( x => System.IO.File.WriteAllBytes( dstPath, x ) ) // 文字列の場合はByte配列に変換済みのため、ここでファイルの書き込みを行う。
													 .SubscribeOn( Scheduler.ThreadPool )
													 .ObserveOnMainThread()
													 .Select( _ => Unit.Default )
													 .PublishLast()
													 .RefCount();
		}

		/// <summary>
		/// List form for the UniWebRx path, shared the same way as the WWW list form.
		/// </summary>
		public static IObservable<Unit> AssetInstallAyncUniWebAsObservable( this MonoBehaviour self, List<InstallData> installList, IProgress<float> progress = null )
		{
			return Observable.FromCoroutine<Unit>( ( observer, cancellationToken ) => AssetInstalUniWebAyncAsCoroutine( observer, cancellationToken, self, installList, progress ) )
													 .PublishLast()
													 .RefCount();
		}

		/// <summary>
		/// Same control flow as the other list coroutines, calling the UniWebRx single-file method
		/// for each entry.
		/// </summary>
		private static IEnumerator AssetInstalUniWebAyncAsCoroutine( IObserver<Unit> observer, CancellationToken cancellationToken, MonoBehaviour self, List<InstallData> installList, IProgress<float> progress = null )
		{
			var notifier = new ScheduledNotifier<float>();
			var progressRate = 1f / installList.Count;
			var index = 0;

			// 各ファイルの進捗を全体の0.0f ~ 1.0fの間でScaleする
			var progressDisposable = notifier.Subscribe( notify =>
				{
					var progressCurrent = progressRate * notify;
					var progressStart = progressRate * index;
					if( progress != null )
					{
						progress.Report( progressCurrent + progressStart );
					}
				} );

			foreach( var installData in installList )
			{
				Exception error = null;
				var isDone = false;

				var installDisposable = self.AssetInstallAyncUniWebAsObservable( installData.SrcPath, installData.DstPath, notifier ).Subscribe( _ => isDone = true, ex => error = ex );

				while( isDone == false && error == null )
				{
					if( cancellationToken.IsCancellationRequested )
					{
						installDisposable.Dispose();
						progressDisposable.Dispose();
						yield break;
					}

					yield return null;
				}

				installDisposable.Dispose();

				if( error != null )
				{
					progressDisposable.Dispose();
					observer.OnError( error );
					yield break;
				}

				index++;
			}

			progressDisposable.Dispose();
			observer.OnNext( Unit.Default );
			observer.OnCompleted();
		}
	}
}
