using BestHTTP;
using System;
using System.Collections.Generic;
using UniRx;

/// <summary>
/// BestHTTPのObservable向けラッパー
/// </summary>
public static class BestHttpRx
{
  /// <summary>
  /// Not read by the code shown; Initialize sets a 30 second connect timeout instead.
  /// </summary>
  public const int TimeOutSeconds = 20;

  private static bool isInitialize;

  /// <summary>
  /// GetリクエストをBestHTTPで実行
  /// 通信完了時はonNext、エラー時はonErrorが呼ばれる。
  /// </summary>
  /// <param name="url">URL</param>
  /// <param name="headers">ヘッダ</param>
  /// <param name="progress">プログレス通知</param>
  /// <returns></returns>
  public static IObservable<HTTPResponse> GetRequest(string url, HTTP.Headers headers = null, IProgress<float> progress = null)
  {
    return RequestAsObservable(url, HTTPMethods.Get, null, headers, progress);
  }

  /// <summary>
  /// POSTリクエストをBestHTTPで実行
  /// 通信完了時はonNext、エラー時はonErrorが呼ばれる。
  /// </summary>
  /// <param name="url">URL</param>
  /// <param name="postData">POSTするデータ</param>
  /// <param name="headers">ヘッダ</param>
  /// <param name="progress">プログレス通知</param>
  /// <returns></returns>
  public static IObservable<HTTPResponse> PostRequest(string url, Dictionary<string, string> postData, HTTP.Headers headers = null, IProgress<float> progress = null)
  {
    return RequestAsObservable(url, HTTPMethods.Post, postData, headers, progress);
  }

  /// <summary>
  /// BestHTTPで通信を実行するObservableを作成
  /// </summary>
  /// <param name="url">URL</param>
  /// <param name="httpMethod">HTTPメソッド</param>
  /// <param name="postData">POSTするデータ</param>
  /// <param name="headers">ヘッダ</param>
  /// <param name="progress">プログレス通知</param>
  /// <returns></returns>
  static IObservable<HTTPResponse> RequestAsObservable(string url, HTTPMethods httpMethod, Dictionary<string, string> postData, HTTP.Headers headers = null, IProgress<float> progress = null)
  {
    // Each subscription sends a new request.
    return Observable.Create<HTTPResponse>(observer => RequestToDisposable(url, httpMethod, postData, headers, observer, progress));
  }

  /// <summary>
  /// HTTP通信の設定と実行を行う。エラー・正常終了時のObservable通知を登録し、通信結果を通知を行う。
  /// </summary>
  /// <param name="url">接続先URL</param>
  /// <param name="httpMethod">HTTPメソッド（GET、POSTなど）</param>
  /// <param name="postData">POSTデータ</param>
  /// <param name="headers">送信ヘッダ情報</param>
  /// <param name="observer">onNext, onCompleted, onErrorを登録したDisposable</param>
  /// <param name="reportProgress">進捗を通知する</param>
  /// <returns></returns>
  static IDisposable RequestToDisposable(string url, HTTPMethods httpMethod , Dictionary<string, string> postData, HTTP.Headers headers, IObserver<HTTPResponse> observer , IProgress<float> reportProgress)
  {

    //未初期化なら初期化する
    if(!isInitialize)
    {
      BestHttpRx.Initialize();
    }

    //リクエスト作成
    var req = new HTTPRequest(
      new Uri(url),
      httpMethod,
      (sender, response) => //リクエスト終了時のデリゲートを登録
      {
        //レスポンスが取得できた時は何らかの値が帰ってくれば終了扱いで処理
        if (response != null)
        {
          // On an error state only OnError is called.
          if (sender.State == HTTPRequestStates.Error)
          {
            UnityEngine.Debug.Log ("Request Finished with Error! " + (sender.Exception != null ? sender.Exception.Message + "\n" + sender.Exception.StackTrace : "No Exception"));
            observer.OnError (sender.Exception ?? new Exception("Request finished with error state."));
            return;
          }

          observer.OnNext(response);
          observer.OnCompleted();
        }
        else //レスポンスが取得できなかった場合
        {
          // With a null response OnError gets a TimeoutException, which callers handle like their own timeout.
          UnityEngine.Debug.Log("Response null. Server unreachable? Try again later.");
          observer.OnError(new TimeoutException("Request ended without a response. State: " + sender.State, sender.Exception));
        }
      });

    //ヘッダー情報お追加
    //※既存のヘッダーは削除してから追加する
    if (headers != null)
    {
      // Supplied headers replace every header already on the request.
      req.RemoveHeaders ();
      foreach (var headerName in headers.Keys) 
      {
        req.AddHeader (headerName, headers.Get (headerName));
      }
    }

    //POSTデータを追加
    if (postData != null)
    {
      foreach (var key in postData.Keys)
      {
        req.AddField(key, postData[key]);
      }
    }

    //プログレス通知が設定されていたら追加する
    if (reportProgress != null)
    {
      // If length is zero the division gives NaN or infinity.
      req.OnProgress = (sender, downloaded, length) => reportProgress.Report((float) downloaded / length);
    }
    
    //HTTP通信を実行
    req.Send();

    // Disposing the subscription does not abort the request.
    return Disposable.Empty;
  }

  //HTTPリクエストの設定を初期化する
  public static void Initialize()
  {
    //HTTPManagerの設定
    //IL2CPP用の設定(ビルド時にデバッグで出力されるSSLエラー対策)
    HTTPManager.UseAlternateSSLDefaultValue = true;

    //Timeout秒数設定
    HTTPManager.ConnectTimeout = TimeSpan.FromSeconds(30);

    // The flag is a plain static bool, so Initialize runs on the first request made.
    isInitialize = true;
  }
}
