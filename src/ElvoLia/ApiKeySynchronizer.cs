using System;
using AnimatorExport;
using ElvoLia.Database.Data;
using ElvoLia.UI;
using TicketProcessing;

namespace ElvoLia
{
    /// <summary>
    /// The state of the account notice: connected, failed, invalid or removed.
    /// </summary>
    internal class ApiKeyNotifications
    {
        internal NotificationState State { get; private set; }

        internal void SetState(NotificationState state)
        {
            State = state;
        }
    }

    /// <summary>
    /// Keeps the stored API key, the subscription and the account notice in step with the
    /// backend. A key is stored only after the backend answered for it with a subscription.
    /// </summary>
    internal class ApiKeySynchronizer
    {
        private readonly IProjectSession _session;

        internal ApiKeyNotifications Notifications { get; } = new ApiKeyNotifications();

        internal ApiKeySynchronizer(IProjectSession session)
        {
            _session = session;
            UpdateNotificationsStatus();
        }

        /// <summary>
        /// Takes a subscription fetched elsewhere.
        /// </summary>
        internal void ApplySubscription(UserSubscriptionData subscription)
        {
            if (subscription == null)
            {
                Notifications.SetState(NotificationState.SomethingWentWrong);
                return;
            }

            _session.SetSubscription(subscription);
            Notifications.SetState(NotificationState.Connected);
        }

        /// <summary>
        /// Asks the backend for the subscription of the key. On an answer the key, the subscription
        /// and the logged-in flag are stored; the callback gets whether that happened.
        /// </summary>
        internal async void RefreshTokenUsageForSettings(string apiKey, bool showSyncingOverlay, Action<bool> onFinished)
        {
            bool success = false;
            try
            {
                IProcessingClient client = new ApiClient(apiKey, _session.GetLastError());
                UserSubscriptionData subscription = await client.GetUserSubscription(apiKey);
                if (subscription != null)
                {
                    _session.SetLocale(apiKey);
                    _session.SetDirty(true);
                    ApplySubscription(subscription);
                    success = true;
                }
                else
                {
                    Notifications.SetState(NotificationState.Invalid);
                }
            }
            catch (Exception e)
            {
                Notifications.SetState(NotificationState.SomethingWentWrong);
                Logger.LogDetail(e.Message);
            }

            onFinished?.Invoke(success);
        }

        /// <summary>
        /// Refreshes the subscription of the stored key, for the token counts after a request.
        /// </summary>
        internal void RefreshTokenUsage()
        {
            string apiKey = _session.GetLocale();
            if (string.IsNullOrEmpty(apiKey))
            {
                return;
            }

            RefreshTokenUsageForSettings(apiKey, false, null);
        }

        /// <summary>
        /// Without a stored key the notice is removed; with one and no notice yet, it is connected.
        /// </summary>
        internal void UpdateNotificationsStatus()
        {
            if (string.IsNullOrEmpty(_session?.GetLocale()))
            {
                Notifications.SetState(NotificationState.Removed);
            }
            else if (Notifications.State == NotificationState.None || Notifications.State == NotificationState.Removed)
            {
                Notifications.SetState(NotificationState.Connected);
            }
        }
    }
}
