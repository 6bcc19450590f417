/*
 * Turns coroutine-driven HTTP.Request calls into UniRx observables. Each public helper builds a
 * GET or form POST request and projects the single response to text, to bytes, or to the response
 * itself. The shared coroutine applies headers, sends the request, optionally reports progress
 * each frame, and then emits either one response followed by completion or one error.
 */
using Revolve.Utility;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using System.Threading;
using System;
using UnityEngine;
using UnityEngine.UI;

public static class UniWebRx {

	public static IObservable<string> Get(string url, IProgress<float> progress = null)
	{
		var request = new HTTP.Request("GET", url);
		return Request(request, null, progress).Select(x => x.Text).AsObservable();
	}
	public static IObservable<string> Get(string url,HTTP.Headers headers, IProgress<float> progress = null)
	{
		var request = new HTTP.Request("GET", url);
		return Request(request, headers, progress).Select(x => x.Text).AsObservable();
	}
	public static IObservable<byte[]> GetBytes(string url, IProgress<float> progress = null)
	{
		var request = new HTTP.Request("GET", url);
		return Request(request, null, progress).Select(x => x.Bytes).AsObservable();
	}

	public static IObservable<byte[]> GetBytes(string url, HTTP.Headers headers, IProgress<float> progress = null)
	{
		var request = new HTTP.Request("GET", url);
		return Request(request,headers, progress).Select(x => x.Bytes).AsObservable();
	}
	public static IObservable<string> Post(string url, WWWForm postData, IProgress<float> progress = null)
	{
		var request = new HTTP.Request(url, postData);
		return Request(request, null, progress).Select(x => x.Text).AsObservable();		
	}
	public static IObservable<string> Post(string url, WWWForm postData, HTTP.Headers headers, IProgress<float> progress = null)
	{
		var request = new HTTP.Request(url, postData);
		return Request(request, headers, progress).Select(x => x.Text).AsObservable();
	}

	public static IObservable<HTTP.Response> GetRequest(string url, HTTP.Headers headers = null, IProgress<float> progress = null)
	{
		var request = new HTTP.Request("GET", url);
		return Request(request, headers, progress).AsObservable();
	}

	public static IObservable<HTTP.Response> PostRequest(string url, WWWForm postData, HTTP.Headers headers = null, IProgress<float> progress = null)
	{
		var request = new HTTP.Request(url, postData);
		return Request(request, headers, progress).AsObservable();
	}

	static IObservable<HTTP.Response> Request(HTTP.Request request, HTTP.Headers headers = null, IProgress<float> progress = null)
	{
		// FromCoroutine runs the coroutine when the observable is subscribed to. The token it
		// passes is cancelled when that subscription is disposed.
		return Observable.FromCoroutine<HTTP.Response>((observer, cancellation) => RequestAsCoroutine(request, headers, observer, progress, cancellation));
	}

	static IEnumerator RequestAsCoroutine(HTTP.Request request,HTTP.Headers headers, IObserver<HTTP.Response> observer, IProgress<float> reportProgress, CancellationToken cancel)
	{

		if (headers != null)
		{
			// Headers passed in replace all of the request's existing headers rather than being
			// merged with them.
			request.headers.Clear();
			foreach (var key in headers.Keys)
			{
				request.headers.Add(key,headers.Get(key));
			}
		}
		// Sending starts at once. The returned value is yielded only when no reporter is polling
		// the request, or after cancellation.
		var requestCorutine = request.Send();


		if (reportProgress != null)
		{
			// Progress is reported once per frame until the request finishes or is cancelled. An
			// exception from the reporter ends the stream with OnError.
			while (!request.isDone && !cancel.IsCancellationRequested)
			{
				try
				{
					reportProgress.Report(request.Progress);
				}
				catch (System.Exception ex)
				{
					observer.OnError(ex);
					yield break;
				}
				yield return null;
			}
		}
		else
		{
			if (!request.isDone)
			{
				yield return requestCorutine;
			}
		}

		// After cancellation, the coroutine still waits for the request to finish but emits
		// nothing, not even completion.
		if (cancel.IsCancellationRequested)
		{
			if (!request.isDone)
			{
				yield return requestCorutine;
			}
			yield break;
		}

		if (reportProgress != null)
		{
			try
			{
				// This extra report lets the reporter see the final progress value after the loop
				// exits.
				reportProgress.Report(request.Progress);
			}
			catch (System.Exception ex)
			{
				observer.OnError(ex);
				yield break;
			}
		}

		// A failed request emits only OnError. A successful one emits exactly one response and
		// then completes.
		if (request.exception != null)
		{
			observer.OnError(request.exception);
			yield break;
		}
		else
		{
			observer.OnNext(request.response);
			observer.OnCompleted();
		}
	}
}
