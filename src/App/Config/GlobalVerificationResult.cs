/*
 * Routes a manage request to the scene, prefab or file context that owns all of its names, fills
 * and compares configuration values, and runs an operation on a cloned node group.
 * ManageDispatcher gathers the request's target name and aliases and counts how many fall in each
 * context's id set. It returns a ManageResult whose RetryPolicy says whether the caller is already
 * the owner, should hand off to a newly built command, or cannot place the request.
 * ContextGroupRunner checks its inputs, clones the source group and applies Detach, Merge or
 * Attach against subject groups through a ChangeReport. ChangeComparer fills unset values from
 * incoming ones and records mismatches in that same report type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElvoLia.Indexing;
using TicketProcessing;
using App.Factories;
using Localization;

namespace App.Config {

    /// <summary>
    /// Outcome of a dispatch: Status is set on every path through Dispatch, while Handler is filled
    /// only in the hand-off case (RetryPolicy.Sometimes) and stays null otherwise.
    /// </summary>
    internal sealed class ManageResult {
        internal RetryPolicy Status;
        internal IResultProvider<object> Handler;
    }

    /// <summary>
    /// Each entry point passes its own result key, so Dispatch can tell whether the request belongs
    /// to the caller's context or must go to another one.
    /// </summary>
    internal static class ManageDispatcher {

        /// <summary>
        /// These keys name the classified context, are handed to the command constructors in
        /// CreateHandler, and are compared by value with currentKey to pick the Once branch.
        /// </summary>
        private const string SceneResultKey = "scene.manage_result";
        private const string PrefabsResultKey = "prefabs.manage_result";
        private const string FilesResultKey = "files.manage_result";

        internal static ManageResult ManageScene(TicketContext context, ManageRequest request) {
            return Dispatch(context, request, SceneResultKey);
        }

        internal static ManageResult ManagePrefabs(TicketContext context, ManageRequest request) {
            return Dispatch(context, request, PrefabsResultKey);
        }

        internal static ManageResult ManageFiles(TicketContext context, ManageRequest request) {
            return Dispatch(context, request, FilesResultKey);
        }

        /// <summary>
        /// A context wins only when it holds every collected name and the other two hold none.
        /// Example: names {A,B}, scene ids contain both, prefab and file ids neither; from
        /// ManageScene this gives Once with no handler, from ManagePrefabs it gives Sometimes with
        /// a ManageSceneContextCommand. If A is in scenes and B nowhere, sceneMatches is 1 of 2,
        /// nothing qualifies and the status is Always; with no hits at all it is Never.
        /// </summary>
        private static ManageResult Dispatch(TicketContext context, ManageRequest request, string currentKey) {
            ManageResult result = new ManageResult();

            if(context == null) {
                result.Status = RetryPolicy.Never;
                Logger.LogEvent(result.Status);
                return result;
            }

            // Names are deduplicated here, so total is the number of distinct non-empty names and
            // no match count can exceed it.
            string[] names = CollectNames(request.GetTargetName(), request.GetAliases());
            int total = names.Length;

            // A request with neither a target name nor any non-empty alias cannot be placed
            // anywhere.
            if(total == 0) {
                result.Status = RetryPolicy.Never;
                Logger.LogEvent(result.Status);
                return result;
            }

            // A name present in two contexts' id sets counts for both, which stops either of them
            // from qualifying below.
            int sceneMatches = CountMatches(names, context.sceneContext.CollectIds());
            int prefabMatches = CountMatches(names, context.prefabsContext.CollectIds());
            int fileMatches = CountMatches(names, context.filesContext.CollectIds());

            bool isScene = sceneMatches == total && prefabMatches == 0 && fileMatches == 0;
            bool isPrefabs = prefabMatches == total && sceneMatches == 0 && fileMatches == 0;
            bool isFiles = fileMatches == total && sceneMatches == 0 && prefabMatches == 0;

            // Mixed or partial placement: any hit yields Always, no hit at all yields Never.
            if(isScene == false && isPrefabs == false && isFiles == false) {
                bool anyMatch = sceneMatches > 0 || prefabMatches > 0 || fileMatches > 0;
                result.Status = anyMatch ? RetryPolicy.Always : RetryPolicy.Never;
                Logger.LogEvent(result.Status);
                return result;
            }

            // At most one flag can be true, since each needs the other two counts at zero while
            // its own equals a non-zero total.
            string key = isScene == true ? SceneResultKey : isPrefabs == true ? PrefabsResultKey : FilesResultKey;

            // Already in the owning context: no handler is built and, unlike the other branches,
            // no event is logged.
            if(key == currentKey) {
                result.Status = RetryPolicy.Once;
                return result;
            }

            // Hand-off: the handler is a command for the owning context, built from the same
            // request.
            result.Status = RetryPolicy.Sometimes;
            result.Handler = CreateHandler(key, request);
            Logger.LogEvent(result.Status);
            return result;
        }

        /// <summary>
        /// Maps a result key to its command; any other key gives null, which Dispatch never reaches
        /// since its key is always one of the three constants.
        /// </summary>
        private static IResultProvider<object> CreateHandler(string key, ManageRequest request) {
            if(key == SceneResultKey) {
                return new ManageSceneContextCommand(key, request);
            }

            if(key == PrefabsResultKey) {
                return new ManagePrefabsContextCommand(key, request);
            }

            if(key == FilesResultKey) {
                return new ManageFilesContextCommand(key, request);
            }

            return null;
        }

        /// <summary>
        /// The target name comes first, then aliases in array order; null or empty entries and a
        /// null alias array are skipped, and Distinct drops repeats, so target "A" with aliases
        /// {"A", ""} yields {"A"}.
        /// </summary>
        private static string[] CollectNames(string targetName, string[] aliases) {
            List<string> names = new List<string>();

            if(string.IsNullOrEmpty(targetName) == false) {
                names.Add(targetName);
            }

            if(aliases != null) {
                for(int index = 0; index < aliases.Length; index++) {
                    string alias = aliases[index];

                    if(string.IsNullOrEmpty(alias) == false) {
                        names.Add(alias);
                    }
                }
            }

            return names.Distinct().ToArray();
        }

        /// <summary>
        /// A null name array or id set counts as zero matches; each lookup uses the set's own
        /// comparer.
        /// </summary>
        private static int CountMatches(string[] names, HashSet<string> known) {
            if(names == null || known == null) {
                return 0;
            }

            int count = 0;

            for(int index = 0; index < names.Length; index++) {
                if(known.Contains(names[index]) == true) {
                    count++;
                }
            }

            return count;
        }
    }

    /// <summary>
    /// Holder for one manage call with no setters; the getters return the stored arrays themselves
    /// rather than copies, and any field may be null.
    /// </summary>
    internal sealed class ManageRequest {

        private readonly string targetName;
        private readonly string contextId;
        private readonly string[] tags;
        private readonly string[] aliases;
        private readonly string description;
        private readonly bool isRequired;

        internal string GetContextId() {
            return contextId;
        }

        internal string GetTargetName() {
            return targetName;
        }

        internal string[] GetAliases() {
            return aliases;
        }

        internal string[] GetTags() {
            return tags;
        }

        internal string GetDescription() {
            return description;
        }

        internal bool GetIsRequired() {
            return isRequired;
        }

        internal ManageRequest(string contextId, string targetName, string[] aliases, string[] tags,
            string description, bool isRequired) {

            this.contextId = contextId;
            this.targetName = targetName;
            this.aliases = aliases;
            this.tags = tags;
            this.description = description;
            this.isRequired = isRequired;
        }
    }

    /// <summary>
    /// Runs one operation on the Clone of a named group rather than on the entry stored in the
    /// list.
    /// </summary>
    internal class ContextGroupRunner {

        /// <summary>
        /// Runs the comparison and only logs its outcome; the same group reference comes back
        /// whatever the report holds, so callers never see the messages.
        /// </summary>
        private static T ApplyToTargets<T>(T group, List<T> targets, string operation) where T : class, INode {
            ChangeReport report = CompareWithTargets<T>(group, targets, operation);
            
            if(report.HasMessages() == true) {
                Logger.LogDetail("Verification failed with (" + report.Messages.Count + ") result(s)");
            }

            return group;
        }

        /// <summary>
        /// The report returned by each Detach, Merge or Attach call is passed into the next, so
        /// messages pile up across targets and the per-target log shows the running total. An
        /// operation string equal to none of the three StringTable entries leaves the report
        /// untouched; null targets are skipped with a log line.
        /// </summary>
        private static ChangeReport CompareWithTargets<T>(T group, List<T> targets, string operation) where T : class, INode {
            ChangeReport report = new ChangeReport();

            if(targets == null) {
                Logger.LogDetail("The provided target collection needed for this comparism is null");
                return report;
            }

            foreach(T target in targets) {
                if(target == null) {
                    Logger.LogDetail("The target collection at an entry is null to do any killin'");
                    continue;
                }

                if(operation == StringTable.TZ()) {
                    report = group.Detach(target, report);
                } else if(operation == StringTable.Tz()) {
                    report = group.Merge(target, report);
                } else if(operation == StringTable.Sx()) {
                    report = group.Attach(target, report);
                }

                if(report.HasMessages() == true) {
                    Logger.LogDetail("Verification failed with (" + report.Messages.Count + ") result(s)");
                }
            }

            return report;
        }

        /// <summary>
        /// Checks inputs, finds the source group and the subject groups by Key, clones the source,
        /// applies the operation to the clone when source, subjects and operation are all given,
        /// then passes the clone to apply and takes message from describe. Returns false with an
        /// explanation at the first failed check.
        /// </summary>
        internal static bool TryRunGroup<T>(string operation, string sourceName, string[] subjectNames, string fallbackName, List<T> groups, Action<T> apply,
            Func<T, string> describe, out string message) where T : class, INode {

            message = string.Empty;
            List<string> missing = new List<string>();

            bool hasSource = string.IsNullOrEmpty(sourceName) == false;
            // Subjects count as present only if at least one name is non-empty; an array holding
            // only empty strings is treated like none.
            bool hasSubjects = subjectNames != null && subjectNames.Length != 0 && Array.Exists(subjectNames, name => string.IsNullOrEmpty(name) == false);
            bool hasFallback = string.IsNullOrEmpty(fallbackName) == false;
            bool hasOperation = string.IsNullOrWhiteSpace(operation) == false;

            if(groups == null ||groups.Count == 0) {
                missing.Add("(Target Collection)");
            }

            if(hasSource == false) {
                missing.Add("(Source Name)");
            }

            // Subject names are required only when an operation is given; with no operation the
            // clone is applied unchanged.
            if(hasOperation == true && hasSubjects == false) {
                missing.Add("(Operation + SubjectNames)");
            }

            // A fallback name suppresses this summary but supplies none of the missing values:
            // with no source name, main stays null and the not-found check below still returns
            // false.
            if(missing.Count > 0 && hasFallback == false) {
                message = "Operation aborted due to missing parameter(s): " + string.Join(StringTable.CI(), missing) + ".";
                return false;
            }

            // Find returns the first group with a matching Key, so duplicate keys resolve to the
            // earliest entry.
            T main = hasSource == false ? default(T) : groups.Find(group => group.Key == sourceName);
            List<T> subjects = hasSubjects == true ? groups.FindAll(group => subjectNames.Contains(group.Key)) : new List<T>();

            if(main == null) {
                message = "Main target '" + sourceName + "' not found.";
                return false;
            }

            // Only the case where no subject is found is an error; if some names match and others
            // do not, the run goes on with those found.
            if(hasOperation == true && hasSubjects == true && subjects.Count == 0) {
                message = "Operation " + string.Join(StringTable.CI(), subjectNames) + " target(s) not found in collection.";
                return false;
            }

            // The operation and the apply callback both work on this clone, not on the instance
            // held in groups.
            T clone = (T)main.Clone();

            if(hasSource == true && hasSubjects == true && hasOperation == true) {
                clone = ApplyToTargets(clone, subjects, operation);
            }

            apply.Invoke(clone);
            message = describe.Invoke(clone);
            return true;
        }
    }

    /// <summary>
    /// Every method follows the same rules: an unset current value takes the incoming one and marks
    /// the report changed, while a set current value is never overwritten and a differing incoming
    /// value only adds a mismatch message. Example: current disabled and incoming enabled with 5
    /// gives current 5 and IsChanged; current enabled with 3 and incoming enabled with 5 keeps 3
    /// and adds a message.
    /// </summary>
    internal static class ChangeComparer {

        /// <summary>
        /// isSet decides what counts as unset for T; current is passed by ref because filling
        /// replaces the caller's variable. Without a report argument, current still changes, but
        /// the mark and any message go to a local report only.
        /// </summary>
        internal static void ApplyIfChanged<T>(ref T current, T incoming, Func<T, bool> isSet,
            string label, ChangeReport report = null) {

            if(report == null) {
                report = new ChangeReport();
            }

            bool currentSet = isSet.Invoke(current), incomingSet = isSet.Invoke(incoming);

            if(currentSet == false) {
                if(incomingSet == false) {
                    return;
                }

                current = incoming;
                report.MarkChanged();
                return;
            }

            if(incomingSet == false) {
                return;
            }

            if(ValuesEqual(current, incoming) == true) {
                return;
            }

            report.AddMessage(label + " - Value mismatch: " + Describe(current) + " vs " + Describe(incoming));
        }

        internal static void CompareLong(ElvoLia.LongC current, ElvoLia.LongC incoming, string label, ChangeReport report = null) {

            if(report == null) {
                report = new ChangeReport();
            }

            // A missing side leaves nothing to compare, so neither a change nor a message is
            // recorded.
            if(current == null || incoming == null) {
                return;
            }

            if(current.Enabled == false) {
                if(incoming.Enabled == false) {
                    return;
                }

                current.Enabled = true;
                current.Value = incoming.Value;
                report.MarkChanged();
                return;
            }

            if(incoming.Enabled == false) {
                return;
            }

            if(current.Value == incoming.Value) {
                return;
            }

            // The format comes from StringTable.tF(), with label, current and incoming as
            // arguments 0, 1 and 2.
            report.AddMessage(string.Format(StringTable.tF(), label, current.Value, incoming.Value));
        }

        /// <summary>
        /// Same rules as CompareLong, but equality goes through ValuesEqual, so two null strings
        /// are equal and null against non-null differs.
        /// </summary>
        internal static void CompareString(ElvoLia.StringC current, ElvoLia.StringC incoming, string label, ChangeReport report = null) {

            if(report == null) {
                report = new ChangeReport();
            }

            if(current.Enabled == false) {
                if(incoming.Enabled == false) {
                    return;
                }

                current.Enabled = true;
                current.Value = incoming.Value;
                report.MarkChanged();
                return;
            }

            if(incoming.Enabled == false) {
                return;
            }

            if(ValuesEqual(current.Value, incoming.Value) == true) {
                return;
            }

            report.AddMessage(label + " - Value mismatch: " + Describe(current.Value) + " vs " + Describe(incoming.Value));
        }

        internal static void CompareBool(ElvoLia.BoolC current, ElvoLia.BoolC incoming, string label, ChangeReport report = null) {

            if(report == null) {
                report = new ChangeReport();
            }

            if(current.Enabled == false) {
                if(incoming.Enabled == false) {
                    return;
                }

                current.Enabled = true;
                current.Value = incoming.Value;
                report.MarkChanged();
                return;
            }

            if(incoming.Enabled == false) {
                return;
            }

            if(current.Value == incoming.Value) {
                return;
            }

            report.AddMessage(string.Format(StringTable.tF(), label, current.Value, incoming.Value));
        }

        internal static void CompareInt(ElvoLia.IntValue current, ElvoLia.IntValue incoming, string label, ChangeReport report = null) {

            if(report == null) {
                report = new ChangeReport();
            }

            if(current.Enabled == false) {
                if(incoming.Enabled == false) {
                    return;
                }

                current.Enabled = true;
                current.Value = incoming.Value;
                report.MarkChanged();
                return;
            }

            if(incoming.Enabled == false) {
                return;
            }

            if(current.Value == incoming.Value) {
                return;
            }

            report.AddMessage(string.Format(StringTable.tF(), label, current.Value, incoming.Value));
        }

        /// <summary>
        /// Keys only in incoming are copied into current, keys only in current are left as they
        /// are, and keys in both with unequal values are reported without being replaced. Example:
        /// current {a:1}, incoming {a:2, b:3} ends as {a:1, b:3}, marked changed, with one [a]
        /// mismatch.
        /// </summary>
        internal static void CompareDictionary(ElvoLia.SerializableDictionary<string, object> current, ElvoLia.SerializableDictionary<string, object> incoming,
            string label, ChangeReport report = null) {

            if(report == null) {
                report = new ChangeReport();
            }

            foreach(KeyValuePair<string, object> entry in incoming) {
                if(current.TryGetValue(entry.Key, out object existing) == false) {
                    current[entry.Key] = entry.Value;
                    report.MarkChanged();
                    continue;
                }

                if(ValuesEqual(existing, entry.Value) == true) {
                    continue;
                }

                report.AddMessage(label + " - [" + entry.Key + "] mismatch: " + Describe(existing) + " vs " + Describe(entry.Value));
            }
        }

        /// <summary>
        /// Null-safe equality that defers to left.Equals, so boxed numbers compare by value and
        /// other types by their own Equals.
        /// </summary>
        private static bool ValuesEqual(object left, object right) {
            if(left == null && right == null) {
                return true;
            }

            if(left == null || right == null) {
                return false;
            }

            return left.Equals(right);
        }

        /// <summary>
        /// Null is written as StringTable.Ec() instead of calling ToString on it.
        /// </summary>
        private static string Describe(object value) {
            return value != null ? value.ToString() : StringTable.Ec();
        }
    }

    /// <summary>
    /// IsChanged records that some value was filled, and Messages holds the mismatches. Messages is
    /// an open field that may be set to null, which is why HasMessages, EnsureMessages and
    /// AddMessage all check it.
    /// </summary>
    internal sealed class ChangeReport {
        internal bool IsChanged;
        internal List<string> Messages;

        internal bool HasMessages() {
            return Messages != null && Messages.Count > 0;
        }

        internal ChangeReport() {
            IsChanged = false;
            Messages = new List<string>();
        }

        internal void EnsureMessages() {
            if(Messages == null) {
                Messages = new List<string>();
            }
        }

        internal void MarkChanged() {
            IsChanged = true;
        }

        internal void AddMessage(string message) {
            if(Messages == null) {
                Messages = new List<string>();
            }

            // A null message is stored as an empty string, so the list holds no nulls.
            Messages.Add(message ?? string.Empty);
        }
    }
}
