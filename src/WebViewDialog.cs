/*
 * Shows a titled dialog containing a UniWebView placed over webViewArea, keeping the UI blocked
 * until the page finishes loading or fails. Open first orders the dialog among its siblings and
 * starts the block. It then converts the area's position and size into screen-edge insets, using
 * the root CanvasScaler's reference resolution. Next it adds side or top-and-bottom margins by
 * comparing the device's height/width ratio with 16:9, and finally starts the load. Close stops
 * and hides the view, then destroys the component after the hide transition.
 */
using UnityEngine;
using UnityEngine.UI;

public class WebViewDialog : TitleDialog
{
	[SerializeField] private RectTransform webViewArea;

	private UniWebView webView;

	/// <summary>
	/// Read by the BlockingUi check. It is set true on both a successful and a failed load.
	/// </summary>
	private bool isLoad = false;

	public void Open(string title, string url, int siblingIndex = -1)
	{
		this.GetTitleText().text = title;
		if(siblingIndex < 0)
		{
			// With no index given, the dialog goes just below the last child of its parent.
			this.transform.SetSiblingIndex(this.transform.parent.childCount - 2);
		}
		else{
			this.transform.SetSiblingIndex(siblingIndex);
		}

		// Dialog展開まではUIを操作不可にしておく
		FrontWindowEffecter.BlockingUi(this, () => this.isLoad);

		// The root canvas is looked up by name. Its scaler's reference resolution is the divisor
		// for the inset fractions below.
		var rootCanvas = GameObject.Find("RootCanvas");
		var scaler = rootCanvas.GetComponent<CanvasScaler>();
		// 基準解像度を基にUnity内でのスケール値を取得
		var scaleUnityHeightRes = UniWebViewHelper.screenHeight / scaler.referenceResolution.y;

		this.webView = CreateWebView();
		// Each edge becomes a fraction of the reference resolution, with y taken as an absolute
		// value. For example, at 1080x1920 with the area at (40, -200) and size 1000x1500, the
		// insets are left 40/1080, top 200/1920, right 40/1080 and bottom 220/1920.
		this.webView.url = url;
		// 左
		var insetX = (this.webViewArea.anchoredPosition.x) / scaler.referenceResolution.x;
		// 上
		var insetY = System.Math.Abs(this.webViewArea.anchoredPosition.y) / scaler.referenceResolution.y;
		// 右
		var insetRight =(scaler.referenceResolution.x  - (this.webViewArea.anchoredPosition.x + this.webViewArea.sizeDelta.x)) / scaler.referenceResolution.x;
		// 下
		var insetBottom = (scaler.referenceResolution.y   - (System.Math.Abs(this.webViewArea.anchoredPosition.y) + this.webViewArea.sizeDelta.y)) / scaler.referenceResolution.y;

		var screenAspect = 16f/9f;
		var diveceAspect = (float)Screen.height / Screen.width;
		// Height/width is compared with 16/9. A 1536x2048 screen gives 1.333, takes this branch
		// and gets marginX 0.125 on each side. A 1080x2340 screen gives 2.167 and takes the else
		// branch with marginY of about 0.09.
		if(screenAspect > diveceAspect)
		{
			var ratio = diveceAspect / screenAspect;
			var marginX = (1f - ratio) * 0.5f;

			// Arguments are in top, left, bottom, right order. The horizontal margin is added to
			// left and right only.
			this.webView.insets = new UniWebViewEdgeInsets(
				(int)(insetY * UniWebViewHelper.screenHeight),
				(int)(insetX * UniWebViewHelper.screenWidth + (UniWebViewHelper.screenWidth * marginX)),
				(int)(insetBottom * UniWebViewHelper.screenHeight),
				(int)(insetRight * UniWebViewHelper.screenWidth + (UniWebViewHelper.screenWidth * marginX))
			);
			Debug.Log(string.Format("{0},{1},{2},{3}",
				(int)(insetY * UniWebViewHelper.screenHeight),
				(int)(insetX * UniWebViewHelper.screenWidth + (UniWebViewHelper.screenWidth * marginX)),
				(int)(insetBottom * UniWebViewHelper.screenHeight),
				(int)(insetRight * UniWebViewHelper.screenWidth + (UniWebViewHelper.screenWidth * marginX))
			));
		}
		else{
			var ratio = screenAspect / diveceAspect;
			var marginY = (1f - ratio) * 0.5f;

			// Here the vertical margin goes on top and bottom. At exactly 16:9 the ratio is 1, so
			// no margin is added.
			this.webView.insets = new UniWebViewEdgeInsets(
				(int)(insetY * UniWebViewHelper.screenHeight + (UniWebViewHelper.screenHeight * marginY)),
				(int)(insetX * UniWebViewHelper.screenWidth),
				(int)(insetBottom * UniWebViewHelper.screenHeight + (UniWebViewHelper.screenHeight * marginY)),
				(int)(insetRight * UniWebViewHelper.screenWidth)
			);
			Debug.Log(string.Format("{0},{1},{2},{3}",
				(int)(insetY * UniWebViewHelper.screenHeight + (UniWebViewHelper.screenHeight * marginY)),
				(int)(insetX * UniWebViewHelper.screenWidth),
				(int)(insetBottom * UniWebViewHelper.screenHeight + (UniWebViewHelper.screenHeight * marginY)),
				(int)(insetRight * UniWebViewHelper.screenWidth)
			));
		}

		// Either outcome sets isLoad so the block ends. A failure hides the view and reports a
		// generic code-500 error through the default API error handler.
		this.webView.OnLoadComplete += (_webView, success, errorMessage) => {
			if(success)
			{
				_webView.Show(transitionDuration : 0.4f);
				this.isLoad = true;
			}else{
				this.isLoad = true;
				_webView.Hide(transitionDuration : 0.4f);

				Revolve.ApiModels.ApiExceptionModelData model = new Revolve.ApiModels.ApiExceptionModelData();
				model.Code = "500";
				model.Message = "WebView is Load Faild!";
				model.TransitionCode = 1;
				Revolve.ApiModels.ApiException exception = new Revolve.ApiModels.ApiException( model, 500);
				Revolve.ApiModels.WindowErrorHandle.DefaultAPiError<UniRx.Unit>( exception);
			}
		};
		this.webView.Load();
	}

	public void Close()
	{
		if(this.webView != null)
		{
			this.webView.Stop();
			this.webView.Hide(transitionDuration : 0.4f);
			// The delay matches the 0.4-second hide transition. Only the component is destroyed,
			// and clearing the field makes a second Close do nothing.
			Destroy(this.webView, 0.4f);
			this.webView = null;
		}
	}

	private UniWebView CreateWebView()
	{
		// An existing "WebView" object is reused, and each call adds another UniWebView component
		// to it.
		var webViewObj = GameObject.Find("WebView");
		if(webViewObj == null)
		{
			webViewObj = new GameObject("WebView");
		}
		var webview = webViewObj.AddComponent<UniWebView>();
		webview.toolBarShow = false;
		return webview;
	}
}
