/*
 * Keeps a stack of window GameObjects instantiated from prefabs under this object, and moves
 * between them with synchronous methods and coroutine versions (advance, back, back-to, replace,
 * force-replace, clear). Each transition first asks the top Window through CanClose, then drives
 * its lifecycle calls (onWindowClose/onWindowDestroy on the old window,
 * onWindowCreate/onWindowOpen on the new one). The coroutines also wait on pre/post processing and
 * on an optional layer Animator playing its "close", "wait" and "open" states. coroutineLock stays
 * true while a coroutine runs. Instances are registered in a static dictionary by GameObject name,
 * and a static argument table passes values to the next screen. One normal and one system dialog
 * live in static slots under the shared RootCanvas.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// 画面遷移システム
/// </summary>
namespace LANLEDOR.TransitionSystem
{
	/// <summary>
	/// 画面遷移システムオブジェクト
	/// </summary>
	/// <description>
	/// <para>指定したウィンドウを元に遷移を行う</para>
	/// <para>画面の起点となるGameObjectにアタッチする</para>
	/// </description>
	public class TransitionSystem : MonoBehaviour
	{
		/// <summary>
		/// ダイアログイベントハンドル
		/// </summary>
		public delegate void EventHandle();
		
		/// <summary>
		/// 画面状態
		/// </summary>
		public enum CloseState
		{
			/// <summary>
			/// The synchronous methods go ahead only on eClose and treat eWait like a refusal; the
			/// coroutines ask CanClose again each frame while it returns eWait, and on eCansel they
			/// release the lock and stop with the stack unchanged.
			/// </summary>
			eClose,		// 次のウィンドウを表示
			eWait,		// ウィンドウの次の状態を待つ
			eCansel,	// ウィンドウに留まり遷移をキャンセル
		}
		
		/// <summary>
		/// 初期表示するウィンドウ名
		/// </summary>
		[SerializeField] string defaultWindow;
		
		/// <summary>
		/// レイヤー用エフェクト
		/// </summary>
		[SerializeField] Animator layerEffector;
		
		/// <summary>
		/// スタック
		/// </summary>
		Stack<GameObject> stack;
		
		/// <summary>
		/// インスタンス
		/// </summary>
		static Dictionary<string, TransitionSystem> instances;

		/// <summary>
		/// ダイアログ用のオブジェクト
		/// </summary>
		static GameObject dialog = null;
		
		/// <summary>
		/// システムダイアログ用のオブジェクト
		/// </summary>
		static GameObject systemDialog = null;
		
		/// <summary>
		/// 遷移先に渡す引数
		/// </summary>
		static Dictionary<string, object> arguments = new Dictionary<string, object>();

		/// <summary>
		/// キャンバス
		/// </summary>
		static GameObject rootCanvas = null;
		
		/// <summary>
		/// 事前生成したオブジェクトを有効にする
		/// </summary>
		GameObject preOpenObject;
		
		/// <summary>
		/// コルーチン処理中にロックしておく
		/// </summary>
		bool coroutineLock;
		
		/// <summary>
		/// Awake registers this instance under its GameObject name, appending underscores until the
		/// key is free, so a second "Main" becomes "Main_" and a third "Main__"; the GameObject
		/// itself is renamed, so getInstance must be called with the altered name.
		/// </summary>
		void Awake()
		{
			// 遷移用スタックを作成
			stack = new Stack<GameObject>();
			
			// インスタンスがなければ生成
			if( instances == null ){
				instances = new Dictionary<string, TransitionSystem>();
			}
			// キーが重複したらアンスコを足す
			while( instances.ContainsKey(name) ){
				name += '_';
			}
			// インスタンス登録
			instances[name] = this;
			
			// キャンバスの検索
			if( rootCanvas == null ){
				// The canvas is looked up only once and is shared by every instance as the parent
				// for dialogs; while it is null, openDialog logs an error and opens nothing.
				rootCanvas = GameObject.Find("RootCanvas");
				if( rootCanvas == null ){
					Debug.LogError("TransitionSystem Awake RootCanvas not Found!!");
				}
			}
		}
		
		/// <summary>
		/// 開始した時に1度実行
		/// </summary>
		public void Start()
		{
			// 設定されているウィンドウから画面遷移
			string name = GetDefaultWindowName();
			// The default window opens through the coroutine path, so the lock is held until its
			// layer animation finishes; an empty name leaves the stack empty.
			if( !string.IsNullOrEmpty(name) ){
				asyncAdvance(name);
			}
		}
		
		/// <summary>
		/// 削除時
		/// </summary>
		void OnDestroy()
		{
			// Every window still on the stack receives onWindowDestroy before this instance is
			// unregistered; the dictionary is set to null when the last instance goes, and the
			// next Awake rebuilds it.
			clear(false);
			
			// インスタンス削除
			instances.Remove(name);
			if( instances.Count == 0 ){
				instances = null;
			}
		}
		
		/// <summary>
		/// 更新
		/// </summary>
		void LateUpdate()
		{
			// preOpenObject is the covered window kept visible while the new top window animates
			// in; once the top reports no animation it is deactivated and forgotten.
			if( preOpenObject != null ){
				Window window = stack.Peek().GetComponent<Window>();
				if( !window.isAnimation() ){
					preOpenObject.SetActive(false);
					preOpenObject = null;
				}
			}
		}

		
		/// <summary>
		/// インスタンスを取得する
		/// </summary>
		public static TransitionSystem getInstance(string key)
		{
			TransitionSystem instance = null;
			// Returns null for an unknown key instead of throwing.
			if( instances.ContainsKey(key) ){
				instance = instances[key];
			}
			return instance;
		}
		
		/// <summary>
		/// ロック状態を取得する
		/// </summary>
		public bool getLockState()
		{
			// True from the moment an async transition is requested until its coroutine finishes
			// or is cancelled, so callers can poll it before starting another transition.
			return coroutineLock;
		}
		
		/// <summary>
		/// 現在のウィンドウを取得する
		/// </summary>
		public GameObject getCurrentWindow()
		{
			GameObject window = null;
			// Returns null when the stack is empty.
			if( stack.Count > 0 ){
				window = stack.Peek();
			}
			return window;
		}
		
		/// <summary>
		/// 初期ウィンドウを取得する
		/// </summary>
		protected virtual string GetDefaultWindowName()
		{
			return defaultWindow;
		}

		/// <summary>
		/// 指定した名前のウィンドウへ移動
		/// </summary>
		public bool advance(string name, bool currentShow = false)
		{
			bool ret = false;
			
			// 今表示しているダイアログを閉じて良いかチェック
			if( stack.Count > 0 )
			{
				Window window = stack.Peek().GetComponent<Window>();
				// Any answer other than eClose, including eWait, makes this method return false
				// with nothing changed.
				if( window.CanClose() != CloseState.eClose ){
					return false;
				}
				// The old window stays on the stack after onWindowClose; if it does not keep its
				// background active, LateUpdate hides it once the new window stops animating.
				window.onWindowClose();

				if( !window.BackgroundActive ){
					preOpenObject = stack.Peek();
				}
			}

			// The instance is named after the prefab name so that overlapped and the name-based
			// back methods can find it later.
			GameObject windowPrefab = TransitionSystemLoader.load<GameObject>(name);
			if( windowPrefab != null )
			{
				GameObject windowObj = GameObject.Instantiate<GameObject>(windowPrefab);
				windowObj.name = name;
				windowObj.SetActive(true);
				// Passing false keeps the prefab's local layout relative to this transform.
				windowObj.transform.SetParent(this.transform, false);
				stack.Push(windowObj);
				Window window = windowObj.GetComponent<Window>();
				// A prefab without a Window component is still pushed, only without lifecycle
				// calls.
				if( window ){
					window.onWindowCreate();
					window.onWindowOpen();
				}
				ret = true;
			}
			
			return ret;
		}
		
		/// <summary>
		/// 指定した名前のウィンドウへ移動
		/// </summary>
		public void asyncAdvance(string name)
		{
			// The lock is set before the coroutine starts; starting it by string name lets
			// StopCoroutine with the same string end it.
			coroutineLock = true;
			StartCoroutine("asyncAdvanceCoroutine", name);
		}
		
		/// <summary>
		/// 表示するウィンドウを作成しオープンする
		/// </summary>
		/// <param name="name">ウィンドウ名</param>
		private IEnumerator asyncAdvanceCoroutine(string name)
		{
			// This stays null when the stack is empty or the previous window keeps its background
			// active, in which case that window remains visible under the new one.
			GameObject preWindowObj = null;
			
			// 一度処理中のPrefabを監視して
			if( stack.Count > 0 )
			{
				Window window = stack.Peek().GetComponent<Window>();
				while( true )
				{
					CloseState state = window.CanClose();
					if( state == CloseState.eClose ){
						break;
					}else if( state == CloseState.eWait ){
						yield return null;
					}else if( state == CloseState.eCansel ){
						coroutineLock = false;
						yield break;
					}
				}
				window.onWindowClose();

				if( !window.BackgroundActive ){
					preWindowObj = stack.Peek();
				}
			}
			if( layerEffector != null ){
				// One frame is yielded after Play so the state info describes the new state;
				// normalizedTime reaching 1 means the clip has played through once.
				layerEffector.Play("close");
				yield return null;
				while( layerEffector.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f ) {
					yield return null;
				}
			}
			
			// Unlike asyncReplace, the new window is pushed already active, before its
			// preProcessing has run.
			GameObject windowPrefab = TransitionSystemLoader.load<GameObject>(name);
			
			if( windowPrefab != null ){
				GameObject windowObj = GameObject.Instantiate<GameObject>(windowPrefab);
				windowObj.name = name;
				windowObj.SetActive(true);
				windowObj.transform.SetParent(this.transform, false);
				stack.Push(windowObj);
				
				// 前のウィンドウを表示
				if( preWindowObj != null )
				{
					if( layerEffector != null ){
						layerEffector.Play("wait");
					}
					
					Window preWindow = preWindowObj.GetComponent<Window>();
					if( preWindow != null ){
						// The covered window's postProcessing finishes before the new window's
						// preProcessing starts, and the covered window is then handed to
						// LateUpdate as preOpenObject.
						preWindow.postProcessing();
						while( preWindow.isPostProcessing() ){
							yield return null;
						}
					}
					preOpenObject = preWindowObj;
				}
				
				// 新しいウィンドウを表示
				Window window = windowObj.GetComponent<Window>();
				if( window != null )
				{
					// 待機
					window.preProcessing();
					while( window.isPreProcessing() ){
						yield return null;
					}
					
					// 終了確認
					if( windowObj == null ){
						yield break;
					}
					windowObj.SetActive(true);
					window.onWindowCreate();
					window.onWindowOpen();
				}
			}
			if( layerEffector != null ){
				layerEffector.Play("open");
				yield return null;
				while( layerEffector.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f ) {
					yield return null;
				}
			}
			
			coroutineLock = false;
		}
		
		/// <summary>
		/// 直前のウィンドウへ戻る
		/// </summary>
		public bool back()
		{
			bool ret = false;
			// Only the top window is asked through CanClose; a top without a Window component is
			// popped without any check or callback.
			if( stack.Count > 0 )
			{
				GameObject windowObj = stack.Peek();
				Window window = windowObj.GetComponent<Window>();
				if( window ){
					if( window.CanClose() != CloseState.eClose ){
						return false;
					}
					window.onWindowClose();
					window.onWindowDestroy();
				}
				stack.Pop();
				ret = true;
			}
			if( stack.Count > 0 )
			{
				// The revealed window is reactivated and gets onWindowOpen but not onWindowCreate,
				// since it was created when first pushed.
				GameObject windowObj = stack.Peek();
				windowObj.SetActive(true);
				Window window = windowObj.GetComponent<Window>();
				if( window ){
					window.onWindowOpen();
				}
			}
			else if( !string.IsNullOrEmpty(defaultWindow) )
			{
				// When the stack has emptied, the default window is opened so the screen is not
				// left without a window; the return value still reports only the pop.
				advance(defaultWindow);
			}
			return ret;
		}
		
		/// <summary>
		/// 直前のウィンドウへ戻る
		/// </summary>
		public bool back(string name)
		{
			bool ret = false;
			
			// 今表示しているダイアログを閉じて良いかチェック
			GameObject windowObj = stack.Peek();
			Window window = windowObj.GetComponent<Window>();
			// Only the top window is asked; windows popped beneath it below are removed without a
			// CanClose check.
			if( window && window.CanClose() != CloseState.eClose ){
				coroutineLock = false;
				return false;
			}
			
			// For a stack A,B,C (C on top), back("A") pops C and then B and reopens A, while
			// back("D") pops C and opens D, giving A,B,D.
			if( overlapped(name, true) )
			{
				while( stack.Peek().name != name  )
				{
					windowObj = stack.Pop();
					window = windowObj.GetComponent<Window>();
					if( window ){
						// onWindowClose goes only to windows that are still active; inactive ones
						// go straight to onWindowDestroy.
						if( window.gameObject.activeSelf ){
							window.onWindowClose();
						}
						window.onWindowDestroy();
					}
				}
				windowObj = stack.Peek();
				windowObj.SetActive(true);
				window = windowObj.GetComponent<Window>();
				if( window ){
					window.onWindowOpen();
					ret = true;
				}
			}
			else
			{
				back();

				// 対象のウィンドウを開く
				advance(name);
				// In this branch the result is true whatever back and advance returned.
				ret = true;
			}
			return ret;
		}

		/// <summary>
		/// 直前のウィンドウへ戻る
		/// </summary>
		public void asyncBack()
		{
			// The lock is set only when a coroutine starts that releases it.
			if( stack.Count > 0 ){
				coroutineLock = true;
				StartCoroutine("asyncBackCoroutine");
			}
		}
		
		/// <summary>
		/// 直前のウィンドウへ戻る
		/// </summary>
		private IEnumerator asyncBackCoroutine()
		{
			// 終了確認
			GameObject now = stack.Peek();
			// The top is popped only after CanClose returns eClose, but its postProcessing,
			// onWindowClose and onWindowDestroy run later, after the close animation.
			Window now_window = now.GetComponent<Window>();
			if( now_window != null )
			{
				while( true )
				{
					CloseState state = now_window.CanClose();
					if( state == CloseState.eClose ){
						break;
					}else if( state == CloseState.eWait ){
						yield return null;
					}else if( state == CloseState.eCansel ){
						coroutineLock = false;
						yield break;
					}
				}
			}
			
			// 現在のウィンドウから抜ける
			stack.Pop();
			
			// レイヤー処理があるなら実行
			if( layerEffector != null ){
				layerEffector.Play("close");
				yield return null;
				while( layerEffector.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f ) {
					yield return null;
				}
			}
			
			// 前のウィンドウを有効にする
			GameObject peek = null;
			Window peek_window = null;
			if( stack.Count > 0 )
			{
				peek = stack.Peek();
				peek_window = peek.GetComponent<Window>();
				if( peek_window )
				{
					// レイヤー後処理
					if( layerEffector != null ){
						layerEffector.Play("wait");
					}
					
					// 現在のウィンドウの後処理
					now_window.postProcessing();
					while( now_window.isPostProcessing() ){
						yield return null;
					}
					// 前のウィンドウの前処理
					peek_window.preProcessing();
					while( peek_window.isPreProcessing() ){
						yield return null;
					}
					
					// 終了確認
					if( peek == null ){
						yield break;
					}
				}
			}
			
			// 現在のウィンドウ破棄
			if( now_window != null ){
				// Destroy callbacks run only after the revealed window has finished preprocessing,
				// so both windows exist during the wait.
				now_window.onWindowClose();
				now_window.onWindowDestroy();
			}
			
			// 戻ったウィンドウ再生
			if( peek_window != null )
			{
				peek.SetActive(true);
				peek_window.onWindowOpen();
			}
			else if( !string.IsNullOrEmpty(defaultWindow) )
			{
				// Yielding the nested coroutine runs the whole default-window opening inside this
				// one; it plays its own animations and releases the lock itself, so this coroutine
				// ends here without its own "open".
				coroutineLock = true;
				yield return asyncAdvanceCoroutine(defaultWindow);
				yield break;
			}
			
			// レイヤーの終了確認
			if( layerEffector != null ){
				layerEffector.Play("open");
				yield return null;
				while( layerEffector.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f ) {
					yield return null;
				}
			}
			
			coroutineLock = false;
		}
		
		/// <summary>
		/// 指定したウィンドウを探して登録されていればそのウィンドウまで戻る
		/// なければ今表示しているウィンドウを破棄し、新しいウィンドウを表示する
		/// </summary>
		public void asyncBackTo(string name)
		{
			// The choice is made once, at call time: for A,B,C, the name "A" unwinds back to A,
			// while "D" replaces C and gives A,B,D.
			coroutineLock = true;
			if( overlapped(name, true) ){
				StartCoroutine("asyncBackToCoroutine", name);
			}else{
				StartCoroutine("asyncReplaceCoroutine", name);
			}
		}

		/// <summary>
		/// 指定したウィンドウを探して登録されていればそのウィンドウまで戻る
		/// なければ今表示しているウィンドウを破棄し、新しいウィンドウを表示する
		/// </summary>
		private IEnumerator asyncBackToCoroutine(string name)
		{
			// Only the top window is asked through CanClose; windows further down are removed
			// without one.
			if( stack.Count > 0 )
			{
				GameObject peekWindowObj = stack.Peek();
				Window peekWindow = peekWindowObj.GetComponent<Window>();
				if( peekWindow )
				{
					while( true )
					{
						CloseState state = peekWindow.CanClose();
						if( state == CloseState.eClose ){
							break;
						}else if( state == CloseState.eWait ){
							yield return null;
						}else if( state == CloseState.eCansel ){
							coroutineLock = false;
							yield break;
						}
					}
				}
			}
			
			// レイヤーの終了確認
			if( layerEffector != null ){
				layerEffector.Play("close");
				yield return null;
				while( layerEffector.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f ) {
					yield return null;
				}
			}
			
			// 一時スタック
			Stack<GameObject> tmpStack = new Stack<GameObject>();

			// レイヤー処理があるなら実行
			if( layerEffector != null ){
				layerEffector.Play("wait");
			}
			
			// 開いているウィンドウを終了シーケンスに入れる
			while( stack.Peek().name != name  )
			{
				GameObject windowObj = stack.Pop();
				Window window = windowObj.GetComponent<Window>();
				window.postProcessing();
				while( window.isPostProcessing() ){
					yield return null;
				}
				tmpStack.Push(windowObj);
			}
			
			// 呼び出したいウィンドウを表示に入れる
			{
				GameObject windowObj = stack.Peek();
				{
					Window window = windowObj.GetComponent<Window>();
					if( window ){
						// The target window is preprocessed and then gets onWindowCreate as well
						// as onWindowOpen, even though it was created when first pushed.
						window.preProcessing();
						while( window.isPreProcessing() ){
							yield return null;
						}
						
						// 終了確認
						if( windowObj == null ){
							yield break;
						}
						windowObj.SetActive(true);
						window.onWindowCreate();
						window.onWindowOpen();
					}
				}
			}
			
			while( tmpStack.Count > 0 )
			{
				GameObject windowObj = tmpStack.Pop();
				Window window = windowObj.GetComponent<Window>();
				if( window ){
					// As in back(name), only windows still active receive onWindowClose before
					// onWindowDestroy.
					if( window.gameObject.activeSelf ){
						window.onWindowClose();
					}
					window.onWindowDestroy();
				}
			}
			if( layerEffector != null ){
				layerEffector.Play("open");
				yield return null;
				while( layerEffector.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f ) {
					yield return null;
				}
			}
			
			coroutineLock = false;
		}
		
		/// <summary>
		/// 現在のウィンドウを破棄して新たにウィンドウを登録する
		/// </summary>
		public void asyncReplace(string name)
		{
			coroutineLock = true;
			StartCoroutine("asyncReplaceCoroutine", name);
		}

		/// <summary>
		/// 現在のウィンドウを破棄して新たにウィンドウを登録する
		/// </summary>
		private IEnumerator asyncReplaceCoroutine(string name)
		{
			// The old top is popped as soon as CanClose approves, but it is closed and destroyed
			// only after the new window has finished preprocessing; if the prefab is missing, the
			// old window is still closed and destroyed.
			Window window = null;
			if( stack.Count > 0 )
			{
				// 終了確認
				GameObject top = stack.Peek();
				window = top.GetComponent<Window>();
				if( window != null )
				{
					while( true )
					{
						CloseState state = window.CanClose();
						if( state == CloseState.eClose ){
							break;
						}else if( state == CloseState.eWait ){
							yield return null;
						}else if( state == CloseState.eCansel ){
							coroutineLock = false;
							yield break;
						}
					}
				}
				stack.Pop();
			}
			
			// レイヤーの終了確認
			if( layerEffector != null ){
				layerEffector.Play("close");
				yield return null;
				while( layerEffector.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f ) {
					yield return null;
				}
			}
			
			// 初期化
			GameObject windowPrefab = TransitionSystemLoader.load<GameObject>(name);
			GameObject new_obj = null;
			Window new_window = null;
			if( windowPrefab != null )
			{
				new_obj = GameObject.Instantiate<GameObject>(windowPrefab);
				new_obj.name = name;
				// The new window is pushed inactive, unlike in advance, so it stays hidden until
				// its preprocessing is done.
				new_obj.SetActive(false);
				new_obj.transform.SetParent(this.transform, false);
				stack.Push(new_obj);
				
				// 前のウィンドウを表示
				new_window = new_obj.GetComponent<Window>();
				if( new_window != null )
				{
					if( layerEffector != null ){
						layerEffector.Play("wait");
					}
					
					// The old window's postProcessing runs only when the new prefab has a Window
					// component.
					if( window != null ){
						window.postProcessing();
						while( window.isPostProcessing() ){
							yield return null;
						}
					}
					
					// 新しいウィンドウを表示
					// 待機
					new_window.preProcessing();
					while( new_window.isPreProcessing() ){
						yield return null;
					}
					
					// 終了確認
					if( new_obj == null ){
						yield break;
					}
				}
			}
			
			if( window != null ){
				window.onWindowClose();
				window.onWindowDestroy();
			}
			if( new_window != null ){
				new_obj.SetActive(true);
				new_window.onWindowCreate();
				new_window.onWindowOpen();
			}
			if( layerEffector != null ){
				layerEffector.Play("open");
				yield return null;
				while( layerEffector.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f ) {
					yield return null;
				}
			}
			
			coroutineLock = false;
		}

		/// <summary>
		/// 現在のウィンドウを破棄し、続けてウィンドウを生成する
		/// </summary>
		public void asyncForceReplace(string name)
		{
			// Unlike asyncReplace, this empties the whole stack: replacing into A,B,C with D
			// leaves only D.
			coroutineLock = true;
			StartCoroutine("asyncForceReplaceCoroutine", name);
		}
		
		/// <summary>
		/// 現在のウィンドウを破棄し、続けてウィンドウを生成する
		/// </summary>
		private IEnumerator asyncForceReplaceCoroutine(string name)
		{
			// 終了確認
			if( stack.Count > 0 )
			{
				GameObject top = stack.Peek();
				Window window = top.GetComponent<Window>();
				if( window != null )
				{
					while( true )
					{
						// Only the top window is asked; every other window on the stack is removed
						// without a CanClose check.
						CloseState state = window.CanClose();
						if( state == CloseState.eClose ){
							break;
						}else if( state == CloseState.eWait ){
							yield return null;
						}else if( state == CloseState.eCansel ){
							coroutineLock = false;
							yield break;
						}
					}
				}
			}
			
			// レイヤーの終了確認
			if( layerEffector != null ){
				layerEffector.Play("close");
				yield return null;
				while( layerEffector.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f ) {
					yield return null;
				}
			}
			
			// 初期化
			GameObject windowPrefab = TransitionSystemLoader.load<GameObject>(name);
			GameObject new_obj = null;
			Window new_window = null;
			if( windowPrefab != null )
			{
				new_obj = GameObject.Instantiate<GameObject>(windowPrefab);
				new_obj.name = name;
				// The new window is instantiated and preprocessed while inactive and before it is
				// pushed, so the old stack is still intact during its wait.
				new_obj.SetActive(false);
				new_obj.transform.SetParent(this.transform, false);
				
				// 前のウィンドウを表示
				new_window = new_obj.GetComponent<Window>();
				if( new_window != null )
				{
					// 待機
					new_window.preProcessing();
					if( layerEffector != null ){
						layerEffector.Play("wait");
					}
					while( new_window.isPreProcessing() ){
						yield return null;
					}
					
					// 終了確認
					if( new_obj == null ){
						yield break;
					}
				}
			}
			
			// 他のウィンドウを終了シーケンスに入れる
			while( stack.Count > 0 )
			{
				GameObject top = stack.Pop();
				Window window = top.GetComponent<Window>();
				if( window ){
					window.postProcessing();
					while( window.isPostProcessing() ){
						yield return null;
					}
					window.onWindowDestroy();
				}
			}
			
			// 呼び出したいウィンドウを表示に入れる
			if( new_window != null ){
				// The new window is pushed only if it has a Window component.
				stack.Push(new_obj);
				new_obj.SetActive(true);
				new_window.onWindowCreate();
				new_window.onWindowOpen();
			}
			
			if( layerEffector != null ){
				layerEffector.Play("open");
				yield return null;
				while( layerEffector.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f ) {
					yield return null;
				}
			}
			
			coroutineLock = false;
		}

		/// <summary>
		/// スタックを削除する
		/// </summary>
		public void clear(bool keepTop=true)
		{
			// With keepTop true, the bottom-most (first pushed) window survives and is reopened,
			// so A,B,C becomes A; with false the stack is emptied. No CanClose check is made, and
			// popped windows get onWindowDestroy but not onWindowClose.
			int keep = keepTop ? 1 : 0;
			while( stack.Count > keep ){
				GameObject windowObj = stack.Pop();
				Window window = windowObj.GetComponent<Window>();
				if( window ){
					window.onWindowDestroy();
				}
			}
			if( keepTop && stack.Count > 0 )
			{
				GameObject windowObj = stack.Peek();
				windowObj.SetActive(true);
				Window window = windowObj.GetComponent<Window>();
				if( window ){
					window.onWindowOpen();
				}
			}
		}
		
		/// <summary>
		/// スタックを削除する
		/// </summary>
		public void asyncClear()
		{
			// Does nothing on an empty stack. The coroutine does not consult CanClose and does not
			// reopen the default window afterwards.
			if( stack.Count > 0 ){
				coroutineLock = true;
				StartCoroutine("asyncClearCoroutine");
			}
		}
		
		/// <summary>
		/// スタックを削除する
		/// </summary>
		private IEnumerator asyncClearCoroutine()
		{
			// レイヤーの終了確認
			if( layerEffector != null ){
				layerEffector.Play("close");
				yield return null;
				while( layerEffector.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f ) {
					yield return null;
				}
			}
			
			while( stack.Count > 0 )
			{
				GameObject windowObj = stack.Pop();
				Window window = windowObj.GetComponent<Window>();
				if( window ){
					// postProcessing starts here while the loop waits on isPostProcessing.
					window.postProcessing();
					while( window.isPostProcessing() ){
						yield return null;
					}
					window.onWindowDestroy();
				}
			}
			
			if( layerEffector != null ){
				layerEffector.Play("open");
				yield return null;
				while( layerEffector.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f ) {
					yield return null;
				}
			}
			
			coroutineLock = false;
		}

		/// <summary>
		/// 指定したウィンドウがあるかどうか
		/// </summary>
		/// <param name="name">ウィンドウ名指定</param>
		/// <param name="all">全てのウィンドウからさがすかどうか</param>
		/// <returns>true:ある false:ない</returns>
		public bool overlapped(string name, bool all=false)
		{
			// Matching uses GameObject names, which the transition methods set to the prefab name.
			// With all false only the top is compared; with all true the stack is scanned from top
			// to bottom; an empty stack gives false.
			bool ret = false;
			
			if( stack.Count > 0 )
			{
				if( all )
				{
					foreach( GameObject window in stack ){
						if( window.name == name ){
							ret = true;
							break;
						}
					}
				}
				else
				{
					if( stack.Peek().name == name ){
						ret = true;
					}
				}
			}

			return ret;
		}
		
		/// <summary>
		/// ダイアログを開く
		/// </summary>
		/// <param name="dialogName">ダイアログ名</param>
		/// <param name="system">システムダイアログかどうか</param>
		public static bool openDialog(string dialogName, string message=null, bool system=false)
		{
			// Each slot holds at most one dialog: if the requested slot is occupied, this returns
			// false without loading anything. The dialog is parented to the shared RootCanvas, not
			// to any instance, and a message is passed to its Dialog component only when
			// non-empty.
			bool ret = false;
			
			if( rootCanvas == null ){
				Debug.LogError("TransitionSystem openDialog rootCanvas = null!!");
			}else if( system && systemDialog == null ){
				GameObject dialog_object = TransitionSystemLoader.load<GameObject>(dialogName);
				if( dialog_object == null ){
					Debug.LogError("TransitionSystem openDialog dialogPrefab = null!!");
				}
				GameObject obj = GameObject.Instantiate<GameObject>(dialog_object);
				obj.SetActive(true);
				obj.transform.SetParent(rootCanvas.transform, false);
				systemDialog = obj;
				if( !string.IsNullOrEmpty(message) ){
					Dialog dialogComponent = obj.GetComponent<Dialog>();
					dialogComponent.setMessage(message);
				}
				ret = true;
			}else if( !system && dialog == null ){
				GameObject dialog_object = TransitionSystemLoader.load<GameObject>(dialogName);
				if( dialog_object == null ){
					Debug.LogError("TransitionSystem openDialog dialogPrefab = null!!");
				}
				GameObject obj = GameObject.Instantiate<GameObject>(dialog_object);
				obj.SetActive(true);
				obj.transform.SetParent(rootCanvas.transform, false);
				dialog = obj;
				if( !string.IsNullOrEmpty(message) ){
					Dialog dialogComponent = obj.GetComponent<Dialog>();
					dialogComponent.setMessage(message);
				}
				ret = true;
			}
			
			return ret;
		}
		
		/// <summary>
		/// ダイアログを開く
		/// </summary>
		/// <param name="dialogName">ダイアログ名</param>
		public static T openDialog<T>(string dialogName) where T : MonoBehaviour
		{
			// This variant fills only the normal slot and sets no message. It returns the T
			// component of the new instance, or null if the canvas is missing or the slot is
			// already occupied.
			if( rootCanvas == null ){
				Debug.LogError("TransitionSystem openDialog rootCanvas = null!!");
			}else if( dialog == null ){
				GameObject dialog_object = TransitionSystemLoader.load<GameObject>(dialogName);
				if( dialog_object == null ){
					Debug.LogError("TransitionSystem openDialog dialogPrefab = null!!");
				}
				GameObject obj = GameObject.Instantiate<GameObject>(dialog_object);
				obj.SetActive(true);
				obj.transform.SetParent(rootCanvas.transform, false);
				dialog = obj;
				return obj.GetComponent<T>();
			}
			return null;
		}
		
		/// <summary>
		/// ダイアログを閉じる
		/// </summary>
		/// <param name="system">システムダイアログかどうか</param>
		public static void closeDialog(bool system=false)
		{
			// Destroying the object and emptying the slot lets the next openDialog fill it again;
			// an empty slot is left as it is.
			if( system ){
				if( systemDialog != null ){
					GameObject.Destroy(systemDialog);
					systemDialog = null;
				}
			}else{
				if( dialog != null ){
					GameObject.Destroy(dialog);
					dialog = null;
				}
			}
		}
		
		/// <summary>
		/// ダイアログを閉じる
		/// </summary>
		/// <param name="dialog">ダイアログオブジェクト</param>
		public static void closeDialog(GameObject dialog)
		{
			// The parameter hides the static field of the same name, so the field is reached as
			// TransitionSystem.dialog; an object held in neither slot is left untouched.
			if( dialog != null ){
				if( systemDialog == dialog ){
					GameObject.Destroy(systemDialog);
					systemDialog = null;
				}
				if( TransitionSystem.dialog == dialog ){
					GameObject.Destroy(TransitionSystem.dialog);
					TransitionSystem.dialog = null;
				}
			}
		}
		
		/// <summary>
		/// ダイアログオブジェクトを取得する
		/// </summary>
		/// <param name="system">システムダイアログかどうか</param>
		public static GameObject GetDialogObject(bool system=false)
		{
			if( system ){
				// Null when no dialog occupies the requested slot.
				return systemDialog;
			}else{
				return dialog;
			}
		}

		/// <summary>
		/// ダイアログの肯定ボタンを押した際の処理を登録
		/// </summary>
		/// <param name="eventHandle">押した際の処理</param>
		/// <param name="system">システムダイアログかどうか</param>
		public static void bindDialogPositiveButton(EventHandle eventHandle, bool system=false)
		{
			if( system ){
				if( systemDialog != null ){
					// Plain assignment replaces any handler bound earlier; nothing happens when
					// the slot is empty.
					systemDialog.GetComponent<Dialog>().OnPositiveButton = eventHandle;
				}
			}else{
				if( dialog != null ){
					dialog.GetComponent<Dialog>().OnPositiveButton = eventHandle;
				}
			}
		}
		
		/// <summary>
		/// ダイアログの否定ボタンを押した際の処理を登録
		/// <param name="eventHandle">押した際の処理</param>
		/// <param name="system">システムダイアログかどうか</param>
		/// </summary>
		public static void bindDialogNegativeButton(EventHandle eventHandle, bool system=false)
		{
			if( system ){
				if( systemDialog != null ){
					// As with the positive button, this replaces the previous handler and does
					// nothing when the slot is empty.
					systemDialog.GetComponent<Dialog>().OnNegativeButton = eventHandle;
				}
			}else{
				if( dialog != null ){
					dialog.GetComponent<Dialog>().OnNegativeButton = eventHandle;
				}
			}
		}
		
		/// <summary>
		/// 肯定ボタンのテキストを外部から設定する
		/// </summary>
		/// <param name="system">システムダイアログかどうか</param>
		public static Text GetDialogPositiveButtonText(bool system=false)
		{
			if( system ){
				if( systemDialog != null ){
					// The Text is returned so the caller can set its content; null when the slot
					// is empty.
					return systemDialog.GetComponent<Dialog>().PosituveButtonText;
				}
			}else{
				if( dialog != null ){
					return dialog.GetComponent<Dialog>().PosituveButtonText;
				}
			}
			return null;
		}
		
		/// <summary>
		/// 否定ボタンのテキストを外部から設定する
		/// </summary>
		/// <param name="system">システムダイアログかどうか</param>
		public static Text GetDialogNegativeButtonText(bool system=false)
		{
			if( system ){
				if( systemDialog != null ){
					// Null when the slot is empty.
					return systemDialog.GetComponent<Dialog>().NegativeButtonText;
				}
			}else{
				if( dialog != null ){
					return dialog.GetComponent<Dialog>().NegativeButtonText;
				}
			}
			return null;
		}
		
		/// <summary>
		/// 引数を設定する
		/// </summary>
		public static void SetArgument(string key, object value)
		{
			// Writing an existing key overwrites the earlier value.
			arguments[key] = value;
		}
		
		/// <summary>
		/// 引数を取得する
		/// </summary>
		public static object GetArgement(string key)
		{
			// Each value can be read only once: after SetArgument("id", 5), the first
			// GetArgement("id") returns 5 and the second returns null, as does a key that was
			// never set.
			if( arguments.ContainsKey(key) ){
				object result = arguments[key];
				arguments.Remove(key);
				return result;
			}
			return null;
		}
	}
}
