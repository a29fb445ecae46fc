/*
 * Wraps calls to a remote HTTP service behind a set of exception types. All requests go through
 * one static HttpClient. Failures are turned into typed exceptions, with 403 split into version
 * and key errors by a marker in the body. The file reads the user's subscription and the service
 * version, generates a mesh by sending a labelled request and taking the first asset found,
 * downloads that asset's bytes with a normalized file extension, polls an endpoint through rate
 * limiting, and posts a session close.
 */
using ElvoLia;
using ElvoLia.Assets;
using ElvoLia.Database.Data;
using ElvoLia.Tickets;
using ElvoLia.WebDataTypes;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Common;
using TicketProcessing;
using App.AssetPaths;
using App.Factories;
using Localization;

namespace AnimatorExport
{
    internal partial class ApiClient : IProcessingClient
    {
        /// <summary>
        /// Null or empty JSON yields an empty string instead of a deserialization error. Otherwise
        /// the result field of the QueryResult is passed through the keyword-stripping helper.
        /// </summary>
        private static string ParseQueryResult(string json)
        {
            if (string.IsNullOrEmpty(json))
                return string.Empty;

            return TicketTextHelpers.RemoveStructuralKeywords(JsonConvert.DeserializeObject<QueryResult>(json).result);
        }
        private static readonly object syncLock = new();
        private static readonly HashSet<string> pendingKeys = new();
        private static readonly Queue<string> pendingQueue = new();
        /// <summary>
        /// Every method in this file reuses this one client, so its eight-minute timeout covers
        /// each single request: plain GETs, asset downloads and each polling attempt.
        /// </summary>
        private static readonly HttpClient httpClient = new() { Timeout = TimeSpan.FromMinutes(8) };
        /// <summary>
        /// Returns the body of a successful GET as text. Any non-success status throws, with the
        /// status code and body formatted into the message.
        /// </summary>
        internal static async Task<string> UnwrapTextAsync(string url)
        {
            var response = await httpClient.GetAsync(url);

            if (!response.IsSuccessStatusCode)
            {
                string body = await response.Content.ReadAsStringAsync();
                string message = string.Format(StringTable.aDA(), response.StatusCode, body);
                // A 403 is split in two. It is a version error when the body contains the marker
                // string, and otherwise it is treated as an invalid API key.
                if (response.StatusCode == System.Net.HttpStatusCode.Forbidden)
                {
                    if (body.Contains(StringTable.aDa()))
                        throw new InvalidVersionException(message);

                    throw new InvalidAPIKeyException(message);
                }
                else if (response.StatusCode == System.Net.HttpStatusCode.BadRequest)
                {
                    throw new BadRequestException(message);
                }
                else if (response.StatusCode == System.Net.HttpStatusCode.PaymentRequired)
                {
                    throw new PaymentRequiredException(message);
                }
                else
                {
                    throw new Exception(message);
                }
            }

            return await response.Content.ReadAsStringAsync();
        }

        /// <summary>
        /// Deserializes the subscription payload and copies its fields into UserSubscriptionData.
        /// The renewal date is the only field that gets converted.
        /// </summary>
        internal static async Task<UserSubscriptionData> GetUserSubscriptionAsync()
        {
            var response = JsonConvert.DeserializeObject<SubscriptionResponse>(await UnwrapTextAsync(
                    baseUrl + StringTable.aDB()));

            string email = response.email;
            string plan = response.plan;
            float token_amount = response.token_amount;
            int max_tokens = response.max_tokens;
            // DateTime.Parse follows the current culture. When the text carries no offset,
            // ToUniversalTime treats it as local time before converting it.
            DateTime renewal = DateTime.Parse(response.tokens_renewal_date);
            renewal = renewal.ToUniversalTime();

            // Stored as UTC ticks (100-nanosecond units since year 1), so callers get a plain long
            // instead of a DateTime.
            long tokens_renewal_date = renewal.Ticks;

            return new(email, plan, token_amount, max_tokens, tokens_renewal_date);
        }

        internal static async Task<VersionResponse> GetVersionAsync() =>
            JsonConvert.DeserializeObject<VersionResponse>(await UnwrapTextAsync(
                    baseUrl + StringTable.aDF()));

        public async Task<GeneratedMeshResponse> GenerateMesh(Ticket ticket, MeshRequest request, string queryId)
        {
            // The final argument 1 and the StringTable value are passed as-is into the label,
            // together with the prompt and the character flag from the request.
            var label = new LabelInfo(request.prompt, StringTable.ca(), request.is_character, 1);
            string result = await ((IProcessingClient)this).SendRequest(ticket, label, StringTable.aDf() + queryId);
            IEnumerable<NimbleAsset> assets = AssetSearchParser.ParseAssetSearch(result);
            // Only the first parsed asset is used, and any others are ignored.
            var asset = assets.FirstOrDefault();

            if (asset is null)
            {
                Logger.LogDetail(StringTable.aDG());
                // With no asset, the caller gets a response with empty asset and thumbnail URLs,
                // not null and not an exception.
                return CreateMeshResponse(string.Empty, string.Empty);
            }

            GeneratedMeshResponse meshResponse = CreateMeshResponse(asset.SignedAssetUrl, asset.SignedThumbnailUrl);

            try
            {
                // The response is serialized and deserialized once only to produce indented JSON
                // for the log. The empty catch means a logging failure never stops the response
                // from being returned.
                var deserialized = JsonConvert.DeserializeObject<object>(JsonConvert.SerializeObject(meshResponse));
                string formatted = JsonConvert.SerializeObject(deserialized, Formatting.Indented);
                Logger.LogHighlight(StringTable.aDg() + queryId, formatted);
            }
            catch { }
            return meshResponse;
        }

