/*
 * Sends ticket, subscription, asset-analysis and prompt requests to a server whose URLs are built
 * from baseUrl plus StringTable path segments, and turns the replies into strings or DTOs. Most
 * endpoints first call ResetProcessing when baseUrl is blank, then go on to build the URL from
 * baseUrl. The chat-style methods hand off to ProcessChatWithTicketDataAsync or SendPromptAsync,
 * run the reply through ParseQueryResult and log the text through Logger. StopTicketProcessing
 * streams the response body into ServerEventReader with a FetchContext callback.
 * GetUserSubscription turns error status codes into typed exceptions.
 */
using Newtonsoft.Json;
using ElvoLia;
using ElvoLia.Database.Data;
using ElvoLia.Tickets;
using ElvoLia.WebDataTypes;
using App.AssetPaths;
using Localization;
using TicketProcessing;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;

namespace AnimatorExport
{
    /// <summary>
    /// API客户端，封装所有与服务端API的网络交互，负责请求构建、发送和结果处理
    /// </summary>
    internal partial class ApiClient : IProcessingClient
    {

        /// <summary>
        /// Opens a GET request that carries the ticket's headers and an HMAC signature. On success
        /// it streams the body into ServerEventReader. HTTP failures and exceptions are logged
        /// rather than thrown, so the caller gets no error signal from the returned task.
        /// </summary>
        public async Task StopTicketProcessing(TicketProcessData ticketData, CancellationToken cancellationToken)
        {
            // The context holds the ticket data so that its ProcessTicket callback can reach it
            // while the event stream is read.
            var context = new FetchContext();
            context.TicketData = ticketData;

            if (string.IsNullOrWhiteSpace(baseUrl))
            {
                ResetProcessing();
            }

            string url = baseUrl + StringTable.aDh();

            // The signature is computed over an empty payload, which matches a request that has no
            // body. It is keyed with GlobalState.Text09.
            string signature = ComputeHmacSignature(string.Empty, GlobalState.Text09);

            try
            {
                // Create HttpClient per request
                using var client = CreateDefaultHttpClient();
                using var httpRequest = new HttpRequestMessage
                {
                    RequestUri = new Uri(url),
                    Method = HttpMethod.Get
                };

                httpRequest.Headers.Add(StringTable.aDb(), context.TicketData.Ticket.ID);
                // The session header is added only when the SessionID is non-blank, so a missing
                // session sends no header instead of an empty one.
                if (!string.IsNullOrWhiteSpace(context.TicketData.Ticket.SessionID))
                {
                    httpRequest.Headers.Add(StringTable.aDC(), context.TicketData.Ticket.SessionID);
                }
                httpRequest.Headers.Add(StringTable.aDc(), StringTable.aDI());
                httpRequest.Headers.Add(StringTable.aDD(), signature);
                httpRequest.Headers.Accept.ParseAdd(StringTable.aDi());

                // Use ResponseHeadersRead to avoid buffering large responses
                using var httpResponse = await client.SendAsync(httpRequest, HttpCompletionOption.ResponseHeadersRead, cancellationToken);
                // On a non-success status the whole error body is read as a string and logged with
                // the status code, and the method then returns normally.
                if (!httpResponse.IsSuccessStatusCode)
                {
                    var errorContent = await httpResponse.Content.ReadAsStringAsync();
                    Logger.LogDetail(string.Format(StringTable.aDJ(), httpResponse.StatusCode, errorContent));
                }
                else
                {
                    using var contentStream = await httpResponse.Content.ReadAsStreamAsync();
                    // The open stream and context.ProcessTicket are handed to the reader, which
                    // uses the same cancellation token as the send.
                    await ServerEventReader.ReadEventsAsync(contentStream, context.ProcessTicket, cancellationToken);
                }
            }
            catch (OperationCanceledException)
            {
                // download cancelled; no detailed logging needed.
            }
            catch (Exception ex2)
            {
                // Only the exception message is logged. Cancellation is caught separately above
                // and produces no log.
                Logger.LogDetail(StringTable.aDj() + ex2.Message);
            }
        }

