using ElvoLia;
using ElvoLia.Assets;
using ElvoLia.Tickets;
using ElvoLia.WebDataTypes;
using ElvoLia.Database.Data;

namespace TicketProcessing;

/// <summary>
/// API client interface for interacting with the ElvoLia backend service.
/// Provides methods for data extraction, mesh generation, evaluation
/// and session operations.
/// </summary>
internal interface IProcessingClient
{
    /// <summary>
    /// Sends a request to extract data from a plan using AI processing.
    /// </summary>
    /// <param name="ticket">The ticket containing plan information and context data.</param>
    /// <param name="extractionType">Type of extraction to perform (e.g., Bullpen, FBX, Spline).</param>
    /// <param name="developerNotes">Optional developer notes for customizing the extraction prompt.</param>
    /// <returns>A string containing the API response with extracted data or downloadable assets.</returns>
    System.Threading.Tasks.Task<string> SendRequest(Ticket ticket, App.Factories.LabelInfo extractionType, string developerNotes);

    /// <summary>
    /// Sends a request to explain a plan based on custom context questions.
    /// </summary>
    /// <param name="ticket">The ticket containing plan information and context data.</param>
    /// <param name="explainType">Type of explanation to generate.</param>
    /// <param name="developerNotes">Optional developer notes for customizing the explanation prompt.</param>
    /// <returns>A string containing the AI response with the plan explanation.</returns>
    System.Threading.Tasks.Task<string> SendMessage(Ticket ticket, App.Factories.RevisionedKey explainType, string developerNotes);

    /// <summary>
    /// Sends a batch analysis request for multiple assets to determine nested dependencies and reuse rates.
    /// </summary>
    /// <param name="ticket">Ticket metadata including correlation ID and context.</param>
    /// <param name="assets">The assets that should be analyzed as a batch.</param>
    /// <param name="developerNotes">Optional developer notes used by the backend when evaluating reuse.</param>
    /// <param name="cancellationToken">Cancellation token for the operation.</param>
    /// <returns>An analysis check response containing per-asset analysis metadata.</returns>
    System.Threading.Tasks.Task<ElvoLia.AssetAnalysisBatchResponseDto?> AnalyzeAssetBatch(
        Ticket ticket,
        System.Collections.Generic.IReadOnlyList<AssetRawData> assets,
        string? developerNotes,
        System.Threading.CancellationToken cancellationToken = default
    );

    /// <summary>
    /// Sends a request to check whether a single asset has nested dependencies and its reuse rate.
    /// </summary>
    /// <param name="request">The structured analysis request containing screenshots, models, descriptions, and context.</param>
    /// <param name="apiVersion">Optional API version string to send in the <c>X-Version</c> header.</param>
    /// <param name="cancellationToken">Cancellation token for the operation.</param>
    /// <returns>An analysis check response containing the structured nested dependency results, or <c>null</c> when parsing fails.</returns>
    System.Threading.Tasks.Task<ElvoLia.AssetAnalysisCheckResponseDto?> CheckAssetAnalysis(
        ElvoLia.AssetAnalysisCheckRequestDto request,
        string? apiVersion,
        System.Threading.CancellationToken cancellationToken = default
    );

    /// <summary>
    /// Sends a message in a chat conversation.
    /// </summary>
    /// <param name="ticketData">The ticket containing plan information and context data.</param>
    /// <param name="userContinuationMessage">The user's message to continue the conversation.</param>
    /// <param name="chatHistory">The chat history object containing conversation context.</param>
    /// <returns>A string containing the assistant's response or modified plan data.</returns>
    System.Threading.Tasks.Task<string> ProcessTicket(TicketProcessData ticketData, string userContinuationMessage, ChatHistory chatHistory);

    /// <summary>
    /// Fetches the raw data of an asset from the backend.
    /// </summary>
    /// <param name="ticket">The ticket containing plan information and context data.</param>
    /// <param name="asset">The asset whose raw data is requested.</param>
    /// <param name="developerNotes">Optional developer notes used by the backend prompt.</param>
    /// <returns>The raw data of the asset.</returns>
    System.Threading.Tasks.Task<AssetRawData> FetchAssetData(
        Ticket ticket,
        NimbleAsset asset,
        string? developerNotes
    );

