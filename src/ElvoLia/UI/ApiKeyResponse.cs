using System;
using Newtonsoft.Json;

namespace ElvoLia.UI
{
    /// <summary>
    /// The login poll's reply: the API key issued for the login session.
    /// </summary>
    [Serializable]
    internal class ApiKeyResponse
    {
        [JsonProperty("APIKey")]
        public string APIKey;
    }
}
