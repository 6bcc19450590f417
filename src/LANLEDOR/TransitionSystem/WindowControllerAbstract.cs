/*
 * Base class for window controllers. initialize stores the parent GameObject and its Window
 * component, and subclasses implement the lifecycle callbacks. The pre- and post-processing hooks
 * do nothing by default, and CanClose allows closing. onInput and getEventHandle find public
 * methods by name through reflection: onInput calls one from a string command, and getEventHandle
 * binds one as an EventHandle.
 */
using UnityEngine;

namespace LANLEDOR.TransitionSystem
{
	public abstract class WindowControllerAbstract
	{
		protected GameObject parent;
		protected Window currentWindow;

		protected WindowControllerAbstract()
		{
		}

		/// <summary>
		/// 生成された時に通知
		/// </summary>
		public abstract void onWindowCreate();

		/// <summary>
		/// 破棄された時に通知
		/// </summary>
		public abstract void onWindowDestroy();

		/// <summary>
		/// 開いた時に通知
		/// </summary>
		public abstract void onWindowOpen();

		/// <summary>
		/// 閉じた時に通知
		/// </summary>
		public abstract void onWindowClose();

		/// <summary>
		/// 毎フレーム呼ばれる
		/// </summary>
		public abstract void onUpdate();

		/// <summary>
		/// 開く前に行う処理を実装
		/// </summary>
		public virtual void preProcessing() {}

		/// <summary>
		/// 開く前に行う処理が終わっているかどうか？
		/// 前処理が終わるまで開くトランジションでは待つ
		/// </summary>
		public virtual bool isPreProcessing() { return false; }

		/// <summary>
		/// 開いた後に行う処理を実装
		/// </summary>
		public virtual void postProcessing() {}

		/// <summary>
		/// 開いた後に行う処理が終わっているかどうか？
		/// </summary>
		public virtual bool isPostProcessing() { return false; }

		/// <summary>
		/// closeWindowを呼んだ時に必ず通過する。閉じても良いかどうかの判定を実装
		/// </summary>
		public virtual TransitionSystem.CloseState CanClose()
		{
			return TransitionSystem.CloseState.eClose;
		}

		/// <summary>
		/// 親オブジェクト保持
		/// </summary>
		public void initialize( GameObject parent )
		{
			this.parent = parent;
			// currentWindow is null if parent has no Window component.
			currentWindow = this.parent.GetComponent<Window>();
		}

		/// <summary>
		/// 入力イベント 関数名:引数名...
		/// </summary>
		public void onInput( string function )
		{
			// 関数名:引数名 ...
			string[] split = function.Split( ":,".ToCharArray() );

			// コントローラーからメソッド情報を取得
			System.Type window = this.GetType();
			// "setPage:2,3" splits on ':' and ',' into setPage with arguments 2 and 3. GetMethod
			// by name finds only public methods.
			System.Reflection.MethodInfo method = window.GetMethod( split[ 0 ].ToString() );
			if ( method != null ) {
				object[] param = null;
				// メソッドの引数を投げる時は int型だけ
				if ( split.Length > 1 ) {
					param = new object[ split.Length - 1 ];
				}
				for ( int i = 0; i < split.Length - 1; i++ ) {
					// Every argument goes through int.Parse, so the target must take only int
					// parameters, the same number as given; non-numeric text throws.
					param[ i ] = int.Parse( split[ i + 1 ] );
				}
				// メソッドを呼ぶ
				method.Invoke( this, param );
			} else {
				Debug.LogWarning( ("TestController onInput(" + function + ") not found in (" + window.Name + ")" ) );
			}
		}

		/// <summary>
		/// イベントハンドルを返す
		/// 使用場所:ダイアログのコールバック等で使用
		/// </summary>
		public TransitionSystem.EventHandle getEventHandle( string key )
		{
			System.Type window = this.GetType();
			System.Reflection.MethodInfo method = window.GetMethod( key );
			// The named method must be public and match EventHandle's signature.
			return (TransitionSystem.EventHandle)System.Delegate.CreateDelegate( typeof( TransitionSystem.EventHandle ), this, method );
		}
	}
}
