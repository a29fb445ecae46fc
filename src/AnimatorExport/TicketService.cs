/*
 * Turns a ticket's JSON patch into runnable actions, runs a ticket through a session, and
 * pretty-prints JSON for display. ParseTicketActions unwraps the patch text, deserializes it,
 * orders the parsed object modifications and passes them, with a process-data context holding the
 * patch, to the action builder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using App.AssetPaths;
using App.Config;
using Execution;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ElvoLia;
using ElvoLia.Parsing;
using ElvoLia.Tickets;

namespace AnimatorExport
{
    internal static class TicketService
    {
        internal static List<NimbleAction> ParseTicketActions(Ticket ticket, string json)
        {
            // Invalid JSON makes JToken.Parse throw here, and the exception reaches the caller.
            var patch = JsonConvert.DeserializeObject<ScenePatchData>(ExtractPatchJson(json));
            var locators = TicketActionBuilder.OrderModifications(ScenePatchParser.ParseObjectModificationExes(ticket, patch).Cast<IObjectLocator>().ToList());
            var processData = new TicketProcessData(ticket, CancellationToken.None, TaskScheduler.Current, null, 1f);
            processData.ScenePatch = patch;
            return TicketActionBuilder.CreateActions(locators, processData);
        }

        internal static Task<bool> RunTicketAsync(IProjectSession session, Ticket ticket)
        {
            var assetPaths = new AssetPathManager(PathProvider.GetRootPath());
            // The ticket is added to the session before the run starts, so the session already
            // holds it when the runner receives it.
            session.AddTicket(ticket);
            return ActionRunner.RunAsync(session, ticket, assetPaths);
        }

        internal static string FormatJson(string json)
        {
            if (string.IsNullOrWhiteSpace(json))
            {
                return string.Empty;
            }

            try
            {
                return JToken.Parse(json).ToString(Formatting.Indented);
            }
            catch
            {
                // Unparseable text is returned as given instead of failing the display.
                return json;
            }
        }


        private static string ExtractPatchJson(string json)
        {
            var token = JToken.Parse(json);
            // A JSON string token means the patch arrived encoded as a string, and its unescaped
            // content is the patch.
            if (token.Type == JTokenType.String)
            {
                return token.Value<string>();
            }

            var inner = token[Localization.StringTable.CU()];
            if (inner != null)
            {
                return inner.Type == JTokenType.String
                    ? inner.Value<string>()
                    : inner.ToString(Formatting.None);
            }

            return json;
        }
    }
}
