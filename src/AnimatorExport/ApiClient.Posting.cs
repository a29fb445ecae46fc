/*
 * Sends JSON and multipart POST requests and turns the responses into text or typed results.
 * GetPlanSummary passes the ticket's ID and session ID to ProcessMessagesAsync and parses the JSON
 * it returns. The two compose methods serialize an object and post it. Without a positive timeout
 * they use the shared httpClient; otherwise they use a per-call client. SendGenericRequestAsync
 * checks its arguments, makes sure baseUrl is set, signs the request and maps some HTTP failures
 * to typed exceptions.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using ElvoLia;
using ElvoLia.Tickets;
using ElvoLia.WebDataTypes;

namespace AnimatorExport {
    internal partial class ApiClient : TicketProcessing.IProcessingClient {
        /// <summary>
        /// The ticket ID and session ID are sent through ProcessMessagesAsync, and the raw JSON is parsed
        /// into the summary.
        /// </summary>
        public async Task<UnifiedPlanSummaryResponsePayload> GetPlanSummary(Ticket ticket, string key) {
            // baseUrl is used as it stands here and is not refreshed when blank, unlike in
            // SendGenericRequestAsync.
            var endpoint = ApiClient.baseUrl + Localization.StringTable.GetString3072();
            var json = await ProcessMessagesAsync(endpoint, ticket.ID, ticket.SessionID, key);
            // A JSON body of the literal null deserializes to null, so the fallback hands the
            // caller an empty payload instead of null.
            var resultObj = JsonConvert.DeserializeObject<UnifiedPlanSummaryResponsePayload>(json) ?? new UnifiedPlanSummaryResponsePayload();
            // The parsed object is logged after being serialized again with indentation, so the
            // log shows what was understood rather than the raw text.
            TicketProcessing.Logger.LogHighlight(TicketProcessing.Logger.MergeText, JsonConvert.SerializeObject(resultObj, Formatting.Indented));
            return resultObj;
        }

        public static async Task<string> RequestAsync() {
            // The unwrapped text is logged at level 1 and returned unchanged.
            var json = await ApiClient.UnwrapTextAsync(Localization.StringTable.GetString3073());
            TicketProcessing.Logger.LogStatus(Localization.StringTable.GetString3074() + json, 1);
            return json;
        }

        /// <summary>
        /// POST method
        /// </summary>
        private static async Task<string> ComposeMessageAsync(string url, object data) {
            var json = JsonConvert.SerializeObject(data);
            var content = new StringContent(json, Encoding.UTF8, Localization.StringTable.GetString3075());
            var response = await ApiClient.httpClient.PostAsync(url, content);
            // On a non-success status the response body is read and put into the message with the
            // status code, so the server's own error text reaches the caller.
            if (!response.IsSuccessStatusCode) {
                var statusCode = response.StatusCode;
                var error = await response.Content.ReadAsStringAsync();
                throw new Exception(string.Format(Localization.StringTable.GetHttpErrorFormat(), statusCode, error));
            }
            return await response.Content.ReadAsStringAsync();
        }

        /// <summary>
        /// POST method
        /// </summary>
        /// <exception cref="TimeoutException"></exception>
        /// <exception cref="Exception"></exception>
        private static async Task<string> ComposeMessageWithRetryAsync(string url, object data, int timeout) {
            // A timeout of zero or less falls back to the shared client, which applies no per-call
            // timeout here.
            if (timeout <= 0) {
                return await ApiClient.ComposeMessageAsync(url, data);
            }
            var json = JsonConvert.SerializeObject(data);
            using var content = new StringContent(json, Encoding.UTF8, Localization.StringTable.GetString3075());
            // The dedicated client is disposed when the method ends and does not touch the shared
            // httpClient.
            using var client = ApiClient.CreateHttpClient(timeout);
            try {
                using var response = await client.PostAsync(url, content);
                if (!response.IsSuccessStatusCode) {
                    var statusCode = response.StatusCode;
                    var error = await response.Content.ReadAsStringAsync();
                    throw new Exception(string.Format(Localization.StringTable.GetHttpErrorFormat(), statusCode, error));
                }
                return await response.Content.ReadAsStringAsync();
            } catch (TaskCanceledException e) {
                throw new TimeoutException(string.Format(Localization.StringTable.GetString3076(), timeout, url), e);
            }
        }

        private static async Task<string> PostMultipartAsync(string url, MultipartFormDataContent form, CancellationToken cancellationToken) {
            // Disposing the request also disposes its Content, so the caller's form cannot be sent
            // again after this call.
            using var request = new HttpRequestMessage {
                RequestUri = new Uri(url),
                Method = HttpMethod.Post,
                Content = form,
            };
            using var response = await ApiClient.httpClient.SendAsync(request, cancellationToken);
            return await ApiClient.ReadResponseAsync(response);
        }

        /// <summary>
        /// POST method
        /// </summary>
        /// <exception cref="Exception"></exception>
        public static async Task<string> SendGenericRequestAsync<A>(string apiKey, string sessionId, long sequence, A data, CancellationToken cancellationToken) {
            if (string.IsNullOrWhiteSpace(apiKey)) {
                throw new ArgumentException(Localization.StringTable.GetString3077(), Localization.StringTable.GetString3078());
            }
            // A sequence of zero is accepted. Both checks run before any network work.
            if (sequence < 0) {
                throw new ArgumentOutOfRangeException(Localization.StringTable.GetString3079(), Localization.StringTable.GetString3080());
            }
            // Fetch url endpoint if its not set yet
            if (string.IsNullOrWhiteSpace(ApiClient.baseUrl)) {
                ApiClient.ResetProcessing();
            }

            var url = string.Format(Localization.StringTable.GetString3081(), ApiClient.baseUrl, sequence);

            // Unlike the other posting methods, this one serializes with the settings from
            // JsonEncryption.
            var json = JsonConvert.SerializeObject(data, JsonEncryption.GetJsonSettings());
            using var request = ApiClient.CreateSignedPost(url, json, apiKey, sessionId, Localization.StringTable.GetString3082());
            using var response = await ApiClient.httpClient.SendAsync(request, cancellationToken);
            if (!response.IsSuccessStatusCode) {
                var error = await response.Content.ReadAsStringAsync();
                var message = string.Format(Localization.StringTable.GetHttpErrorFormat(), response.StatusCode, error);
                // All typed exceptions carry the same message. For example, a 402 response with a
                // body becomes a PaymentRequiredException with that body text. Statuses other than
                // 403, 400 and 402 fall through to a plain Exception.
                if (response.StatusCode == HttpStatusCode.Forbidden) {
                    throw new InvalidAPIKeyException(message);
                }

                if (response.StatusCode == HttpStatusCode.BadRequest) {
                    throw new BadRequestException(message);
                }

                if (response.StatusCode == HttpStatusCode.PaymentRequired) {
                    throw new PaymentRequiredException(message);
                }

                throw new Exception(message);
            }
            return await response.Content.ReadAsStringAsync();
        }
    }
}