        public async Task<AssetRawData> FetchAssetData(Ticket ticket, NimbleAsset asset, string queryId)
        {
            // A missing signed URL returns the default value without making any request.
            if (string.IsNullOrWhiteSpace(asset.SignedAssetUrl))
                return default;

            byte[] data = await httpClient.GetByteArrayAsync(asset.SignedAssetUrl);

            // The declared type is normalized first. For example, " .GLB " is trimmed to ".GLB",
            // its leading dots are removed to give "GLB", and it is lowercased to "glb".
            var extension = (asset.FileType ?? string.Empty).Trim().TrimStart('.').ToLowerInvariant();

            if (string.IsNullOrWhiteSpace(extension))
            {
                extension = GetFileExtensionFromUrl(asset.SignedAssetUrl);
                if (string.IsNullOrWhiteSpace(extension))
                    extension = GetFileExtensionFromUrl(asset.SignedAssetUrl);
            }

            // This runs on every path, so an extension taken from the URL is normalized the same
            // way as a declared one.
            extension = NormalizeExtension(extension);

            var assetQueryId = asset.QueryID;

            return new AssetRawData(
                data,
                assetQueryId,
                asset.AssetType,
                extension,
                null);
        }

        /// <summary>
        /// Polls a GET endpoint with auth headers until it gets a non-429 answer. The session
        /// header is computed once and reused on every attempt.
        /// </summary>
        private static async Task<string> ProcessMessagesAsync(string url, string apiKey, string optionalHeader, string clientHeader)
        {
            string sessionHeader = ComputeHmacSignature(string.Empty, GlobalState.Text09);

            // There are at most 400 attempts. If every one returns 429, the 3-second waits alone
            // add up to 400 × 3 = 1200 seconds before the final exception.
            for (int attempt = 0; attempt < 400; attempt++)
            {
                // A new request message is built on each pass because HttpClient does not allow
                // the same HttpRequestMessage to be sent twice.
                HttpRequestMessage request = new()
                {
                    RequestUri = new Uri(url),
                    Method = HttpMethod.Get,
                };

                try
                {
                    request.Headers.Add(StringTable.aDb(), apiKey);

                    // The optional header is added only when it has content, so blank values are
                    // left off the request entirely.
                    if (!string.IsNullOrWhiteSpace(optionalHeader))
                        request.Headers.Add(StringTable.aDC(), optionalHeader);

                    request.Headers.Add(StringTable.aDc(), clientHeader);
                    request.Headers.Add(StringTable.aDD(), sessionHeader);

                    using (var response = await httpClient.SendAsync(request))
                    {

                        // 429 is the only status that is retried. Every other failure throws at
                        // once, with the same mapping as UnwrapTextAsync.
                        if (response.StatusCode == System.Net.HttpStatusCode.TooManyRequests)
                        {
                            await Task.Delay(3000);
                            continue;
                        }

                        if (!response.IsSuccessStatusCode)
                        {
                            string body = await response.Content.ReadAsStringAsync();
                            string message = string.Format(StringTable.aDA(), response.StatusCode, body);
                            if (response.StatusCode == System.Net.HttpStatusCode.Forbidden)
                            {
                                if (body.Contains(StringTable.aDa()))
                                    throw new InvalidVersionException(message);

                                throw new InvalidAPIKeyException(message);
                            }
                            else if (response.StatusCode == System.Net.HttpStatusCode.BadRequest)
                            {
                                throw new BadRequestException(message);
                            }
                            else if (response.StatusCode == System.Net.HttpStatusCode.PaymentRequired)
                            {
                                throw new PaymentRequiredException(message);
                            }
                            else
                            {
                                throw new Exception(message);
                            }
                        }

                        var content = await response.Content.ReadAsStringAsync();
                        return content;
                    }
                }
                finally
                {
                    // The request is disposed in finally, so this runs on the retry path, the
                    // return path and the throw path alike.
                    request.Dispose();
                }
            }

            // Reached only after all 400 attempts came back 429.
            throw new Exception(StringTable.aDd() + clientHeader + StringTable.aDE() + apiKey + StringTable.aDe());
        }

        /// <summary>
        /// Posts to the close endpoint with only the API key header. It returns nothing on success
        /// and throws on any non-success status.
        /// </summary>
        public async Task CloseSession(string apiKey)
        {
            HttpRequestMessage request = new()
            {
                RequestUri = new Uri(baseUrl + StringTable.aDH()),
                Method = HttpMethod.Post
            };

            try
            {
                request.Headers.Add(StringTable.aDb(), apiKey);

                using (HttpResponseMessage response = await httpClient.SendAsync(request))
                {
                    if (!response.IsSuccessStatusCode)
                    {
                        var statusCode = response.StatusCode;
                        string body = await response.Content.ReadAsStringAsync();
                        string message = string.Format(StringTable.aDA(), statusCode, body);

                        // Unlike the other calls, a 403 here always maps to InvalidAPIKeyException
                        // without checking the body for the version marker. A 402 falls through to
                        // the generic exception.
                        if (response.StatusCode == System.Net.HttpStatusCode.Forbidden)
                            throw new InvalidAPIKeyException(message);

                        else if (response.StatusCode == System.Net.HttpStatusCode.BadRequest)
                            throw new BadRequestException(message);

                        else
                            throw new Exception(message);
                    }
                }
            }
            finally
            {
                request.Dispose();
            }
        }
    }
}