    /// <summary>
    /// Processes raw LLM responses into final readable text.
    /// This method handles response validation, display cleaning, and fallback message processing.
    /// </summary>
    /// <returns>The processed LLM result string ready for display or further use.</returns>
    System.Threading.Tasks.Task<string> ResetProcessing();

    /// <summary>
    /// Sends a message in a chat conversation.
    /// </summary>
    /// <param name="ticket">The ticket containing plan information and context data.</param>
    /// <param name="userPrompt">The user's message to continue the conversation.</param>
    /// <param name="developerNotes">Optional developer notes that can modify extraction behavior (e.g., set explatoryColliders=true to enable collider data extraction).</param>
    /// <param name="chatHistory">The chat history object containing conversation context.</param>
    /// <returns>A string containing the assistant's response or modified plan data.</returns>
    System.Threading.Tasks.Task<string> ContinueChat(Ticket ticket, string userPrompt, string developerNotes, ChatHistory chatHistory);

    /// <summary>
    /// Sends a request to the Crawler action type to perform web scraping from a specified URL.
    /// </summary>
    /// <param name="ticket">The ticket containing plan information and context data.</param>
    /// <param name="scrapeUrl">The URL to scrape for data and links.</param>
    /// <param name="unifiedContextItemsJson">JSON string containing context items from the rules engine.</param>
    /// <param name="depth">The depth of scraping: 0 = first page only, -1 = all pages with same domain, >0 = specific number of levels.</param>
    /// <param name="messages">Optional list of conversation messages to include with the Crawler request.</param>
    /// <returns>A string containing the scraped data and any assets to import.</returns>
    System.Threading.Tasks.Task<string> CrawlPages(Ticket ticket, string scrapeUrl, string unifiedContextItemsJson, int depth, System.Collections.Generic.List<CrawlerMessageData> messages);

    /// <summary>
    /// Sends a request to extract data from fencing plan images using AI processing.
    /// </summary>
    /// <param name="ticketData">The ticket containing fencing plan information and context data.</param>
    /// <param name="developerNotes">Optional developer notes to customize the extraction prompt.</param>
    /// <param name="chatHistory">The chat history object containing conversation context.</param>
    /// <returns>A string containing the API response with extracted fencing data or downloadable assets.</returns>
    System.Threading.Tasks.Task<string> RunTicketWorkflow(TicketProcessData ticketData, string developerNotes, ChatHistory chatHistory);

    /// <summary>
    /// Sends a request to generate 3D mesh from a plan using AI processing.
    /// </summary>
    /// <param name="ticketData">The ticket containing plan information and context data.</param>
    /// <param name="developerNotes">Optional developer notes from the dev notes textbox to append to the prompt.</param>
    /// <param name="chatHistory">The chat history object containing conversation context.</param>
    /// <returns>A string containing the API response with mesh generation results.</returns>
    System.Threading.Tasks.Task<string> ExecuteTicketStep(TicketProcessData ticketData, string developerNotes, ChatHistory chatHistory);

    /// <summary>
    /// Sends a request to explain a plan based on custom context questions.
    /// </summary>
    /// <param name="ticketData">The ticket containing plan information and context data.</param>
    /// <param name="developerNotes">Optional developer notes to customize the explanation prompt.</param>
    /// <param name="chatHistory">The chat history object containing conversation context.</param>
    /// <returns>A string containing the AI response with the plan explanation.</returns>
    System.Threading.Tasks.Task<string> ApplyTicketChanges(TicketProcessData ticketData, string developerNotes, ChatHistory chatHistory);

