/*
 * Sends GET and POST requests through BestHttpRx and returns each response as an observable of the
 * requested type T. Relative uris get the API base from UriMapper.UriToUrl, and every call ends up
 * in GetRequestUrl or PostRequestUrl. Those two clear cached my-page data, apply a timeout, check
 * the status and decode the body. A bad status and an undecodable body both become an
 * ApiException, and WindowErrorHandle then decides how timeouts and ApiExceptions reach the
 * caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BestHTTP;
using Revolve.ApiModels.Abstract;
using UniRx;
using UnityEngine;

namespace Revolve.ApiModels
{
    public class JsonApiModel : ApiModelAbstract<JsonApiModel>
    {
        /// <summary>
        /// Number of seconds a request may wait for its response. It is read when a request method
        /// is called, so changing it only affects later calls.
        /// </summary>
        public int TimeOutSecond = 30;

        /// <summary>
        /// Gives the base class the shared Json formatter singleton. StringDecode, which decodes
        /// bodies below, is inherited from that base.
        /// </summary>
        public JsonApiModel()
            : base(Revolve.Utility.MonoBehaviour.Singleton<Revolve.Utility.DataFormatter.Json>.Instance)
        {
        }

        /// <summary>
        /// Only prepends the API base through UriMapper.UriToUrl. Timeouts, status checks and error
        /// dialogs all happen in GetRequestUrl.
        /// </summary>
        public IObservable<T> GetRequest<T>(string uri, HTTP.Headers headers = null, Action timeOutCallBack = null, IProgress<float> progress = null)
        {
            return GetRequestUrl<T>(UriMapper.UriToUrl(uri), headers, timeOutCallBack, progress);
        }

        /// <summary>
        /// The cache clear runs as soon as this method is called, not when the returned observable
        /// is subscribed. Timeout comes before Select, so it only limits the wait for the response.
        /// Both Catch calls come after Select, so they see timeouts as well as ApiExceptions thrown
        /// while the response is handled.
        /// </summary>
        public IObservable<T> GetRequestUrl<T>(string url, HTTP.Headers headers = null, Action timeOutCallBack = null, IProgress<float> progress = null)
        {
            // 前回のリクエストによるリソースをクリアします。
            if (Revolve.DataContainer.OutGameDataContainer.Instance != null)
                Revolve.DataContainer.OutGameDataContainer.Instance.ResponseCache.ClearMypageData();

            return BestHttpRx.GetRequest(url, headers, progress)
                .Timeout(TimeSpan.FromSeconds(TimeOutSecond))
                .Select(res =>
                {
                    // Only 200 and 304 pass. For example, a 404 logs the url, status and body,
                    // then ends in an ApiException carrying 404.
                    if (!CheckStatus(res.StatusCode))
                    {
                        Debug.LogError("FULLURL : " + url);
                        Debug.LogError("HTTP StatusCode is Not 200! StatusCode:" + res.StatusCode);
                        Debug.LogError("Text:" + res.DataAsText);
                        
                        ApiExceptionModelData errorData;
                        try
                        {
                            // The error body is expected to decode as ApiExceptionModelData. If it
                            // does not, the fallback uses code "500", a fixed generic message and
                            // TransitionCode 0, and code 0 makes the dialog button go back to the
                            // Init scene.
                            errorData = StringDecode<ApiExceptionModelData>(res.DataAsText); 
                        }
                        // レスポンスがDictionaryに変換できない際は、応答がおかしいだけなのでどちらにせよExceptionを返す
                        catch (Exception e)
                        {
                            errorData = new ApiExceptionModelData();
                            errorData.Code = "500";
                            errorData.Message = "予期せぬエラーが発生しました。";
                            errorData.TransitionCode =0;
                            Debug.LogException(e);
                        }
                        // Because it is thrown inside Select, it reaches the pipeline as an error
                        // and is caught by the ApiException Catch below.
                        var ApiError = new ApiException(errorData, res.StatusCode);
                        throw ApiError;
                    }
                    Debug.Log(url + " receive Ok!");
                    // The raw body is logged only in debug builds, while the receive line above is
                    // logged in every build.
                    if (Debug.isDebugBuild)
                        Debug.Log(res.DataAsText);
                    try
                    {
                        // If decoding fails even though the status was good, that also becomes an
                        // ApiException. It keeps the real status code (for example 200), and only
                        // its model data uses the "500" fallback.
                        return StringDecode<T>(res.DataAsText);
                    }
                    catch(Exception ex)
                    {
                        var errorData = new ApiExceptionModelData();
                        errorData.Code = "500";
                        errorData.Message = "予期せぬエラーが発生しました。";
                        errorData.TransitionCode =0;
                        var ApiError = new ApiException(errorData, res.StatusCode);
                        Debug.LogException(ex);
                        throw ApiError;
                    }
                })
                .Catch((TimeoutException error) =>
                {
                    return WindowErrorHandle.DefaultTimeOut<T>(error, timeOutCallBack, url);
                })
                .Catch((ApiException ApiError) =>
                {
                    return WindowErrorHandle.DefaultAPiError<T>(ApiError);
                });
        }

        /// <summary>
        /// Builds a query string before resolving the uri. For example, {a:1, b:2} gives
        /// "?a=1&amp;b=2" in the dictionary's enumeration order. Keys and values are appended as
        /// they stand, and a null or empty param adds nothing.
        /// </summary>
        public IObservable<T> GetRequest<T>(string uri, Dictionary<string, string> param, HTTP.Headers headers = null, Action timeOutCallBack = null, IProgress<float> progress = null)
        {
            string query = string.Empty;

            if (param != null && param.Count > 0)
            {
                foreach (var pair in param)
                {
                    query += (query == string.Empty ? "?" : "&");
                    query += pair.Key + "=" + pair.Value;
                }
            }

            return GetRequestUrl<T>(UriMapper.UriToUrl(uri + query), headers, timeOutCallBack, progress);
        }

        public IObservable<T> PostRequest<T>(string uri, Dictionary<string, string> postData, HTTP.Headers headers = null, Action timeOutCallBack = null, IProgress<float> progress = null)
        {
            return PostRequestUrl<T>(UriMapper.UriToUrl(uri), postData, headers, timeOutCallBack, progress);
        }

        /// <summary>
        /// Same pipeline as GetRequestUrl, but it sends postData with a POST.
        /// </summary>
        public IObservable<T> PostRequestUrl<T>(string url, Dictionary<string, string> postData, HTTP.Headers headers = null, Action timeOutCallBack = null, IProgress<float> progress = null)
        {
            // 前回のリクエストによるリソースをクリアします。
            if (Revolve.DataContainer.OutGameDataContainer.Instance != null)
                Revolve.DataContainer.OutGameDataContainer.Instance.ResponseCache.ClearMypageData();

            return BestHttpRx.PostRequest(url, postData, headers, progress)
                .Timeout(TimeSpan.FromSeconds(TimeOutSecond))
                .Select(res =>
                {
                    // In debug builds the post fields are appended to url in query form, for
                    // example "?id=5&name=x", so the log lines below show them. A timeout never
                    // reaches Select, so the timeout handler gets the url unchanged.
                    if (Debug.isDebugBuild)
                    {
                        string dataString = string.Empty;

                        foreach (var key in postData.Keys)
                        {
                            dataString += string.IsNullOrEmpty(dataString) ? "?" : "&";
                            dataString += key + "=" + postData[key];
                        }
                        url += dataString;
                    }

                    // Same status check and error conversion as in GetRequestUrl.
                    if (!CheckStatus(res.StatusCode))
                    {
                        Debug.LogError("URI : " + url + " FULLURL : " + url);
                        Debug.LogError("HTTP StatusCode is Not 200! StatusCode:" + res.StatusCode);
                        Debug.LogError("Text:" + res.DataAsText);

                        ApiExceptionModelData errorData;
                        try
                        {

                            errorData = StringDecode<ApiExceptionModelData>(res.DataAsText);
                            
                        }
                            // レスポンスがDictionaryに変換できない際は、応答がおかしいだけなのでどちらにせよExceptionを返す
                        catch (Exception e)
                        {
                            errorData = new ApiExceptionModelData();
                            errorData.Code = "500";
                            errorData.Message = "予期せぬエラーが発生しました。";
                            errorData.TransitionCode =0;
                            Debug.LogException(e);
                        }
                        var ApiError = new ApiException(errorData, res.StatusCode);
                        throw ApiError;
                    }
                    Debug.Log(url + " receive Ok!");
                    if (Debug.isDebugBuild)
                        Debug.Log(res.DataAsText);

                    try
                    {
                        return StringDecode<T>(res.DataAsText);
                    }
                    catch(Exception ex)
                    {
                        var errorData = new ApiExceptionModelData();
                        errorData.Code = "500";
                        errorData.Message = "予期せぬエラーが発生しました。";
                        errorData.TransitionCode =0;
                        var ApiError = new ApiException(errorData, res.StatusCode);

                        Debug.LogException(ex);
                        throw ApiError;
                    }

                })
                .Catch((TimeoutException error) =>
                {
                    return WindowErrorHandle.DefaultTimeOut<T>(error, timeOutCallBack, url);
                })
                .Catch((ApiException ApiError) =>
                {
                    return WindowErrorHandle.DefaultAPiError<T>(ApiError);
                });
        }

        /// <summary>
        /// Accepts exactly 200 and 304. Both pipelines treat every other code as an error,
        /// including other 2xx codes such as 204.
        /// </summary>
        public override bool CheckStatus(int statusCode)
        {
            return statusCode == 200 || statusCode == 304;
        }
    }
}
