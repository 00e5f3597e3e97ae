// Stand-in for the game's web services (no Unity counterpart): the newsletter's subscriptions and the feedback form's
// reports, answered as a web service does and each kept as a line of JSON in a file of the data folder.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Threading;

namespace SpaceCraft.WebServices
{
    public sealed class WebServicesServer : IDisposable
    {
        public const int DefaultPort = 4000;
        public const string SubscriptionsFile = "newsletter.jsonl";
        public const string FeedbackFile = "feedback.jsonl";

        /// <summary>
        /// The listener also serves as the lock around file appends in Keep.
        /// </summary>
        private readonly HttpListener _listener = new HttpListener();
        private readonly string _dataPath;
        private readonly Thread _thread;

        private WebServicesServer(int port, string dataPath)
        {
            _dataPath = dataPath;
            // The data folder exists before any request can arrive, so Keep can append without
            // creating it.
            Directory.CreateDirectory(dataPath);
            _listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            // The listener is started before the thread, so Serve's IsListening loop is true from
            // its first check.
            _listener.Start();
            // As a background thread it does not keep the process alive after Main returns.
            _thread = new Thread(Serve) { IsBackground = true, Name = "WebServices" };
            _thread.Start();
        }

        // Listens on 127.0.0.1:port until disposed.
        public static WebServicesServer Start(int port, string dataPath)
        {
            return new WebServicesServer(port, dataPath);
        }

        public void Dispose()
        {
            // Closing the listener makes the blocked GetContext throw. Serve catches that and
            // returns, which is how the serving thread ends.
            _listener.Close();
        }

        private void Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException || e is InvalidOperationException)
                {
                    return;
                }
                // Requests are answered one at a time on this thread. A slow file append delays
                // the next request.
                Answer(context);
            }
        }

        // GET /subscribe?mail=M&source=S keeps a subscription; GET /feedback?report=R keeps a report. A missing mail or
        // report is a bad request (400), any other path is not found (404).
        private void Answer(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            int status;
            string answer;
            // Routing uses the path alone; the query string plays no part in it.
            switch (request.Url.AbsolutePath)
            {
                case "/subscribe":
                    (status, answer) = Keep(SubscriptionsFile, "mail", request.QueryString["mail"], "source", request.QueryString["source"] ?? "");
                    break;
                case "/feedback":
                    (status, answer) = Keep(FeedbackFile, "report", request.QueryString["report"], null, null);
                    break;
                default:
                    (status, answer) = (404, "not found");
                    break;
            }
            Console.WriteLine($"[WebServices] {request.HttpMethod} {request.Url.PathAndQuery}: {status} {answer}");
            byte[] body = Encoding.UTF8.GetBytes(answer);
            context.Response.StatusCode = status;
            context.Response.ContentType = "text/plain; charset=utf-8";
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }

        private (int, string) Keep(string file, string key, string value, string otherKey, string otherValue)
        {
            // For example, mail=%20 decodes to a single space and gets (400, "no mail"). Nothing
            // is written to the file in that case.
            if (string.IsNullOrWhiteSpace(value))
            {
                return (400, "no " + key);
            }
            // Unlike Unity's Slider, this stub never rounds to whole numbers and updates no handle
            // or fill. Only the stored value and onValueChanged change.
            string line = otherKey == null
                ? JsonSerializer.Serialize(new { time = DateTime.UtcNow, report = value })
                : JsonSerializer.Serialize(new { time = DateTime.UtcNow, mail = value, source = otherValue });
            lock (_listener)
            {
                // AppendAllText creates the file on its first write. The "\n" ends each record, so
                // every line is one JSON object.
                File.AppendAllText(Path.Combine(_dataPath, file), line + "\n");
            }
            return (200, "ok");
        }
    }
}
