using System;
using System.Diagnostics;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ElvoLia;
using ElvoLia.Tickets;
using ElvoLia.WebDataTypes;
using Formatting = Newtonsoft.Json.Formatting;

namespace AnimatorExport
{
    internal partial class ApiClient : global::TicketProcessing.IProcessingClient
    {
        private partial struct GenerateMeshForTicketState : IAsyncStateMachine
        {
            /// <summary>
            /// Resumable body of the mesh request for one ticket. State -1 is a fresh run or a
            /// running step, 0 is suspended on the direct mesh call, 1 is suspended on the HTTP
            /// fallback, and -2 is done.
            /// </summary>
            void IAsyncStateMachine.MoveNext()
            {
                int num = State;
                ApiClient client = Owner;
                GeneratedMeshResponse result;
                try
                {
                    // Branch test: state 0 means the mesh await is being resumed, so the direct
                    // mesh path runs again without re-reading the settings. Any other state except
                    // 1 goes direct only when the settings report both enabled and ready. State 1
                    // always resumes the HTTP fallback path, even if the settings have changed
                    // during the await.
                    if (num == 0 || (num != 1 && global::TicketProcessing.GlobalState.Settings.UseMockNewModelGen
                                                && global::TicketProcessing.GlobalState.Settings.DevMode))
                    {
                        TaskAwaiter<GeneratedMeshResponse> awaiter;
                        if (num != 0)
                        {
                            // The ticket, request and asset id are passed to the client's own mesh
                            // method. This state machine only adds the settings gate and the HTTP
                            // fallback around that call.
                            awaiter = client.GenerateMesh(Ticket, Request, AssetId).GetAwaiter();
                            if (!awaiter.IsCompleted)
                            {
                                // The awaiter is stored in a field before the continuation is
                                // registered. On resume it is read back and reset to default, so
                                // the completed task is not held.
                                num = (State = 0);
                                meshAwaiter = awaiter;
                                Builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
                                return;
                            }
                        }
                        else
                        {
                            awaiter = meshAwaiter;
                            meshAwaiter = default(TaskAwaiter<GeneratedMeshResponse>);
                            num = (State = -1);
                        }
                        result = awaiter.GetResult();
                    }
                    else
                    {
                        TaskAwaiter<string> replyAwaiter;
                        if (num != 1)
                        {
                            // Fallback path. It posts the request to the backend and builds the
                            // mesh response from the reply text. The label is kept in a field
                            // because the reply log line after the await uses it again.
                            label = ApiClient.baseUrl + global::Localization.StringTable.GetString3051();
                            global::TicketProcessing.Logger.LogFlagged(string.Concat(global::Localization.StringTable.GetString3052(), label, global::Localization.StringTable.GetString3042(), JsonConvert.SerializeObject(Request)), false);
                            // This route uses the retrying send with an argument of 300, where the
                            // search routes use the single-attempt send. The request is logged
                            // before sending, so a failed call still leaves the outgoing JSON in
                            // the log.
                            replyAwaiter = ApiClient.ComposeMessageWithRetryAsync(label, Request, 300).GetAwaiter();
                            if (!replyAwaiter.IsCompleted)
                            {
                                num = (State = 1);
                                textAwaiter = replyAwaiter;
                                Builder.AwaitUnsafeOnCompleted(ref replyAwaiter, ref this);
                                return;
                            }
                        }
                        else
                        {
                            replyAwaiter = textAwaiter;
                            textAwaiter = default(TaskAwaiter<string>);
                            num = (State = -1);
                        }
                        string reply = replyAwaiter.GetResult();
                        global::TicketProcessing.Logger.LogFlagged(string.Concat(global::Localization.StringTable.GetString3053(), label, global::Localization.StringTable.GetString3045(), reply), false);
                        // Re-indenting the reply is only for the highlighted log entry. A reply
                        // that is not JSON is swallowed here, so the typed parse below still runs.
                        try
                        {
                            object parsed = JsonConvert.DeserializeObject<object>(reply);
                            string indented = JsonConvert.SerializeObject(parsed, Formatting.Indented);
                            global::TicketProcessing.Logger.LogHighlight(string.Concat(global::Localization.StringTable.GetString3029(), AssetId), indented);
                        }
                        catch
                        {
                        }
                        // Only a JsonException is turned into an empty result, whose URLs callers
                        // test for blanks. Any other exception reaches the outer catch and faults
                        // the task.
                        try
                        {
                            result = JsonConvert.DeserializeObject<GeneratedMeshResponse>(reply);
                        }
                        catch (JsonException ex)
                        {
                            global::TicketProcessing.Logger.LogDetail(string.Concat(global::Localization.StringTable.GetString3054(), ex.Message));
                            result = default(GeneratedMeshResponse);
                        }
                    }
                }
                catch (Exception ex3)
                {
                    Exception exception = ex3;
                    // State -2 marks the machine finished. The label field is cleared on both the
                    // fault and the success exits, so the state machine does not keep the URL
                    // string alive.
                    State = -2;
                    label = null;
                    Builder.SetException(exception);
                    return;
                }
                State = -2;
                label = null;
                Builder.SetResult(result);
            }

