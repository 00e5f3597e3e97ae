// Stand-in for UnityEngine.Networking.UnityWebRequest (Unity engine): there is no network here, so every request fails and says so.
using System.Net;
using UnityEngine.StandIn;

namespace UnityEngine.Networking
{
    public class UnityWebRequest
    {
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
            Engine.WriteLog(LogType.Error, "UnityWebRequest " + _method + " " + _url + ": Cannot connect to destination host (there is no network in the stand-in).");
            UnityWebRequestAsyncOperation operation = new UnityWebRequestAsyncOperation();
            operation.Complete();
            return operation;
        }
    }
}
