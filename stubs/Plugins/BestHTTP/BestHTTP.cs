// BestHTTP stand-in: a small working replacement of the BestHTTP client members the game calls (HTTPRequest, HTTPResponse,
// HTTPMethods, HTTPRequestStates, HTTPManager), written from the callers on HttpClient. Requests really go out (after the
// REVOLVE_HOST_MAP rewrite of UnityEngine.StandIn.HostMap); the finished callback runs on the main thread in the frame
// loop, from an update object HTTPManager creates, as BestHTTP does. Not the Socket.IO part.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;

namespace BestHTTP
{
    public enum HTTPMethods
    {
        Get,
        Post,
    }

    public enum HTTPRequestStates
    {
        Initial,
        Processing,
        Finished,
        Error,
        TimedOut,
    }

    public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);

    public delegate void OnDownloadProgressDelegate(HTTPRequest originalRequest, long downloaded, long downloadLength);

    public sealed class HTTPResponse
    {
        public int StatusCode { get; internal set; }
        public byte[] Data { get; internal set; }
        public string DataAsText { get { return Data == null ? null : Encoding.UTF8.GetString(Data); } }
    }

    public sealed class HTTPRequest
    {
        public Uri Uri { get; private set; }
        public HTTPMethods MethodType { get; private set; }
        public HTTPRequestStates State { get; internal set; }
        public Exception Exception { get; internal set; }
        public HTTPResponse Response { get; internal set; }
        public OnRequestFinishedDelegate Callback { get; set; }
        public OnDownloadProgressDelegate OnProgress;

        internal readonly List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>>();
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public HTTPRequest(Uri uri, HTTPMethods methodType, OnRequestFinishedDelegate callback)
        {
            Uri = uri;
            MethodType = methodType;
            Callback = callback;
        }

        public void AddHeader(string name, string value)
        {
            headers.Add(new KeyValuePair<string, string>(name, value));
        }

        public void RemoveHeaders()
        {
            headers.Clear();
        }

        /// <summary>A form field, sent url-encoded in the body.</summary>
        public void AddField(string fieldName, string value)
        {
            fields.Add(new KeyValuePair<string, string>(fieldName, value));
        }

        public HTTPRequest Send()
        {
            HTTPManager.SendRequest(this);
            return this;
        }
    }

    public static class HTTPManager
    {
        public static bool UseAlternateSSLDefaultValue { get; set; }
        public static TimeSpan ConnectTimeout { get; set; }
        public static TimeSpan RequestTimeout { get; set; }

        static HttpClient client;
        static readonly ConcurrentQueue<HTTPRequest> finished = new ConcurrentQueue<HTTPRequest>();
        static GameObject delegator;
        /// <summary>What the socket.io stand-in received, run on the main thread as OnUpdate comes.</summary>
        internal static readonly ConcurrentQueue<Action> Heartbeats = new ConcurrentQueue<Action>();

        static HTTPManager()
        {
            ConnectTimeout = TimeSpan.FromSeconds(20);
            RequestTimeout = TimeSpan.FromSeconds(60);
        }

        internal static void SendRequest(HTTPRequest request)
        {
            Setup();
            if (client == null)
            {
                client = new HttpClient(new SocketsHttpHandler { ConnectTimeout = ConnectTimeout }) { Timeout = RequestTimeout };
            }
            request.State = HTTPRequestStates.Processing;
            Task.Run(() => Process(request));
        }

        internal static void Setup()
        {
            if (delegator == null)
            {
                delegator = new GameObject("HTTP Update Delegator");
                delegator.AddComponent<HTTPUpdateDelegator>();
                UnityEngine.Object.DontDestroyOnLoad(delegator);
            }
        }

        static async Task Process(HTTPRequest request)
        {
            try
            {
                var message = new HttpRequestMessage(new HttpMethod(request.MethodType.ToString().ToUpperInvariant()), UnityEngine.StandIn.HostMap.Rewrite(request.Uri.OriginalString));
                if (request.fields.Count > 0)
                {
                    message.Content = new FormUrlEncodedContent(request.fields);
                }
                foreach (var header in request.headers)
                {
                    if (!message.Headers.TryAddWithoutValidation(header.Key, header.Value) && message.Content != null)
                        message.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }
                using (var reply = await client.SendAsync(message))
                {
                    var response = new HTTPResponse
                    {
                        StatusCode = (int)reply.StatusCode,
                        Data = await reply.Content.ReadAsByteArrayAsync(),
                    };
                    request.Response = response;
                    request.State = HTTPRequestStates.Finished;
                }
            }
            catch (Exception e)
            {
                request.Exception = e;
                request.State = e is TaskCanceledException ? HTTPRequestStates.TimedOut : HTTPRequestStates.Error;
            }
            finished.Enqueue(request);
        }

        /// <summary>Runs the callbacks of the finished requests; called once a frame on the main thread.</summary>
        public static void OnUpdate()
        {
            HTTPRequest request;
            while (finished.TryDequeue(out request))
            {
                if (request.OnProgress != null && request.Response != null)
                    request.OnProgress(request, request.Response.Data.Length, request.Response.Data.Length);
                if (request.Callback != null)
                    request.Callback(request, request.Response);
            }
            Action heartbeat;
            while (Heartbeats.TryDequeue(out heartbeat))
                heartbeat();
        }
    }

    /// <summary>Calls HTTPManager.OnUpdate each frame.</summary>
    public sealed class HTTPUpdateDelegator : MonoBehaviour
    {
        void Update()
        {
            HTTPManager.OnUpdate();
        }
    }
}