            [DebuggerHidden]
            void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine x)
            {
                Builder.SetStateMachine(x);
            }
        }

        /// <summary>
        /// Chat request over the ticket's session history. The reply goes through ParseQueryResult,
        /// and the text is logged under the session key before it is returned.
        /// </summary>
        private struct ChatRequestStateMachine : IAsyncStateMachine
        {
            public int State;

            public AsyncTaskMethodBuilder<string> Builder;

            public ApiClient Owner;

            public Ticket Ticket;

            public string SessionKey;

            public string Role;

            public ChatHistory History;

            private TaskAwaiter<string> historyAwaiter;

            void IAsyncStateMachine.MoveNext()
            {
                int num = State;
                ApiClient client = Owner;
                string result;
                try
                {
                    TaskAwaiter<string> awaiter;
                    if (num != 0)
                    {
                        awaiter = client.ProcessChatWithHistoryAsync(global::Localization.StringTable.GetString3055(), Ticket, SessionKey, Role, History).GetAwaiter();
                        if (!awaiter.IsCompleted)
                        {
                            num = (State = 0);
                            historyAwaiter = awaiter;
                            Builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
                            return;
                        }
                    }
                    else
                    {
                        awaiter = historyAwaiter;
                        historyAwaiter = default(TaskAwaiter<string>);
                        num = (State = -1);
                    }
                    string reply = ApiClient.ParseQueryResult(awaiter.GetResult());
                    // The log tag is the session key joined with the upload label, which keeps
                    // entries from different sessions apart in the log.
                    global::TicketProcessing.Logger.LogAlternate(string.Concat(SessionKey, global::Localization.StringTable.GetString741(), global::TicketProcessing.Logger.UploadText), reply);
                    result = reply;
                }
                catch (Exception ex)
                {
                    Exception exception = ex;
                    State = -2;
                    Builder.SetException(exception);
                    return;
                }
                State = -2;
                Builder.SetResult(result);
            }

