/*
 * Drives a login popup inside a Unity editor UI Toolkit element. It shows either a logged-out or a
 * logged-in view, depending on whether the editor database returns a non-empty value from
 * GetLocale, which the sync code treats as the API key. The logged-in view fills user, email,
 * subscription and token labels from the stored subscription data. Login opens a browser URL
 * carrying a fresh GUID session id, then awaits ApiClient.QueryAsync for that id while an overlay
 * and a rotating spinner are shown. A parsed key goes to the editor's UISynchronizer, whose
 * callback SetupSyncFinished redraws the token area from the database.
 */
using System;
using System.Globalization;
using System.IO;
using AnimatorExport;
using App.AssetPaths;
using App.Config;
using Localization;
using ElvoLia.Database.Data;
using Newtonsoft.Json;
using TicketProcessing;
using UnityEditor;
using UnityEngine;
using UnityEngine.UIElements;
using Application = UnityEngine.Application;
using Logger = TicketProcessing.Logger;

namespace ElvoLia.UI
{
    public class ElvoLiaLoginPopupContent : NimbleVisualElement
    {
        protected override string UXML_FILE_PATH => StringTable.LoginPopupUxml();

        /// <summary>
        /// Each of these properties runs a fresh Q lookup on every access, so a name missing from
        /// the loaded UXML yields null at that moment rather than a cached element.
        /// </summary>
        private VisualElement LoggedOutView => this.Q<VisualElement>(StringTable.LoggedOutViewName());

        private VisualElement LoggedInView => this.Q<VisualElement>(StringTable.LoggedInViewName());

        private VisualElement loggedInState => this.Q<VisualElement>(StringTable.LoggedInStateName());

        private Label user => this.Q<Label>(StringTable.UserLabelName());

        private Label email => this.Q<Label>(StringTable.EmailLabelName());

        private Button logOut => this.Q<Button>(StringTable.LogOutButtonName());

        private Label subscription => this.Q<Label>(StringTable.SubscriptionLabelName());

        private Label tokensLeft => this.Q<Label>(StringTable.TokensLeftLabelName());

        private Label tokenResetDate => this.Q<Label>(StringTable.TokenResetDateLabelName());

        private VisualElement tokenDetails => this.Q<VisualElement>(StringTable.TokenDetailsName());

        private Button goToShop => this.Q<Button>(StringTable.GoToShopButtonName());

        private VisualElement noData => this.Q<VisualElement>(StringTable.NoDataName());

        /// <summary>
        /// Pulses the noData element; it is built once in the constructor with fixed timing
        /// arguments.
        /// </summary>
        private PulseAnimation _tokenBarTween;

        /// <summary>
        /// Unlike the properties above, these four elements are looked up once in the constructor
        /// and cached.
        /// </summary>
        Button loginButton;
        Button logoutButton;

        VisualElement spinner;
        VisualElement syncingOverlay;

        /// <summary>
        /// True only while WaitForApiKey is awaiting; it blocks a second Login and gates the
        /// spinner in OnUpdate.
        /// </summary>
        private bool _loggingIn;
        /// <summary>
        /// Spinner rotation in degrees, kept within 0 to below 360 by OnUpdate.
        /// </summary>
        private float _spinnerAngle;
        private const float SpinnerSpeed = 360f; // degrees per second
        private bool _stylesInitialized;
        private string _loginSessionId = StringTable.NotAvailable();

        internal ElvoLiaLoginPopupContent(ElvoLiaEditor editor) : base(editor)
        {
            InitializeStyles();

            loginButton = this.Q<Button>(StringTable.LoginButtonName());
            logoutButton = this.Q<Button>(StringTable.LogoutButtonName());
            syncingOverlay = this.Q<VisualElement>(StringTable.SyncingOverlayName());
            spinner = this.Q<VisualElement>(StringTable.LoadingSpinnerName());

            this.Q<Label>(StringTable.LoginInfoLabelName()).text = StringTable.LoginInfo();

            // loginButton and logoutButton run Login and the local Logout, while the separately
            // named logOut button runs LogOut, which only opens the GlobalState.Text05 URL.
            loginButton.clicked += Login;
            logoutButton.clicked += Logout;

            logOut.clicked += LogOut;
            goToShop.clicked += GoToShop;

            _tokenBarTween = new PulseAnimation(noData, 1.2f, 0.6f, 0.6f, 1f);

            // Setup picks the view from stored state; the sync call then refreshes token usage
            // without the overlay, but only if a key is already stored.
            Setup();
            TokenBarSynchronization(false);
            ShowLoginOverlay(false);
        }

