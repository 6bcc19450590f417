/*
 * Runs scene changes behind animated screen transitions. A single instance persists across scenes.
 * ChangeScene starts one coroutine, which covers the screen with the out graphic and, if a wait
 * screen is set, swaps to it. It then runs the pre-load callback, loads the scene, runs the
 * post-load callback and may wait for EndSceneLoading. Next it covers again and removes the wait
 * screen, and at last reveals the new scene with the in graphic. Loading progress given to
 * UpdateProgress is forwarded to the wait screen only while the transition is running.
 */
using System;
using System.Collections;
using Assets.Revolve.Scripts.Utility.Transition.Transitions;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

namespace Revolve.Utility
{
	public class FadeSceneTransition : UnityEngine.MonoBehaviour
	{
		private static FadeSceneTransition _instance;

		/// <summary>
		/// Becomes true when progress arrives during a transition, and false when a wait screen
		/// reports that its display has caught up or when EndSceneLoading is called.
		/// </summary>
		public bool IsUpdateProgress { get; private set; }

		[SerializeField]
		private GameObject ImageRoot;

		/// <summary>フェードをスタートさせる時になっているかどうか。</summary>
		private ReactiveProperty<bool> _isFading = new BoolReactiveProperty(false);

		/// <summary>
		/// Holds the loading progress clamped to 0..1. Each distinct value is forwarded to the
		/// current wait screen.
		/// </summary>
		private FloatReactiveProperty LoadingProgressReactiveProperty = new FloatReactiveProperty(0f);


		/// <summary>フェードをスタートさせる時になっているかどうか。</summary>
		public ReadOnlyReactiveProperty<bool> IsFading => _isFading.ToReadOnlyReactiveProperty();

		public float NowLoadingProgress => LoadingProgressReactiveProperty.Value;

		/// <summary>シーン管理のインスタンスの取得</summary>
		/// <value>シーン管理のインスタンス</value>
		public static FadeSceneTransition Instance
		{
			// Looks for an instance in this order: the cached one, then one already in the scene,
			// then one created from the Resources prefab "SceneTransition/FadeSceneTransition".
			get
			{
				// もし既にシーンにインスタンスがあった場合はそちらを使う。
				if (_instance != null)
				{
					return _instance;
				}

				// シーンを探す
				_instance = FindObjectOfType(typeof(FadeSceneTransition)) as FadeSceneTransition;
				if (_instance == null)
				{
					var sceneTransition = (GameObject)Instantiate(Resources.Load("SceneTransition/FadeSceneTransition"));
					_instance = sceneTransition.GetComponent<FadeSceneTransition>();
				}
				return _instance;
			}
		}

		private bool EndSceneLoadingFlag = false;

		/// <summary>Awake</summary>
		public void Awake()
		{
			// A duplicate that comes from another scene's copy destroys itself, so only the first
			// instance survives.
			if (this != Instance)
			{
				Destroy(gameObject);
				return;
			}
			// Without ImageRoot, GetPrefab would have nowhere to attach transition graphics.
			if (ImageRoot == null)
			{
				Destroy(gameObject);
				var ins = Instance;
				return;
			}



			// The transition coroutine runs on this object, so the object must survive the scene
			// load that happens in the middle of that coroutine.
			DontDestroyOnLoad(gameObject);
		}


		public enum MoveType
		{
			In,
			Out
		}

		public void ChangeScene(SceneTransitionConfig conf)
		{
			// A request made while a transition is running is ignored rather than queued.
			if (_isFading.Value) { return; }
			StartCoroutine(FadeChangeSceneAsCorutine(conf));
		}

		public void FadeChangeScene(SceneNameEnum sceneName,float interval = 0.5f)
		{
			FadeChangeScene(sceneName,null,interval);
		}