            [DebuggerHidden]
            void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine x)
            {
                Builder.SetStateMachine(x);
            }
        }

        /// <summary>
        /// Sends the ticket data with its process key and history under a fixed prompt key. The
        /// parsed reply is logged as a hint.
        /// </summary>
        private struct ClassifyTicketState : IAsyncStateMachine
        {
            public int State;

            public AsyncTaskMethodBuilder<string> Builder;

            public ApiClient Owner;

            public TicketProcessData ProcessData;

            public string ProcessKey;

            public ChatHistory History;

            private TaskAwaiter<string> processAwaiter;

            void IAsyncStateMachine.MoveNext()
            {
                int num = State;
                ApiClient client = Owner;
                string result;
                try
                {
                    TaskAwaiter<string> awaiter;
                    if (num != 0)
                    {
                        awaiter = client.ProcessChatWithTicketDataAsync(global::Localization.StringTable.GetString3056(), ProcessData, ProcessKey, History).GetAwaiter();
                        if (!awaiter.IsCompleted)
                        {
                            num = (State = 0);
                            processAwaiter = awaiter;
                            Builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
                            return;
                        }
                    }
                    else
                    {
                        awaiter = processAwaiter;
                        processAwaiter = default(TaskAwaiter<string>);
                        num = (State = -1);
                    }
                    string reply = ApiClient.ParseQueryResult(awaiter.GetResult());
                    global::TicketProcessing.Logger.LogHighlight(global::TicketProcessing.Logger.HintText, reply);
                    result = reply;
                }
                catch (Exception ex)
                {
                    Exception exception = ex;
                    State = -2;
                    Builder.SetException(exception);
                    return;
                }
                State = -2;
                Builder.SetResult(result);
            }

            [DebuggerHidden]
            void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine x)
            {
                Builder.SetStateMachine(x);
            }
        }

        /// <summary>
        /// Same request shape as the classify call, but the reply goes through
        /// ResponseTextExtractor instead of ParseQueryResult. Keep these two apart if the backend
        /// reply format changes.
        /// </summary>
        private struct FormatRequestStateMachine : IAsyncStateMachine
        {
            public int State;

            public AsyncTaskMethodBuilder<string> Builder;

            public ApiClient Owner;

            public TicketProcessData ProcessData;

            public string Identifier;

            public ChatHistory History;

            private TaskAwaiter<string> formatAwaiter;

            void IAsyncStateMachine.MoveNext()
            {
                int num = State;
                ApiClient client = Owner;
                string result;
                try
                {
                    TaskAwaiter<string> awaiter;
                    if (num != 0)
                    {
                        awaiter = client.ProcessChatWithTicketDataAsync(global::Localization.StringTable.GetString3057(), ProcessData, Identifier, History).GetAwaiter();
                        if (!awaiter.IsCompleted)
                        {
                            num = (State = 0);
                            formatAwaiter = awaiter;
                            Builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
                            return;
                        }
                    }
                    else
                    {
                        awaiter = formatAwaiter;
                        formatAwaiter = default(TaskAwaiter<string>);
                        num = (State = -1);
                    }
                    string reply = global::TicketProcessing.ResponseTextExtractor.ExtractText(awaiter.GetResult());
                    global::TicketProcessing.Logger.LogHighlight(global::TicketProcessing.Logger.LabelText, reply);
                    result = reply;
                }
                catch (Exception ex)
                {
                    Exception exception = ex;
                    State = -2;
                    Builder.SetException(exception);
                    return;
                }
                State = -2;
                Builder.SetResult(result);
            }

            [DebuggerHidden]
            void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine x)
            {
                Builder.SetStateMachine(x);
            }
        }

        /// <summary>
        /// Ticket-data request whose parsed reply is logged under the tooltip label.
        /// </summary>
        private struct ProcessInputState : IAsyncStateMachine
        {
            public int State;

            public AsyncTaskMethodBuilder<string> Builder;

            public ApiClient Owner;

            public TicketProcessData ProcessData;

            public string RequestKey;

            public ChatHistory History;

            private TaskAwaiter<string> sendAwaiter;

            void IAsyncStateMachine.MoveNext()
            {
                int num = State;
                ApiClient client = Owner;
                string result;
                try
                {
                    TaskAwaiter<string> awaiter;
                    if (num != 0)
                    {
                        awaiter = client.ProcessChatWithTicketDataAsync(global::Localization.StringTable.GetString3058(), ProcessData, RequestKey, History).GetAwaiter();
                        if (!awaiter.IsCompleted)
                        {
                            num = (State = 0);
                            sendAwaiter = awaiter;
                            Builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
                            return;
                        }
                    }
                    else
                    {
                        awaiter = sendAwaiter;
                        sendAwaiter = default(TaskAwaiter<string>);
                        num = (State = -1);
                    }
                    string reply = ApiClient.ParseQueryResult(awaiter.GetResult());
                    global::TicketProcessing.Logger.LogHighlight(global::TicketProcessing.Logger.TooltipText, reply);
                    result = reply;
                }
                catch (Exception ex)
                {
                    Exception exception = ex;
                    State = -2;
                    Builder.SetException(exception);
                    return;
                }
                State = -2;
                Builder.SetResult(result);
            }

            [DebuggerHidden]
            void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine x)
            {
                Builder.SetStateMachine(x);
            }
        }

        /// <summary>
        /// Ticket-data request whose parsed reply is logged under the caption label.
        /// </summary>
        private struct ExplainState : IAsyncStateMachine
        {
            public int State;

            public AsyncTaskMethodBuilder<string> Builder;

            public ApiClient Owner;

            public TicketProcessData ProcessData;

            public string RequestKey;

            public ChatHistory History;

            private TaskAwaiter<string> sendAwaiter;

            void IAsyncStateMachine.MoveNext()
            {
                int num = State;
                ApiClient client = Owner;
                string result;
                try
                {
                    TaskAwaiter<string> awaiter;
                    if (num != 0)
                    {
                        awaiter = client.ProcessChatWithTicketDataAsync(global::Localization.StringTable.GetString3059(), ProcessData, RequestKey, History).GetAwaiter();
                        if (!awaiter.IsCompleted)
                        {
                            num = (State = 0);
                            sendAwaiter = awaiter;
                            Builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
                            return;
                        }
                    }
                    else
                    {
                        awaiter = sendAwaiter;
                        sendAwaiter = default(TaskAwaiter<string>);
                        num = (State = -1);
                    }
                    string reply = ApiClient.ParseQueryResult(awaiter.GetResult());
                    global::TicketProcessing.Logger.LogHighlight(global::TicketProcessing.Logger.CaptionText, reply);
                    result = reply;
                }
                catch (Exception ex)
                {
                    Exception exception = ex;
                    State = -2;
                    Builder.SetException(exception);
                    return;
                }
                State = -2;
                Builder.SetResult(result);
            }

            [DebuggerHidden]
            void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine x)
            {
                Builder.SetStateMachine(x);
            }
        }

        /// <summary>
        /// Chooses one of three search routes from the type resolved from the query summary: audio,
        /// animation, or the general typed search. The request body differs per route.
        /// </summary>
        private struct SendRequestState : IAsyncStateMachine
        {
            public int State;

            public AsyncTaskMethodBuilder<string> Builder;

            public App.Factories.LabelInfo Query;

            public string CacheKey;

            /// <summary>
            /// This flag is kept across the await because the reply shaping after it depends on
            /// which route was used.
            /// </summary>
            private bool isAnimation;

            private TaskAwaiter<string> searchAwaiter;

            void IAsyncStateMachine.MoveNext()
            {
                int num = State;
                string result;
                try
                {
                    TaskAwaiter<string> awaiter;
                    if (num != 0)
                    {
                        // The summary is trimmed, stripped of leading dots and lower-cased before
                        // the directory is resolved. This makes ".WAV" and "wav" resolve the same
                        // way. A null summary is treated as empty.
                        string assetType = global::Common.AssetFileImporter.ResolveDirectory((Query.GetSummary() ?? string.Empty).Trim().TrimStart('.')
                            .ToLowerInvariant());
                        // Either of two resolved names selects the audio route. The comparisons
                        // ignore case, so the result of ResolveDirectory does not need a fixed
                        // case.
                        bool isAudio = string.Equals(assetType, global::Localization.StringTable.GetString755(), StringComparison.OrdinalIgnoreCase)
                                    || string.Equals(assetType, global::Localization.StringTable.GetString756(), StringComparison.OrdinalIgnoreCase);
                        isAnimation = string.Equals(assetType, global::Localization.StringTable.GetString2559(), StringComparison.OrdinalIgnoreCase);
                        string url = ApiClient.baseUrl + (isAudio ? global::Localization.StringTable.GetString3062() : (isAnimation ? global::Localization.StringTable.GetString3061() : global::Localization.StringTable.GetString3060()));
                        // Only the audio and general bodies carry a result limit taken from the
                        // query priority. The animation body sends the title alone, with
                        // is_client_request set to false. The general body also sends the resolved
                        // type and the enabled flag as is_character.
                        object body = (isAudio
                            ? new AudioSearchRequestData
                                { query = Query.GetTitle(), k_limit = Query.GetPriority(), is_client_request = true }
                            : ((!isAnimation)
                                ? new RequestData
                                    { query = Query.GetTitle(), k_limit = Query.GetPriority(), type = assetType, is_character = Query.GetEnabled() }
                                : new AnimationSearchRequestData
                                    { query = Query.GetTitle(), is_client_request = false }));
                        string bodyJson = JsonConvert.SerializeObject(body);
                        global::TicketProcessing.Logger.LogFlagged(global::Localization.StringTable.GetString3063() + CacheKey + global::Localization.StringTable.GetString3041() + url + global::Localization.StringTable.GetString3042() + bodyJson, true);
                        awaiter = ApiClient.ComposeMessageAsync(url, body).GetAwaiter();
                        if (!awaiter.IsCompleted)
                        {
                            num = (State = 0);
                            searchAwaiter = awaiter;
                            Builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
                            return;
                        }
                    }
                    else
                    {
                        awaiter = searchAwaiter;
                        searchAwaiter = default(TaskAwaiter<string>);
                        num = (State = -1);
                    }
                    string reply = awaiter.GetResult();
                    // The animation route can answer with a single object. It is wrapped in a
                    // one-element array so callers always get a list. For example, {"id":1}
                    // becomes [{"id":1}]. A reply that is not JSON is passed on unchanged.
                    if (isAnimation)
                    {
                        try
                        {
                            JToken jToken = JToken.Parse(reply);
                            if (jToken.Type == JTokenType.Object)
                            {
                                reply = new JArray(jToken).ToString(Formatting.None, Array.Empty<JsonConverter>());
                            }
                        }
                        catch
                        {
                        }
                    }

                    // The reply is re-indented for the log and returned in that form. If it is not
                    // JSON, both the re-indent and the log entry are skipped, and the raw text is
                    // returned.
                    try
                    {
                        reply = JsonConvert.SerializeObject(JsonConvert.DeserializeObject<object>(reply),
                            Formatting.Indented);
                        global::TicketProcessing.Logger.LogAlternateTag(global::Localization.StringTable.GetString3064() + CacheKey, reply);
                    }
                    catch
                    {
                    }

                    result = reply;
                }
                catch (Exception ex)
                {
                    Exception exception = ex;
                    State = -2;
                    Builder.SetException(exception);
                    return;
                }
                State = -2;
                Builder.SetResult(result);
            }

            [DebuggerHidden]
            void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine x)
            {
                Builder.SetStateMachine(x);
            }
        }

        /// <summary>
        /// Requests a small texture. The fixed suffix is appended to the description, and the image
        /// size is fixed at 32 by 32 with no background. The direction comes from the string table.
        /// </summary>
        private struct GenerateTextureStateMachine : IAsyncStateMachine
        {
            public int State;

            public AsyncTaskMethodBuilder<string> Builder;

            public string Description;

            public string View;

            public Ticket Ticket;

            public string Context;

            private TaskAwaiter<string> textureAwaiter;

            void IAsyncStateMachine.MoveNext()
            {
                int num = State;
                string result;
                try
                {
                    TaskAwaiter<string> awaiter;
                    if (num != 0)
                    {
                        string url = ApiClient.baseUrl + global::Localization.StringTable.GetString3065();
                        string descriptionSuffix = global::Localization.StringTable.GetString3066();
                        TextureData data = new TextureData
                        {
                            texture_parameters = new TextureQueryParameters
                            {
                                description = Description + descriptionSuffix,
                                image_size = new ImageSizeParameter
                                {
                                    width = 32,
                                    height = 32
                                },
                                no_background = true,
                                view = View,
                                direction = global::Localization.StringTable.GetString185()
                            }
                        };
                        // The flag passed as true here is passed as false by the evaluator call.
                        // No cancellation token is supplied, so this request cannot be cancelled
                        // by the caller.
                        awaiter = ApiClient.SendPromptAsync(Ticket, url, Context, data, true, default(CancellationToken)).GetAwaiter();
                        if (!awaiter.IsCompleted)
                        {
                            num = (State = 0);
                            textureAwaiter = awaiter;
                            Builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
                            return;
                        }
                    }
                    else
                    {
                        awaiter = textureAwaiter;
                        textureAwaiter = default(TaskAwaiter<string>);
                        num = (State = -1);
                    }

                    result = ApiClient.ParseQueryResult(awaiter.GetResult());
                }
                catch (Exception ex)
                {
                    Exception exception = ex;
                    State = -2;
                    Builder.SetException(exception);
                    return;
                }

                State = -2;
                Builder.SetResult(result);
            }

            [DebuggerHidden]
            void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine x)
            {
                Builder.SetStateMachine(x);
            }
        }

        /// <summary>
        /// Texture search. The type is the normalised extension of the query value, and the limit
        /// comes from the query revision.
        /// </summary>
        private struct SendMessageState : IAsyncStateMachine
        {
            public int State;

            public AsyncTaskMethodBuilder<string> Builder;

            public App.Factories.RevisionedKey Query;

            public string CacheKey;

            private TaskAwaiter<string> searchAwaiter;

            void IAsyncStateMachine.MoveNext()
            {
                int num = State;
                string result;
                try
                {
                    TaskAwaiter<string> awaiter;
                    if (num != 0)
                    {
                        string url = ApiClient.baseUrl + global::Localization.StringTable.GetString3067();
                        string extension = ExtensionAssetHandler.NormalizeExtension(Query.Value());
                        object body = new TextureSearchRequestData
                        {
                            query = Query.Key(),
                            k_limit = Query.Revision(),
                            type = extension,
                            is_client_request = true
                        };
                        // The result of this serialisation is discarded. The request object itself
                        // is passed to the send.
                        JsonConvert.SerializeObject(body);
                        awaiter = ApiClient.ComposeMessageAsync(url, body).GetAwaiter();
                        if (!awaiter.IsCompleted)
                        {
                            num = (State = 0);
                            searchAwaiter = awaiter;
                            Builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
                            return;
                        }
                    }
                    else
                    {
                        awaiter = searchAwaiter;
                        searchAwaiter = default(TaskAwaiter<string>);
                        num = (State = -1);
                    }
                    // As with the other search routes, the indented text is returned when the
                    // reply is valid JSON, and the raw reply otherwise.
                    string reply = awaiter.GetResult();
                    try
                    {
                        reply = JsonConvert.SerializeObject(
                            JsonConvert.DeserializeObject<object>(reply),
                            Formatting.Indented);
                        global::TicketProcessing.Logger.LogAlternateTag(global::Localization.StringTable.GetString3068() + CacheKey, reply);
                    }
                    catch
                    {
                    }

                    result = reply;
                }
                catch (Exception ex)
                {
                    Exception exception = ex;
                    State = -2;
                    Builder.SetException(exception);
                    return;
                }
                State = -2;
                Builder.SetResult(result);
            }

            [DebuggerHidden]
            void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine x)
            {
                Builder.SetStateMachine(x);
            }
        }

        /// <summary>
        /// Ticket-data request that returns the raw reply and logs only an indented copy of it.
        /// </summary>
        private struct LogResultStateMachine : IAsyncStateMachine
        {
            public int State;

            public AsyncTaskMethodBuilder<string> Builder;

            public ApiClient Owner;

            public TicketProcessData ProcessData;

            public string Identifier;

            public ChatHistory History;

            private TaskAwaiter<string> logAwaiter;

            void IAsyncStateMachine.MoveNext()
            {
                int num = State;
                ApiClient client = Owner;
                string result;
                try
                {
                    TaskAwaiter<string> awaiter;
                    if (num != 0)
                    {
                        awaiter = client.ProcessChatWithTicketDataAsync(global::Localization.StringTable.GetString3069(), ProcessData, Identifier, History).GetAwaiter();
                        if (!awaiter.IsCompleted)
                        {
                            num = (State = 0);
                            logAwaiter = awaiter;
                            Builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
                            return;
                        }
                    }
                    else
                    {
                        awaiter = logAwaiter;
                        logAwaiter = default(TaskAwaiter<string>);
                        num = (State = -1);
                    }
                    string reply = awaiter.GetResult();
                    // The re-indent here is not wrapped in its own catch. A reply that is not JSON
                    // faults the whole task, even though the raw text was already received.
                    global::TicketProcessing.Logger.LogHighlight(global::TicketProcessing.Logger.SignText,
                        JsonConvert.SerializeObject(JsonConvert.DeserializeObject<object>(reply),
                            Formatting.Indented));
                    result = reply;
                }
                catch (Exception ex)
                {
                    Exception exception = ex;
                    State = -2;
                    Builder.SetException(exception);
                    return;
                }

                State = -2;
                Builder.SetResult(result);
            }

            [DebuggerHidden]
            void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine x)
            {
                Builder.SetStateMachine(x);
            }
        }

        /// <summary>
        /// Posts the ticket id, session id and token to the download route, then deserialises the
        /// reply into a payload.
        /// </summary>
        private struct DownloadPayloadStateMachine : IAsyncStateMachine
        {
            public int State;

            public AsyncTaskMethodBuilder<UnifiedDownloadPayload> Builder;

            public ApiClient Owner;

            public Ticket Ticket;

            public string Token;

            private TaskAwaiter<string> downloadAwaiter;

            void IAsyncStateMachine.MoveNext()
            {
                int num = State;
                ApiClient client = Owner;
                UnifiedDownloadPayload result;
                try
                {
                    TaskAwaiter<string> awaiter;
                    if (num != 0)
                    {
                        string url = ApiClient.baseUrl + global::Localization.StringTable.GetString3070();
                        awaiter = ApiClient
                            .ProcessMessagesAsync(url, Ticket.ID, Ticket.SessionID, Token).GetAwaiter();
                        if (!awaiter.IsCompleted)
                        {
                            num = (State = 0);
                            downloadAwaiter = awaiter;
                            Builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
                            return;
                        }
                    }
                    else
                    {
                        awaiter = downloadAwaiter;
                        downloadAwaiter = default(TaskAwaiter<string>);
                        num = (State = -1);
                    }

                    // A deserialisation failure is not caught here, so it faults the returned
                    // task. An empty or null reply can yield a null payload, and the log line then
                    // records that null.
                    UnifiedDownloadPayload unifiedDownloadPayload =
                        JsonConvert.DeserializeObject<UnifiedDownloadPayload>(awaiter.GetResult());
                    global::TicketProcessing.Logger.LogHighlight(global::TicketProcessing.Logger.ArchiveText,
                        JsonConvert.SerializeObject(unifiedDownloadPayload, Formatting.Indented));
                    result = unifiedDownloadPayload;
                }
                catch (Exception ex)
                {
                    Exception exception = ex;
                    State = -2;
                    Builder.SetException(exception);
                    return;
                }

                State = -2;
                Builder.SetResult(result);
            }

            [DebuggerHidden]
            void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine x)
            {
                Builder.SetStateMachine(x);
            }
        }

        /// <summary>
        /// Sends the evaluator input for the ticket and returns the parsed reply. The caller's
        /// cancellation token is passed through to the send.
        /// </summary>
        private struct EvaluatePromptStateMachine : IAsyncStateMachine
        {
            public int State;

            public AsyncTaskMethodBuilder<string> Builder;

            public UnifiedEvaluatorInputDto InputData;

            public Ticket Ticket;

            public string Key;

            public CancellationToken Cancellation;

            private TaskAwaiter<string> evalAwaiter;

            void IAsyncStateMachine.MoveNext()
            {
                int num = State;
                string result;
                try
                {
                    TaskAwaiter<string> awaiter;
                    if (num != 0)
                    {
                        string url = ApiClient.baseUrl + global::Localization.StringTable.GetString3071();
                        // A null input is replaced by an empty DTO, so the body always contains an
                        // inputData object.
                        UnifiedEvaluatorPromptData data = new UnifiedEvaluatorPromptData
                        {
                            inputData = InputData ?? new UnifiedEvaluatorInputDto()
                        };
                        awaiter = ApiClient.SendPromptAsync(Ticket, url, Key, data, false, Cancellation).GetAwaiter();
                        if (!awaiter.IsCompleted)
                        {
                            num = (State = 0);
                            evalAwaiter = awaiter;
                            Builder.AwaitUnsafeOnCompleted(ref awaiter, ref this);
                            return;
                        }
                    }
                    else
                    {
                        awaiter = evalAwaiter;
                        evalAwaiter = default(TaskAwaiter<string>);
                        num = (State = -1);
                    }
                    string reply = ApiClient.ParseQueryResult(awaiter.GetResult());
                    global::TicketProcessing.Logger.LogHighlight(global::TicketProcessing.Logger.EncodeText, reply);
                    result = reply;
                }
                catch (Exception ex)
                {
                    Exception exception = ex;
                    State = -2;
                    Builder.SetException(exception);
                    return;
                }

                State = -2;
                Builder.SetResult(result);
            }

            [DebuggerHidden]
            void IAsyncStateMachine.SetStateMachine(IAsyncStateMachine x)
            {
                Builder.SetStateMachine(x);
            }
        }

#if ELVOLIA_SECOND_COPY // second copy; the build uses GetPlanSummary in ApiClient.Posting.cs
        private partial struct GetPlanSummaryState : IAsyncStateMachine
        {
            public int State;

            public AsyncTaskMethodBuilder<UnifiedPlanSummaryResponsePayload> Builder;

            public ApiClient Owner;

            public Ticket Ticket;

            public string Key;

            private TaskAwaiter<string> PendingAwaiter;
        }
#endif
    }
}
