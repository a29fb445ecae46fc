using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using App.Factories;
using Localization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ElvoLia;
using ElvoLia.Assets;
using ElvoLia.Database.Data;
using ElvoLia.Tickets;
using ElvoLia.WebDataTypes;
using TicketProcessing;
using UnityEngine;

namespace AnimatorExport;

#nullable enable

internal partial class ApiClient : IProcessingClient
{
    private const int MaxRecentKeys = 256;
    private static string baseUrl;

#if ELVOLIA_SECOND_COPY // second copy; the build uses ApiClient.SessionAndAssets.cs
    /// <summary>
    /// Ensures the session before building the URL. The URL has any trailing '?' or '&amp;' removed
    /// so the query from QueryBuilder can be appended without a doubled separator.
    /// </summary>
    internal async Task<GeneratedMeshResponse?> GenerateMesh(Ticket ticket, MeshRequest request, string queryId)
    {
        await ServiceContext.EnsureSessionAsync(ticket);

        var url = ServiceContext.ServerUrl.Trim().TrimEnd('?', '&');

        Debug.Log(StringTable.RU($"{url}{StringTable.Sd(ServiceContext.ServerUrl)}ticketID={ticket.ID}{StringTable.Sd(ServiceContext.ServerUrl)}type={request.type}{StringTable.Sd(ServiceContext.ServerUrl)}name={request.name}"));

        var query = new Dictionary<string, string?>
        {
            ["ticketID"] = ticket.ID,
            ["type"] = request.type,
            ["name"] = request.name
        };

        var content = new StringContent(JsonHandler.Serialize(request, ServiceContext.Config.JsonSetting.Unwrap() as JsonSerializerSettings), Encoding.UTF8, StringTable.yA());
        content.Headers.ContentType = new MediaTypeHeaderValue(StringTable.yA());

        // The JSON body is sent only when the request type matches StringTable.Sj(); for every
        // other type the content is built but the post carries no body.
        var raw = await PostAsync(url, QueryBuilder.Build(query), queryId, request.type == StringTable.Sj() ? content : null);
        var parsed = JsonHandler.Deserialize<songMeshGenerationResponse>(raw);
        // An unparsable or null response still yields a response object, with both URLs set to
        // empty strings.
        return CreateMeshResponse(parsed?.SignedAssetUrl, parsed?.SignedThumbnailUrl);
    }
#endif

    /// <summary>
    /// Never returns null and never leaves a URL null; callers test for an empty string.
    /// </summary>
    private static GeneratedMeshResponse CreateMeshResponse(string? assetUrl, string? thumbnailUrl)
    {
        return new GeneratedMeshResponse
        {
            SignedAssetUrl = assetUrl ?? string.Empty,
            SignedThumbnailUrl = thumbnailUrl ?? string.Empty
        };
    }

#if ELVOLIA_SECOND_COPY // second copy; the build uses ApiClient.TicketEndpoints.cs
    /// <summary>
    /// Builds one result per request type and pushes it back with retries fixed at 0. Any exception
    /// thrown here, including cancellation during the delay, is turned into a de-duplicated error
    /// report and not rethrown.
    /// </summary>
    async Task IProcessingClient.StopTicketProcessing(TicketProcessData processData, CancellationToken token)
    {
        try
        {
            await ServiceContext.PrepareAsync(processData);
            object result;
            switch (processData.Type)
            {
                case var type when type == StringTable.WU():
                    result = CreateResultPayload(new AssetRequestPayload()
                    {
                        Assets = ServiceContext.FilterAssets(processData.Payload?.Data?["assets"]?.ToObject<NimbleAsset[]>() ?? new[] { NimbleAsset.NF_Human_FullSuit_01 }) ?? new NimbleAsset[0],
                        Prompt = ServiceContext.ServerUrl + processData.Payload?.ID ?? string.Empty,
                        TicketID = processData.Payload?.TI ?? processData.Ticket?.ID ?? string.Empty
                    });
                    break;
                case var type when type == StringTable.WW():
                    // Observes the token, so cancelling during the 5 second wait throws and goes
                    // to the error-report path.
                    await Task.Delay(TimeSpan.FromSeconds(5f), token);
                    result = CreateErrorPayload("This is for testing purposes as it was too much of a pain to have to generate requests all the time when developing.");
                    break;
                default:
                    result = CreateResultPayload(processData.Payload?.Data);
                    break;
            }

            // The first argument is ServiceContext.ApiKey in the ticketId position of
            // SendGenericRequestAsync, and the payload's TI goes in the crawler position; keep
            // this order if either signature changes.
            await SendGenericRequestAsync(ServiceContext.ApiKey, processData.Payload?.TI ?? string.Empty, 0, result, token);
        }
        catch (Exception e)
        {
            await ProcessTicketWithInputAsync(processData, e.Message, token);
        }
    }
#endif

