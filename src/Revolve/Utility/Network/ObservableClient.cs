/*
 * Turns WWW GET and POST requests into observables that deserialize the response body into T with
 * Json.NET. A request that produces no response within 30 seconds fails with a TimeoutException.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;

namespace Revolve.Utility.Network
{
    public static class ObservableClient
    {
        static IObservable<T> WithErrorHandling<T>(IObservable<WWW> source)
        {
            IObservable<T> observable = null;
            // Deserialization errors, timeouts and WWW errors all reach subscribers as OnError;
            // each Catch passes its error on unchanged.
            observable = source
            .Timeout(TimeSpan.FromSeconds(30))
            .Select(www => JsonConvert.DeserializeObject<T>(www.text))
            .Catch((TimeoutException error) =>
             Observable.Throw<T>(error))
            .Catch((WWWErrorException error) =>
             Observable.Throw<T>(error))
            .Catch((Exception error) =>
             Observable.Throw<T>(error))
            ;

            // PublishLast with RefCount lets concurrent subscribers share one request and all
            // receive its single last value.
            return observable
            .PublishLast()
            .RefCount()
            ;
        }

        public static IObservable<T> GetAsync<T>(string url, Dictionary<string, string> header = null, IProgress<float> progress = null)
        {
            return WithErrorHandling<T>(ObservableWWW.GetWWW(url, header, progress));
        }

        public static IObservable<T> PostAsync<T>(string url, WWWForm form, Dictionary<string, string> header = null, IProgress<float> progress = null)
        {
            return WithErrorHandling<T>(ObservableWWW.PostWWW(url, form, header, progress));
        }
    }
}