        /// <summary>
        /// 获取用户当前订阅状态及剩余代币信息
        /// </summary>
        /// <param name="apiKey">用户API密钥</param>
        /// <returns>包含订阅详情的用户订阅数据对象</returns>
        public async Task<UserSubscriptionData> GetUserSubscription(string apiKey)
        {
            using var subscriptionRequest = new HttpRequestMessage();
            subscriptionRequest.RequestUri = new Uri(baseUrl + StringTable.aDK());
            subscriptionRequest.Method = HttpMethod.Delete;

            subscriptionRequest.Headers.Add(StringTable.aDb(), apiKey);

            // This uses the shared httpClient field, not a per-request client, and it passes no
            // cancellation token.
            using var httpResponse = await httpClient.SendAsync(subscriptionRequest);
            if (!httpResponse.IsSuccessStatusCode)
            {
                var statusCode = httpResponse.StatusCode;
                var errorContent = await httpResponse.Content.ReadAsStringAsync();

                // Every error message includes the status code and the response body. A 403
                // becomes InvalidAPIKeyException, a 400 becomes BadRequestException, and any other
                // failure becomes a plain Exception.
                var message = string.Format(StringTable.aDA(), statusCode, errorContent);

                // 基础设施层抛出具体的异常类型
                if (httpResponse.StatusCode == HttpStatusCode.Forbidden)
                {
                    throw new InvalidAPIKeyException(message);
                }
                else if (httpResponse.StatusCode == HttpStatusCode.BadRequest)
                {
                    throw new BadRequestException(message);
                }
                else
                {
                    throw new Exception(message);
                }
            }

            var jsonString = await httpResponse.Content.ReadAsStringAsync();
            var subscriptionResponse = JsonConvert.DeserializeObject<SubscriptionResponse>(jsonString);

            var email = subscriptionResponse.email;
            var plan = subscriptionResponse.plan;
            var tokenAmount = subscriptionResponse.token_amount;
            var maxTokens = subscriptionResponse.max_tokens;
            var dateString = subscriptionResponse.tokens_renewal_date;

            // DateTime.Parse uses the current culture. ToUniversalTime converts a value parsed
            // with an offset or as local time to UTC, so the Ticks below count 100-nanosecond
            // intervals from the start of DateTime's range in UTC.
            var data = DateTime.Parse(dateString);
            data = data.ToUniversalTime();

            var tokenRenewalData = data.Ticks;

            var tempData = new UserSubscriptionData
                (
                    email: email,
                    subscription: plan,
                    tokensLeft: tokenAmount,
                    maxTokens: maxTokens,
                    tokensResetDateTicks: tokenRenewalData
                );

            return tempData;
        }

        /// <summary>
        /// Builds multipart content from the assets and posts it. When BuildUploadContent returns
        /// null, an empty DTO comes back and no request is sent.
        /// </summary>
        public async Task<AssetAnalysisBatchResponseDto> AnalyzeAssetBatch(Ticket ticket, IReadOnlyList<AssetRawData> assets, string guid, CancellationToken cancellationToken = default(CancellationToken))
        {
            if (string.IsNullOrWhiteSpace(baseUrl))
            {
                ResetProcessing();
            }

            using var multipartFormDataContent = AssetAnalysisUpload.BuildUploadContent(assets);

            if (multipartFormDataContent == null)
            {
                return new AssetAnalysisBatchResponseDto();
            }

            var jsonString = await PostMultipartAsync(baseUrl + StringTable.aDk(), multipartFormDataContent, cancellationToken);

            try
            {
                // The reply is round-tripped through object only to pretty-print it for the log.
                // If it is not valid JSON, the catch logs the raw text instead.
                Logger.LogHighlight(Logger.CompressText, JsonConvert.SerializeObject(JsonConvert.DeserializeObject<object>(jsonString), Formatting.Indented));
            }
            catch
            {
                Logger.LogHighlight(Logger.CompressText, jsonString);
            }

            // When deserialization yields null, for example from a literal null body, the caller
            // receives an empty DTO instead of null.
            var result = JsonConvert.DeserializeObject<AssetAnalysisBatchResponseDto>(jsonString) ?? new AssetAnalysisBatchResponseDto();
            return result;
        }