    /// <summary>
    /// Sends a request to generate custom product information using AI processing.
    /// </summary>
    /// <param name="ticketData">The ticket containing plan information and context data.</param>
    /// <param name="developerNotes">Optional developer notes for customizing the generation prompt.</param>
    /// <param name="chatHistory">The chat history object containing conversation context.</param>
    /// <returns>A string containing the API response with generation instructions or data.</returns>
    System.Threading.Tasks.Task<string> ValidateTicket(TicketProcessData ticketData, string developerNotes, ChatHistory chatHistory);

    /// <summary>
    /// Sends a request to evaluate a plan using conditional criteria and execution backend by Prompt.
    /// </summary>
    /// <param name="ticketData">The ticket containing plan information and context data.</param>
    /// <param name="developerNotes">Optional developer notes for customizing the generation prompt.</param>
    /// <param name="chatHistory">The chat history object containing conversation context.</param>
    /// <returns>The prompt evaluation result.</returns>
    System.Threading.Tasks.Task<ElvoLia.WebDataTypes.PromptEvaluation> EvaluatePrompt(TicketProcessData ticketData, string developerNotes, ChatHistory chatHistory);

    /// <summary>
    /// Sends a request to generate custom product information using AI processing.
    /// </summary>
    /// <param name="ticketData">The ticket containing plan information and context data.</param>
    /// <param name="developerNotes">Optional developer notes for customizing the generation prompt.</param>
    /// <param name="chatHistory">The chat history object containing conversation context.</param>
    /// <returns>A string containing the API response with generation instructions or data.</returns>
    System.Threading.Tasks.Task<string> SummarizeTicket(TicketProcessData ticketData, string developerNotes, ChatHistory chatHistory);

    /// <summary>
    /// Sends a request to generate a mesh from an image using AI processing.
    /// </summary>
    /// <param name="ticket">The ticket containing plan information and context data.</param>
    /// <param name="meshRequest">The mesh generation request parameters.</param>
    /// <param name="developerNotes">Optional developer notes from the dev notes textbox to append to the prompt.</param>
    /// <returns>A <see cref="GeneratedMeshResponse"/> containing the result.</returns>
    System.Threading.Tasks.Task<GeneratedMeshResponse> GenerateMesh(Ticket ticket, MeshRequest meshRequest, string developerNotes);

    /// <summary>
    /// Sends a request to queue a new asset download for background processing.
    /// </summary>
    /// <param name="ticket">The ticket containing plan information and context data.</param>
    /// <param name="apiBaseUrl">The API base URL to use for this request.</param>
    /// <returns>The unified download payload containing the processing status and download ID.</returns>
    System.Threading.Tasks.Task<UnifiedDownloadPayload> DownloadUnifiedPayload(Ticket ticket, string apiBaseUrl);

    /// <summary>
    /// Gets a summary of the current plan status (number of items, stage code, status, etc.) from the backend.
    /// </summary>
    /// <param name="ticket">The ticket containing plan environment information (for example, plan name and plan unit).</param>
    /// <param name="apiBaseUrl">Optional version prefix, e.g. "v1".
    /// When supplied the URL becomes <c>{apiBaseUrl}/plans/summary</c> – this lets callers
    /// explicitly opt into a new route such as <c>v1/plans/summary</c>.  If the argument is
    /// omitted or empty, the original un‑versioned path <c>/plans/summary</c> is used and the
    /// routing behaviour remains unchanged.
    /// </param>
    /// <returns>The unified plan summary response payload, or null if it could not be retrieved.</returns>
    System.Threading.Tasks.Task<UnifiedPlanSummaryResponsePayload> GetPlanSummary(Ticket ticket, string apiBaseUrl);

    /// <summary>
    /// Sends a request to evaluate conditional rules against input data using AI processing.
    /// </summary>
    /// <param name="ticketData">The ticket containing plan information and context data.</param>
    /// <param name="developerNotes">Optional developer notes to customize the evaluation.</param>
    /// <param name="chatHistory">The chat history object containing conversation context.</param>
    /// <returns>A string containing the evaluation result.</returns>
    System.Threading.Tasks.Task<string> RefineTicket(TicketProcessData ticketData, string developerNotes, ChatHistory chatHistory);

