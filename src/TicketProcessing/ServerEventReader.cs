/*
 * Parses a text stream in the server-sent events line format and awaits a handler once per
 * completed event. ReadEventsAsync pulls lines through ReadLineAsync, which adds cancellation to
 * StreamReader line reads. It gathers data, event, id and retry fields until a blank line or the
 * end of the stream, then packs them into an immutable ServerEvent. Events are handled strictly in
 * order, since the next line is not read until the handler's task finishes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace TicketProcessing
{
    internal static class ServerEventReader
    {
        /// <summary>
        /// Cancellation is checked before every line and also interrupts a pending read. Exceptions
        /// from the handler propagate out and end the loop.
        /// </summary>
        internal static async Task ReadEventsAsync(Stream stream, Func<ServerEvent, CancellationToken, Task> handler, CancellationToken token = default(CancellationToken))
        {
            if (stream == null)
            {
                throw new ArgumentNullException("stream");
            }
            if (handler == null)
            {
                throw new ArgumentNullException("onMessage");
            }
            // leaveOpen true means disposing the reader leaves the caller's stream open, so the
            // caller keeps ownership of it. A byte order mark, if present, overrides the UTF-8
            // default.
            using (StreamReader reader = new StreamReader(stream, System.Text.Encoding.UTF8, detectEncodingFromByteOrderMarks: true, 1024, leaveOpen: true))
            {
                List<string> dataLines = new List<string>();
                string eventName = string.Empty;
                string lastId = string.Empty;
                string retry = string.Empty;
                // An event is dispatched only if its block held at least one data line. A block
                // with only "event: ping" and then a blank line is dropped.
                bool hasData = false;
                while (true)
                {
                    token.ThrowIfCancellationRequested();
                    string line = await ReadLineAsync(reader, token);
                    // At end of stream, a pending event with data is still delivered, even when no
                    // closing blank line was received.
                    if (line == null)
                    {
                        if (hasData)
                        {
                            await handler(new ServerEvent(eventName, string.Join("\n", dataLines), lastId, retry), token);
                        }
                        break;
                    }
                    if (line.Length == 0)
                    {
                        if (hasData)
                        {
                            await handler(new ServerEvent(eventName, string.Join("\n", dataLines), lastId, retry), token);
                        }
                        // Every field resets after a blank line. Each event therefore carries only
                        // the id and retry values seen in its own block.
                        dataLines.Clear();
                        eventName = string.Empty;
                        lastId = string.Empty;
                        retry = string.Empty;
                        hasData = false;
                        continue;
                    }
                    // Lines starting with a colon are comments and contribute nothing.
                    if (line[0] == ':')
                    {
                        continue;
                    }
                    // A line without a colon is treated as a field name with an empty value. A
                    // bare "data" line therefore adds an empty data line and marks the block as
                    // having data.
                    int colon = line.IndexOf(':');
                    string field = ((colon >= 0) ? line.Substring(0, colon) : line);
                    string value = ((colon >= 0) ? line.Substring(colon + 1) : string.Empty);
                    // Only one leading space is stripped: "data:  x" yields " x".
                    if (value.Length > 0 && value[0] == ' ')
                    {
                        value = value.Substring(1);
                    }
                    // Data lines are later joined with "\n": "data: a" followed by "data: b"
                    // delivers "a\nb". Unrecognized field names are ignored.
                    if (field == "data")
                    {
                        dataLines.Add(value);
                        hasData = true;
                    }
                    else if (field == "event")
                    {
                        eventName = value;
                    }
                    else if (field == "id")
                    {
                        // An id value containing a NUL character is ignored, and any earlier id in
                        // the same block is kept.
                        if (!value.Contains("\0"))
                        {
                            lastId = value;
                        }
                    }
                    else if (field == "retry")
                    {
                        retry = value;
                    }
                }
            }
        }

        /// <summary>
        /// StreamReader.ReadLineAsync takes no token, so the read is raced against a task that the
        /// token's registration completes. On cancellation the read task is abandoned without being
        /// awaited.
        /// </summary>
        private static async Task<string> ReadLineAsync(StreamReader reader, CancellationToken token)
        {
            Task<string> readTask = reader.ReadLineAsync();
            // A read that has already finished returns directly, without registering on the token.
            if (readTask.IsCompleted)
            {
                return await readTask;
            }
            // RunContinuationsAsynchronously keeps the cancelling thread, which runs the
            // registration callback, from also running the awaiting continuation inline.
            TaskCompletionSource<bool> cancelled = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            using (token.Register(delegate
            {
                cancelled.TrySetResult(result: true);
            }))
            {
                if (await Task.WhenAny(readTask, cancelled.Task) != readTask)
                {
                    throw new OperationCanceledException(token);
                }
                return await readTask;
            }
        }

        /// <summary>
        /// The constructor turns null arguments into empty strings, so the getters never return
        /// null.
        /// </summary>
        internal sealed class ServerEvent
        {
            private readonly string eventName;

            private readonly string data;

            private readonly string id;

            private readonly string retry;

            internal ServerEvent(string eventName, string data, string id, string retry)
            {
                this.eventName = eventName ?? string.Empty;
                this.data = data ?? string.Empty;
                this.id = id ?? string.Empty;
                this.retry = retry ?? string.Empty;
            }

            internal string GetEvent()
            {
                return eventName;
            }

            internal string GetData()
            {
                return data;
            }

            internal string GetId()
            {
                return id;
            }

            internal string GetRetry()
            {
                return retry;
            }
        }
    }
}
