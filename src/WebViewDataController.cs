/*
 * Shows a web page inside the window. Open sets the header, shows a loading dialog, creates a
 * UniWebView, sizes it with insets that map the webViewArea rectangle from canvas units onto the
 * screen, and loads the URL. The load result closes the dialog and either shows the view or
 * reports an error. Close stops, hides and destroys the view component.
 */
using UnityEngine;
using Assets.Revolve.Scripts.Utility.Prefab;
using LANLEDOR.TransitionSystem;
using UnityEngine.UI;
using System;
using Revolve.ApiModels;
using Revolve.DataContainer;
using UniRx;
using Revolve.Models;

public class WebViewDataController : MonoBehaviour {

    [SerializeField]
    private PrefabLoader windowHeader;

    [SerializeField]
    private RectTransform webViewArea;

    private UniWebView webView;

    public void Open(string title, string url)
    {
        //ヘッダー
        var wh= this.windowHeader.GetScript<WindowHeaderManager>();

        var window = this.gameObject.GetComponent<Window>();
        wh.SetHeaderText(title, () =>
        {
            window.asyncCloseWindow();
        });

        //ローディングの出現
        TransitionSystem.openDialog("Dialog/NoButtonDialog", "接続中");

        var RootCanvas = GameObject.Find("RootCanvas");
        var canvasScaler = RootCanvas.GetComponent<CanvasScaler>();    //Canvas Scalerコンポーネントを取得

        var rate = UniWebViewHelper.screenHeight / canvasScaler.referenceResolution.y;
        this.webView = this.CreateWebView();
        this.webView.url = url;

        //エリアと画面のマージンを出して１との差をパーセンテージとして使う
        float ml = this.webViewArea.anchoredPosition.x / canvasScaler.referenceResolution.x;
        float mt = Math.Abs(this.webViewArea.anchoredPosition.y) / canvasScaler.referenceResolution.y;
        float mr = (canvasScaler.referenceResolution.x - (this.webViewArea.anchoredPosition.x + this.webViewArea.sizeDelta.x)) / canvasScaler.referenceResolution.x;
        float mb = (canvasScaler.referenceResolution.y - (Math.Abs(this.webViewArea.anchoredPosition.y) + this.webViewArea.sizeDelta.y)) / canvasScaler.referenceResolution.y;

        //webViewの位置をそのままエリアの大きさにしてしまうと
        //わずかにずれるためエリアに対しすべて1%広く表示し虫眼鏡をつける
        //webViewエリア＋上下左右1% ＝ webViewWindow

        //これを計算していく

        //リアの幅を計算
        var windowRatio = 16f / 9f;

        var sceneRate = (float)Screen.height / Screen.width;

        // sceneRate is height over width. A screen 1536 wide by 2048 high gives 1.333 and takes
        // this branch: t is 0.75 and margin 0.125, so each side inset grows by 12.5% of the screen
        // width.
        if (windowRatio > sceneRate)
        {
            //画面の高さに対してMarginを得るのが難しい精密度は高いけれどシビア
            //こちらで求める場合1％余分に空く可能性が上がる
            //marginの
            var t = sceneRate / windowRatio;
            var margin = (1 - t) * 0.5f;
            //4左、6右、8上、2下
            this.webView.insets = new UniWebViewEdgeInsets((int)(mt * UniWebViewHelper.screenHeight), (int)((ml * UniWebViewHelper.screenWidth) + (UniWebViewHelper.screenWidth * margin)), (int)(mb * UniWebViewHelper.screenHeight), (int)((mr * UniWebViewHelper.screenWidth) + (UniWebViewHelper.screenWidth * margin)));
            Debug.Log(string.Format("{0},{1},{2},{3}", (int)(mt * UniWebViewHelper.screenHeight), (int)((ml * UniWebViewHelper.screenWidth) + (UniWebViewHelper.screenWidth * margin)), (int)(mb * UniWebViewHelper.screenHeight), (int)((mr * UniWebViewHelper.screenWidth) + (UniWebViewHelper.screenWidth * margin))));
        }
        else
        {
            //エリアの横幅ではなく、ディスプレイの横幅に合わせたエリアの縦幅を求める
            var t = windowRatio / sceneRate;
            // For a screen 1080 wide by 2340 high, sceneRate is about 2.17, t about 0.82 and
            // margin about 0.09, adding roughly 9% of the screen height to both top and bottom;
            // exactly 16:9 gives a margin of 0.
            var margin = (1 - t) * 0.5f;
            this.webView.insets = new UniWebViewEdgeInsets((int)(mt * UniWebViewHelper.screenHeight + (UniWebViewHelper.screenHeight * margin)), (int)(ml * UniWebViewHelper.screenWidth), (int)(mb * UniWebViewHelper.screenHeight + (UniWebViewHelper.screenHeight * margin)), (int)(mr * UniWebViewHelper.screenWidth));
            Debug.Log(string.Format("{0},{1},{2},{3}", (int)(mt * UniWebViewHelper.screenHeight + (UniWebViewHelper.screenHeight * margin)), (int)(ml * UniWebViewHelper.screenWidth), (int)(mb * UniWebViewHelper.screenHeight + (UniWebViewHelper.screenHeight * margin)), (int)(mr * UniWebViewHelper.screenWidth)));
        }



        // Subscribed before Load so the result is caught; both outcomes close the loading dialog,
        // and a failure is reported through the default API error handler as code 500.
        this.webView.OnLoadComplete += (_webView, success, errorMessage) =>
        {
            if (success)
            {
                _webView.Show();
                TransitionSystem.closeDialog();
            }
            else
            {
                _webView.Hide();
                TransitionSystem.closeDialog();

                var apiException = new ApiException(new ApiExceptionModelData { Code = "500", Message = "WebView is Load Faild!", TransitionCode = 1 }, 500);
                WindowErrorHandle.DefaultAPiError<Unit>(apiException);
                return;
            }
        };

        webView.Load();
    }

    /// <summary>
    /// Stop and hide, then destroy the component before dropping the reference.
    /// </summary>
    public void Close()
    {
        if(this.webView != null)
        {
            this.webView.Stop();
            this.webView.Hide(false);
            // Only the component is destroyed; the WebView GameObject stays, and the next
            // CreateWebView finds it and adds a fresh component.
            Destroy(this.webView);
            this.webView = null;
        }
    }

    private UniWebView CreateWebView()
    {
        var obj = GameObject.Find("WebView");
        // An existing object named WebView is reused, and each call adds another UniWebView
        // component to it.
        if (obj == null)
            obj = new GameObject("WebView");
        var webView = obj.AddComponent<UniWebView>();
        webView.toolBarShow = false;
        return webView;
    }
}
