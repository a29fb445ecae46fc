/*
 * Calls to WriteRecord, AppendToken and AppendObject return without doing anything. TryParse
 * always sets state to null and returns false, so callers take their parse-failure path.
 */
using System.Text;
using ElvoLia;
using Newtonsoft.Json.Linq;

namespace TicketProcessing
{
    internal static class JsonTokenWriter
    {
        internal static void WriteRecord(string prefix, string callId, string currentNodeId, string state)
        {
        }

        private static bool TryParse(string text, out JToken state)
        {
            state = null;
            return false;
        }

        private static void AppendToken(StringBuilder builder, JToken state)
        {
        }

        private static void AppendObject(StringBuilder builder, JToken state)
        {
        }
    }
}