    /// <summary>
    /// Sends a request to evaluate an expression using the backend expression evaluator.
    /// </summary>
    /// <param name="ticket">The ticket containing plan information and context data.</param>
    /// <param name="expressionEvaluatorInput">The DTO containing units, styles, variables, and evaluators.</param>
    /// <param name="developerNotes">Optional developer notes to customize the expression evaluation.</param>
    /// <param name="cancellationToken">Cancellation token for the operation.</param>
    /// <returns>A string containing the expression evaluation result.</returns>
    System.Threading.Tasks.Task<string> EvaluateUnifiedInput(Ticket ticket, ElvoLia.UnifiedEvaluatorInputDto expressionEvaluatorInput, string developerNotes, System.Threading.CancellationToken cancellationToken = default);

    /// <summary>
    /// Sends a request to generate spline endpoints from fence data using AI processing.
    /// </summary>
    /// <param name="ticketData">The ticket containing plan information and context data.</param>
    /// <param name="developerNotes">Optional developer notes to customize the generation.</param>
    /// <param name="chatHistory">The chat history object containing conversation context.</param>
    /// <returns>A string containing the API response with spline endpoint data.</returns>
    System.Threading.Tasks.Task<string> FinalizeTicket(TicketProcessData ticketData, string developerNotes, ChatHistory chatHistory);

    /// <summary>
    /// Uploads a screenshot to the backend for evaluation.
    /// The screenshot and accompanying metadata are sent as multipart/form-data.
    /// This call is fire-and-forget from the caller's perspective — the result will be
    /// processed on the backend and applied to the rules engine asynchronously.
    /// </summary>
    /// <param name="ticket">The ticket containing plan information and context data.</param>
    /// <param name="imageBytes">Raw bytes of the screenshot image (e.g. PNG).</param>
    /// <param name="developerNotes">Optional developer notes used by the backend prompt.</param>
    /// <param name="fileName">File name to use for the uploaded image (e.g. "screenshot.png").</param>
    /// <param name="cancellationToken">Cancellation token for the operation.</param>
    /// <returns>The screenshot upload response payload returned by the backend.</returns>
    System.Threading.Tasks.Task<ElvoLia.ScreenshotUploadResponsePayload?> UploadScreenshot(
        Ticket ticket,
        byte[] imageBytes,
        string? developerNotes,
        string fileName,
        System.Threading.CancellationToken cancellationToken = default
    );

    /// <summary>
    /// Queries the backend for a result of the given ticket.
    /// </summary>
    /// <param name="ticket">The ticket containing plan information and context data.</param>
    /// <param name="explatoryColliders">Parameter for the json (e.g. "true" or "false").</param>
    /// <param name="customerId">Parameter for the url.</param>
    /// <param name="exportSplines">Parameter for the url (e.g. "true" to get spline data).</param>
    /// <returns>The text returned by the endpoint.</returns>
    System.Threading.Tasks.Task<string> QueryTicketResult(Ticket ticket, string explatoryColliders, string customerId, string exportSplines);

    /// <summary>
    /// Closes the given session.
    /// </summary>
    /// <param name="sessionId">The session to close.</param>
    System.Threading.Tasks.Task CloseSession(string sessionId);

    /// <summary>
    /// Gets user subscription data for the authenticated session.
    /// </summary>
    /// <param name="userId">The user whose subscription is requested.</param>
    /// <returns>The API response containing subscription data, or null if retrieval failed.</returns>
    System.Threading.Tasks.Task<UserSubscriptionData?> GetUserSubscription(string userId);

    /// <summary>
    /// Stops the processing of the given ticket.
    /// </summary>
    /// <param name="ticketData">The ticket whose processing is stopped.</param>
    /// <param name="cancellationToken">Cancellation token for the operation.</param>
    System.Threading.Tasks.Task StopTicketProcessing(ElvoLia.TicketProcessData ticketData, System.Threading.CancellationToken cancellationToken);
}
