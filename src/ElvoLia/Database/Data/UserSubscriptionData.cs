/*
 * Holds the user's subscription details, with the token reset time persisted as a raw UTC tick
 * count in a private field and exposed through TokensResetDate. The parameterless constructor sets
 * empty strings, token counts of -1 and the minimum date. The copy constructor chains to it first,
 * so a null source keeps those values.
 */
using Newtonsoft.Json;
using System;
using UnityEngine;
using Logger = TicketProcessing.Logger;

namespace ElvoLia.Database.Data
{
    [Serializable]
    internal class UserSubscriptionData
    {
        [JsonProperty("Email")]
        [SerializeField]
        internal string Email;
        [JsonProperty("Subscription")]
        [SerializeField]
        internal string Subscription;
        [JsonProperty("TokensLeft")]
        [SerializeField]
        internal float TokensLeft;
        [JsonProperty("MaxTokens")]
        [SerializeField]
        internal int MaxTokens;
        [JsonProperty("tokensResetDateTicks")]
        [SerializeField]
        long tokensResetDateTicks;
        [JsonIgnore]
        internal DateTime TokensResetDate
        {
            // The getter always returns a UTC-kind DateTime built from the stored ticks.
            get => new DateTime(tokensResetDateTicks, DateTimeKind.Utc);
            // ToUniversalTime shifts a Local value by the machine's offset and treats an
            // Unspecified value as local, so pass UTC values to store them unchanged.
            set => tokensResetDateTicks = value.ToUniversalTime().Ticks;
        }

        internal UserSubscriptionData()
        {
            Email = string.Empty;
            Subscription = string.Empty;
            TokensLeft = -1;
            MaxTokens = -1;
            TokensResetDate = DateTime.MinValue;
        }

        internal UserSubscriptionData(UserSubscriptionData other) : this()
        {
            if (other == null)
            {
                Logger.LogNote("Trying to set missing subscription data");
                return;
            }

            Email = other.Email;
            Subscription = other.Subscription;
            TokensLeft = other.TokensLeft;
            MaxTokens = other.MaxTokens;
            // Copies the raw ticks rather than going through the property, so the value is not
            // converted a second time.
            tokensResetDateTicks = other.tokensResetDateTicks;
        }

        [JsonConstructor]
        internal UserSubscriptionData([JsonProperty("Email")] string email, [JsonProperty("Subscription")] string subscription, [JsonProperty("TokensLeft")] float tokensLeft, [JsonProperty("MaxTokens")] int maxTokens, [JsonProperty("tokensResetDateTicks")] long tokensResetDateTicks)
        {
            Email = email;
            Subscription = subscription;
            TokensLeft = tokensLeft;
            MaxTokens = maxTokens;
            this.tokensResetDateTicks = tokensResetDateTicks;
        }
    }
}