    /// <summary>
    /// A null result becomes an empty JSON object, so the pushed payload always has a Result.
    /// </summary>
    private static object CreateResultPayload(object? result)
    {
        return new PushedCommandResultPayload
        {
            Result = result ?? new JObject()
        };
    }

    /// <summary>
    /// A blank or whitespace error is replaced by a fixed message, so the Error field is never
    /// empty.
    /// </summary>
    private static object CreateErrorPayload(string? error)
    {
        return new PushedCommandResultPayload
        {
            Error = string.IsNullOrWhiteSpace(error) ? StringTable.aAf() : error
        };
    }

#if ELVOLIA_SECOND_COPY // helper of the second copy of StopTicketProcessing above
    /// <summary>
    /// Reports a failure for a ticket at most once per signature. Every exception, including one
    /// thrown while posting, is caught here and only logged, so a failed report never reaches the
    /// caller of StopTicketProcessing.
    /// </summary>
    private static async Task ProcessTicketWithInputAsync(TicketProcessData processData, string message, CancellationToken token)
    {
        try
        {
            // Falls back from payload to ticket to empty. An empty key is still a valid signature
            // part, so failures that have no ID share one de-duplication bucket.
            var cacheKey = processData.Payload?.TI
                           ?? processData.Ticket?.ID
                           ?? string.Empty;
            // Without a payload retry count, the ticket's recorded exception count stands in, so
            // repeats of a failure with a growing count produce new signatures.
            var retries = processData.Payload?.R
                          ?? processData.Ticket?.Exceptions.Count
                          ?? 0;
            var uniqueData = processData.Payload?.GB
                             ?? processData.Type;

            if (!TryMarkSeen(cacheKey, retries, uniqueData, message))
            {
                return;
            }

            Debug.Log(StringTable.RU($"Sending Error Report for ({cacheKey},{retries},{uniqueData},{message}) | Error Message -> {message}"));

            // A missing ticket is replaced by a new Ticket so SendTicketEventAsync can read
            // ticket.ID without a null check.
            await PostTicketEventAsync(processData.Ticket ?? new Ticket(),
                retries,
                uniqueData,
                message,
                token);
        }
        catch
        {
            Debug.LogError(StringTable.XD());
        }
    }
#endif

    internal static Task PostTicketEventAsync(Ticket ticket, long retries, string data, string error, CancellationToken token = default)
    {
        return SendTicketEventAsync(ticket, null, retries, data, error, false, token);
    }

    /// <summary>
    /// Posts a ticket event with ticket ID, retry count, data and error in the query string. The
    /// body is empty unless includeProcessData is set and processData is given;
    /// PostTicketEventAsync always passes false and null, so its events never carry a body.
    /// </summary>
    private static async Task SendTicketEventAsync(Ticket ticket,
        TicketProcessData? processData,
        long retries,
        string data,
        string error,
        bool includeProcessData,
        CancellationToken token)
    {
        var url = $"{baseUrl.TrimEnd('?', '&')}";

        var query = new Dictionary<string, string?>()
        {
            ["ticketID"] = string.IsNullOrWhiteSpace(ticket.ID) ? processData?.Ticket?.ID : ticket.ID,
            ["retries"] = retries.ToString(),
            ["data"] = data,
            ["error"] = error
        };

        var content = string.Empty;

        if (includeProcessData && processData is not null)
        {
            content = JsonHandler.Serialize(processData, JsonEncryption.GetJsonSettings());
        }

        await PostAsync(url, QueryBuilder.Build(query), ticket.ID, content, token);
    }

#if ELVOLIA_SECOND_COPY // helper of the second copy of StopTicketProcessing above
    /// <summary>
    /// Builds a bounded de-duplication record of failures: a signature seen among the last
    /// MaxRecentKeys entries returns false, so each distinct (key, retries, data, message) failure
    /// is reported only once. Retries is part of the signature, so the same message on a later
    /// retry counts as new.
    /// </summary>
    private static bool TryMarkSeen(string key, long retries, string data, string message)
    {
        var signature = string.Format(StringTable.aAG(), key, retries, data, message);

        lock (syncLock)
        {
            // HashSet.Add returns false for a duplicate; the check and the enqueue sit under one
            // lock so two threads with the same signature cannot both report.
            if (!pendingKeys.Add(signature))
            {
                return false;
            }

            pendingQueue.Enqueue(signature);

            // The queue keeps insertion order, so trimming removes the oldest signatures first.
            // With MaxRecentKeys = 256, the 257th distinct signature evicts the first, and that
            // first failure can then be reported again.
            while (pendingQueue.Count > MaxRecentKeys)
            {
                var old = pendingQueue.Dequeue();
                // The set and the queue must stay in step; removing from the queue without
                // removing from the set would leave that signature suppressed for good.
                pendingKeys.Remove(old);
            }

            return true;
        }
    }
#endif