		public void FadeChangeScene(SceneNameEnum sceneName,Action func,float interval = 0.5f)
		{
			var conf = new SceneTransitionConfig()
			{
				SceneName = sceneName.ToString(),
				inTransitionType = TransitionType.BlackFade,
				outTransitionType = TransitionType.BlackFade,
				waitTransitionType = TransitionWaitType.None,
				PreLoadSceneFunc = func,
				EndLoadSceneFunc = null,

				LoadingWait = false,
				Interval = interval,
				AsyncLoad = false
			};
			ChangeScene(conf);
		}

		/// <summary>
		/// The resource name comes from an enum member's ToString, so each enum name must match a
		/// prefab under Resources/SceneTransition. The prefab is parented to ImageRoot while its
		/// local transform values are kept.
		/// </summary>
		public T GetPrefab<T>(string name)
		{
			var prefab = (GameObject) Instantiate(Resources.Load("SceneTransition/" + name));
			prefab.transform.SetParent(ImageRoot.transform,false);
			prefab.transform.position = transform.position;
			prefab.transform.localScale = Vector3.one;
			return prefab.GetComponent<T>();
		}

		IEnumerator FadeChangeSceneAsCorutine(SceneTransitionConfig sceneTransitionConfig)
		{
			IsUpdateProgress = false;

			_isFading.Value = true;
			SceneTransitionBase outOjb = null;
			SceneTransitionBase inObj = null;
			SceneTransitionWaitInterface waitObj = null;
			IDisposable outLoadingProgressUpdateDisposable = null;

			if (sceneTransitionConfig.waitTransitionType != TransitionWaitType.None)
			{
				// Forwarding starts now, so the wait screen receives progress reported during the
				// whole transition.
				waitObj = GetPrefab<SceneTransitionWaitInterface>(sceneTransitionConfig.waitTransitionType.ToString());
				outLoadingProgressUpdateDisposable =
					LoadingProgressReactiveProperty.DistinctUntilChanged().Subscribe(x => waitObj.UpdateProgress(x));
			}

			if (sceneTransitionConfig.outTransitionType != TransitionType.None)
			{
				outOjb = GetPrefab<SceneTransitionBase>(sceneTransitionConfig.outTransitionType.ToString());
				outOjb.Reset(MoveType.Out);
			}

			if (sceneTransitionConfig.inTransitionType != TransitionType.None)
			{
				inObj = GetPrefab<SceneTransitionBase>(sceneTransitionConfig.inTransitionType.ToString());
				inObj.Reset(MoveType.In);
				// The in graphic starts hidden, and stays so until the out graphic has finished
				// covering the screen.
				inObj.gameObject.SetActive(false);
			}


			// This call comes after _isFading is set, so it stores 0 and sets IsUpdateProgress
			// instead of being ignored.
			UpdateProgress(0f);

			EndSceneLoadingFlag = false;

			float time = 0f;
			var interval = sceneTransitionConfig.Interval;
			if (outOjb != null)
			{
				// time can go past interval on the last frame, and Lerp clamps the ratio to 1. For
				// example, with interval 0.5 and a 0.016 s frame this takes about 32 steps. With
				// interval 0 the ratio is infinite and clamps to a single step at 1.
				while (time <= interval)
				{
					time += Time.deltaTime;
					yield return StartCoroutine(outOjb.AnimationAsEnumerable(Mathf.Lerp(0, 1, time / interval)));
				}

				outOjb.AnimationEnd(1);
			}

			// With a wait screen, the covered screen is handed over to the in graphic, which fades
			// away to show the wait screen during loading.
			if (sceneTransitionConfig.waitTransitionType != TransitionWaitType.None)
			{
				waitObj.WaitStart();
				if (inObj != null)
				{
					inObj.Reset(MoveType.In);
					inObj.gameObject.SetActive(true);
				}

				if (outOjb != null)
				{
					outOjb.gameObject.SetActive(false);
				}

				time = 0f;
				if (inObj != null)
				{
					while (time <= interval)
					{
						time += Time.deltaTime;
						yield return StartCoroutine(inObj.AnimationAsEnumerable(Mathf.Lerp(1, 0, time / interval)));
					}

					inObj.AnimationEnd(0);
				}
			}

			if (sceneTransitionConfig.PreLoadSceneFunc != null)
			{
				sceneTransitionConfig.PreLoadSceneFunc();
			}



			//  暗転完了したのでシーン変更
			if (sceneTransitionConfig.AsyncLoad)
			{
				// The async branch yields until loading completes. The sync branch lets no frame
				// pass before EndLoadSceneFunc runs.
				yield return SceneManager.LoadSceneAsync(sceneTransitionConfig.SceneName);
			}
			else
			{
				SceneManager.LoadScene(sceneTransitionConfig.SceneName);
			}

			if (sceneTransitionConfig.EndLoadSceneFunc != null)
			{
				sceneTransitionConfig.EndLoadSceneFunc();
			}

			//  ロードの待機が必要なら待つ,
			if (sceneTransitionConfig.LoadingWait)
			{
				// The loop yields one frame at a time until EndSceneLoading is called. If that
				// call never comes, the transition and IsFading stay active.
				while (!EndSceneLoadingFlag)
				{
					yield return 0;
				}
			}

			// The wait screen is covered again before it is dismissed, so it never vanishes while
			// visible.
			if (sceneTransitionConfig.waitTransitionType != TransitionWaitType.None)
			{
				if (inObj != null)
				{
					inObj.Reset(MoveType.In);
					inObj.gameObject.SetActive(false);
				}

				if (outOjb != null)
				{
					outOjb.Reset(MoveType.Out);
					outOjb.gameObject.SetActive(true);
				}

				time = 0f;
				if (outOjb != null)
				{
					while (time <= interval)
					{
						time += Time.deltaTime;
						yield return StartCoroutine(outOjb.AnimationAsEnumerable(Mathf.Lerp(0, 1, time / interval)));
					}

					outOjb.AnimationEnd(1);
				}

				if (waitObj != null)
				{
					waitObj.WaitEnd();
				}
			}



			//  コールバック用の更新タスクを止める
			if (outLoadingProgressUpdateDisposable != null)
			{
				// Progress forwarding stops once the wait screen has been dismissed.
				outLoadingProgressUpdateDisposable.Dispose();
				outLoadingProgressUpdateDisposable = null;
			}

			time = 0f;
			//  インを見えるようにする
			if (inObj != null)
			{
				inObj.gameObject.SetActive(true);
			}

			if (outOjb != null)
			{
				outOjb.gameObject.SetActive(false);
			}

			//  トランジションを完成させる
			if (inObj != null)
			{
				// This is the final reveal, driving the in graphic from 1 to 0 over the interval
				// in the same way as the loop above.
				while (time <= interval)
				{
					time += Time.deltaTime;
					yield return StartCoroutine(inObj.AnimationAsEnumerable(Mathf.Lerp(1, 0, time / interval)));
				}

				inObj.AnimationEnd(0);
			}

			// IsFading is cleared before the graphics are destroyed, so ChangeScene accepts a new
			// request from here on.
			_isFading.Value = false;

			if (inObj != null)
			{
				Destroy(inObj.gameObject);
			}

			if (outOjb != null)
			{
				Destroy(outOjb.gameObject);
			}
		}



		/// <summary>
		/// シーンロード用の非同期処理が終わった時に呼ぶ
		/// </summary>
		public void EndSceneLoading()
		{
			// Releases the LoadingWait loop and pushes 100% progress, which is forwarded while the
			// transition is still running.
			EndSceneLoadingFlag = true;
			UpdateProgress(1f);
			IsUpdateProgress = false;
		}

		public void UpdateProgress(float progress)
		{
			// Outside a transition the value is dropped and the flag is only cleared. For example,
			// 1.3 during a transition is stored as 1.
			if (IsFading.Value)
			{
				IsUpdateProgress = true;
				LoadingProgressReactiveProperty.Value = Mathf.Clamp01(progress);
			}
			else
			{
				UpdateProgressEnd();
			}
		}

		/// <summary>
		/// Wait screens call this when their progress display has caught up with the latest value.
		/// </summary>
		public void UpdateProgressEnd()
		{
			IsUpdateProgress = false;
		}
	}

}