        private void GoToShop()
        {
            PageNavigator.OpenUrl(GlobalState.Text06);
        }

        private void UpdateTokensUi(UserSubscriptionData data, bool loggedIn)
        {
            // All four conditions must hold to show token details, e.g. TokensLeft of -1 falls
            // back to the noData view and resets the labels to NotAvailable. Callers pass
            // db.IsDirty() as loggedIn.
            bool showLoggedIn = loggedIn && data != null && data.TokensLeft >= 0 && data.MaxTokens >= 0;
            noData.style.display = showLoggedIn ? DisplayStyle.None : DisplayStyle.Flex;

            if (tokenDetails != null)
            {
                tokenDetails.style.display = showLoggedIn ? DisplayStyle.Flex : DisplayStyle.None;
            }

            if (goToShop != null)
            {
                goToShop.style.display = showLoggedIn ? DisplayStyle.Flex : DisplayStyle.None;
            }

            if (!showLoggedIn)
            {
                if (subscription != null)
                {
                    subscription.text = StringTable.NotAvailable();
                }
                if (tokensLeft != null)
                {
                    tokensLeft.text = StringTable.NotAvailable();
                }
                if (tokenResetDate != null)
                {
                    tokenResetDate.text = StringTable.NotAvailable();
                    tokenResetDate.style.display = DisplayStyle.None;
                }
                return;
            }

            if (subscription != null)
            {
                // An empty or null subscription name is shown as the Free text.
                subscription.text = string.IsNullOrEmpty(data.Subscription) ? StringTable.Free() : data.Subscription;
            }
            if (tokensLeft != null)
            {
                // TokensFormat receives TokensLeft as {0} and MaxTokens as {1}, e.g. 40 and 100.
                tokensLeft.text = string.Format(StringTable.TokensFormat(), data.TokensLeft, data.MaxTokens);
            }

            RefreshTokenResetDateLabel(data);
        }

        private void LogOut()
        {
            PageNavigator.OpenUrl(GlobalState.Text05);
        }

        private void Login()
        {
            if (_loggingIn)
            {
                return;
            }
            // A new id per attempt; the same value goes into the browser URL and into the
            // QueryAsync call below.
            _loginSessionId = Guid.NewGuid().ToString();
            var url = GlobalState.Text03 + StringTable.LoginSessionQuery() + _loginSessionId;
            Logger.LogFlagged(StringTable.OpeningLoginUrl() + GlobalState.Text03, false);
            Application.OpenURL(url);
            WaitForApiKey(_loginSessionId);
        }

        /// <summary>
        /// async void, so Login does not wait for it; every exception from the query is caught
        /// here, and the finally block clears _loggingIn and hides the overlay on success and on
        /// failure.
        /// </summary>
        private async void WaitForApiKey(string sessionId)
        {
            _loggingIn = true;
            _spinnerAngle = 0f;
            ShowLoginOverlay(true);

            var content = string.Empty;
            string error = null;

            try
            {
                content = await ApiClient.QueryAsync(sessionId);
            }
            catch (Exception e)
            {
                // GetBaseException gives the innermost exception, whose message is appended to the
                // error log below.
                error = e.GetBaseException().Message;
            }
            finally
            {
                _loggingIn = false;
                ShowLoginOverlay(false);
            }

            // Covers both a failed query (content stays empty) and an empty reply; in the latter
            // case error is still null.
            if (string.IsNullOrEmpty(content))
            {
                Logger.LogUnityError(StringTable.GetString3126() + error);
                return;
            }

            var resp = ParseApiKeyResponse(content);
            if (resp == null || string.IsNullOrEmpty(resp.APIKey))
            {
                Logger.LogUnityError(StringTable.GetString3127());
                // Logs whether the object or only its key was missing, together with the raw
                // response text.
                Logger.LogNote(string.Format(StringTable.GetString3128(), resp == null, resp != null && string.IsNullOrEmpty(resp.APIKey), content));
                return;
            }

            // The fresh key is passed straight to the sync with the overlay shown; this method
            // does not write it to the database.
            TokenBarSynchronization(resp.APIKey, true);
        }

