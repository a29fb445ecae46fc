/*
 * Holds the editor-wide configuration for ticket processing. GlobalState keeps one GlobalsData and
 * a SettingsView built from it behind a single lock, creates both lazily on first use, and also
 * carries fixed limits and text values read once from StringTable. GlobalsData is the serializable
 * record of flags, and it copies, compares and resets itself by reflecting over its own fields.
 * Callers read settings through GlobalState.Settings or take an independent copy with LoadGlobals.
 * SubscriptionRefresher fetches the user's subscription and hands it first to the session and then
 * to the ApiKeySynchronizer, and GroupAttribute tags a method with a label.
 */
using System;
using System.Collections.Generic;
using AnimatorExport;
using App.AssetPaths;
using Localization;
using ElvoLia;
using ElvoLia.Database.Data;
using Newtonsoft.Json;
using TicketProcessing;
using UnityEditor;
using UnityEngine;

namespace TicketProcessing
{
    /// <summary>
    /// Every read or write of globals and settingsView happens while syncRoot is held, so the pair
    /// is created or replaced together under the lock. IsReady and StatusMessage are read without
    /// it.
    /// </summary>
    internal static class GlobalState
    {
        /// <summary>
        /// Shared instance that is not handed out directly: LoadGlobals returns a clone, so edits
        /// made by callers never reach it.
        /// </summary>
        private static GlobalsData globals;
        /// <summary>
        /// Built from globals by SetGlobals and replaced whenever globals is; until then, Settings
        /// returns this same instance to every caller.
        /// </summary>
        private static SettingsView settingsView;
        private static bool isReady;
        /// <summary>
        /// Lock object for globals and settingsView; EnsureInitialized and SetGlobals assume the
        /// caller already holds it.
        /// </summary>
        private static readonly object syncRoot = new object();
        private static string statusMessage = string.Empty;
        /// <summary>
        /// Compile-time constants: the compiler copies each value into every place that reads it,
        /// so a change takes effect only in code that is rebuilt afterwards.
        /// </summary>
        internal const int MajorVersion = 1;
        internal const string PluginVersion = "0.9.6";
        internal const int ColumnCount = 6;
        internal const float FadeDuration = 3f;
        internal const int RetryLimit = 3;
        internal const int MinimumBatchSize = 1;
        internal const int SegmentCount = 1;
        internal const int TimeoutSeconds = 15;
        internal const float ScaleFactor = 6f;
        internal const float SpacingFactor = 3.5f;
        internal const int MaxItemsPerPage = 5;
        internal const int MaxFileBytes = 100000;
        internal const int MaxCharacters = 250000;
        internal const int MaxTotalBytes = 300000000;
        internal const int ChunkSize = 150000;
        internal const int BufferSize = 150000;
        internal const int MaxPayloadSize = 525000;
        internal const int PollIntervalMs = 5000;
        internal const int DefaultPageSize = 20;
        internal const int MaxAttempts = 3;
        internal const int MaxBatchCount = 200;
        internal const int BatchSize = 100;
        internal const int KeyLength = 32;
        internal const int IndentWidth = 20;
        internal const int ListPreviewLength = 50;
        internal const int WeekdayCount = 7;
        internal const int TopResultCount = 5;
        internal const int CacheSeconds = 300;
        internal const int DefaultIndex = 0;
        internal const int InitialOffset = 0;
        internal const bool UseLegacyFormat = false;
        internal const int DelayMs = 15000;
        internal const int MaxRequestBytes = 92000;
        internal const int MaxQueryRows = 10000;
        internal const int QualityPercent = 75;
        internal const int NoneSentinel = -999999;
        /// <summary>
        /// Each TextNN value is read from StringTable once, when the type is first initialized, and
        /// the same string is returned on every later access.
        /// </summary>
        internal static readonly string Text01 = StringTable.EI();
        internal static readonly string Text02 = StringTable.Ei();
        internal static readonly string Text03 = StringTable.EJ();
        internal static readonly string Text04 = StringTable.Ej();
        internal static readonly string Text05 = StringTable.EK();
        internal static readonly string Text06 = StringTable.EK();
        internal static readonly string Text07 = StringTable.Ek();
        internal static readonly string Text08 = StringTable.EL();
        internal static readonly string Text09 = StringTable.El();
        internal static readonly string Text10 = StringTable.EM();
        internal static readonly string Text11 = StringTable.Em();
        internal static readonly string Text12 = StringTable.EN();
        internal static readonly string Text13 = StringTable.En();
        internal static readonly string Text14 = StringTable.EO();
        internal static readonly string Text15 = StringTable.Eo();
        internal static readonly string Text16 = StringTable.EP();
        internal static readonly string Text17 = StringTable.Ep();
        internal static readonly string Text18 = StringTable.EQ();
        internal static readonly string Text19 = StringTable.Eq();
        internal static readonly string Text20 = StringTable.ER();
        internal static readonly string Text21 = StringTable.Er();
        internal static readonly string Text22 = StringTable.ES();
        internal static readonly string Text23 = StringTable.Es();
        internal static readonly string Text24 = StringTable.ET();
        internal static readonly string Text25 = StringTable.Et();
        internal static readonly string Text26 = StringTable.EU();
        internal static readonly string Text27 = StringTable.Eu();
        internal static readonly string Text28 = StringTable.EV();
        internal static readonly string Text29 = StringTable.Ev();
        internal static readonly string Text30 = StringTable.EW();
        internal static readonly string Text31 = StringTable.Ew();
        internal static readonly string Text32 = StringTable.EX();
        internal static readonly string Text33 = StringTable.Ex();
        internal static readonly string Text34 = StringTable.EY();
        internal static readonly string Text35 = StringTable.bS();
        internal static readonly string Text36 = StringTable.EL();
        internal static readonly string Text37 = StringTable.Ey();
        internal static readonly string Text38 = StringTable.EZ();
        internal static readonly string Text39 = StringTable.Ez();
        internal static readonly string Text40 = StringTable.eA();
        internal static readonly string Text41 = StringTable.ea();
        internal static readonly string Text42 = StringTable.eB();
        internal static readonly string Text43 = StringTable.eb();
        internal static readonly string Text44 = StringTable.eC();
        internal static readonly string Text45 = StringTable.ec();
        internal static readonly string Text46 = StringTable.eD();
        internal static readonly string Text47 = StringTable.ed();
        internal static readonly string Text48 = StringTable.eE();
        internal static readonly string Text49 = StringTable.ee();
        internal static readonly string Text50 = StringTable.eF();
        internal static readonly string Text51 = StringTable.ef();
        internal static readonly string Text52 = StringTable.eG();
        internal static readonly string Text53 = StringTable.eg();
        internal static readonly string Text54 = StringTable.eH();
        internal static readonly string Text55 = StringTable.eh();
        internal static readonly string Text56 = StringTable.eI();
        internal static readonly string Text57 = StringTable.ei();
        internal static readonly string Text58 = StringTable.eJ();
        internal static readonly string Text59 = StringTable.ej();
        internal static readonly string Text60 = StringTable.eK();
        internal static readonly string Text61 = StringTable.ek();
        internal static readonly string Text62 = StringTable.eL();
        internal static readonly string Text63 = StringTable.el();
        internal static readonly string Text64 = StringTable.eM();
        internal static readonly string Text65 = StringTable.em();
        internal static readonly string Text66 = StringTable.eN();
        internal static readonly string Text67 = StringTable.en();
        internal static readonly string Text68 = StringTable.eO();
        internal static readonly string Text69 = StringTable.eo();
        internal static readonly string Text70 = StringTable.eP();
        internal static readonly string Text71 = StringTable.ep();
        internal static readonly string Text72 = StringTable.eQ();
        internal static readonly string Text73 = StringTable.eq();
        internal static readonly string Text74 = StringTable.eR();
        internal static readonly string Text75 = StringTable.er();
        internal static readonly string Text76 = StringTable.eS();
        internal static readonly string Text77 = StringTable.es();
        internal static readonly string Text78 = StringTable.eT();
        internal static readonly string Text79 = StringTable.et();
        internal static readonly string Text80 = StringTable.eU();
        internal static readonly string Text81 = StringTable.eu();
        internal static readonly string Text82 = StringTable.eV();
        internal static readonly string Text83 = StringTable.ev();
        internal static readonly string Text84 = StringTable.eW();
        internal static readonly string Text85 = StringTable.ew();
        internal static readonly string Text86 = StringTable.eB();
        internal static readonly string Text87 = StringTable.eX();
        internal static readonly string Text88 = StringTable.ex();
        internal static readonly string Text89 = StringTable.eY();
        internal static readonly string Text90 = StringTable.ey();
        internal static readonly string Text91 = StringTable.eZ();
        internal static readonly string Text92 = StringTable.ez();
        internal static readonly string Text93 = StringTable.FA();
        internal static readonly string Text94 = StringTable.Fa();
        internal static readonly string Text95 = StringTable.FB();
        internal static readonly string Text96 = StringTable.eB();
        internal static readonly string Text97 = StringTable.Fb();
        internal static readonly string Text98 = StringTable.FC();
        internal static readonly string Text99 = StringTable.FB();
        internal static readonly string Text100 = StringTable.Fc();
        internal static readonly string Text101 = StringTable.FD();
        internal static readonly string Text102 = StringTable.Fd();
        internal static readonly string Text103 = StringTable.FE();
        internal static readonly string Text104 = StringTable.Fe();
        internal static readonly string Text105 = StringTable.FF();
        internal static readonly string Text106 = StringTable.Ff();
        internal static readonly string Text107 = StringTable.FG();
        internal static readonly string Text108 = StringTable.Fg();
        internal static readonly string Text109 = StringTable.FH();
        internal static readonly string Text110 = StringTable.Fh();
        internal static readonly string Text111 = StringTable.FI();
        internal static readonly string Text112 = StringTable.Fi();
        internal static readonly string Text113 = StringTable.FJ();
        internal static readonly string Text114 = StringTable.Fj();
        internal static readonly string Text115 = StringTable.FK();
        internal static readonly string Text116 = StringTable.Fk();
        internal static readonly string Text117 = StringTable.De();
        internal static readonly string Text118 = StringTable.FL();
        internal static readonly string Text119 = StringTable.Fl();
        internal static readonly string Text120 = StringTable.FM();
        internal static readonly string Text121 = StringTable.Fm();
        /// <summary>
        /// Static initializers run from top to bottom, so Text08 and Text40 must stay declared
        /// above this line. Moved below it, they would still be null here, and string.Concat would
        /// silently treat them as empty.
        /// </summary>
        internal static readonly string Text122 = string.Concat(new string[] { StringTable.FN(), Text08, StringTable.Fn(), Text08, StringTable.FO(), Text40, StringTable.Fo() });
        internal static readonly string Text123 = string.Concat(StringTable.FP(), Text08, StringTable.Fp());
        internal static readonly string Text124 = string.Concat(StringTable.FN(), Text08, StringTable.FQ());
        internal static readonly string Text125 = StringTable.Fq();
        internal static readonly string Text126 = StringTable.FR();
        internal static readonly string Text127 = StringTable.Fr();
        internal static string defaultLabel = StringTable.FS();
        /// <summary>
        /// The two names that IsExcludedName checks; the list is private, so that method is the
        /// only way to consult it.
        /// </summary>
        private static List<string> excludedNames = new List<string>() { StringTable.cM(), StringTable.Fs() };
        /// <summary>
        /// Starting list of 38 StringTable values, in the order given; because it is one shared
        /// List, any change to it is seen by every reader.
        /// </summary>
        internal static List<string> defaultItems = new List<string>()
        {
            StringTable.FT(), StringTable.Ft(), StringTable.FU(), StringTable.Fu(), StringTable.FV(), StringTable.Fv(),
            StringTable.FW(), StringTable.Fw(), StringTable.FX(), StringTable.Fx(), StringTable.FY(), StringTable.Fy(),
            StringTable.FZ(), StringTable.Fz(), StringTable.fA(), StringTable.fa(), StringTable.fB(), StringTable.fb(),
            StringTable.fC(), StringTable.fc(), StringTable.fD(), StringTable.fd(), StringTable.fE(), StringTable.fe(),
            StringTable.fF(), StringTable.ff(), StringTable.fG(), StringTable.fg(), StringTable.fH(), StringTable.fh(),
            StringTable.fI(), StringTable.fi(), StringTable.fJ(), StringTable.fj(), StringTable.fK(), StringTable.fk(),
            StringTable.fL(), StringTable.fl()
        };
        /// <summary>
        /// Plain flag, read without syncRoot; only this class can set it, through the private
        /// setter.
        /// </summary>
        internal static bool IsReady
        {
            get
            {
                return isReady;
            }
            private set
            {
                isReady = value;
            }
        }
        /// <summary>
        /// Starts as an empty string rather than null, so callers can use it without a null check.
        /// </summary>
        internal static string StatusMessage
        {
            get
            {
                return statusMessage;
            }
            private set
            {
                statusMessage = value;
            }
        }
        /// <summary>
        /// Takes the lock and builds defaults on first access, so this never returns null. The same
        /// SettingsView comes back on each call until the globals are replaced.
        /// </summary>
        internal static SettingsView Settings
        {
            get
            {
                lock (syncRoot)
                {
                    EnsureInitialized();
                    return settingsView;
                }
            }
        }
        /// <summary>
        /// Returns a field-by-field copy made under the lock. Because the fields are bools, an enum
        /// and a string, changing the copy cannot affect the shared globals.
        /// </summary>
        internal static GlobalsData LoadGlobals()
        {
            lock (syncRoot)
            {
                EnsureInitialized();
                return globals.Clone();
            }
        }
        /// <summary>
        /// Unlike Settings, this does not call EnsureInitialized. Before anything has built the
        /// settings, it returns false, sets the out flag to false and leaves the state untouched.
        /// </summary>
        internal static bool TryGetInspectDatabaseMode(out bool inspectDatabaseMode)
        {
            lock (syncRoot)
            {
                if (settingsView == null)
                {
                    inspectDatabaseMode = false;
                    return false;
                }
                inspectDatabaseMode = settingsView.InspectDatabaseMode;
                return true;
            }
        }
        internal static void Apply(GlobalsData system)
        {
        }
        internal static void Reset()
        {
        }
        /// <summary>
        /// Must run while syncRoot is held. If either field is null, both are rebuilt, so a missing
        /// view also discards the current globals in favour of a fresh GlobalsData.
        /// </summary>
        private static void EnsureInitialized()
        {
            if (globals == null || settingsView == null)
            {
                SetGlobals(new GlobalsData());
            }
        }
        /// <summary>
        /// A null value becomes a fresh GlobalsData. The view is rebuilt from the stored object, so
        /// the two are always replaced as a pair.
        /// </summary>
        private static void SetGlobals(GlobalsData value)
        {
            globals = value ?? new GlobalsData();
            settingsView = new SettingsView(globals);
        }
        /// <summary>
        /// Joins Text41, StringTable.n() and Text43, then turns every backslash into a forward
        /// slash, so a combined value such as a\b\c comes back as a/b/c. The value is rebuilt on
        /// each read.
        /// </summary>
        internal static string DataFolder
        {
            get
            {
                return (Text41 + StringTable.n() + Text43).Replace('\\', '/');
            }
        }
        /// <summary>
        /// True when the running editor's version string begins with either of the two StringTable
        /// prefixes; the one-argument StartsWith compares using the current culture.
        /// </summary>
        internal static bool IsLegacyUnity
        {
            get
            {
                return Application.unityVersion.StartsWith(StringTable.EH()) || Application.unityVersion.StartsWith(StringTable.Eh());
            }
        }
        /// <summary>
        /// Exact, case-sensitive lookup in the two-entry excludedNames list; a tag equal to neither
        /// entry returns false.
        /// </summary>
        internal static bool IsExcludedName(string tag)
        {
            return excludedNames.Contains(tag);
        }
    }
}

