/*
 * Exception that keeps a separate reason string, returned by GetDetail, and builds its message
 * around that reason when no message is given.
 */
using System;
using ElvoLia.Unity;

namespace App.Factories
{
    internal sealed class ObjectLoadException : Exception
    {
        private readonly string detail;

        internal string GetDetail()
        {
            return detail;
        }

        internal ObjectLoadException(string reason, string message)
            : base(string.IsNullOrEmpty(message) ? EditorCore.a("ņņņŔŔŕŖŚśņņņż1pomoekf|}`03OP") + reason + EditorCore.a("ŌFpomoe") : message)
        {
            detail = reason;
        }
    }
}
