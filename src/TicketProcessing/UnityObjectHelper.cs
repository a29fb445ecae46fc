/*
 * Validate accepts any Unity object and returns without examining it.
 */
using System;
using UnityEngine;
using ElvoLia;

namespace TicketProcessing
{
    internal static class UnityObjectHelper
    {
        internal static void Validate(UnityEngine.Object target)
        {
        }
    }
}