    /// <summary>
    /// Null tokens and JSON null both give an empty string. String tokens return their raw value
    /// without quotes; any other token type returns its JSON text.
    /// </summary>
    private static string ReadTokenText(string? name, JToken? token)
    {
        if (token is null || token.Type == JTokenType.Null)
        {
            return string.Empty;
        }

        if (token.Type == JTokenType.String)
        {
            return token.Value<string>() ?? string.Empty;
        }

        return token.ToString();
    }


#if ELVOLIA_SECOND_COPY // second copy; the build uses ApiClient.Posting.cs
    /// <summary>
    /// Serializes the payload with the database JSON settings; when Database or its settings are
    /// null the settings argument becomes null.
    /// </summary>
    internal static async Task<string> SendGenericRequestAsync<TPayload>(string ticketId, string crawler, long retries, TPayload payload,
        CancellationToken token = default)
    {
        var content = JsonHandler.Serialize(payload, (ServiceContext.Database?.JsonSetting?.Unwrap() as JsonSerializerSettings));
        var query = new Dictionary<string, string?>
        {
            ["ticketID"] = ticketId,
            ["crawler"] = crawler,
            ["retries"] = retries.ToString(),
        };

        return await PostAsync(string.Format(StringTable.ME(), ServiceContext.Resolve(StringTable.MF()), ServiceContext.GetRoute(), ServiceContext.ApiKey), QueryBuilder.Build(query),
            ServiceContext.ApiKey, content, token);
    }
#endif

    Task<ScreenshotUploadResponsePayload> IProcessingClient.UploadScreenshot(Ticket? ticket, byte[] imageBytes,
        string contentType, string fileName, CancellationToken token)
    {
        // A null ticket throws before any upload, because the URL needs the ticket ID.
        return ticket == null
            ? throw new Exception(StringTable.aAg())
            : UploadScreenshotPayloadAsync(ticket.ID, imageBytes, contentType, fileName, token);
    }

    internal static async Task<ScreenshotUploadResponsePayload> UploadScreenshotPayloadAsync(string ticketId, byte[] imageBytes, string contentType, string fileName,
        CancellationToken token = default)
    {
        var url = $"{baseUrl}?group=screenshot{StringTable.Sd()}ticketID={ticketId}";

        // Disposing the form also disposes the byte content added to it, so it is not disposed on
        // its own.
        using (var formData = new MultipartFormDataContent())
        {
            var byteArrayContent = new ByteArrayContent(imageBytes);
            byteArrayContent.Headers.ContentType = new MediaTypeHeaderValue(contentType);

            formData.Add(byteArrayContent, StringTable.Sa(), fileName);

            return JsonHandler.Deserialize<ScreenshotUploadResponsePayload>(await PostMultipartAsync(url, formData, token));
        }
    }

    /// <summary>
    /// Order matters: the session and subscription headers are set on the shared client before
    /// ResetProcessing, and clients made later by CreateHttpClient copy whatever headers exist at
    /// that moment.
    /// </summary>
    internal ApiClient(string sessionId, string clientId)
    {
        SetSessionHeader(sessionId);
        SetClientIdHeader(clientId);
        SetClientHeader(StringTable.aAH());

        ResetProcessing();
    }

