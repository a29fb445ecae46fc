// A stand-in for the Unity host: where the UI stand-in reports an exception thrown by a callback.
using System;

namespace UnityEngine.UIElements
{
    internal static class UiLog
    {
        internal static void Exception(Exception ex)
        {
            Console.WriteLine(ex);
        }
    }
}
