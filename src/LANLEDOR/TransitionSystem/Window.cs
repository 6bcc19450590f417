/*
 * Acts as the MonoBehaviour side of one window in a transition system. In Awake it can derive a
 * controller class name from the GameObject's name, create that WindowControllerAbstract by
 * reflection, and hand the Animator to a WindowAnimatorController. Lifecycle calls such as create,
 * open, close, destroy, pre/post processing and input are forwarded to the controller, and create
 * and destroy also play "open" and "close" animations. Navigation methods parse a "key/name"
 * string, or use the parent's name as the TransitionSystem key, skip windows that are already
 * open, and then call the matching TransitionSystem operation. Destruction waits in LateUpdate
 * until the close animation has passed its end. WindowAnimatorController can swap in clips
 * registered in the inspector through an override controller and fire registered UnityEvents when
 * a clip ends.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;
using System;

namespace LANLEDOR.TransitionSystem
{
    /// <summary>
    /// ウインドウ
    /// </summary>
    public class Window : MonoBehaviour {

        /// <summary>
        /// When true, Awake overwrites any controllerClassName set in the inspector with a name
        /// derived from the GameObject's name.
        /// </summary>
        [SerializeField] private bool autoFindController = false;
        /// <summary>
        /// Used as a type name for Type.GetType; null or empty leaves the window without a
        /// controller.
        /// </summary>
        [SerializeField] private string controllerClassName = null;
        /// <summary>
        /// Only exposed through BackgroundActive; nothing else in this class reads it.
        /// </summary>
        [SerializeField] private bool backgroundActive = false;
        /// <summary>
        /// Seconds passed to Destroy only on the path with no Animator; the animated path destroys
        /// without delay once the clip ends.
        /// </summary>
        [SerializeField] private float delayDestroyTime = 0;

        /// <summary>
        /// Null when no class name resolves or the type does not derive from
        /// WindowControllerAbstract; every forwarding method checks for that.
        /// </summary>
        private WindowControllerAbstract windowController = null;
        private Animator animator = null;
        /// <summary>
        /// Set by onWindowDestroy and consumed in LateUpdate, which clears it as soon as Destroy is
        /// requested so the request is not repeated each frame.
        /// </summary>
        private bool destroy = false;

        /// <summary>
        /// Null when there is no Animator or no WindowAnimatorController; open and close then call
        /// Animator.Play directly.
        /// </summary>
        private WindowAnimatorController animatorController;

        public bool BackgroundActive { get { return this.backgroundActive; } }

        /// <summary>
        /// 　初期化(起動時に一回だけ実行) MonoBehaviorの初期化
        /// </summary>
        void Awake()
        {
            if ( autoFindController ) {
                // Spaces are removed before the split, so "Shop Menu(Clone)" becomes
                // "ShopMenu(Clone)", then "ShopMenu", and finally "ShopMenuController".
                string name = this.name.Replace(" ", string.Empty);
                // 「 - original(Clone)」
                if ( name.Contains("(") ) {
                    // Everything from the first "(" on is dropped, which strips the "(Clone)"
                    // suffix Unity appends to instantiated objects.
                    string[] nameMemnerArray = name.Split("(".ToCharArray());
                    controllerClassName = nameMemnerArray[0] + "Controller";
                }
                else {
                    controllerClassName = name + "Controller";
                }
            }

            if (!string.IsNullOrEmpty(controllerClassName))
            {
                // A name without an assembly is searched only in the calling assembly and the core
                // library, and it must include the namespace. An unresolved name just logs a
                // warning and leaves the window with no controller.
                Type type = Type.GetType(controllerClassName);
                if (null == type) {
                    Debug.LogWarning("Window WindowController Class(" + controllerClassName + ") is not find!!");
                }
                else {
                    // CreateInstance needs a public parameterless constructor. If the type exists
                    // but does not derive from WindowControllerAbstract, the as-cast yields null
                    // and the warning below is logged.
                    this.windowController = Activator.CreateInstance(type) as WindowControllerAbstract;
                    if(null == this.windowController) {
                        Debug.LogWarning("Window (" + controllerClassName + ") is not inheritance Interface!!");
                    }
                    else {
                        // The controller gets this GameObject once, here, before any forwarding
                        // call can reach it.
                        this.windowController.initialize(this.gameObject);
                    }
                }
            }

            // The Animator is optional; without one, open and close animations are skipped and
            // isAnimation reports false.
            this.animator = this.GetComponent<Animator>();
            if ( null != this.animator ) {
                // WindowAnimatorController never fetches its own Animator, so its Play depends on
                // the injection below.
                this.animatorController = this.GetComponent<WindowAnimatorController>();
                if ( null != this.animatorController ) {
                    this.animatorController.SetAnimator(this.animator);
                }
            }
        }

		/// <summary>
		/// Raises the destroy event.
		/// </summary>
		private void OnDestroy()
        {
            // Drops the controller reference so any later forwarding call sees no controller.
            windowController = null;
        }

        /// <summary>
        /// MonoBehaviorの状態更新
        /// </summary>
        private void LateUpdate() {
            // Destruction waits here for the close animation started by onWindowDestroy.
            if (this.destroy) {
                // アニメーターが無ければ、destroyフラグを解除
                if ( null == this.animator ) {
                    // Cleared before Destroy so the request is made only once.
                    this.destroy = false;
                    // A delayDestroyTime of 0 destroys the object at the end of this frame.
                    Destroy(this.gameObject, this.delayDestroyTime);
                }
                else {
                    // アニメーションが終わり次第削除実行
                    if ( 1.0f < this.animator.GetCurrentAnimatorStateInfo(0).normalizedTime ) {
                        this.destroy = false;
                        // delayDestroyTime is not applied on this path.
                        Destroy(this.gameObject);
                    }
                }
            }

            if ( null != this.windowController ) {
                // The controller ticks every frame, including the frames while a close animation
                // plays before destruction.
                this.windowController.onUpdate();
            }
        }

		/// <summary>
		/// Determines whether this instance is animation.
		/// </summary>
		/// <returns><c>true</c> if this instance is animation; otherwise, <c>false</c>.</returns>
		public bool isAnimation() {
            bool ret = false;
            if (null != this.animator) {
                // Reads layer 0 only. A looping state passes 1.0 after its first cycle and is
                // reported as not animating from then on.
                if (this.animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f) {
                    ret = true;
                }
            }
            return ret;
        }

		/// <summary>
		/// Determines whether this instance is pre processing.
		/// </summary>
		/// <returns><c>true</c> if this instance is pre processing; otherwise, <c>false</c>.</returns>
        public bool isPreProcessing() {
            bool ret = false;
            if (null != this.windowController) {
                // Without a controller there is no pre-processing to wait on, so the result is
                // false.
                ret = this.windowController.isPreProcessing();
            }
            return ret;
        }

		/// <summary>
		/// Pres the processing.
		/// </summary>
        public void preProcessing() {
            if (null != this.windowController) {
                this.windowController.preProcessing();
            }
            else {
                // Without a controller each lifecycle call only logs the window name.
                Debug.Log("Window call preProcessing() : " + this.name);
            }
        }

		/// <summary>
		/// Determines whether this instance is post processing.
		/// </summary>
		/// <returns><c>true</c> if this instance is post processing; otherwise, <c>false</c>.</returns>
        public bool isPostProcessing() {
            bool ret = false;
            if (null != this.windowController) {
                // Returns false without a controller, matching isPreProcessing.
                ret = this.windowController.isPostProcessing();
            }
            return ret;
        }

		/// <summary>
		/// Posts the processing.
		/// </summary>
        public void postProcessing() {
            if (null != this.windowController) {
                this.windowController.postProcessing();
            }
            else {
                Debug.Log("Window call postProcessing() : " + this.name);
            }
        }

		/// <summary>
		/// Determines whether this instance can close.
		/// </summary>
		/// <returns>The close.</returns>
        public TransitionSystem.CloseState CanClose() {
            // A window without a controller always reports eClose.
            TransitionSystem.CloseState ret = TransitionSystem.CloseState.eClose;
            if (null != this.windowController) {
                ret = this.windowController.CanClose();
            }
            return ret;
        }

		/// <summary>
		/// Raises the window create event.
		/// </summary>
        public void onWindowCreate() {
            if (null != this.windowController) {
                // The controller hook runs before the open animation starts.
                this.windowController.onWindowCreate();
            }
            else {
                Debug.Log("Window call onWindowCreate() : " + this.name);
            }

            if (null != this.animator) {
                if ( null != this.animatorController ) {
                    // Routed through WindowAnimatorController so a registered replacement clip or
                    // end callback for "open" takes effect.
                    this.animatorController.Play("open");
                }
                else {
                    this.animator.Play("open");
                }
            }
        }

		/// <summary>
		/// Raises the window destroy event.
		/// </summary>
        public void onWindowDestroy() {
            if (null != this.windowController) {
                // The controller is notified before the close animation starts and before the
                // destroy flag is set.
                this.windowController.onWindowDestroy();
            }
            else {
                Debug.Log("Window call onWindowDestroy() : " + this.name);
            }

            // An inactive GameObject receives no LateUpdate, so the deferred destroy would never
            // run; such windows are destroyed at once instead.
            if ( this.gameObject.activeSelf ) {
                // Set even when there is no Animator; LateUpdate then destroys after
                // delayDestroyTime.
                this.destroy = true;
                if (null != this.animator) {
                    if ( null != this.animatorController ) {
                        this.animatorController.Play("close");
                    }
                    else {
                        this.animator.Play("close");
                    }
                }
            }
            else {
                Destroy(this.gameObject);
            }
        }

		/// <summary>
		/// Raises the window open event.
		/// </summary>
        public void onWindowOpen() {
            if (null != this.windowController) {
                this.windowController.onWindowOpen();
            }
            else {
                Debug.Log("Window call onWindowOpen() : " + this.name);
            }
        }

		/// <summary>
		/// Raises the window close event.
		/// </summary>
        public void onWindowClose() {
            if (null != this.windowController) {
                this.windowController.onWindowClose();
            }
            else {
                Debug.Log("Window call onWindowClose() : " + this.name);
            }
        }

		/// <summary>
		/// Input the specified function.
		/// </summary>
		/// <param name="function">Function.</param>
        public void input(string function) {
            if (null != this.windowController) {
                // The string is handed unchanged to the controller's onInput; with no controller
                // it is only logged.
                this.windowController.onInput(function);
            }
            else {
                Debug.Log("Window call input(string) : " + this.name);
            }
        }

		/// <summary>
		/// Opens the window.
		/// </summary>
		/// <param name="key_name">Key name.</param>
        public void openWindow(string key_name)
        {
            // テーブル名単体
            if (key_name.Contains("/"))
            {
                // This split keeps empty parts, so "Main/" yields two parts, one of them empty,
                // and reaches advance with an empty name. The replace and back variants drop empty
                // parts and reject the same input.
                string[] key_and_name = key_name.Split("/".ToCharArray());
                // Only "key/name" is accepted; any other count, such as "a/b/c", ends in the error
                // branch.
                if (2 == key_and_name.Length)
                {
                    // The part before "/" selects the TransitionSystem instance, so a window can
                    // open another window in a system other than its own.
                    TransitionSystem trans = TransitionSystem.getInstance(key_and_name[0]);
                    if (null != trans)
                    {
                        // ウィンドウの重複チェック
                        if (trans.overlapped(key_and_name[1], false))
                        {
                            // The name is already open in that system, so the call returns
                            // silently.
                            return;
                        }

                        // A false result from advance is reported as an unknown window name.
                        if (!trans.advance(key_and_name[1], false))
                        {
                            Debug.LogError("Illegal name(" + key_and_name[1] + ")");
                        }
                    }
                    else
                    {
                        Debug.LogError("Illegal key(" + key_and_name[0] + ")");
                    }
                }
                else
                {
                    // Reached for any split that does not give exactly two parts.
                    Debug.LogError("Illigal key_name(" + key_name + ")");
                }
            }
            // テーブル名
            else
            {
                // ウィンドウの重複チェック
                if (TransitionSystem.getInstance(this.transform.parent.name).overlapped(key_name, false))
                {
                    return;
                }

                // Without "/", the key is the parent Transform's name, so the window must sit
                // directly under the object whose name identifies its TransitionSystem.
                if (!TransitionSystem.getInstance(this.transform.parent.name).advance(key_name, false))
                {
                    Debug.LogError("Illegal name(" + key_name + ")");
                }
            }
        }

		/// <summary>
		/// Asyncs the open window.
		/// </summary>
		/// <param name="key_name">Key name.</param>
        public void asyncOpenWindow(string key_name)
        {
            // テーブル名単体
            if (key_name.Contains("/"))
            {
                // Parsed the same way as openWindow, keeping empty parts.
                string[] key_and_name = key_name.Split("/".ToCharArray());
                if (2 == key_and_name.Length)
                {
                    TransitionSystem trans = TransitionSystem.getInstance(key_and_name[0]);
                    if (null != trans)
                    {
                        // ウィンドウの重複チェック
                        if (trans.overlapped(key_and_name[1], false))
                        {
                            return;
                        }

                        // The result of asyncAdvance is not checked, so an unknown name logs
                        // nothing from this method.
                        trans.asyncAdvance(key_and_name[1]);
                    }
                    else
                    {
                        Debug.LogError("Illegal key(" + key_and_name[0] + ")");
                    }
                }
                else {
                    Debug.LogError("Illigal key_name(" + key_name + ")");
                }
            }
            // テーブル名
            else
            {
                // ウィンドウの重複チェック
                if (TransitionSystem.getInstance(this.transform.parent.name).overlapped(key_name, false))
                {
                    return;
                }

                TransitionSystem.getInstance(this.transform.parent.name).asyncAdvance(key_name);
            }
        }

		/// <summary>
		/// Replaces the window.
		/// </summary>
		/// <param name="key_name">Key name.</param>
		/// <param name="isSameName">If set to <c>true</c> is same name.</param>
        public void replaceWindow(string key_name, bool isSameName = false)
        {
            // テーブル名単体
            if (key_name.Contains("/"))
            {
                // Empty parts are dropped, so "key/" or "/name" leaves one part and is rejected as
                // an illegal key_name.
                string[] key_and_name = key_name.Split("/".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                if (2 == key_and_name.Length)
                {
                    TransitionSystem trans = TransitionSystem.getInstance(key_and_name[0]);
                    // A null result means no system is registered under that key.
                    if (null != trans)
                    {
                        // ウィンドウの重複チェック
                        if (!trans.overlapped(key_and_name[1], false) || isSameName)
                        {
                            // 自分自身をバック
                            trans.back();

                            // back first removes the current top of that system's stack, then
                            // advance pushes the new window, so the new window takes the top's
                            // place instead of stacking on it. isSameName skips the overlap test,
                            // which allows replacing with a window of a name that is already open.
                            if (!trans.advance(key_and_name[1], false))
                            {
                                Debug.LogError("Illegal name(" + key_and_name[1] + ")");
                            }
                        }
                    }
                    else
                    {
                        Debug.LogError("Illegal key(" + key_and_name[0] + ")");
                    }
                }
                else
                {
                    Debug.LogError("Illigal key_name(" + key_name + ")");
                }
            }
            // テーブル名
            else
            {
                // Without "/", the system is the one named by the parent Transform, as in
                // openWindow.
                TransitionSystem trans = TransitionSystem.getInstance(this.transform.parent.name);

                // ウィンドウの重複チェック
                if (!trans.overlapped(key_name, false) || isSameName)
                {
                    // 自分自身をバック
                    trans.back();

                    // The same back-then-advance order as the slash form; if advance fails, the
                    // top window has already been removed.
                    if (!trans.advance(key_name, false))
                    {
                        Debug.LogError("Illegal name(" + key_name + ")");
                    }
                }
            }
        }

		/// <summary>
		/// Asyncs the replace window.
		/// </summary>
		/// <param name="key_name">Key name.</param>
		/// <param name="isSameName">If set to <c>true</c> is same name.</param>
        public void asyncReplaceWindow(string key_name, bool isSameName = false)
        {
            // テーブル名単体
            if (key_name.Contains("/"))
            {
                // Uses the same parsing and empty-part rule as replaceWindow.
                string[] key_and_name = key_name.Split("/".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                if (2 == key_and_name.Length)
                {
                    TransitionSystem trans = TransitionSystem.getInstance(key_and_name[0]);
                    if (null != trans)
                    {
                        // ウィンドウの重複チェック
                        if (!trans.overlapped(key_and_name[1], false) || isSameName)
                        {
                            // asyncReplace gets only the name; unlike replaceWindow, no separate
                            // back is issued here.
                            trans.asyncReplace(key_and_name[1]);
                        }
                    }
                    else
                    {
                        Debug.LogError("Illegal key(" + key_and_name[0] + ")");
                    }
                }
                else
                {
                    Debug.LogError("Illigal key_name(" + key_name + ")");
                }
            }
            // テーブル名
            else
            {
                TransitionSystem trans = TransitionSystem.getInstance(this.transform.parent.name);

                // ウィンドウの重複チェック
                if (!trans.overlapped(key_name, false) || isSameName)
                {
                    // The overlap test and the isSameName bypass match the slash form.
                    trans.asyncReplace(key_name);
                }
            }
        }

		/// <summary>
		/// Forces the replace window.
		/// </summary>
		/// <param name="key_name">Key name.</param>
        public void forceReplaceWindow(string key_name)
        {
            // テーブル名単体
            if (key_name.Contains("/"))
            {
                string[] key_and_name = key_name.Split("/".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                if (2 == key_and_name.Length)
                {
                    TransitionSystem trans = TransitionSystem.getInstance(key_and_name[0]);
                    if (null != trans)
                    {
                        // ウィンドウの重複チェック
                        if (!trans.overlapped(key_and_name[1], false))
                        {
                            // backStackを全クリア
                            trans.clear(false);

                            // clear(false) empties the whole back stack before advance, so
                            // key_name ends up on an empty stack. There is no isSameName option,
                            // so an already open key_name leaves the stack untouched.
                            if (!trans.advance(key_and_name[1], false))
                            {
                                Debug.LogError("Illegal name(" + key_and_name[1] + ")");
                            }
                        }
                    }
                    else
                    {
                        Debug.LogError("Illegal key(" + key_and_name[0] + ")");
                    }
                }
                else
                {
                    Debug.LogError("Illigal key_name(" + key_name + ")");
                }
            }
            // テーブル名
            else
            {
                TransitionSystem trans = TransitionSystem.getInstance(this.transform.parent.name);

                // ウィンドウの重複チェック
                if (!trans.overlapped(key_name, false))
                {
                    // backStackを全クリア
                    trans.clear(false);

                    // The same clear-then-advance order as the slash form, using the parent's
                    // system.
                    if (!trans.advance(key_name, false))
                    {
                        Debug.LogError("Illegal name(" + key_name + ")");
                    }
                }
            }
        }

		/// <summary>
		/// Asyncs the force replace window.
		/// </summary>
		/// <param name="key_name">Key name.</param>
        public void asyncForceReplaceWindow(string key_name)
        {
            // テーブル名単体
            if (key_name.Contains("/"))
            {
                string[] key_and_name = key_name.Split("/".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                if (2 == key_and_name.Length)
                {
                    TransitionSystem trans = TransitionSystem.getInstance(key_and_name[0]);
                    if (null != trans)
                    {
                        // ウィンドウの重複チェック
                        if (!trans.overlapped(key_and_name[1], false))
                        {
                            // The same overlap guard as forceReplaceWindow; clearing and advancing
                            // are left to asyncForceReplace.
                            trans.asyncForceReplace(key_and_name[1]);
                        }
                    }
                    else
                    {
                        Debug.LogError("Illegal key(" + key_and_name[0] + ")");
                    }
                }
                else
                {
                    Debug.LogError("Illigal key_name(" + key_name + ")");
                }
            }
            // テーブル名
            else
            {
                TransitionSystem trans = TransitionSystem.getInstance(this.transform.parent.name);

                // ウィンドウの重複チェック
                if (!trans.overlapped(key_name, false))
                {
                    trans.asyncForceReplace(key_name);
                }
            }
        }

		/// <summary>
		/// Closes the window.
		/// </summary>
		/// <param name="key">Key.</param>
        public void closeWindow(string key = null) {
            if (string.IsNullOrEmpty(key)) {
                // A null or empty key falls back to the parent's name, so a window under an object
                // named "Main" acts on the system keyed "Main".
                key = this.transform.parent.name;
            }
            TransitionSystem.getInstance(key).back();
        }

		/// <summary>
		/// Asyncs the close window.
		/// </summary>
		/// <param name="key">Key.</param>
        public void asyncCloseWindow(string key = null) {
            if (string.IsNullOrEmpty(key)) {
                // Same fallback as closeWindow.
                key = this.transform.parent.name;
            }
            // Only the request is made; the method returns without waiting for the back to
            // complete.
            TransitionSystem.getInstance(key).asyncBack();
        }

		/// <summary>
		/// Backs to window.
		/// </summary>
		/// <param name="key_name">Key name.</param>
        public void backToWindow(string key_name) {
            // テーブル名単体
            if (key_name.Contains("/"))
            {
                string[] key_and_name = key_name.Split("/".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                if (2 == key_and_name.Length)
                {
                    TransitionSystem trans = TransitionSystem.getInstance(key_and_name[0]);
                    if (null != trans)
                    {
                        // The part after "/" names the window to return to; back receives it,
                        // unlike the plain back() in closeWindow.
                        trans.back(key_and_name[1]);
                    }
                    else
                    {
                        Debug.LogError("Illegal key(" + key_and_name[0] + ")");
                    }
                }
                else
                {
                    Debug.LogError("Illigal key_name(" + key_name + ")");
                }
            }
            // テーブル名
            else
            {
                TransitionSystem trans = TransitionSystem.getInstance(this.transform.parent.name);
                // Without "/", key_name is the target window in this window's own system.
                trans.back(key_name);
            }
        }

		/// <summary>
		/// Asyncs the back to window.
		/// </summary>
		/// <param name="key_name">Key name.</param>
        public void asyncBackToWindow(string key_name) {
            // テーブル名単体
            if (key_name.Contains("/"))
            {
                string[] key_and_name = key_name.Split("/".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                if (2 == key_and_name.Length)
                {
                    TransitionSystem trans = TransitionSystem.getInstance(key_and_name[0]);
                    if (null != trans)
                    {
                        // Same target rules as backToWindow, using asyncBackTo.
                        trans.asyncBackTo(key_and_name[1]);
                    }
                    else
                    {
                        Debug.LogError("Illegal key(" + key_and_name[0] + ")");
                    }
                }
                else
                {
                    Debug.LogError("Illigal key_name(" + key_name + ")");
                }
            }
            // テーブル名
            else
            {
                TransitionSystem trans = TransitionSystem.getInstance(this.transform.parent.name);
                trans.asyncBackTo(key_name);
            }
        }

		/// <summary>
		/// Clears the window.
		/// </summary>
		/// <param name="key">Key.</param>
        public void clearWindow(string key) {
            // key has no default value here, but null or empty still falls back to the parent's
            // name.
            if (string.IsNullOrEmpty(key)) {
                key = this.transform.parent.name;
            }
            // clear(false) is the same call forceReplaceWindow makes before advancing.
            TransitionSystem.getInstance(key).clear(false);
        }

		/// <summary>
		/// Asyncs the clear window.
		/// </summary>
		/// <param name="key">Key.</param>
        public void asyncClearWindow(string key) {
            if (string.IsNullOrEmpty(key)) {
                key = this.transform.parent.name;
            }
            // asyncClear takes no flag, unlike the clear(false) call in clearWindow.
            TransitionSystem.getInstance(key).asyncClear();
        }

		/// <summary>
		/// Clears the window leave top.
		/// </summary>
		/// <param name="key">Key.</param>
        public void clearWindowLeaveTop(string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                key = this.transform.parent.name;
            }
            // Differs from clearWindow only in passing true to clear.
            TransitionSystem.getInstance(key).clear(true);
        }

		/// <summary>
		/// Opens the single button dialog.
		/// </summary>
		/// <param name="message">Message.</param>
        public void openSingleButtonDialog(string message) {
            // The dialog key selects the dialog type and the message is passed through; every
            // dialog call in this class passes false as the last argument.
            TransitionSystem.openDialog("SingleButtonDialog", message, false);
        }

		/// <summary>
		/// Opens the two button dialog.
		/// </summary>
		/// <param name="message">Message.</param>
        public void openTwoButtonDialog(string message) {
            // Same as openSingleButtonDialog except for the dialog key.
            TransitionSystem.openDialog("TwoButtonDialog", message, false);
        }

		/// <summary>
		/// Opens the dialog.
		/// </summary>
		/// <param name="key">Key.</param>
        public void openDialog(string key) {
            // Opens a dialog by key with a null message.
            TransitionSystem.openDialog(key, null, false);
        }

		/// <summary>
		/// Binds the dialog positive button.
		/// </summary>
		/// <param name="key">Key.</param>
        public void bindDialogPositiveButton(string key) {
            if (null != this.windowController) {
                // The handle comes from this window's controller by key; without a controller
                // nothing is bound and nothing is logged.
                TransitionSystem.EventHandle handle = this.windowController.getEventHandle(key);
                TransitionSystem.bindDialogPositiveButton(handle, false);
            }
        }

		/// <summary>
		/// Binds the dialog negative button.
		/// </summary>
		/// <param name="key">Key.</param>
        public void bindDialogNegativeButton(string key) {
            if (null != this.windowController) {
                TransitionSystem.EventHandle handle = this.windowController.getEventHandle(key);
                // Counterpart of bindDialogPositiveButton, with the same controller requirement.
                TransitionSystem.bindDialogNegativeButton(handle, false);
            }
        }
    }

    /// <summary>
    /// ウインドウのアニメションをコントロールする
    /// </summary>
    [RequireComponent(typeof(Animator))]
    public class WindowAnimatorController : MonoBehaviour
    {
        /// <summary>
        /// 追加ウィンドウアニメーションリストペア
        /// </summary>
        [Serializable]
        public class AnimationPair : Utility.SerializableDictionary.KeyAndValue<string, AnimationClip>
        {
            /// <summary>
            /// Both constructors only copy the key and clip into KeyAndValue's public fields.
            /// </summary>
            public AnimationPair(string key, AnimationClip val) : base(key, val) { }

            public AnimationPair(Utility.SerializableDictionary.KeyAndValue<string, AnimationClip> pair) : base(pair) { }
        }

        /// <summary>
        /// 追加ウィンドウアニメーションリストテーブル
        /// </summary>
        [Serializable]
        public class AnimationTable : Utility.SerializableDictionary.TableBase<string, AnimationClip, AnimationPair>
        {
            /// <summary>
            /// Closes TableBase over AnimationPair so the serialized field below can use a concrete
            /// type.
            /// </summary>
            public AnimationTable() : base() { }
        }

        /// <summary>
        /// 追加ウィンドウコールバックリストペア
        /// </summary>
        [Serializable]
        public class CallbackPair : Utility.SerializableDictionary.KeyAndValue<string, UnityEngine.Events.UnityEvent>
        {
            public CallbackPair(string key, UnityEngine.Events.UnityEvent val) : base(key, val) { }

            public CallbackPair(Utility.SerializableDictionary.KeyAndValue<string, UnityEngine.Events.UnityEvent> pair) : base(pair) { }
        }

        /// <summary>
        /// 追加ウィンドウコールバックリストテーブル
        /// </summary>
        [Serializable]
        public class CallbackTable : Utility.SerializableDictionary.TableBase<string, UnityEngine.Events.UnityEvent, CallbackPair>
        {
            /// <summary>
            /// Closes TableBase over CallbackPair for the serialized callback field below.
            /// </summary>
            public CallbackTable() : base() { }
        }

        /// <summary>
        /// 追加ウィンドウアニメーションリストテーブル
        /// </summary>
        [SerializeField] private AnimationTable addWindowAnimationMap;

        /// <summary>
        /// 追加ウィンドウアニメーションリストコールバックテーブル
        /// </summary>
        [SerializeField] private CallbackTable addWindowCallback;

        /// <summary>
        /// アニメーター
        /// </summary>
        private Animator animator;

        /// <summary>
        /// 追加ウィンドウアニメーションリスト(テーブル)
        /// </summary>
        public Dictionary<string, AnimationClip> AddWindowAnimation
        {
            get
            {
                // Returns null rather than an empty dictionary when the inspector list is empty,
                // so callers must null-check it, as Play and EndAnimationCallback do. The
                // dictionary is built on first access and cached; a duplicate key in the list
                // makes Dictionary.Add throw an ArgumentException at that point.
                if (0 < this.addWindowAnimationMap.GetList().Count)
                {
                    return this.addWindowAnimationMap.GetTable();
                }
                return null;
            }
        }

        /// <summary>
        /// 追加ウィンドウコールバックリスト(テーブル)
        /// </summary>
        public Dictionary<string, UnityEngine.Events.UnityEvent> AddWindowCallback
        {
            get
            {
                // Same null-when-empty and caching rules as AddWindowAnimation.
                if (0 < this.addWindowCallback.GetList().Count)
                {
                    return this.addWindowCallback.GetTable();
                }
                return null;
            }
        }

        /// <summary>
        /// アニメータを設定
        /// </summary>
        /// <param name="anim">Animation</param>
        public void SetAnimator(Animator anim)
        {
            // Must be called before Play, which reads animator.runtimeAnimatorController;
            // Window.Awake makes this call.
            this.animator = anim;
        }

        /// <summary>
        /// アニメーションを実行
        /// </summary>
        /// <param name="animationName">アニメーション名</param>
        public void Play(string animationName)
        {
            // Null when no replacement clips are registered.
            var windowAnimation = this.AddWindowAnimation;
            AnimationClip animation = null;

            // デフォルトのアニメーション名
            string name = animationName;

            // 元のアニメーションコントローラからオーバーライドコントローラを作成
            RuntimeAnimatorController animatorController = animator.runtimeAnimatorController;
            // A new override controller is built on every Play call, but it is assigned to the
            // animator only in the replacement branch.
            AnimatorOverrideController overrideController = new AnimatorOverrideController();
            // The override starts as a pass-through of the animator's current controller, so only
            // the "other" slot changes.
            overrideController.runtimeAnimatorController = animatorController;

            // 該当アニメーションがあれば、それと入れ替える
            if (null != windowAnimation && windowAnimation.ContainsKey(animationName))
            {

                var anime = windowAnimation[animationName];
                // Replacement clips always play through the slot and state named "other". This
                // needs the base controller to have a clip named "other" for the indexer and a
                // state named "other" for animator.Play below.
                name = "other";

                // AnimationClipのOverride
                overrideController["other"] = anime;
                animation = anime;

                // The animator keeps this override from now on, so a later Play wraps this
                // override rather than the original controller.
                this.animator.runtimeAnimatorController = overrideController;
            }
            // なければデフォルトからアニメーションを取得する
            else
            {
                // 変更元のアニメーション名
                animation = animatorController.animationClips.FirstOrDefault(anime => anime.name == animationName);

                // 見つからない場合はエラー
                if (null == animation)
                {
                    // Without a replacement, the call needs a clip named animationName in the
                    // controller; otherwise it logs an error and returns before any callback is
                    // attached or any state is played.
                    Debug.LogError(string.Format("WindowAnimationController::Play is not found animation :{0}", animationName));
                    return;
                }
            }

            // Callbacks are looked up by the requested name, not by "other", so a replacement clip
            // still fires the callback registered under animationName.
            var callbackTable = this.AddWindowCallback;
            if (null != callbackTable && callbackTable.ContainsKey(animationName))
            {
                AnimationEvent evt = new AnimationEvent();
                if (null != animation)
                {
                    // The event sits at the clip's end and carries the animation name, so Unity
                    // calls EndAnimationCallback with that name on the animator's GameObject when
                    // playback reaches the end.
                    evt.time = animation.length;
                    evt.stringParameter = animationName;
                    evt.functionName = "EndAnimationCallback";

                    // An identical event is not added twice, so repeated Play calls on one clip do
                    // not stack callbacks; a clip played under two names gets one event per name.
                    if (!animation.events.Any(e => e.functionName == evt.functionName && e.stringParameter == evt.stringParameter && e.time == evt.time))
                    {
                        animation.AddEvent(evt);
                    }
                }
            }

            // Plays "other" in the replacement path, and otherwise the state named animationName.
            this.animator.Play(name);
        }

        /// <summary>
        /// アニメーション終了コールバック
        /// </summary>
        /// <param name="animationName">終了したアニメーション名</param>
        public void EndAnimationCallback(string animationName)
        {
            var callbackTable = this.AddWindowCallback;
            // Names without a registered UnityEvent return quietly.
            if (null == callbackTable || !callbackTable.ContainsKey(animationName))
                return;
            var callback = callbackTable[animationName];
            // Runs the listeners assigned to this name in the inspector.
            callback.Invoke();
        }
    }
}