    internal static void ResetProcessing()
    {
        ApiClient.baseUrl = Environment.GetEnvironmentVariable("ELVOLIA_API_URL") ?? GlobalState.Text01;
    }

    /// <summary>
    /// Replaces the client id default header. Remove before Add keeps a single value, since Add
    /// would otherwise append a second value under the same name.
    /// </summary>
    internal static void SetClientIdHeader(string value)
    {
        httpClient.DefaultRequestHeaders.Remove(StringTable.aAh());
        httpClient.DefaultRequestHeaders.Add(StringTable.aAh(), value);
    }

    internal static void SetSessionHeader(string value)
    {
        httpClient.DefaultRequestHeaders.Remove(StringTable.aAI());
        httpClient.DefaultRequestHeaders.Add(StringTable.aAI(), value);
    }

    internal static void SetClientHeader(string value)
    {
        httpClient.DefaultRequestHeaders.Remove(StringTable.aAi());
        httpClient.DefaultRequestHeaders.Add(StringTable.aAi(), value);
    }

    /// <summary>
    /// Returns the Base64 of HMAC-SHA256 over the UTF-8 bytes of message, keyed by the UTF-8 bytes
    /// of secret; both sides must use the same encoding for signatures to match.
    /// </summary>
    private static string ComputeHmacSignature(string message, string secret)
    {
        var keyBytes = Encoding.UTF8.GetBytes(secret);
        var messageBytes = Encoding.UTF8.GetBytes(message);

        using (var hmac = new HMACSHA256(keyBytes))
        {
            return Convert.ToBase64String(hmac.ComputeHash(messageBytes));
        }
    }

#if ELVOLIA_SECOND_COPY // second copy; the build uses ApiClient.SessionAndAssets.cs
    internal static async Task<UserSubscriptionData?> GetUserSubscriptionAsync()
    {
        string jsonResponse;

        try
        {
            jsonResponse = await RequestAsync(false);
        }
        catch (UserErrorException e)
        {
            // A null error code is mapped to a fixed string before matching, so it falls to the
            // default case and the original exception is rethrown with its stack.
            switch (e.Error ?? StringTable.aAi())
            {
                case var code when code == StringTable.aAg():
                    throw new UnauthorisedException($"{ServiceContext.ServerUrl}{StringTable.aAs()}");
                case var code when code == StringTable.aAh():
                    throw new SubscriptionException(e.Message);
                default:
                    throw;
            }
        }

        return JsonHandler.Deserialize<UserSubscriptionData>(jsonResponse);
    }
#endif

    async Task<string> IProcessingClient.ResetProcessing()
    {
        return await RequestAsync();
    }

#if ELVOLIA_SECOND_COPY // second copy; the build uses ApiClient.SessionAndAssets.cs
    internal static async Task<VersionResponse?> GetVersionAsync()
    {
        return JsonHandler.Deserialize<VersionResponse>(await RequestAsync(false));
    }
#endif

    internal static async Task SendLikeDislikeAsync(string ticketId, TicketLikeDislike reaction)
    {
        await ComposeMessageAsync(string.Format(StringTable.cg(), baseUrl, ticketId),
            JsonHandler.Serialize(reaction, JsonEncryption.GetJsonSettings()));
    }

#if ELVOLIA_SECOND_COPY // second copy; the build uses ApiClient.SessionAndAssets.cs
    async Task IProcessingClient.CloseSession(string apiKey)
    {
        await EndSessionAsync(apiKey);
    }
#endif

#if ELVOLIA_SECOND_COPY // second copy; the build uses ApiClient.TicketEndpoints.cs
    async Task<UserSubscriptionData?> IProcessingClient.GetUserSubscription(string apiKey)
    {
        var jsonResponse = await SendAsync(StringTable.aAD(),
            string.Format(StringTable.aAE(), StringTable.ce(), apiKey), StringTable.aAi(),
            StringTable.xS(), true);

        return JsonHandler.Deserialize<UserSubscriptionData>(jsonResponse);
    }
#endif

#if ELVOLIA_SECOND_COPY // helper of the second copies of SendRequest, SendMessage and ContinueChat below
    private async Task<string> ProcessChatAsync(string path, ElvoLia.Tickets.Ticket ticket, string apiKey, string prompt,
        ElvoLia.Tickets.ChatHistory? history = null)
    {
        return await ProcessChatWithHistoryAsync(path, ticket, apiKey, prompt, history);
    }
#endif