        private void ShowLoginOverlay(bool value)
        {
            if (syncingOverlay == null)
            {
                return;
            }
            syncingOverlay.style.display = value ? DisplayStyle.Flex : DisplayStyle.None;
        }

        /// <summary>
        /// Ensure USS is attached to this element (robust fallback if location changes)
        /// </summary>
        private void InitializeStyles()
        {
            // The flag is set before loading, so a load that throws is not retried on later calls.
            if (_stylesInitialized) return;
            _stylesInitialized = true;
            try
            {
                // The path joins the root path, the GlobalState.Text38 folder and the stylesheet
                // name, then is converted for AssetDatabase; any exception is swallowed and the
                // element keeps its UXML styling.
                var path = Path.Combine(PathProvider.GetRootPath(), GlobalState.Text38, StringTable.LoginStyles());
                var sheet = AssetDatabase.LoadAssetAtPath<StyleSheet>(AssetPathManager.ToAssetPath(path));
                if (sheet != null)
                {
                    styleSheets.Add(sheet);
                }
            }
            catch {}
        }

        protected override void OnUpdate(float deltaTime)
        {
            // When not logging in, base.OnUpdate is skipped as well.
            if (!_loggingIn || spinner == null)
            {
                return;
            }

            // At 60 frames per second deltaTime is about 0.0167, adding 6 degrees per frame; on
            // reaching 360 the angle wraps, e.g. 362 becomes 2. SpinnerSpeed doubles as the wrap
            // limit because it equals 360.
            _spinnerAngle += SpinnerSpeed * deltaTime;
            if (_spinnerAngle >= SpinnerSpeed)
            {
                _spinnerAngle -= SpinnerSpeed;
            }

            // The angle is negated, so the spinner turns the opposite way from increasing
            // rotation.
            spinner.style.rotate = new StyleRotate(new Rotate(new Angle(-_spinnerAngle)));
            base.OnUpdate(deltaTime);
        }

        private ApiKeyResponse ParseApiKeyResponse(string content)
        {
            try
            {
                // Malformed JSON is logged and returns null; a JSON null literal also gives null,
                // and WaitForApiKey handles both the same way.
                return JsonConvert.DeserializeObject<ApiKeyResponse>(content);
            }
            catch (Exception e)
            {
                Logger.LogUnityError(StringTable.ApiKeyParseError() + e.Message);
                return null;
            }
        }

        /// <summary>
        /// Resets the stored subscription to an empty object, writes NotAvailable to the locale and
        /// selected id, clears the dirty flag and marks notifications removed before Setup redraws
        /// the views.
        /// </summary>
        private void Logout()
        {
            var db = _elvoLiaEditor?.Database;
            if (db == null)
            {
                return;
            }
            db.SetSubscription(new UserSubscriptionData());
            db.SetLocale(StringTable.NotAvailable());
            db.SetSelectedId(StringTable.NotAvailable());
            db.SetDirty(false);
            _elvoLiaEditor?.UISynchronizer?.Notifications?.SetState(NotificationState.Removed);
            _elvoLiaEditor?.UISynchronizer?.UpdateNotificationsStatus();
            Setup();
        }

        /// <summary>
        /// Does nothing unless a value is stored and the logged-in view is currently displayed.
        /// </summary>
        internal void RefreshUserDetails()
        {
            var db = _elvoLiaEditor?.Database;
            if (db == null)
            {
                return;
            }

            if (!string.IsNullOrEmpty(db.GetLocale()) && this.LoggedInView != null && this.LoggedInView.style.display == DisplayStyle.Flex)
            {
                BarAreaTween();
                UpdateTokensUi(db.GetSubscription(), db.IsDirty());
            }
        }

        private void LoggedIn()
        {
            if (this.LoggedOutView != null)
            {
                this.LoggedOutView.style.display = DisplayStyle.None;
            }
            if (this.LoggedInView != null)
            {
                this.LoggedInView.style.display = DisplayStyle.Flex;
                // loggedInState is shown and hidden together with LoggedInView.
                this.loggedInState.style.display = DisplayStyle.Flex;
            }
            BarAreaTween();
        }

