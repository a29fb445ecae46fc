/*
 * Provides four actions whose bodies are empty, for callers that need a callback that does
 * nothing. Any message argument is ignored.
 */
using UnityEditor;
using UnityEngine;
using ElvoLia;

namespace TicketProcessing
{
    internal static class NoOpActions
    {
        public static void NoopAction()
        {
        }

        public static void NoopActionWithMessage(string message)
        {
        }

        public static void NoopAltAction()
        {
        }

        public static void NoopAltActionWithMessage(string message)
        {
        }
    }
}
