// Stand-in for UnityEngine.Networking.UnityWebRequest (Unity engine): the request is made over HTTP, but always to this
// machine: Engine.WebHost takes the place of the host (and port) its address names, so no request leaves the machine.
// The request is answered within the frame that sends it; its outcome is logged, and a failure stops nothing.
using System;
using System.Net;
using System.Net.Http;
using UnityEngine.StandIn;

namespace UnityEngine.Networking
{
    public class UnityWebRequest
    {
        private static readonly HttpClient _client = new HttpClient { Timeout = TimeSpan.FromSeconds(5) };

        private readonly string _url;
        private readonly string _method;

        private UnityWebRequest(string url, string method)
        {
            _url = url;
            _method = method;
        }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri, "GET");
        }

        public static string EscapeURL(string s)
        {
            return WebUtility.UrlEncode(s);
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            UriBuilder target = new UriBuilder(_url);
            string[] webHost = Engine.WebHost.Split(':');
            target.Host = webHost[0];
            if (webHost.Length > 1)
            {
                target.Port = int.Parse(webHost[1]);
            }
            try
            {
                using HttpRequestMessage request = new HttpRequestMessage(new HttpMethod(_method), target.Uri);
                using HttpResponseMessage response = _client.Send(request);
                Engine.WriteLog(response.IsSuccessStatusCode ? LogType.Log : LogType.Error,
                    $"UnityWebRequest {_method} {_url} (sent to {target.Uri.Authority}): HTTP/1.1 {(int)response.StatusCode} {response.ReasonPhrase}");
            }
            catch (Exception e) when (e is HttpRequestException || e is System.Threading.Tasks.TaskCanceledException)
            {
                Engine.WriteLog(LogType.Error, $"UnityWebRequest {_method} {_url} (sent to {target.Uri.Authority}): Cannot connect to destination host ({e.Message})");
            }
            UnityWebRequestAsyncOperation operation = new UnityWebRequestAsyncOperation();
            operation.Complete();
            return operation;
        }
    }
}
