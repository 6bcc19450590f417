// UniWeb-style HTTP stand-in: a small working replacement of the HTTP namespace members the game calls (Headers, Request,
// Response), written from the callers on HttpClient. Requests really go out (after the REVOLVE_HOST_MAP rewrite of
// UnityEngine.StandIn.HostMap); Send starts the request and gives a coroutine that ends when it is done.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;

namespace HTTP
{
    /// <summary>Request or response headers in the order they were added; a name may hold several values.</summary>
    public class Headers
    {
        readonly List<KeyValuePair<string, List<string>>> entries = new List<KeyValuePair<string, List<string>>>();

        public List<string> Keys
        {
            get { return entries.Select(x => x.Key).ToList(); }
        }

        public void Add(string name, string value)
        {
            var entry = entries.FirstOrDefault(x => string.Equals(x.Key, name, StringComparison.OrdinalIgnoreCase));
            if (entry.Key == null)
                entries.Add(new KeyValuePair<string, List<string>>(name, new List<string> { value }));
            else
                entry.Value.Add(value);
        }

        /// <summary>The first value under the name, or null.</summary>
        public string Get(string name)
        {
            var entry = entries.FirstOrDefault(x => string.Equals(x.Key, name, StringComparison.OrdinalIgnoreCase));
            return entry.Key == null ? null : entry.Value.FirstOrDefault();
        }

        public void Clear()
        {
            entries.Clear();
        }
    }

    public class Response
    {
        public byte[] Bytes;

        public string Text
        {
            get { return Bytes == null ? null : Encoding.UTF8.GetString(Bytes); }
        }
    }

    public class Request
    {
        static readonly HttpClient client = new HttpClient();

        public string method;
        public string uri;
        public Headers headers = new Headers();
        public byte[] bytes;
        public Response response;
        public Exception exception;

        volatile bool done;
        volatile float progress;

        public bool isDone { get { return done; } }
        public float Progress { get { return progress; } }

        public Request(string method, string uri)
        {
            this.method = method;
            this.uri = uri;
        }

        /// <summary>A POST of the form's body with the form's headers.</summary>
        public Request(string uri, WWWForm form) : this("POST", uri)
        {
            bytes = form.data;
            foreach (var header in form.headers)
                headers.Add(header.Key, header.Value);
        }

        public IEnumerator Send()
        {
            Task.Run(() => Process());
            return WaitForDone();
        }

        IEnumerator WaitForDone()
        {
            while (!done)
                yield return null;
        }

        async Task Process()
        {
            try
            {
                var message = new HttpRequestMessage(new HttpMethod(method), UnityEngine.StandIn.HostMap.Rewrite(uri));
                if (bytes != null)
                    message.Content = new ByteArrayContent(bytes);
                foreach (var name in headers.Keys)
                {
                    if (!message.Headers.TryAddWithoutValidation(name, headers.Get(name)) && message.Content != null)
                        message.Content.Headers.TryAddWithoutValidation(name, headers.Get(name));
                }
                using (var reply = await client.SendAsync(message))
                {
                    response = new Response { Bytes = await reply.Content.ReadAsByteArrayAsync() };
                }
            }
            catch (Exception e)
            {
                exception = e;
            }
            progress = 1f;
            done = true;
        }
    }
}
