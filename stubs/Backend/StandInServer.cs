// A plain stand-in for the plug-in's backend service. The real service plans with a language
// model and is not rebuilt; this small HTTP server on 127.0.0.1 only lets the plug-in's code run.
// It answers every request from the latest user prompt it received:
// - a POST whose JSON body holds inputData.request.userPrompt makes that prompt the latest;
// - where the latest prompt is a JSON object with a member named like the request path (the whole
//   path without the leading slash, or its last segment, e.g. "S3069"), that member is the reply
//   (a string member as it is, an object or array as JSON);
// - otherwise a POST gets {"result": "<a text quoting the prompt>"} and a GET gets {};
// - a DELETE (the subscription refresh) always gets an unpaid, free subscription with no tokens,
//   unless a test in the same process sets SubscriptionReply;
// - a request with a GUID in its URL (the login poll for a login session id) gets
//   {"APIKey": "<key>"}, a fresh random key per session id and the same key again for that id;
// - a GET asking for text/event-stream, or whose prompt member is an array of
//   {"event":..., "data":...} objects, is the pushed-command stream: those events are sent as
//   server-sent events and the stream stays open until the client closes it or StreamHold passes.
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Backend
{
    public class StandInServer
    {
        private readonly ConcurrentDictionary<string, string> _apiKeys = new ConcurrentDictionary<string, string>();
        private readonly object _gate = new object();
        private string _latestPrompt = string.Empty;
        private HttpListener _listener;
        private CancellationTokenSource _stop;
        private Task _loop;

        public int Port { get; private set; }

        public string BaseUrl => "http://127.0.0.1:" + Port + "/";

        /// <summary>Where each request is logged (method, path, what answered it); null logs nothing.</summary>
        public TextWriter Log { get; set; }

        /// <summary>How long the event stream stays open after its events when the client does not close it.</summary>
        private static readonly TimeSpan StreamHold = TimeSpan.FromSeconds(3);

        /// <summary>For a test's own use only: the subscription reply to a DELETE; null is the free one.</summary>
        public JObject SubscriptionReply { get; set; }

        /// <summary>Serves on http://127.0.0.1:port/; port 0 takes a free port (see Port).</summary>
        public void Start(int port)
        {
            if (_listener != null)
                throw new InvalidOperationException("already started");
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            Port = port;
            _listener = new HttpListener();
            _listener.Prefixes.Add(BaseUrl);
            _listener.Start();
            _stop = new CancellationTokenSource();
            _loop = Task.Run(AcceptLoop);
        }

        public void Stop()
        {
            if (_listener == null)
                return;
            _stop.Cancel();
            try { _listener.Stop(); _listener.Close(); } catch (ObjectDisposedException) { }
            try { _loop.Wait(TimeSpan.FromSeconds(5)); } catch (AggregateException) { }
            _listener = null;
        }

        private async Task AcceptLoop()
        {
            while (!_stop.IsCancellationRequested)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync();
                }
                catch (Exception) when (_stop.IsCancellationRequested)
                {
                    return;
                }
                catch (HttpListenerException)
                {
                    continue;
                }
                _ = Task.Run(() => Serve(context));
            }
        }

        private async Task Serve(HttpListenerContext context)
        {
            var request = context.Request;
            var response = context.Response;
            try
            {
                string body;
                using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
                    body = await reader.ReadToEndAsync();

                string prompt;
                lock (_gate)
                {
                    if (request.HttpMethod == "POST" && TryReadPrompt(body, out string posted))
                        _latestPrompt = posted;
                    prompt = _latestPrompt;
                }

                string path = Uri.UnescapeDataString(request.Url.AbsolutePath).TrimStart('/');
                string lastSegment = path.Substring(path.LastIndexOf('/') + 1);
                string sessionId;

                if (request.HttpMethod == "DELETE")
                {
                    Reply(response, "subscription", path, (SubscriptionReply ?? FreeSubscription()).ToString(Formatting.None));
                }
                else if ((sessionId = FindGuid(request.Url)) != null)
                {
                    string key = _apiKeys.GetOrAdd(sessionId, _ => NewApiKey());
                    Reply(response, "login poll", path, new JObject { ["APIKey"] = key }.ToString(Formatting.None));
                }
                else
                {
                    JToken member = FindMember(prompt, path, lastSegment);
                    bool asksForStream = (request.AcceptTypes ?? new string[0]).Any(a => a.Contains("text/event-stream"));
                    if (request.HttpMethod == "GET" && (asksForStream || IsEventList(member)))
                        await Stream(response, path, IsEventList(member) ? (JArray)member : new JArray());
                    else if (member != null)
                        Reply(response, "prompt member", path, member.Type == JTokenType.String ? (string)member : member.ToString(Formatting.None));
                    else if (request.HttpMethod == "POST")
                        Reply(response, "result", path, new JObject { ["result"] = "Backend stand-in reply to the prompt: " + prompt }.ToString(Formatting.None));
                    else
                        Reply(response, "empty", path, "{}");
                }
            }
            catch (Exception e) when (e is HttpListenerException || e is IOException || e is ObjectDisposedException)
            {
                // The client went away; nothing more to send.
            }
            catch (Exception e)
            {
                Log?.WriteLine("error on /" + request.Url.AbsolutePath.TrimStart('/') + ": " + e.Message);
            }
            finally
            {
                try { response.Close(); } catch (Exception) { }
            }
        }

        private void Reply(HttpListenerResponse response, string rule, string path, string text)
        {
            Log?.WriteLine(rule + ": /" + path);
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            response.StatusCode = 200;
            response.ContentType = "application/json; charset=utf-8";
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
        }

        /// <summary>Sends the events, then holds the stream with comment lines until the client closes it or StreamHold passes.</summary>
        private async Task Stream(HttpListenerResponse response, string path, JArray events)
        {
            Log?.WriteLine("event stream (" + events.Count + " events): /" + path);
            response.StatusCode = 200;
            response.ContentType = "text/event-stream";
            response.Headers["Cache-Control"] = "no-cache";
            response.SendChunked = true;
            var output = response.OutputStream;
            var text = new StringBuilder();
            foreach (JObject item in events)
            {
                if (item["event"] != null)
                    text.Append("event: ").Append((string)item["event"]).Append('\n');
                if (item["id"] != null)
                    text.Append("id: ").Append((string)item["id"]).Append('\n');
                JToken data = item["data"] ?? JValue.CreateString(string.Empty);
                string dataText = data.Type == JTokenType.String ? (string)data : data.ToString(Formatting.None);
                foreach (string line in dataText.Split('\n'))
                    text.Append("data: ").Append(line).Append('\n');
                text.Append('\n');
            }
            if (text.Length > 0)
                await Write(output, text.ToString());

            var until = DateTime.UtcNow + StreamHold;
            while (DateTime.UtcNow < until && !_stop.IsCancellationRequested)
            {
                await Task.Delay(200);
                // A comment line, which readers skip; writing it fails once the client has closed.
                await Write(output, ":\n");
            }
        }

        private static async Task Write(Stream output, string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            await output.WriteAsync(bytes, 0, bytes.Length);
            await output.FlushAsync();
        }

        private static bool TryReadPrompt(string body, out string prompt)
        {
            prompt = null;
            try
            {
                var token = Parse(body).SelectToken("inputData.request.userPrompt");
                if (token == null || token.Type == JTokenType.Null)
                    return false;
                prompt = token.Type == JTokenType.String ? (string)token : token.ToString(Formatting.None);
                return true;
            }
            catch (JsonException)
            {
                return false;
            }
        }

        private static JToken FindMember(string prompt, string path, string lastSegment)
        {
            if (path.Length == 0)
                return null;
            JObject members;
            try
            {
                members = Parse(prompt) as JObject;
            }
            catch (JsonException)
            {
                return null;
            }
            if (members == null)
                return null;
            return members.Property(path, StringComparison.Ordinal)?.Value
                ?? members.Property(lastSegment, StringComparison.Ordinal)?.Value;
        }

        /// <summary>Parses JSON keeping strings as they are (no date conversion).</summary>
        private static JToken Parse(string json)
        {
            using var reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None, FloatParseHandling = FloatParseHandling.Decimal };
            return JToken.ReadFrom(reader);
        }

        private static bool IsEventList(JToken member) =>
            member is JArray list && list.Count > 0
            && list.All(e => e is JObject o && (o["event"] != null || o["data"] != null));

        /// <summary>A login session id is a GUID; the poll carries it in its path or query.</summary>
        private static string FindGuid(Uri url)
        {
            var parts = Uri.UnescapeDataString(url.AbsolutePath).Split('/')
                .Concat(url.Query.TrimStart('?').Split('&').Select(p => Uri.UnescapeDataString(p.Substring(p.IndexOf('=') + 1))));
            return parts.FirstOrDefault(p => Guid.TryParse(p, out _));
        }

        private static string NewApiKey() => Convert.ToHexString(RandomNumberGenerator.GetBytes(24)).ToLowerInvariant();

        /// <summary>The reply fields are those ApiClient reads into UserSubscriptionData; an empty plan is the plug-in's free plan.</summary>
        private static JObject FreeSubscription()
        {
            var now = DateTime.UtcNow;
            var renewal = new DateTime(now.Year, now.Month, 1, 0, 0, 0, DateTimeKind.Utc).AddMonths(1);
            return new JObject
            {
                ["email"] = string.Empty,
                ["plan"] = string.Empty,
                ["max_tokens"] = 0,
                ["token_amount"] = 0f,
                ["tokens_renewal_date"] = renewal.ToString("yyyy-MM-dd'T'HH:mm:ss'Z'", CultureInfo.InvariantCulture),
            };
        }
    }
}