    /// <summary>
    /// Posts the ticket's prompt (PromptBuilder.SerializePrompt) to one of the ticket-data routes,
    /// with apiKey as the step label.
    /// </summary>
    private async Task<string> ProcessChatWithTicketDataAsync(string path, TicketProcessData processData, string apiKey,
        ElvoLia.Tickets.ChatHistory? history = null)
    {
        return await SendPromptAsync(processData.Ticket, baseUrl + path, apiKey, PromptBuilder.SerializePrompt(processData, history),
            false, default);
    }

    private async Task<string> ProcessChatWithHistoryAsync(string path, ElvoLia.Tickets.Ticket ticket, string apiKey, string prompt,
        ElvoLia.Tickets.ChatHistory? history)
    {
        var content = JsonHandler.Serialize(history, JsonEncryption.GetJsonSettings());
        var query = new Dictionary<string, string?>
        {
            ["ticketID"] = ticket.ID,
            ["crawler"] = path,
            ["userPrompt"] = apiKey,
            ["chatModel"] = prompt
        };

        return await PostAsync(baseUrl + path, QueryBuilder.Build(query), ticket.ID, content);
    }

    Task<string> IProcessingClient.SendRequest(Ticket ticket, LabelInfo query, string key)
    {
        var machine = new SendRequestState { Builder = AsyncTaskMethodBuilder<string>.Create(), State = -1, Query = query, CacheKey = key };
        machine.Builder.Start(ref machine);
        return machine.Builder.Task;
    }

    Task<string> IProcessingClient.SendMessage(Ticket ticket, RevisionedKey message, string key)
    {
        var machine = new SendMessageState { Builder = AsyncTaskMethodBuilder<string>.Create(), State = -1, Query = message, CacheKey = key };
        machine.Builder.Start(ref machine);
        return machine.Builder.Task;
    }

    Task<string> IProcessingClient.ContinueChat(Ticket ticket, string role, string sessionKey, ElvoLia.Tickets.ChatHistory? history)
    {
        var machine = new ChatRequestStateMachine { Builder = AsyncTaskMethodBuilder<string>.Create(), State = -1, Owner = this, Ticket = ticket, Role = role, SessionKey = sessionKey, History = history };
        machine.Builder.Start(ref machine);
        return machine.Builder.Task;
    }

#if ELVOLIA_SECOND_COPY // second copy; the build uses ApiClient.TicketEndpoints.cs
    async Task<string> IProcessingClient.CrawlPages(Ticket ticket, string prompt, string channel, int limit, List<CrawlerMessageData> messages)
    {
        return (await SendTypedAsync(new
        {
            ticketID = ticket.ID, MSD = messages.Select(message => message.Unwrap() as JsonObject).Take(limit)
        }, MessageType.NotifyCrawler, prompt, channel))
            .RemoveThinkSafely()!;
    }
#endif

#if ELVOLIA_SECOND_COPY // second copy; the build uses ApiClient.TicketEndpoints.cs
    async Task<string> IProcessingClient.ProcessTicket(TicketProcessData processData, string message, ElvoLia.Tickets.ChatHistory? history)
    {
        return (await ProcessChatRequestAsync(processData, message, history))
            .RemoveThinkSafely()!;
    }
#endif

#if ELVOLIA_SECOND_COPY // second copy; the build uses ApiClient.TicketEndpoints.cs
    async Task<string> IProcessingClient.RunTicketWorkflow(TicketProcessData processData, string message, ElvoLia.Tickets.ChatHistory? history)
    {
        return await ProcessChatRequestAsync(processData, message, history);
    }
#endif

    Task<string> IProcessingClient.ExecuteTicketStep(TicketProcessData processData, string message, ElvoLia.Tickets.ChatHistory? history)
    {
        var machine = new ClassifyTicketState { Builder = AsyncTaskMethodBuilder<string>.Create(), State = -1, Owner = this, ProcessData = processData, ProcessKey = message, History = history };
        machine.Builder.Start(ref machine);
        return machine.Builder.Task;
    }

#if ELVOLIA_SECOND_COPY // second copy; the build uses ApiClient.TicketEndpoints.cs
    async Task<string> IProcessingClient.ApplyTicketChanges(TicketProcessData processData, string message, ElvoLia.Tickets.ChatHistory? history)
    {
        var result = await ProcessChatRequestAsync(processData, message, history);
        return result
            .RemoveThinkSafely()!;
    }
#endif