namespace ElvoLia
{
    /// <summary>
    /// Unity saves each flag through SerializeField, and Json.NET saves it under its JsonProperty
    /// key, so renaming a key stops existing JSON from filling that field. The Setting attribute on
    /// each flag carries a section and a description.
    /// </summary>
    [Serializable]
    internal sealed class GlobalsData
    {
        [Setting("Mode", "Whether ElvoLia should run in development mode.")]
        [SerializeField]
        [JsonProperty("DevMode")]
        public bool DevMode = false;
        [Setting("Generation Source", "Whether prompt generation should read from stored logs on disk.")]
        [SerializeField]
        [JsonProperty("GenerationSourceLogs")]
        public bool GenerationSourceLogs = false;
        /// <summary>
        /// Has no initializer, so it starts as the enum's zero value, whereas ResetToDefaults sets
        /// it to Standard.
        /// </summary>
        [Setting("Generation Source", "Controls ticket regeneration behavior.")]
        [SerializeField]
        [JsonProperty("RegenerationMode")]
        public TicketRegenerationMode RegenerationMode;
        [Setting("Url", "Whether backend/web requests should target local URLs.")]
        [SerializeField]
        [JsonProperty("LocalUrl")]
        public bool LocalUrl = false;
        [Setting("", "Always force full execution mode for ticket serialization.")]
        [SerializeField]
        [JsonProperty("ForceFullMode")]
        public bool ForceFullMode = false;
        [Setting("", "Whether database data should remain unencrypted and inspectable.")]
        [SerializeField]
        [JsonProperty("InspectDatabaseMode")]
        public bool InspectDatabaseMode = false;
        [Setting("", "Whether authentication checks should be disabled.")]
        [SerializeField]
        [JsonProperty("NoAuthenticationMode")]
        public bool NoAuthenticationMode = false;
        [Setting("", "Whether existing developer log dump files are cleared on startup.")]
        [SerializeField]
        [JsonProperty("TryClearLogsOnStart")]
        public bool TryClearLogsOnStart = false;
        [Setting("", "Whether new model generation endpoints are mocked.")]
        [SerializeField]
        [JsonProperty("UseMockNewModelGen")]
        public bool UseMockNewModelGen = false;
        [Setting("", "Skip indexing to reduce CPU and load.")]
        [SerializeField]
        [JsonProperty("SkipIndexing")]
        public bool SkipIndexing = false;
        [Setting("Logs", "Print 'NimbleConfig' values when ElvoLia editor window is opened.")]
        [SerializeField]
        [JsonProperty("PrintConfig")]
        public bool PrintConfig = false;
        /// <summary>
        /// The only flag that defaults to true, both here and in ResetToDefaults.
        /// </summary>
        [Setting("", "Include ticket evaluation and automatic action run functionalities.")]
        [SerializeField]
        [JsonProperty("IncludeEvaluationAndAutorun")]
        public bool IncludeEvaluationAndAutorun = true;
        /// <summary>
        /// Private, and so outside DataFields: equality checks and resets skip it, but the copy
        /// constructor, Unity and Json.NET still carry it.
        /// </summary>
        [SerializeField]
        [JsonProperty("debugConfigInstanceId")]
        private string _debugConfigInstanceId = string.Empty;
        /// <summary>
        /// Public instance fields only, gathered once at type initialization: these are the
        /// settings that EqualsSettings compares and ResetToDefaults resets.
        /// </summary>
        private static readonly System.Reflection.FieldInfo[] DataFields = typeof(GlobalsData).GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public);
        /// <summary>
        /// Also includes private fields, so copies made through the copy constructor keep
        /// _debugConfigInstanceId.
        /// </summary>
        private static readonly System.Reflection.FieldInfo[] AllFields = typeof(GlobalsData).GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic);
        internal GlobalsData()
        {
        }
        /// <summary>
        /// globalSystem must not be null, because FieldInfo.GetValue on a null target throws for
        /// instance fields. Each value is copied as it is; with only bool, enum and string fields,
        /// the copy shares nothing mutable with its source.
        /// </summary>
        internal GlobalsData(GlobalsData globalSystem)
        {
            System.Reflection.FieldInfo[] array = AllFields;
            foreach (System.Reflection.FieldInfo field in array)
            {
                field.SetValue(this, field.GetValue(globalSystem));
            }
        }
        /// <summary>
        /// Passes this, so the copy constructor's non-null rule always holds here.
        /// </summary>
        internal GlobalsData Clone()
        {
            return new GlobalsData(this);
        }
        /// <summary>
        /// Creates the id on the first call, formatted with StringTable.fR(), and keeps it
        /// afterwards. Clones made after that carry the same id, because the copy constructor also
        /// copies private fields.
        /// </summary>
        internal string EnsureConfigInstanceId()
        {
            if (string.IsNullOrEmpty(_debugConfigInstanceId))
            {
                _debugConfigInstanceId = Guid.NewGuid().ToString(StringTable.fR());
            }

            return _debugConfigInstanceId;
        }
        /// <summary>
        /// Compares each public field through object.Equals on the boxed values and returns false
        /// at the first difference. The private instance id is ignored, so two configs that differ
        /// only in their id count as equal. other must not be null.
        /// </summary>
        internal bool EqualsSettings(GlobalsData other)
        {
            System.Reflection.FieldInfo[] array = DataFields;
            foreach (System.Reflection.FieldInfo fieldInfo in array)
            {
                if (!object.Equals(fieldInfo.GetValue(this), fieldInfo.GetValue(other)))
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Example: DevMode = true and IncludeEvaluationAndAutorun = false become false and true,
        /// and RegenerationMode becomes Standard. A public field of any other type would be left as
        /// it is.
        /// </summary>
        internal static void ResetToDefaults(GlobalsData config)
        {
            System.Reflection.FieldInfo[] array = DataFields;
            foreach (System.Reflection.FieldInfo fieldInfo in array)
            {
                if (fieldInfo.FieldType == typeof(bool))
                {
                    fieldInfo.SetValue(config, false);
                }
                else if (fieldInfo.FieldType == typeof(TicketRegenerationMode))
                {
                    fieldInfo.SetValue(config, TicketRegenerationMode.Standard);
                }
            }
            // Must follow the loop, which has just set this bool to false along with all the
            // others.
            config.IncludeEvaluationAndAutorun = true;
        }
    }
}

