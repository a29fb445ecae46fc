/*
 * Maps the project's parameter and condition enums onto Unity animator enums and removes
 * transitions from nested state machines. It also builds text keys for a layer's transitions and
 * conditions and finds and opens the script location named in a logged stack trace. The indexers
 * and RemoveTransition all walk a state machine the same way: its states, then its any-state
 * transitions, then each sub-state-machine recursively. IndexTransitions and IndexConditions each
 * make two passes over the collected entries. The first pass counts each key and the second gives
 * a letter suffix to keys that occur more than once.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using UnityEditor;
using UnityEditor.Animations;
using UnityEngine;
using Object = UnityEngine.Object;
using ElvoLia;
using ElvoLia.Tickets;
using App.AssetPaths;
using TicketProcessing;

namespace AnimatorExport
{
    internal static class AnimatorConversions
    {
        internal static AnimatorControllerParameterType ToAnimatorParameterType(ParameterType type)
        {
            switch (type)
            {
                case ParameterType.Bool:
                    return AnimatorControllerParameterType.Bool;
                case ParameterType.Float:
                    return AnimatorControllerParameterType.Float;
                case ParameterType.Int:
                    return AnimatorControllerParameterType.Int;
                case ParameterType.Trigger:
                    return AnimatorControllerParameterType.Trigger;

                default:
                    // Any value without its own case falls back to Float.
                    return AnimatorControllerParameterType.Float;
            }
        }

        internal static AnimatorConditionMode ToAnimatorConditionMode(ConditionMode mode)
        {
            switch (mode)
            {
                case ConditionMode.If:
                    return AnimatorConditionMode.If;
                case ConditionMode.IfNot:
                    return AnimatorConditionMode.IfNot;
                case ConditionMode.Greater:
                    return AnimatorConditionMode.Greater;
                case ConditionMode.Less:
                    return AnimatorConditionMode.Less;
                case ConditionMode.Equals:
                    return AnimatorConditionMode.Equals;
                case ConditionMode.NotEqual:
                    return AnimatorConditionMode.NotEqual;
                default:
                    // Any value without its own case falls back to Equals.
                    return AnimatorConditionMode.Equals;
            }
        }

        /// <summary>
        /// Returns one tab per level, so 2 gives two tabs. A negative level makes the string
        /// constructor throw.
        /// </summary>
        internal static string Indent(int indentLevel) => new string('\t', indentLevel);

        // returns true if we sucessfully removed it from the state machine
        internal static bool RemoveTransition(AnimatorStateMachine parentState, AnimatorStateTransition transition)
        {
            foreach (var childState in parentState.states)
            {
                var stateTransitions = new List<AnimatorStateTransition>(childState.state.transitions);
                if (stateTransitions.Remove(transition))
                {
                    childState.state.transitions = stateTransitions.ToArray();
                    return true;
                }
            }
            // Transitions from the any-state node are searched only after every direct child state
            // of this machine.
            var anyTransitions = new List<AnimatorStateTransition>(parentState.anyStateTransitions);
            if (anyTransitions.Remove(transition))
            {
                parentState.anyStateTransitions = anyTransitions.ToArray();
                return true;
            }
            foreach (var childState in parentState.stateMachines)
            {
                if (RemoveTransition(childState.stateMachine, transition))
                {
                    return true;
                }
            }
            return false;
        }

        internal static Dictionary<string, string> CollectAnimatorControllerNames(NimbleRegistry fileIdRegistry)
        {
            var result = new Dictionary<string, string>();
            // Each id serves both as the lookup key and as the key of the result, so ids must be
            // unique or Add throws.
            foreach (var pair in fileIdRegistry.FileRegistry.allKnownFileIds)
            {
                var entry = fileIdRegistry.FileRegistry.GetById(pair);
                if (entry.FileType == "ANIMATOR_CONTROLLER_FILE_TYPE")
                {
                    // The loaded controller is passed to the dumper with the flag false, and the
                    // string it returns is stored under the file id.
                    var hash = AnimatorControllerDumper.DumpController(AssetDatabase.LoadAssetAtPath<AnimatorController>(AssetPathManager.ToAssetPath(entry.FullFilePath)), fileIdRegistry, false);
                    result.Add(pair, hash);
                }
            }
            return result;
        }
    }

    internal static class TransitionIndexer
    {
        // This just makes sure there are no duplicate transition names and returns a dictionary
        internal static Dictionary<string, AnimatorStateTransition> IndexTransitions(AnimatorControllerLayer layer)
        {
            var entries = new List<(string fromState, string toName, AnimatorStateTransition transition)>();
            CollectEntries(layer.stateMachine, ref entries);

            var keyCounts = new Dictionary<string, int>();
            foreach (var entry in entries)
            {
                var key = $"{entry.fromState}.{entry.toName}";
                // The first pass only counts each key, so the second pass knows whether a key
                // needs a suffix before it adds the key.
                keyCounts[key] = keyCounts.TryGetValue(key, out var count) ? count + 1 : 1;
            }

            var keyIndexes = new Dictionary<string, int>();
            var results = new Dictionary<string, AnimatorStateTransition>(entries.Count);
            foreach (var entry in entries)
            {
                var key = $"{entry.fromState}.{entry.toName}";
                if (keyCounts[key] == 1)
                {
                    results.Add(key, entry.transition);
                    continue;
                }

                // A key seen for the first time has no index entry, so idx defaults to 0 and the
                // first duplicate gets 'A'.
                keyIndexes.TryGetValue(key, out var idx);
                results.Add($"{key}{(char)('A' + idx)}", entry.transition);
                keyIndexes[key] = idx + 1;
            }

            return results;
        }

        /// <summary>
        /// A destination state takes priority over a destination state machine, and "exit" is used
        /// only when both are null.
        /// </summary>
        internal static string GetDestinationName(AnimatorStateTransition transition)
        {
            if (transition.destinationState != null) return transition.destinationState.name;
            if (transition.destinationStateMachine != null) return transition.destinationStateMachine.name;
            return "exit";
        }

        /// <summary>
        /// The list is filled in traversal order, and the suffix letters given in IndexTransitions
        /// follow this order.
        /// </summary>
        private static void CollectEntries(AnimatorStateMachine sm, ref List<(string fromState, string toName, AnimatorStateTransition transition)> entries)
        {
            foreach (var childState in sm.states)
            {
                var state = childState.state;
                var stateName = state.name;
                foreach (var transition in state.transitions)
                {
                    entries.Add((stateName, GetDestinationName(transition), transition));
                }
            }

            foreach (var transition in sm.anyStateTransitions)
            {
                entries.Add(("anystate", GetDestinationName(transition), transition));
            }

            foreach (var childSM in sm.stateMachines)
            {
                CollectEntries(childSM.stateMachine, ref entries);
            }
        }
    }

    internal static class ConditionIndexer
    {
        // This just makes sure there are no duplicate conditions and returns a dictionary
        internal static Dictionary<string, AnimatorCondition> IndexConditions(AnimatorControllerLayer layer)
        {
            var entries = new List<(string name, AnimatorCondition condition)>();
            CollectConditions(layer.stateMachine, ref entries);

            var keyCounts = new Dictionary<string, int>();
            foreach (var (key, _) in entries)
            {
                keyCounts[key] = keyCounts.TryGetValue(key, out var count) ? count + 1 : 1;
            }

            var keyIndexes = new Dictionary<string, int>();
            var results = new Dictionary<string, AnimatorCondition>(entries.Count);
            foreach (var (key, condition) in entries)
            {
                if (keyCounts[key] == 1)
                {
                    results.Add(key, condition);
                    continue;
                }
                keyIndexes.TryGetValue(key, out var idx);
                results.Add(string.Format("{0}{1}", key, (char)('A' + idx)), condition);
                keyIndexes[key] = idx + 1;
            }

            return results;
        }

        internal static string FormatFloat(float value)
        {
            // Writes up to twelve decimals with trailing zeros dropped and always a dot separator.
            // For example, 1.0 gives "1" and 0.25 gives "0.25".
            return value.ToString("0.############", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Only Greater, Less and NotEqual get their own word. Equals, If, IfNot and any other
        /// value all give "Equal".
        /// </summary>
        internal static string ConditionModeText(AnimatorConditionMode mode)
        {
            switch (mode)
            {
                case AnimatorConditionMode.Greater:
                    return "Greater";
                case AnimatorConditionMode.Less:
                    return "Less";
                case AnimatorConditionMode.Equals:
                    return "Equal";
                case AnimatorConditionMode.NotEqual:
                    return "NotEqual";
                case AnimatorConditionMode.If:
                    return "Equal";
                case AnimatorConditionMode.IfNot:
                    return "Equal";
                default:
                    return "Equal";
            }
        }

        /// <summary>
        /// The If and IfNot modes ignore the threshold and end in true or false, so If on Jump
        /// reads "Jump = Equal true". The other modes append the formatted threshold, so Greater
        /// 0.5 on Speed reads "Speed = Greater = 0.5".
        /// </summary>
        internal static string DescribeCondition(in AnimatorCondition condition)
        {
            switch(condition.mode)
            {
                case AnimatorConditionMode.If:
                    return $"{condition.parameter} = {ConditionModeText(condition.mode)} true";
                case AnimatorConditionMode.IfNot:
                    return $"{condition.parameter} = {ConditionModeText(condition.mode)} false";
                default:
                   return $"{condition.parameter} = {ConditionModeText(condition.mode)} = {FormatFloat(condition.threshold)}";
            }
        }
        /// <summary>
        /// Visits conditions in the same state, any-state and sub-machine order that CollectEntries
        /// uses for transitions.
        /// </summary>
        private static void CollectConditions(AnimatorStateMachine sm, ref List<(string name, AnimatorCondition condition)> entries)
        {
            foreach (var childState in sm.states)
            {
                foreach (var transition in childState.state.transitions)
                {
                    foreach (var condition in transition.conditions)
                    {
                        entries.Add((DescribeCondition(condition), condition));
                    }
                }
            }

            foreach (var transition in sm.anyStateTransitions)
            {
                foreach (var condition in transition.conditions)
                {
                    entries.Add((DescribeCondition(condition), condition));
                }
            }

            foreach (var childSM in sm.stateMachines)
            {
                CollectConditions(childSM.stateMachine, ref entries);
            }
        }
    }

    #region Unity Editor helpers
    internal static class ErrorLocationOpener
    {
        /// <summary>
        /// Matches lines of the form "frame (at path:number)". The lazy frame group stops at the
        /// first "(at", and assetPath is greedy up to the last colon that is followed by digits and
        /// a closing parenthesis.
        /// </summary>
        private static readonly Regex StackTraceSourceFrame = new Regex(
            @"^(?<frame>.*?)\s*\(at (?<assetPath>.+):(?<line>\d+)\)",
            RegexOptions.Compiled);

        /// <summary>
        /// Checks each line, keeps only frames whose path ends in ".cs", and returns the first
        /// frame that IsSkippedFrame does not reject. If every match is rejected, it returns the
        /// first match instead. It returns null when the message is empty or nothing matches.
        /// </summary>
        public static (string assetPath, int line, string frame)? ParseErrorLocation(string message)
        {
            if (string.IsNullOrEmpty(message)) return null;

            (string assetPath, int line, string frame)? first = null;
            foreach (var rawLine in message.Split('\n'))
            {
                // Message lines may end in "\r\n", and the "\r" is trimmed off before matching.
                var line = rawLine.TrimEnd('\r');
                var match = StackTraceSourceFrame.Match(line);
                if (!match.Success) continue;
                var frame = match.Groups["frame"].Value.Trim();
                var assetPath = match.Groups["assetPath"].Value.Trim();
                if (!assetPath.EndsWith(".cs", StringComparison.OrdinalIgnoreCase)) continue;
                if (!int.TryParse(match.Groups["line"].Value, out var lineNumber)) lineNumber = 1;
                if (first == null) first = (assetPath, lineNumber, frame);
                if (!IsSkippedFrame(frame)) return (assetPath, lineNumber, frame);
            }

            return first;
        }

        /// <summary>
        /// Returns false either when no location is found or when the asset at that path cannot be
        /// loaded.
        /// </summary>
        public static bool OpenFirstError(string message)
        {
            var resolved = ParseErrorLocation(message);
            if (resolved == null) return false;

            var (assetPath, lineNumber, _) = resolved.Value;
            return OpenAssetAt(assetPath, lineNumber);
        }

        /// <summary>
        /// Splits a frame at the last '.' or ':' into the owner and the method, then takes the
        /// owner's last segment after '.' or '+' as the type name. For "Ns.Outer+Inner:Run", the
        /// type is "Inner" and the method is "Run". A frame is skipped only when both the
        /// type-suffix test and the method-prefix test pass.
        /// </summary>
        private static bool IsSkippedFrame(string frame)
        {
            if (string.IsNullOrEmpty(frame)) return false;

            var separator = Math.Max(frame.LastIndexOf('.'), frame.LastIndexOf(':'));
            // A frame with no separator, or one ending in a separator, is treated whole as the
            // method name.
            var methodName = separator < 0 || separator + 1 >= frame.Length ? frame : frame.Substring(separator + 1);
            var owner = separator > 0 ? frame.Substring(0, separator) : string.Empty;
            var typeStart = Math.Max(owner.LastIndexOf('.'), owner.LastIndexOf('+'));
            var typeName = typeStart < 0 ? owner : owner.Substring(typeStart + 1);
            return typeName.EndsWith("TYPE_SUFFIX", StringComparison.Ordinal)
                && methodName.StartsWith("METHOD_PREFIX", StringComparison.Ordinal);
        }

        private static bool OpenAssetAt(string assetPath, int lineNumber)
        {
            var asset = AssetDatabase.LoadAssetAtPath<Object>(assetPath);
            // A path the AssetDatabase cannot load counts as a failure and nothing is opened.
            if (asset == null) return false;
            AssetDatabase.OpenAsset(asset, lineNumber);
            // Validate is only called once the asset has been found and passed to OpenAsset.
            UnityObjectHelper.Validate(asset);
            return true;
        }
    }
    #endregion
}
