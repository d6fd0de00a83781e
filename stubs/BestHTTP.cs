// Stand-in for BestHTTP: requests sent with System.Net.Http, the body streamed with progress, and
// every callback and change of state made on the engine stand-in's main thread.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace BestHTTP
{
    public enum HTTPMethods
    {
        Get
    }

    /// <summary>
    /// The states before Finished are those of a running request; the others are its ends.
    /// </summary>
    public enum HTTPRequestStates
    {
        Initial,
        Processing,
        Finished,
        Error,
        Aborted,
        ConnectionTimedOut,
        TimedOut
    }

    public delegate void OnRequestFinishedDelegate(HTTPRequest request, HTTPResponse response);

    public delegate void OnDownloadProgressDelegate(HTTPRequest request, long downloaded, long downloadLength);

    public delegate void OnHeadersReceivedDelegate(HTTPRequest request, HTTPResponse response);

    public class HTTPRange
    {
        public long ContentLength { get; internal set; }
    }

    public class HTTPResponse
    {
        internal Dictionary<string, string> Headers;

        public int StatusCode { get; internal set; }

        public string Message { get; internal set; }

        public bool IsSuccess => StatusCode >= 200 && StatusCode < 300;

        public byte[] Data { get; internal set; }

        public string DataAsText => Data == null ? null : Encoding.UTF8.GetString(Data);

        public string GetFirstHeaderValue(string name) => Headers.TryGetValue(name, out var value) ? value : null;

        /// <summary>
        /// The Content-Range header of a partial answer; null when there is none.
        /// </summary>
        public HTTPRange GetRange()
        {
            var range = GetFirstHeaderValue("content-range");
            return range == null ? null : new HTTPRange { ContentLength = long.Parse(range.Substring(range.IndexOf('/') + 1)) };
        }
    }

    public class HTTPRequest : IDisposable
    {
        private static readonly HttpClient Client = new HttpClient { Timeout = System.Threading.Timeout.InfiniteTimeSpan };
        private readonly HttpRequestMessage _message;
        private readonly OnRequestFinishedDelegate _callback;
        private readonly CancellationTokenSource _cancel = new CancellationTokenSource();
        private bool _aborted;

        public OnDownloadProgressDelegate OnDownloadProgress;
        public OnHeadersReceivedDelegate OnHeadersReceived;

        public HTTPRequest(Uri uri) : this(uri, HTTPMethods.Get, null)
        {
        }

        public HTTPRequest(Uri uri, HTTPMethods method, OnRequestFinishedDelegate callback)
        {
            _message = new HttpRequestMessage(new HttpMethod(method.ToString().ToUpperInvariant()), uri);
            _callback = callback;
        }

        public TimeSpan Timeout { get; set; } = TimeSpan.FromSeconds(60);

        public bool DisableCache { get; set; }

        public HTTPRequestStates State { get; private set; }

        public HTTPResponse Response { get; private set; }

        public Exception Exception { get; private set; }

        public void AddHeader(string name, string value) => _message.Headers.TryAddWithoutValidation(name, value);

        public void Send()
        {
            State = HTTPRequestStates.Processing;
            _cancel.CancelAfter(Timeout);
            Task.Run(Receive);
        }

        public void Abort()
        {
            if (State >= HTTPRequestStates.Finished) return;
            _aborted = true;
            _cancel.Cancel();
        }

        public void Dispose() => _message.Dispose();

        private async Task Receive()
        {
            try
            {
                using var answer = await Client.SendAsync(_message, HttpCompletionOption.ResponseHeadersRead, _cancel.Token);
                var response = new HTTPResponse
                {
                    StatusCode = (int)answer.StatusCode,
                    Message = answer.ReasonPhrase,
                    Headers = answer.Headers.Concat(answer.Content.Headers)
                        .ToDictionary(h => h.Key, h => h.Value.First(), StringComparer.OrdinalIgnoreCase)
                };
                PlayerLoop.Post(() => OnHeadersReceived?.Invoke(this, response));

                var length = answer.Content.Headers.ContentLength ?? -1;
                using var body = await answer.Content.ReadAsStreamAsync(_cancel.Token);
                var data = new MemoryStream();
                var buffer = new byte[81920];
                for (int read; (read = await body.ReadAsync(buffer, _cancel.Token)) > 0;)
                {
                    data.Write(buffer, 0, read);
                    var downloaded = data.Length;
                    PlayerLoop.Post(() => OnDownloadProgress?.Invoke(this, downloaded, length));
                }

                response.Data = data.ToArray();
                Finish(HTTPRequestStates.Finished, response, null);
            }
            catch (Exception e)
            {
                Finish(_cancel.IsCancellationRequested ? HTTPRequestStates.TimedOut : HTTPRequestStates.Error, null, e);
            }
        }

        private void Finish(HTTPRequestStates state, HTTPResponse response, Exception exception)
        {
            PlayerLoop.Post(() =>
            {
                State = _aborted ? HTTPRequestStates.Aborted : state;
                Response = response;
                Exception = exception;
                _callback?.Invoke(this, response);
            });
        }
    }
}
