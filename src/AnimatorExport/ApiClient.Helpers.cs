using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using App.Config;
using ElvoLia;
using ElvoLia.Interactors.Commands;
using ElvoLia.Tickets;
using Localization;
using Newtonsoft.Json;
using TicketProcessing;

namespace AnimatorExport
{
    /// <summary>
    /// The request helpers that the other parts of ApiClient call.
    /// </summary>
    internal partial class ApiClient
    {
        /// <summary>
        /// POSTs a step's body to url: a string body is sent as it is (already JSON), anything else
        /// is serialized. It is the signed POST with the ticket's ID and session ID and the step
        /// label in key as the client version. A long-running request goes through a client with
        /// no timeout.
        /// </summary>
        private static async Task<string> SendPromptAsync(Ticket ticket, string url, string key, object body, bool longRunning,
            CancellationToken cancellationToken)
        {
            var json = body as string ?? JsonConvert.SerializeObject(body, JsonEncryption.GetJsonSettings());
            using var request = CreateSignedPost(url, json, ticket.ID, ticket.SessionID, key);
            using var client = longRunning ? CreateDefaultHttpClient() : null;
            using var response = await (client ?? httpClient).SendAsync(request, cancellationToken);
            return await ReadResponseAsync(response);
        }

        /// <summary>
        /// The signed JSON POST: the API key, the session ID when there is one, the client version,
        /// and the HMAC over json, which goes as the body unchanged (serializing again could change
        /// the text and make the signature wrong).
        /// </summary>
        private static HttpRequestMessage CreateSignedPost(string url, string json, string apiKey, string sessionId, string clientVersion)
        {
            var signature = ComputeHmacSignature(json, TicketProcessing.GlobalState.Text09);
            var request = new HttpRequestMessage
            {
                RequestUri = new Uri(url),
                Method = HttpMethod.Post,
                Content = new StringContent(json, Encoding.UTF8, StringTable.GetString3075()),
            };
            request.Headers.Add(StringTable.GetApiKeyHeaderName(), apiKey);
            if (!string.IsNullOrWhiteSpace(sessionId))
            {
                request.Headers.Add(StringTable.GetSessionHeaderName(), sessionId);
            }
            request.Headers.Add(StringTable.GetClientVersionHeaderName(), clientVersion);
            request.Headers.Add(StringTable.GetSignatureHeaderName(), signature);
            return request;
        }

        /// <summary>
        /// Handles the events of a ticket's pushed-command stream: each event's data is a command
        /// envelope; the command is built by PushedCommandFactory, run against the ticket, and its
        /// result (or, when it could not run, its error) is posted back under the command's index.
        /// A failure is logged and the stream goes on with the next event.
        /// </summary>
        private sealed class FetchContext
        {
            internal TicketProcessData TicketData;

            internal async Task ProcessTicket(ServerEventReader.ServerEvent serverEvent, CancellationToken cancellationToken)
            {
                try
                {
                    var envelope = JsonConvert.DeserializeObject<PushedCommandEnvelope>(serverEvent.GetData());
                    var command = PushedCommandFactory.CreateFromType(envelope.Type, envelope.Payload?.ToString(Formatting.None), envelope.Index);
                    var processed = command is IAsyncResultProvider<object> asyncCommand
                        ? await asyncCommand.ProcessAsync(TicketData)
                        : command.CanProcess(TicketData);
                    var payload = processed ? CreateResultPayload(command.GetResult()) : CreateErrorPayload(command.GetName());
                    await SendGenericRequestAsync(TicketData.Ticket.ID, TicketData.Ticket.SessionID, envelope.Index, payload, cancellationToken);
                }
                catch (Exception exception) when (!(exception is OperationCanceledException))
                {
                    Logger.LogDetail(StringTable.aDj() + exception.Message);
                }
            }
        }

        /// <summary>
        /// The login poll: waits, through the GET that retries while the backend answers 429, for
        /// the API key issued to the login session; the session id goes into the query and the
        /// ticket-id header.
        /// </summary>
        internal static Task<string> QueryAsync(string sessionId)
        {
            if (string.IsNullOrWhiteSpace(baseUrl))
            {
                ResetProcessing();
            }
            return ProcessMessagesAsync(baseUrl + StringTable.LoginSessionQuery() + sessionId, sessionId, null, StringTable.aDI());
        }

        /// <summary>
        /// POSTs a JSON text to url with the query appended, the ticket ID header carrying id.
        /// </summary>
        private static async Task<string> PostAsync(string url, string query, string id, string content,
            CancellationToken cancellationToken = default)
        {
            using var request = new HttpRequestMessage
            {
                RequestUri = new Uri(url + query),
                Method = HttpMethod.Post,
                Content = new StringContent(content ?? string.Empty, Encoding.UTF8, StringTable.GetString3075()),
            };
            if (!string.IsNullOrWhiteSpace(id))
            {
                request.Headers.Add(StringTable.GetApiKeyHeaderName(), id);
            }
            using var response = await httpClient.SendAsync(request, cancellationToken);
            return await ReadResponseAsync(response);
        }

        /// <summary>
        /// The body of a successful response; a failure maps to the typed exceptions as in the
        /// other requests: 403 with the version marker, 403, 400, 402, and any other status.
        /// </summary>
        private static async Task<string> ReadResponseAsync(HttpResponseMessage response)
        {
            var body = await response.Content.ReadAsStringAsync();
            if (response.IsSuccessStatusCode)
            {
                return body;
            }
            var message = string.Format(StringTable.GetHttpErrorFormat(), response.StatusCode, body);
            switch (response.StatusCode)
            {
                case HttpStatusCode.Forbidden when body.Contains(StringTable.GetVersionErrorMarker()):
                    throw new InvalidVersionException(message);
                case HttpStatusCode.Forbidden:
                    throw new InvalidAPIKeyException(message);
                case HttpStatusCode.BadRequest:
                    throw new BadRequestException(message);
                case HttpStatusCode.PaymentRequired:
                    throw new PaymentRequiredException(message);
                default:
                    throw new Exception(message);
            }
        }
    }

    /// <summary>
    /// JSON in and out for the client, with the given settings.
    /// </summary>
    internal static class JsonHandler
    {
        internal static string Serialize(object value, JsonSerializerSettings settings)
        {
            return JsonConvert.SerializeObject(value, settings);
        }

        internal static T Deserialize<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }
    }

    /// <summary>
    /// Builds a URL query string ("?a=1&amp;b=2") from the pairs whose value is not null.
    /// </summary>
    internal static class QueryBuilder
    {
        internal static string Build(Dictionary<string, string> query)
        {
            var pairs = query.Where(pair => pair.Value != null)
                .Select(pair => Uri.EscapeDataString(pair.Key) + "=" + Uri.EscapeDataString(pair.Value));
            return "?" + string.Join("&", pairs);
        }
    }
}
