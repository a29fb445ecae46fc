using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using AnimatorExport;
using ElvoLia.Interactors.Commands;
using ElvoLia.Tickets;
using ElvoLia.WebDataTypes;
using Localization;
using Newtonsoft.Json.Linq;
using TicketProcessing;
using Xunit;

namespace ElvoLia.Tests
{
    /// <summary>
    /// The plug-in's own ApiClient against a loopback server (the client's rules) and against the
    /// backend stand-in. The base URL reaches the client through ELVOLIA_API_URL, a
    /// process-wide setting, hence the shared collection.
    /// </summary>
    [Collection("Unity editor")]
    public class ApiClientTests
    {
        private static Ticket NewTicket()
        {
            return new Ticket("session-1", "prompt", new ObjectContextGroup(), new ObjectContextGroup(), new FileContextGroup(),
                string.Empty, new List<string>(), new ChatHistory(), null);
        }

        [Theory]
        [InlineData(403, false, typeof(InvalidAPIKeyException))]
        [InlineData(403, true, typeof(InvalidVersionException))]
        [InlineData(400, false, typeof(BadRequestException))]
        [InlineData(402, false, typeof(PaymentRequiredException))]
        public async Task PollMapsAFailureStatusToItsExceptionWithoutRetrying(int status, bool versionMarker, Type expected)
        {
            // The poll compares the body with the marker accessor aDa().
            string body = versionMarker ? "refused: " + StringTable.aDa() : "refused";
            using var server = new LoopbackServer((status, body));
            using var url = new BaseUrlScope(server.BaseUrl);
            IProcessingClient client = new ApiClient("api-key", "client-id");

            Exception thrown = await Record.ExceptionAsync(() => client.GetPlanSummary(NewTicket(), "step"));

            // The message comes from the hidden format aDA(), so it is not asserted.
            Assert.IsType(expected, thrown);
            Assert.Single(server.Requests);
        }

        [Fact]
        public async Task PollRetriesAfter429AndSendsTheTicketHeadersWithTheSignatureOfItsEmptyBody()
        {
            using var server = new LoopbackServer((429, ""), (200, "{\"planSummaryResponse\":\"three steps\"}"));
            using var url = new BaseUrlScope(server.BaseUrl);
            IProcessingClient client = new ApiClient("api-key", "client-id");
            Ticket ticket = NewTicket();

            UnifiedPlanSummaryResponsePayload summary = await client.GetPlanSummary(ticket, "step");

            Assert.Equal("three steps", summary.PlanSummaryResponse);
            Assert.Equal(2, server.Requests.Count);
            string signature;
            using (var hmac = new HMACSHA256(Encoding.UTF8.GetBytes(GlobalState.Text09)))
                signature = Convert.ToBase64String(hmac.ComputeHash(Array.Empty<byte>()));
            foreach (var request in server.Requests)
            {
                Assert.Equal("GET", request.Method);
                Assert.Equal("/" + StringTable.GetString3072(), request.Path);
                Assert.Equal("", request.Body);
                Assert.Equal(ticket.ID, request.Headers[StringTable.aDb()]);
                Assert.Equal("session-1", request.Headers[StringTable.aDC()]);
                Assert.Equal("step", request.Headers[StringTable.aDc()]);
                Assert.Equal(signature, request.Headers[StringTable.aDD()]);
                Assert.Equal("api-key", request.Headers[StringTable.aAI()]);
            }
        }

        [Fact]
        public async Task DownloadStepReadsTheStandInsReplyToTheLatestPrompt()
        {
            var backend = new Backend.StandInServer();
            backend.Start(0);
            try
            {
                var prompt = new JObject
                {
                    [StringTable.GetString3070()] = JObject.Parse("{\"audioClips\":{\"clips\":[{\"name\":\"rain\",\"description\":\"soft rain\"}]}}"),
                };
                var body = new JObject { ["inputData"] = new JObject { ["request"] = new JObject { ["userPrompt"] = prompt.ToString() } } };
                using (var http = new HttpClient())
                using (var posted = await http.PostAsync(backend.BaseUrl + "prompt", new StringContent(body.ToString(), Encoding.UTF8, "application/json")))
                    posted.EnsureSuccessStatusCode();
                using var url = new BaseUrlScope(backend.BaseUrl);
                IProcessingClient client = new ApiClient("api-key", "client-id");

                UnifiedDownloadPayload payload = await client.DownloadUnifiedPayload(NewTicket(), "step");

                AudioClipSpec clip = Assert.Single(payload.AudioClips.Clips);
                Assert.Equal("rain", clip.Name);
                Assert.Equal("soft rain", clip.Description);
                Assert.Null(payload.Models);
            }
            finally
            {
                backend.Stop();
            }
        }

