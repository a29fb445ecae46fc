/*
 * Declares four exception types that only forward a message to Exception. Callers can tell failure
 * kinds apart by catch clause rather than by parsing message text.
 */
using System;
using System.Net.Http;
using UnityEngine;
using System.Runtime.CompilerServices;
using UnityEngine.Networking;
using Newtonsoft.Json;

namespace ElvoLia
{
    public class BadRequestException : Exception { public BadRequestException(string message) : base(message) { } }
    public class InvalidVersionException : Exception { public InvalidVersionException(string message) : base(message) { } }
    public class InvalidAPIKeyException : Exception { public InvalidAPIKeyException(string message) : base(message) { } }
    public class PaymentRequiredException : Exception { public PaymentRequiredException(string message) : base(message) { } }
}