        public async Task<AssetAnalysisCheckResponseDto> CheckAssetAnalysis(AssetAnalysisCheckRequestDto request, string guid, CancellationToken cancellationToken = default(CancellationToken))
        {
            if (string.IsNullOrWhiteSpace(baseUrl))
            {
                ResetProcessing();
            }

            // A null request is logged and answered with an empty DTO before any network call is
            // made.
            if (request == null)
            {
                Logger.LogNote(StringTable.aDL());
                return new AssetAnalysisCheckResponseDto();
            }

            var endpoint = baseUrl + StringTable.aDl();

            string payloadJson = JsonConvert.SerializeObject(request);
            // The guid appears only in these log lines, which record the endpoint with the
            // outgoing payload and, below, the raw response.
            Logger.LogFlagged(StringTable.aDM() + guid + StringTable.aDm() + endpoint + StringTable.aDN() + payloadJson, true);

            var responseJson = await ComposeMessageAsync(endpoint, request);

            Logger.LogFlagged(StringTable.aDn() + guid + StringTable.aDO() + endpoint + StringTable.aDo() + responseJson, true);

            var result = JsonConvert.DeserializeObject<AssetAnalysisCheckResponseDto>(responseJson) ?? new AssetAnalysisCheckResponseDto();
            return result;
        }

        /// <summary>
        /// Sends the prompt and history through ProcessChatWithTicketDataAsync with this endpoint's
        /// route key. It returns the text extracted by ParseQueryResult and logs it under
        /// SubtitleText.
        /// </summary>
        public async Task<string> ProcessTicket(TicketProcessData ticketData, string prompt, ChatHistory history)
        {
            var response = await ProcessChatWithTicketDataAsync(StringTable.aDP(), ticketData, prompt, history);
            var result = ParseQueryResult(response);
            Logger.LogHighlight(Logger.SubtitleText, result);

            return result;
        }

        /// <summary>
        /// Builds a CrawlerPromptData whose project_type comes from the ticket's project meta
        /// context. It sends the data without a cancellation token and returns the parsed text
        /// after logging it with the guid and prompt.
        /// </summary>
        public async Task<string> CrawlPages(Ticket ticket, string prompt, string guid, int depth, List<CrawlerMessageData> history)
        {
            var endpoint = baseUrl + StringTable.aDp();
            var requestBody = new CrawlerPromptData 
            {
                prompt = prompt,
                project_type = ticket.ticketContext.projectMetaContext.projectDimension,
                History = history != null && history.Count > 0 ? history : null
            };

            var response = await SendPromptAsync(ticket, endpoint, guid, requestBody, false, default(CancellationToken));
            var result = ParseQueryResult(response);

            Logger.LogTriple(guid, result, prompt);

            return result;
        }

        /// <summary>
        /// Follows the same path as ProcessTicket but uses a different route key and logs under
        /// FooterText.
        /// </summary>
        public async Task<string> RunTicketWorkflow(TicketProcessData ticketData, string prompt, ChatHistory history)
        {
            var response = await ProcessChatWithTicketDataAsync(StringTable.aDQ(), ticketData, prompt, history);
            var result = ParseQueryResult(response);

            Logger.LogHighlight(Logger.FooterText, result);
            return result;
        }

        public async Task<ElvoLia.WebDataTypes.PromptEvaluation> EvaluatePrompt(TicketProcessData ticketData, string prompt, ChatHistory history)
        {
            var response = await ProcessChatWithTicketDataAsync(StringTable.aDq(), ticketData, prompt, history);
            // The raw reply is deserialized straight into PromptEvaluation, with no
            // ParseQueryResult step.
            var promptEvaluation = JsonConvert.DeserializeObject<ElvoLia.WebDataTypes.PromptEvaluation>(response);

            return promptEvaluation;
        }

        public async Task<string> ApplyTicketChanges(TicketProcessData ticketData, string prompt, ChatHistory history)
        {
            if (string.IsNullOrWhiteSpace(baseUrl))
            {
                ResetProcessing();
            }

            // The ticket data and history are serialized by PromptBuilder into the request body,
            // and the prompt goes in as the third argument to SendPromptAsync.
            var prompts = PromptBuilder.SerializePrompt(ticketData, history);
            var response = await SendPromptAsync(ticketData.Ticket, baseUrl + StringTable.aDR(), prompt, prompts, false, default(CancellationToken));

            // A null or empty reply returns an empty string before any deserialization is tried.
            if (string.IsNullOrEmpty(response))
            {
                return string.Empty;
            }

            var codeResult = JsonConvert.DeserializeObject<KeywordPlacerQueryResult>(response);

            // The model's accompanying text is logged only when it is non-blank.
            if (!string.IsNullOrWhiteSpace(codeResult.aiResponse))
            {
                Logger.LogHighlight(Logger.RejectText, codeResult.aiResponse);
            }

            // Structural keywords are stripped from the result before it is returned.
            var rawText = TicketTextHelpers.RemoveStructuralKeywords(codeResult.result);

            return rawText;
        }
    }
}