        [Fact]
        public async Task SubscriptionRefreshReadsTheStandInsFreeSubscription()
        {
            var backend = new Backend.StandInServer();
            backend.Start(0);
            try
            {
                using var url = new BaseUrlScope(backend.BaseUrl);
                IProcessingClient client = new ApiClient("api-key", "client-id");

                var subscription = await client.GetUserSubscription("ticket-1");

                Assert.Equal(string.Empty, subscription.Subscription);
                Assert.Equal(string.Empty, subscription.Email);
                Assert.Equal(0f, subscription.TokensLeft);
                Assert.Equal(0, subscription.MaxTokens);
                // The renewal date is kept as UTC: the stand-in's next first of the month at midnight UTC.
                DateTime renewal = subscription.TokensResetDate;
                Assert.Equal(DateTimeKind.Utc, renewal.Kind);
                Assert.Equal(1, renewal.Day);
                Assert.Equal(TimeSpan.Zero, renewal.TimeOfDay);
                Assert.True(renewal > DateTime.UtcNow);
            }
            finally
            {
                backend.Stop();
            }
        }

        /// <summary>Points ApiClient at url through ELVOLIA_API_URL; disposing restores the variable and the client's base URL.</summary>
        private sealed class BaseUrlScope : IDisposable
        {
            private const string Name = "ELVOLIA_API_URL";
            private readonly string previous = Environment.GetEnvironmentVariable(Name);

            internal BaseUrlScope(string url)
            {
                Environment.SetEnvironmentVariable(Name, url);
                ApiClient.ResetProcessing();
            }

            public void Dispose()
            {
                Environment.SetEnvironmentVariable(Name, previous);
                ApiClient.ResetProcessing();
            }
        }

        /// <summary>An HTTP server on 127.0.0.1 that answers with the given replies in turn (the last repeats) and records each request.</summary>
        private sealed class LoopbackServer : IDisposable
        {
            internal sealed record Received(string Method, string Path, NameValueCollection Headers, string Body);

            private readonly HttpListener listener = new HttpListener();
            private readonly Queue<(int Status, string Body)> replies;
            private readonly List<Received> requests = new List<Received>();

            internal string BaseUrl { get; }

            internal List<Received> Requests
            {
                get { lock (requests) return new List<Received>(requests); }
            }

            internal LoopbackServer(params (int Status, string Body)[] replies)
            {
                this.replies = new Queue<(int, string)>(replies);
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                int port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
                BaseUrl = "http://127.0.0.1:" + port + "/";
                listener.Prefixes.Add(BaseUrl);
                listener.Start();
                _ = Task.Run(Serve);
            }

            private async Task Serve()
            {
                while (true)
                {
                    HttpListenerContext context;
                    try
                    {
                        context = await listener.GetContextAsync();
                    }
                    catch (Exception)
                    {
                        return;
                    }
                    string body;
                    using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
                        body = await reader.ReadToEndAsync();
                    (int Status, string Body) reply;
                    lock (requests)
                    {
                        requests.Add(new Received(context.Request.HttpMethod, context.Request.Url.AbsolutePath, context.Request.Headers, body));
                        reply = replies.Count > 1 ? replies.Dequeue() : replies.Peek();
                    }
                    byte[] bytes = Encoding.UTF8.GetBytes(reply.Body);
                    context.Response.StatusCode = reply.Status;
                    context.Response.ContentLength64 = bytes.Length;
                    await context.Response.OutputStream.WriteAsync(bytes, 0, bytes.Length);
                    context.Response.Close();
                }
            }

            public void Dispose()
            {
                listener.Close();
            }
        }
    }
}
