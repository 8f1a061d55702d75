// Stand-in for the servers that the program talks to and that can't be had here: the PelnoLor loyalty API, the
// QuickPay payment API, the Atol connector API and the plugin's remote settings, on 127.0.0.1 and one port, and the
// Bravanex app's end of its local pipe. It keeps what it is sent in memory, answers from that, and prints each request.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Stubs.Services
{
    /// <summary>One request, as a handler sees it.</summary>
    public class StubRequest
    {
        public string Method { get; set; }
        public string Path { get; set; }
        public NameValueCollection Query { get; set; }
        public NameValueCollection Form { get; set; }
        public string Body { get; set; }
        public NameValueCollection Headers { get; set; }

        /// <summary>A value from the query string, else from the form body.</summary>
        public string this[string name] => Query[name] ?? Form[name];
    }

    public class StubResponse
    {
        public int StatusCode { get; set; } = 200;
        public JToken Json { get; set; }

        public static StubResponse Ok(object json) => new StubResponse { Json = json as JToken ?? JToken.FromObject(json) };
        public static StubResponse Status(int statusCode, object json = null) =>
            new StubResponse { StatusCode = statusCode, Json = json == null ? null : json as JToken ?? JToken.FromObject(json) };
    }

    public sealed class StubServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly TextWriter _log;
        private readonly List<Func<StubRequest, StubResponse>> _handlers = new List<Func<StubRequest, StubResponse>>();
        private readonly List<StubRequest> _requests = new List<StubRequest>();
        private Thread _thread;

        public StubServer(int port, TextWriter log = null)
        {
            Port = port;
            _log = log ?? TextWriter.Null;
            _listener.Prefixes.Add(BaseUrl);
            PelnoLor = new PelnoLorApi();
            QuickPay = new QuickPayApi();
            _handlers.Add(PelnoLor.Handle);
            _handlers.Add(QuickPay.Handle);
            _handlers.Add(AtolConnector.Handle);
            _handlers.Add(RemoteConfig.Handle);
        }

        public int Port { get; }
        public string BaseUrl => $"http://127.0.0.1:{Port}/";
        public PelnoLorApi PelnoLor { get; }
        public QuickPayApi QuickPay { get; }
        public AtolConnectorApi AtolConnector { get; } = new AtolConnectorApi();
        public RemoteConfigApi RemoteConfig { get; } = new RemoteConfigApi();
        public BravanexPipe Bravanex { get; private set; }

        /// <summary>Opens the Bravanex app's end of the local pipe of that name.</summary>
        public BravanexPipe StartBravanex(string pipeName) => Bravanex = new BravanexPipe(pipeName, _log);

        /// <summary>How many of the next requests are answered 503, as by a server that is briefly down.</summary>
        public int FailNextRequests { get; set; }

        /// <summary>How many of the next requests are answered as usual before <see cref="FailNextRequests"/> fail.</summary>
        public int PassNextRequests { get; set; }

        /// <summary>Every request taken so far.</summary>
        public IReadOnlyList<StubRequest> Requests
        {
            get { lock (_requests) return _requests.ToList(); }
        }

        public void Start()
        {
            _listener.Start();
            _thread = new Thread(Listen) { IsBackground = true, Name = "stub-services" };
            _thread.Start();
        }

        private void Listen()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }

                ThreadPool.QueueUserWorkItem(_ => Serve(context));
            }
        }

        private void Serve(HttpListenerContext context)
        {
            try
            {
                var request = Read(context.Request);
                lock (_requests) _requests.Add(request);
                StubResponse response;
                try
                {
                    bool unavailable;
                    lock (_requests)
                    {
                        unavailable = FailNextRequests > 0 && PassNextRequests == 0;
                        if (unavailable)
                            FailNextRequests--;
                        else if (FailNextRequests > 0)
                            PassNextRequests--;
                    }
                    response = unavailable
                        ? StubResponse.Status(503, new { status = "error", message = "service unavailable" })
                        : _handlers.Select(handler => handler(request)).FirstOrDefault(answer => answer != null)
                               ?? StubResponse.Status(404, new { status = "error", message = $"unknown path {request.Path}" });
                }
                catch (Exception exception)
                {
                    response = StubResponse.Status(500, new { status = "error", message = exception.Message });
                }

                lock (_log)
                {
                    _log.WriteLine($"{request.Method} /{request.Path}{context.Request.Url.Query} {request.Body} -> {response.StatusCode}");
                    _log.Flush();
                }

                var bytes = Encoding.UTF8.GetBytes(response.Json?.ToString(Formatting.None) ?? string.Empty);
                context.Response.StatusCode = response.StatusCode;
                context.Response.ContentType = "application/json; charset=utf-8";
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
            catch (Exception exception)
            {
                lock (_log) _log.WriteLine($"stub error: {exception.Message}");
            }
        }

        private static StubRequest Read(HttpListenerRequest request)
        {
            string body;
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
                body = reader.ReadToEnd();
            var form = request.ContentType != null && request.ContentType.StartsWith("application/x-www-form-urlencoded")
                ? ParseQuery(body)
                : new NameValueCollection();
            return new StubRequest
            {
                Method = request.HttpMethod,
                Path = request.Url.AbsolutePath.Trim('/'),
                Query = ParseQuery(request.Url.Query.TrimStart('?')),
                Form = form,
                Body = body,
                Headers = request.Headers
            };
        }

        private static NameValueCollection ParseQuery(string text)
        {
            var result = new NameValueCollection();
            foreach (var pair in text.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var index = pair.IndexOf('=');
                var name = Uri.UnescapeDataString((index < 0 ? pair : pair.Substring(0, index)).Replace('+', ' '));
                var value = index < 0 ? string.Empty : Uri.UnescapeDataString(pair.Substring(index + 1).Replace('+', ' '));
                result[name] = value;
            }

            return result;
        }

        public void Dispose()
        {
            Bravanex?.Dispose();
            if (_listener.IsListening)
                _listener.Stop();
            _listener.Close();
        }
    }
}
