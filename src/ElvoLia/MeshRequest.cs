/*
 * Holds a mesh request body built from a prompt and a character flag. The constructor always sets
 * is_client_request to true, while a default struct value leaves it false.
 */
using System;
using Newtonsoft.Json;

namespace ElvoLia
{
    [Serializable]
    public struct MeshRequest
    {
        public MeshRequest(string prompt, bool IsCharacter)
        {
            this.prompt = prompt;
            is_character = IsCharacter;
            is_client_request = true;
        }

        [JsonProperty("prompt")]
        public string prompt;

        [JsonProperty("is_character")]
        public bool is_character;

        [JsonProperty("is_client_request")]
        public bool is_client_request;
    }
}