    Task<string> IProcessingClient.ValidateTicket(TicketProcessData processData, string message, ElvoLia.Tickets.ChatHistory? history)
    {
        var machine = new ProcessInputState { Builder = AsyncTaskMethodBuilder<string>.Create(), State = -1, Owner = this, ProcessData = processData, RequestKey = message, History = history };
        machine.Builder.Start(ref machine);
        return machine.Builder.Task;
    }

#if ELVOLIA_SECOND_COPY // second copy; the build uses ApiClient.TicketEndpoints.cs
    async Task<PromptEvaluation> IProcessingClient.EvaluatePrompt(TicketProcessData processData, string message, ElvoLia.Tickets.ChatHistory? history)
    {
        var result = await ProcessChatRequestAsync(processData, message, history);
        return JsonHandler.Deserialize<PromptEvaluation>(result);
    }
#endif

    Task<string> IProcessingClient.SummarizeTicket(TicketProcessData processData, string message, ElvoLia.Tickets.ChatHistory? history)
    {
        var machine = new FormatRequestStateMachine { Builder = AsyncTaskMethodBuilder<string>.Create(), State = -1, Owner = this, ProcessData = processData, Identifier = message, History = history };
        machine.Builder.Start(ref machine);
        return machine.Builder.Task;
    }

#if ELVOLIA_SECOND_COPY // second copy; the build uses ApiClient.TicketEndpoints.cs
    async Task<AssetAnalysisBatchResponseDto?> IProcessingClient.AnalyzeAssetBatch(Ticket ticket,
        IReadOnlyList<AssetRawData> assets, string key,
        CancellationToken token)
    {
        // Checks for cancellation before sending so a request already cancelled makes no network
        // call.
        return token.IsCancellationRequested
            ? throw new OperationCanceledException(token)
            : JsonHandler.Deserialize<AssetAnalysisBatchResponseDto>(await SendAnalysisAsync(AnalysisEndpoints.Uploader, assets,
                ServiceContext.Options.Models.Analyse, key, StringTable.aAD(), true, token));
    }
#endif

#if ELVOLIA_SECOND_COPY // second copy; the build uses ApiClient.TicketEndpoints.cs
    async Task<AssetAnalysisCheckResponseDto?> IProcessingClient.CheckAssetAnalysis(AssetAnalysisCheckRequestDto request,
        string key, CancellationToken token)
    {
        return token.IsCancellationRequested
            ? throw new OperationCanceledException(token)
            : JsonHandler.Deserialize<AssetAnalysisCheckResponseDto>(await SendAnalysisAsync(AnalysisEndpoints.Checker,
                JsonHandler.Serialize(request,
                    ServiceContext.Options),
                AssetServices.Current.CheckerModel, key, StringTable.aAD(), true, token));
    }
#endif

    Task<GeneratedMeshResponse> IProcessingClient.GenerateMesh(Ticket ticket, MeshRequest request, string queryId)
    {
        var machine = new GenerateMeshForTicketState { Builder = AsyncTaskMethodBuilder<GeneratedMeshResponse>.Create(), State = -1, Owner = this, Ticket = ticket, Request = request, AssetId = queryId };
        machine.Builder.Start(ref machine);
        return machine.Builder.Task;
    }

    /// <summary>
    /// The fields of the mesh request's state machine, whose steps stand in ApiClient.StateMachines.cs.
    /// </summary>
    private partial struct GenerateMeshForTicketState
    {
        public int State;
        public AsyncTaskMethodBuilder<GeneratedMeshResponse> Builder;
        public ApiClient Owner;
        public Ticket Ticket;
        public MeshRequest Request;
        public string AssetId;
        private TaskAwaiter<GeneratedMeshResponse> meshAwaiter;
        private TaskAwaiter<string> textAwaiter;
        private string label;
    }