namespace TicketProcessing
{
    internal class SubscriptionRefresher
    {
        private ApiKeySynchronizer apiKeySynchronizer;
        private IProjectSession session;
        /// <summary>
        /// The subscription reaches the session before the ApiKeySynchronizer. Any exception,
        /// whether from the request or from either call, is caught and dropped, so a failure in
        /// ApplySubscription leaves the session already updated.
        /// </summary>
        private async void RefreshSubscription()
        {
            try
            {
                UserSubscriptionData subscription = await ApiClient.GetUserSubscriptionAsync();
                session.SetSubscription(subscription);
                apiKeySynchronizer.ApplySubscription(subscription);
            }
            catch
            {
            }
        }
        internal void Run()
        {
        }
        /// <summary>
        /// Private, so only code inside this class can create an instance.
        /// </summary>
        private SubscriptionRefresher(ApiKeySynchronizer proState, IProjectSession endpoint)
        {
            apiKeySynchronizer = proState;
            session = endpoint;
        }
    }
    /// <summary>
    /// Allowed on methods only, once per method; Label returns the string given to the constructor
    /// unchanged.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
    internal sealed class GroupAttribute : Attribute
    {
        private readonly string label;
        internal string Label
        {
            get
            {
                return label;
            }
        }
        internal GroupAttribute(string sampleMethodName)
        {
            label = sampleMethodName;
        }
    }
}