        private void LoggedOut()
        {
            if (this.LoggedOutView != null)
            {
                this.LoggedOutView.style.display = DisplayStyle.Flex;
            }
            if (this.LoggedInView != null)
            {
                this.LoggedInView.style.display = DisplayStyle.None;
                this.loggedInState.style.display = DisplayStyle.None;
            }
            if (this.user != null)
            {
                user.text = StringTable.NotAvailable();
            }
            if (this.email != null)
            {
                email.text = StringTable.NotAvailable();
            }

            // Passing null and false sends the token area down its NotAvailable branch.
            UpdateTokensUi(null, false);
        }

        /// <summary>
        /// The database being absent and GetLocale being empty both lead to the logged-out view.
        /// </summary>
        private void Setup()
        {
            var db = _elvoLiaEditor?.Database;
            if (db == null)
            {
                LoggedOut();
                return;
            }

            if (string.IsNullOrEmpty(db.GetLocale()))
            {
                LoggedOut();
                return;
            }

            LoggedIn();
            UpdateTokensUi(db.GetSubscription(), db.IsDirty());
        }

        /// <summary>
        /// Fills the email label from the stored subscription email and the user label from the
        /// part before '@'; without a database both show NotAvailable.
        /// </summary>
        private void BarAreaTween()
        {
            if (this.email == null)
            {
                return;
            }
            var db = _elvoLiaEditor?.Database;
            if (db == null)
            {
                email.text = StringTable.NotAvailable();
                if (this.user != null)
                {
                    user.text = StringTable.NotAvailable();
                }
                return;
            }
            var emailVal = db.GetSubscription()?.Email ?? StringTable.NotAvailable();
            email.text = emailVal;
            if (this.user != null)
            {
                user.text = SplitAtAtAndReturnOnlyFirst(emailVal);
            }
        }

        private void RefreshTokenResetDateLabel(UserSubscriptionData data)
        {
            if (this.tokenResetDate == null)
            {
                return;
            }

            // DateTime.MinValue means no reset date, so the label is hidden.
            if (data == null || data.TokensResetDate == DateTime.MinValue)
            {
                tokenResetDate.text = StringTable.NotAvailable();
                tokenResetDate.style.display = DisplayStyle.None;
                return;
            }

            // The date is converted to local time, then formatted with the invariant culture so
            // the output does not depend on the machine's culture settings.
            DateTime resetDateLocal = data.TokensResetDate.ToLocalTime();
            var formatted = resetDateLocal.ToString(StringTable.DateTimeFormat(), CultureInfo.InvariantCulture);
            tokenResetDate.text = $"{StringTable.ResetDateInfo()}{formatted}{StringTable.ResetDateSuffix()}";
            tokenResetDate.style.display = DisplayStyle.Flex;
        }

        /// <summary>
        /// Reads the stored key and returns silently when there is none, so the constructor call
        /// has no effect for a logged-out user.
        /// </summary>
        private void TokenBarSynchronization(bool w)
        {
            var db = _elvoLiaEditor?.Database;
            if (db == null)
            {
                return;
            }
            var apiKey = db.GetLocale();
            if (string.IsNullOrEmpty(apiKey))
            {
                return;
            }
            TokenBarSynchronization(apiKey, w);
        }

        private void TokenBarSynchronization(string apiKey, bool showSyncingOverlay)
        {
            if (string.IsNullOrEmpty(apiKey))
            {
                return;
            }

            var ui = _elvoLiaEditor?.UISynchronizer;
            if (ui == null)
            {
                return;
            }

            // SetupSyncFinished is handed over as the completion callback; its bool decides
            // whether the logged-in view is shown.
            ui.RefreshTokenUsageForSettings(apiKey, showSyncingOverlay, SetupSyncFinished);
        }

        private static string SplitAtAtAndReturnOnlyFirst(string email)
        {
            if (string.IsNullOrEmpty(email))
            {
                return StringTable.NotAvailable();
            }
            // "name@host" gives "name"; with no '@', or with '@' as the first character (idx 0),
            // the whole string is returned.
            int idx = email.IndexOf('@');
            if (idx > 0)
            {
                return email.Substring(0, idx);
            }
            return email;
        }

        /// <summary>
        /// The token area is redrawn from the database whatever the result; output only adds the
        /// switch to the logged-in view.
        /// </summary>
        private void SetupSyncFinished(bool output)
        {
            var db = _elvoLiaEditor?.Database;
            if (db == null)
            {
                return;
            }

            var sub = db.GetSubscription();
            var hasLogin = db.IsDirty();
            UpdateTokensUi(sub, hasLogin);

            if (output)
            {
                LoggedIn();
            }
        }
    }
}