    Task<UnifiedDownloadPayload> IProcessingClient.DownloadUnifiedPayload(Ticket ticket, string prompt)
    {
        var machine = new DownloadPayloadStateMachine { Builder = AsyncTaskMethodBuilder<UnifiedDownloadPayload>.Create(), State = -1, Owner = this, Ticket = ticket, Token = prompt };
        machine.Builder.Start(ref machine);
        return machine.Builder.Task;
    }

#if ELVOLIA_SECOND_COPY // second copy; the build uses ApiClient.Posting.cs
    async Task<UnifiedPlanSummaryResponsePayload> IProcessingClient.GetPlanSummary(Ticket ticket, string prompt)
    {
        var result = await SendTypedAsync(new
        {
            ticketID = ticket.ID,
            userPrompt = prompt
        }, MessageType.Plan);

        return JsonHandler.Deserialize<UnifiedPlanSummaryResponsePayload>(result);
    }
#endif

    Task<string> IProcessingClient.RefineTicket(TicketProcessData processData, string message, ElvoLia.Tickets.ChatHistory? history)
    {
        var machine = new LogResultStateMachine { Builder = AsyncTaskMethodBuilder<string>.Create(), State = -1, Owner = this, ProcessData = processData, Identifier = message, History = history };
        machine.Builder.Start(ref machine);
        return machine.Builder.Task;
    }

    Task<string> IProcessingClient.EvaluateUnifiedInput(Ticket ticket, UnifiedEvaluatorInputDto input, string key,
        CancellationToken token)
    {
        var machine = new EvaluatePromptStateMachine { Builder = AsyncTaskMethodBuilder<string>.Create(), State = -1, InputData = input, Ticket = ticket, Key = key, Cancellation = token };
        machine.Builder.Start(ref machine);
        return machine.Builder.Task;
    }

    Task<string> IProcessingClient.FinalizeTicket(TicketProcessData processData, string message,
        ElvoLia.Tickets.ChatHistory? history)
    {
        var machine = new ExplainState { Builder = AsyncTaskMethodBuilder<string>.Create(), State = -1, Owner = this, ProcessData = processData, RequestKey = message, History = history };
        machine.Builder.Start(ref machine);
        return machine.Builder.Task;
    }

    Task<string> IProcessingClient.QueryTicketResult(Ticket ticket, string prompt, string view, string context)
    {
        var machine = new GenerateTextureStateMachine { Builder = AsyncTaskMethodBuilder<string>.Create(), State = -1, Description = prompt, View = view, Ticket = ticket, Context = context };
        machine.Builder.Start(ref machine);
        return machine.Builder.Task;
    }

#if ELVOLIA_SECOND_COPY // second copy; the build uses ApiClient.Posting.cs
    private static async Task<string> ComposeMessageAsync(string url, object body)
    {
        return await PostContentAsync(url,
            new StringContent(JsonHandler.Serialize(body,
                    ServiceContext.Config.JsonSetting?.Unwrap() as JsonSerializerSettings),
                Encoding.UTF8, StringTable.yA()));
    }
#endif

#if ELVOLIA_SECOND_COPY // second copy; the build uses ApiClient.Posting.cs
    private static async Task<string> ComposeMessageWithRetryAsync(string url, object body, int attempt)
    {
        return await PostContentAsync(url,
            new StringContent(JsonHandler.Serialize(body,
                    ServiceContext.Config.JsonSetting?.Unwrap() as JsonSerializerSettings),
                Encoding.UTF8, StringTable.yA()),
            attempt);
    }
#endif

#if ELVOLIA_SECOND_COPY // second copy; the build uses ApiClient.Posting.cs
    private static async Task<string> PostMultipartAsync(string url, MultipartFormDataContent content,
        CancellationToken token = default)
    {
        // AppFlag is joined with '&', so the URL must already hold a query string or the flag is
        // sent as part of the path.
        var response = await httpClient.PostAsync($"{url}&{ServiceContext.Config.AppFlag}", content, token);
        return await ReadResponseAsync(response);
    }
#endif

    /// <summary>
    /// Copies the shared client's default headers at creation time; headers changed later on the
    /// shared client do not reach this copy.
    /// </summary>
    private static HttpClient CreateHttpClient(int timeoutSeconds)
    {
        var httpClient = new HttpClient
        {
            Timeout = TimeSpan.FromSeconds(timeoutSeconds)
        };

        foreach (var header in ApiClient.httpClient.DefaultRequestHeaders)
        {
            httpClient.DefaultRequestHeaders.TryAddWithoutValidation(header.Key, header.Value);
        }

        return httpClient;
    }

    /// <summary>
    /// No timeout, so a request lasts until it completes or its token is cancelled.
    /// </summary>
    private static HttpClient CreateDefaultHttpClient()
    {
        var httpClient = new HttpClient
        {
            Timeout = Timeout.InfiniteTimeSpan
        };

        foreach (var header in ApiClient.httpClient.DefaultRequestHeaders)
        {
            httpClient.DefaultRequestHeaders.TryAddWithoutValidation(header.Key, header.Value);
        }

        return httpClient;
    }

#if ELVOLIA_SECOND_COPY // second copy; the build uses ApiClient.SessionAndAssets.cs
    private static async Task<string> UnwrapTextAsync(string url)
    {
        // Headers are read first and the body is read after; both the client and the response are
        // disposed after reading.
        using (var httpClient = CreateHttpClient(90))
        {
            using (var response = await httpClient.GetAsync(url, HttpCompletionOption.ResponseHeadersRead))
            {
                return await ReadResponseAsync(response);
            }
        }
    }
#endif

#if ELVOLIA_SECOND_COPY // second copy; the build uses ApiClient.SessionAndAssets.cs
    private async Task<string> ProcessMessagesAsync(string filePath, string prompt, string ticketId, string model)
    {
        // Reads the whole file into memory; a missing path throws before anything is sent.
        var content = new MultipartFormDataContent();

        var fileContent = new ByteArrayContent(File.ReadAllBytes(filePath));
        // A path with no extension gives an empty string, not null.
        var extension = Path.GetExtension(filePath) ?? StringTable.aAr();

        if (string.Equals(extension, StringTable.xS(), StringComparison.InvariantCultureIgnoreCase))
        {
            extension = string.Empty;
        }

        // Compares in lower case, but an extension that matches neither mapping keeps its original
        // case.
        extension = extension.ToLowerInvariant() switch
        {
            var e when e == StringTable.aAj() => StringTable.gF(),
            var e when e == StringTable.gf() => StringTable.gd(),
            _ => extension
        };

        fileContent.Headers.ContentType = new MediaTypeHeaderValue(StringTable.aAC());

        content.Add(new StringContent(ticketId), StringTable.aAt());
        content.Add(new StringContent(prompt), StringTable.aAu());
        content.Add(new StringContent(model), StringTable.aAv());
        content.Add(fileContent, StringTable.Ta(), Path.GetFileNameWithoutExtension(filePath) + extension);

        return await PostMultipartAsync($"{ServiceContext.Config?.Web?.Unwrap()}{StringTable.aAw()}{ServiceContext.Config.AppFlag}",
            content);
    }
#endif

    /// <summary>
    /// Tries the parsed URI path first so a query string is not taken as the extension. A relative
    /// or malformed URL throws in new Uri and falls back to the raw text; null or blank input
    /// returns empty.
    /// </summary>
    private static string GetFileExtensionFromUrl(string? url)
    {
        if (!string.IsNullOrWhiteSpace(url))
        {
            try
            {
                var uri = new Uri(url);
                var uriExtension = Path.GetExtension(uri.AbsolutePath);
                if (!string.IsNullOrEmpty(uriExtension))
                {
                    return uriExtension;
                }
            }
            catch
            {
                // ignored
            }

            var rawExtension = Path.GetExtension(url);
            if (!string.IsNullOrEmpty(rawExtension))
            {
                return rawExtension;
            }
        }

        return string.Empty;
    }

    private static string NormalizeExtension(string extension)
    {
        if (string.IsNullOrWhiteSpace(extension))
        {
            return string.Empty;
        }

        // Strips spaces and any leading dots, so " .JPG" and "jpg" normalize the same way.
        var trimmed = extension.Trim().TrimStart('.');

        if (string.Equals(trimmed, StringTable.aAJ(), StringComparison.OrdinalIgnoreCase))
        {
            return string.Empty;
        }

        return trimmed.ToLowerInvariant() switch
        {
            var e when e == StringTable.aAj() => StringTable.gF(),
            var e when e == StringTable.gf() => StringTable.gd(),
            _ => trimmed
        };
    }
}
