/*
 * Renders an AnimatorController as indented text. DumpController writes each layer's settings,
 * walks that layer's state machine tree through AppendStateMachine, AppendState,
 * AppendStateTransition and AppendBlendTree, and ends with the parameter list. Every setting
 * passes through an AppendSetting overload: in normal mode these drop values equal to their
 * DefaultValues entry, and in serialize mode they write them all. A parameter-type map, built once
 * per dump, decides how conditions print. An optional registry swaps clip names for registry ids.
 * Visited sets stop recursion on state machines and blend trees that are reached twice.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEditor;
using UnityEditor.Animations;
using UnityEngine;
using ElvoLia.Tickets;
using App.AssetPaths;

namespace AnimatorExport
{
    internal static class AnimatorControllerDumper
    {
        /// <summary>
        /// All number formatting uses this, so output has '.' as the decimal separator whatever
        /// culture the editor runs under.
        /// </summary>
        private static readonly global::System.Globalization.CultureInfo InvariantCulture =
            global::System.Globalization.CultureInfo.InvariantCulture;

        /// <summary>
        /// These are the values the AppendSetting overloads treat as unchanged: outside serialize
        /// mode, a setting equal to its entry here is left out of the line, so editing an entry
        /// changes what normal output shows.
        /// </summary>
        private static class DefaultValues
        {
            internal const float DefaultSpeed = 1f;
            internal const bool DefaultMirror = false;
            internal const float DefaultCycleOffset = 0f;
            internal const bool DefaultIKOnFeet = false;
            internal const bool DefaultWriteDefaultValues = true;
            internal const bool DefaultIKPass = false;
            internal const bool DefaultIsExit = false;
            internal const bool DefaultMute = false;
            internal const bool DefaultOrderedInterruption = true;
            internal const float DefaultExitTime = 0.75f;
            internal const bool DefaultHasExitTime = true;
            internal const float DefaultDuration = 0.25f;
            internal const float DefaultOffset = 0f;
            internal const TransitionInterruptionSource DefaultInterruptionSource = TransitionInterruptionSource.None;
            internal const bool DefaultHasFixedDuration = true;
            internal const bool DefaultCanTransitionToSelf = true;
            internal const bool DefaultAutomaticThresholds = true;
            internal const float DefaultTimeScale = 1f;
            internal const float DefaultBlendOffset = 0f;
            internal const bool DefaultBlendMirror = false;
            internal const bool DefaultSolo = false;
            internal const int DefaultIndex = 0;
            internal const float DefaultThreshold = 0f;
            internal const bool DefaultEnabled = false;
        }

        /// <summary>
        /// Returns "None" for a null controller. Output is a "Layers:" section, with each layer
        /// line followed by its state machine tree and a blank line, and then a "Parameters:"
        /// section. With a null registry, clips print by quoted name and a note is logged for each
        /// clip.
        /// </summary>
        internal static string DumpController(AnimatorController? animController, NimbleRegistry? registry, bool serialize)
        {
            if (animController == null)
                return "None";
            
            // The 16 KB capacity only saves early reallocations; longer dumps grow as needed.
            StringBuilder builder = new StringBuilder(16 * 1024);
            // Maps every parameter name, of any type, to its type; condition printing uses it to
            // recognise Trigger and Int parameters.
            Dictionary<string, AnimatorControllerParameterType> floatParameters =
                GetParameterTypesByName(animController);

            builder.AppendLine("Layers:");
            foreach (AnimatorControllerLayer? layer in animController.layers)
            {
                AppendLayer(builder, layer, serialize);

                // A fresh set is made for each layer: a machine reached twice inside one layer
                // prints a cycle marker, but the same machine used by another layer is printed
                // again in full.
                HashSet<AnimatorStateMachine> visited = new HashSet<AnimatorStateMachine>();
                // The root gets an empty path with isRoot set, so the root machine's own name
                // never prefixes state paths.
                AppendStateMachine(builder, layer.stateMachine, string.Empty, true, floatParameters,
                    serialize, visited, registry);

                builder.AppendLine();
            }

            builder.AppendLine("Parameters:");
            AppendParameters(builder, animController, serialize);
            return builder.ToString();
        }

        /// <summary>
        /// Overload without a registry, so clip motions print as their quoted clip names.
        /// </summary>
        internal static string DumpController(AnimatorController? animController, bool serialize)
            => DumpController(animController, null, serialize);

        /// <summary>
        /// Writes the layer name, then " {" and the comma-separated settings only when at least one
        /// survives the default filter; for example, weight 0.5 with everything else at its default
        /// gives "Arms {DefaultWeight=0.5".
        /// </summary>
        private static void AppendLayer(StringBuilder builder, AnimatorControllerLayer layer, bool serialize)
        {
            StringBuilder layerSettings = new StringBuilder(64);
            AppendSetting(layerSettings, "DefaultWeight", layer.defaultWeight, 1f, serialize);
            AppendSetting(layerSettings, "BlendingMode", layer.blendingMode, AnimatorLayerBlendingMode.Override,
                serialize);
            AppendSetting(layerSettings, "IKPass", layer.iKPass, DefaultValues.DefaultIKPass, serialize);
            // Uses the int overload with -1 as the default, so in normal mode only a synced layer
            // shows an index.
            AppendSetting(layerSettings, "SyncedLayerIndex", layer.syncedLayerIndex, -1, serialize);

            builder.Append(layer.name);
            if (layerSettings.Length > 0)
                builder.Append(" {").Append(layerSettings);
            builder.AppendLine();
        }

        /// <summary>
        /// Writes one state machine and recurses into its sub-machines. path is the parent's dotted
        /// path; isRoot suppresses the header line and keeps the root name out of child paths.
        /// </summary>
        private static void AppendStateMachine(StringBuilder builder, AnimatorStateMachine? stateMachine, string path,
            bool isRoot, IReadOnlyDictionary<string, AnimatorControllerParameterType> floatParameters, bool serialize,
            HashSet<AnimatorStateMachine> visited, NimbleRegistry? registry)
        {
            if (stateMachine == null)
                return;

            // Add returns false for a machine already written in this layer; writing a "(cycle)"
            // line and returning stops endless recursion when sub-machines reference each other.
            if (!visited.Add(stateMachine))
            {
                builder.AppendLine($"{IndentOne}State Machine {Join(path, stateMachine.name)} (cycle)");
                return;
            }

            if (!isRoot)
                builder.AppendLine($"{IndentOne}State Machine {Join(path, stateMachine.name)}");
            // Example: path "" and machine "Locomotion" give resolvedPath "Locomotion"; its state
            // "Walk" then prints as "Locomotion.Walk", and a sub-machine "Run" beneath it resolves
            // to "Locomotion.Run".
            string? resolvedPath = string.IsNullOrEmpty(path)
                ? stateMachine.name
                : path + '.' + stateMachine.name;
            // The root replaces the computed path with the one passed in, which is empty from
            // DumpController, so root states print as bare names such as "Walk".
            if (isRoot)
                resolvedPath = path;
            // This is the source label for any-state transitions: "State Machine" for the root and
            // "Locomotion:State Machine" for a sub-machine at path "Locomotion".
            string? currentPath = string.IsNullOrEmpty(resolvedPath) ? "State Machine" : resolvedPath + ":State Machine";
            builder.AppendLine($"{IndentTwo}^|Any State Machine State {currentPath}");
            AnimatorStateTransition[]? anyStateTransitions = stateMachine.anyStateTransitions;
            foreach (AnimatorStateTransition? transition in anyStateTransitions)
            {
                AppendStateTransition(builder, currentPath, transition, floatParameters, serialize);
            }

            // A separating blank line is added only when any-state transitions were written.
            if (anyStateTransitions.Length > 0)
                builder.AppendLine();

            AnimatorState? defaultState = stateMachine.defaultState;
            ChildAnimatorState[]? childStates = stateMachine.states;
            foreach (ChildAnimatorState childState in childStates)
            {
                AnimatorState? childAnimatorState = childState.state;
                // Child entries whose state reference is null are skipped rather than
                // dereferenced.
                if (childAnimatorState == null)
                    continue;

                string? childPath = string.IsNullOrEmpty(resolvedPath)
                    ? childAnimatorState.name
                    : resolvedPath + '.' + childAnimatorState.name;
                // The state that matches the machine's default state is marked with " *" in its
                // line.
                bool isDefault = childAnimatorState == defaultState;
                AppendState(builder, childAnimatorState, childPath, isDefault, floatParameters, serialize, registry);
                builder.AppendLine();
            }

            ChildAnimatorStateMachine[]? childStateMachines = stateMachine.stateMachines;
            foreach (ChildAnimatorStateMachine childStateMachine in childStateMachines)
            {
                AnimatorStateMachine? childMachine = childStateMachine.stateMachine;
                if (childMachine == null)
                    continue;
                // A blank line precedes each sub-machine's header.
                builder.AppendLine();

                // Sub-machines get this machine's resolvedPath and the same visited set, so paths
                // keep lengthening and cycle detection covers the whole layer.
                AppendStateMachine(builder, childMachine, resolvedPath, false, floatParameters, serialize, visited,
                    registry);
            }
        }

        /// <summary>
        /// Writes the state line, "State", then " *" if it is the default state, then " = path",
        /// followed by its settings. After that come any blend tree beneath the state and its
        /// outgoing transitions, which use path as their source.
        /// </summary>
        private static void AppendState(StringBuilder builder, AnimatorState state, string path,
            bool isDefault, IReadOnlyDictionary<string, AnimatorControllerParameterType> floatParameters,
            bool serialize, NimbleRegistry? registry)
        {
            builder.Append(IndentTwo).Append("State");
            if (isDefault)
                builder.Append(" *");
            builder.Append(" = ").Append(path);

            StringBuilder stateSettings = new StringBuilder(128);
            Motion? motion = state.motion;
            BlendTree? blendTreeAppending = motion as BlendTree;
            // Motion is written when present. In serialize mode it is always written, and a
            // missing motion prints as None.
            if (motion != null || serialize)
                AppendSetting(stateSettings, "Motion", GetMotionName(motion, registry));
            AppendSetting(stateSettings, "Speed", state.speed, DefaultValues.DefaultSpeed, serialize);
            // Parameter-driven settings have no default to compare against: they appear only when
            // their active flag is set, whether or not serialize is on.
            if (state.speedParameterActive)
                AppendSetting(stateSettings, "SpeedParameter", Quote(state.speedParameter));
            AppendSetting(stateSettings, "Mirror", state.mirror, DefaultValues.DefaultMirror, serialize);

            if (state.mirrorParameterActive)
                AppendSetting(stateSettings, "MirrorParameter", Quote(state.mirrorParameter));
            AppendSetting(stateSettings, "CycleOffset", state.cycleOffset, DefaultValues.DefaultCycleOffset,
                serialize);
            if (state.cycleOffsetParameterActive)
                AppendSetting(stateSettings, "CycleOffsetParameter", Quote(state.cycleOffsetParameter));
            AppendSetting(stateSettings, "IKOnFeet", state.iKOnFeet, DefaultValues.DefaultIKOnFeet, serialize);
            AppendSetting(stateSettings, "WriteDefaultValues", state.writeDefaultValues,
                DefaultValues.DefaultWriteDefaultValues, serialize);
            // A non-empty tag is always written; an empty one appears only in serialize mode, as
            // an empty quoted string.
            if (!string.IsNullOrEmpty(state.tag))
                AppendSetting(stateSettings, "Tag", Quote(state.tag));
            else if (serialize)
                AppendSetting(stateSettings, "Tag", Quote(string.Empty));

            // " {" opens the settings only if any were collected; otherwise the line is just the
            // state label and path.
            if (stateSettings.Length > 0)
                builder.Append(" {").Append(stateSettings);
            builder.AppendLine();

            if (blendTreeAppending != null)
            {
                // A new blend-tree visited set is made for each state, so a tree used by two
                // states is listed under each of them.
                HashSet<BlendTree> visited = new HashSet<BlendTree>();
                AppendBlendTree(builder, blendTreeAppending, $"{IndentThree}", serialize, visited, registry);
            }

            AnimatorStateTransition[]? transitions = state.transitions;
            foreach (AnimatorStateTransition transition in transitions)
            {
                AppendStateTransition(builder, path, transition, floatParameters, serialize);
            }
        }

        /// <summary>
        /// Writes "to source / destination" at the third indent plus the settings, then one "if"
        /// line per condition. A null transition writes nothing.
        /// </summary>
        private static void AppendStateTransition(StringBuilder builder, string sourcePath,
            AnimatorStateTransition? transition,
            IReadOnlyDictionary<string, AnimatorControllerParameterType> floatParameters, bool serialize)
        {
            if (transition == null)
                return;

            string transitionDestination = GetTransitionDestination(transition);
            builder.Append(IndentThree).Append("to");
            builder.Append(' ').Append(sourcePath).Append(" / ").Append(transitionDestination);

            StringBuilder transitionSettings = new StringBuilder(128);
            AppendSetting(transitionSettings, "Exit", transition.isExit, DefaultValues.DefaultIsExit, serialize);
            AppendSetting(transitionSettings, "Mute", transition.mute, DefaultValues.DefaultMute, serialize);
            AppendSetting(transitionSettings, "Solo", transition.solo, DefaultValues.DefaultSolo, serialize);
            AppendSetting(transitionSettings, "HasExitTime", transition.hasExitTime,
                DefaultValues.DefaultHasExitTime, serialize);
            // ExitTime is left out whenever hasExitTime is false, even in serialize mode.
            if (transition.hasExitTime)
                AppendSetting(transitionSettings, "ExitTime", transition.exitTime,
                    DefaultValues.DefaultExitTime, serialize);
            AppendSetting(transitionSettings, "HasFixedDuration", transition.hasFixedDuration,
                DefaultValues.DefaultHasFixedDuration, serialize);
            AppendSetting(transitionSettings, "Duration", transition.duration, DefaultValues.DefaultDuration,
                serialize);
            AppendSetting(transitionSettings, "Offset", transition.offset, DefaultValues.DefaultOffset,
                serialize);
            AppendSetting(transitionSettings, "InterruptionSource", transition.interruptionSource,
                DefaultValues.DefaultInterruptionSource,
                serialize);
            AppendSetting(transitionSettings, "OrderedInterruption", transition.orderedInterruption,
                DefaultValues.DefaultOrderedInterruption, serialize);
            AppendSetting(transitionSettings, "CanTransitionToSelf", transition.canTransitionToSelf,
                DefaultValues.DefaultCanTransitionToSelf, serialize);

            if (transitionSettings.Length > 0)
                builder.Append(" {").Append(transitionSettings);
            builder.AppendLine();

            // Condition lines follow the transition line, one indent deeper.
            AppendTransitionConditions(builder, transition.conditions, floatParameters, serialize);
        }

        private static void AppendTransitionConditions(StringBuilder builder, AnimatorCondition[]? conditions,
            IReadOnlyDictionary<string, AnimatorControllerParameterType> floatParameters, bool serialize)
        {
            // Null or empty condition arrays add no lines.
            if (conditions == null || conditions.Length == 0)
                return;

            for (int i = 0; i < conditions.Length; i++)
                builder.Append(IndentFour).Append("if ")
                    .Append(GetConditionText(conditions[i], floatParameters, serialize)).AppendLine();
        }

        /// <summary>
        /// A parameter whose mapped type is Trigger ignores the mode and prints as the bare name,
        /// or in serialize mode as the name plus ".Float". A null parameter prints as None and,
        /// since None is absent from the map, goes on to the mode switch.
        /// </summary>
        private static string GetConditionText(AnimatorCondition condition,
            IReadOnlyDictionary<string, AnimatorControllerParameterType> floatParameters, bool serialize)
        {
            string parameterName = condition.parameter ?? "None";
            if (floatParameters != null &&
                floatParameters.TryGetValue(parameterName, out AnimatorControllerParameterType parameterType) &&
                parameterType == AnimatorControllerParameterType.Trigger)
            {
                return serialize ? parameterName + ".Float" : parameterName;
            }

            switch (condition.mode)
            {
                case AnimatorConditionMode.If:
                    return parameterName + " is true";
                case AnimatorConditionMode.IfNot:
                    return parameterName + " is false";
                case AnimatorConditionMode.Greater:
                    return parameterName + " > " + GetConditionThresholdText(condition, floatParameters);
                case AnimatorConditionMode.Less:
                    return parameterName + " < " + GetConditionThresholdText(condition, floatParameters);
                case AnimatorConditionMode.Equals:
                    return parameterName + " == " + GetConditionThresholdText(condition, floatParameters);
                case AnimatorConditionMode.NotEqual:
                    return parameterName + " != " + GetConditionThresholdText(condition, floatParameters);
                default:
                    // Modes outside the listed cases print the name, the mode's enum text in
                    // parentheses and the float-formatted threshold.
                    return $"{parameterName} ({condition.mode}) {Format(condition.threshold)}";
            }
        }

        /// <summary>
        /// For Int parameters the threshold is cast to int, which truncates toward zero: 2.9 prints
        /// "2" and -1.5 prints "-1". All other parameters, including names missing from the map,
        /// use Format, so 0.25 prints "0.25".
        /// </summary>
        private static string GetConditionThresholdText(AnimatorCondition condition,
            IReadOnlyDictionary<string, AnimatorControllerParameterType> floatParameters)
        {
            if (floatParameters != null &&
                floatParameters.TryGetValue(condition.parameter ?? string.Empty,
                    out AnimatorControllerParameterType parameterType) &&
                parameterType == AnimatorControllerParameterType.Int)
            {
                return ((int)condition.threshold).ToString(InvariantCulture);
            }

            return Format(condition.threshold);
        }

        /// <summary>
        /// isExit is checked before the destinations, so an exit transition prints Exit even if a
        /// destination is set. If there is neither a destination state nor a destination machine,
        /// the result is "&lt;value&gt;".
        /// </summary>
        private static string GetTransitionDestination(AnimatorTransitionBase? transition)
        {
            if (transition == null)
                return "None";
            if (transition.isExit)
                return "Exit";
            if (transition.destinationState != null)
                return transition.destinationState.name;
            if (transition.destinationStateMachine != null)
                return "<State Machine> " + transition.destinationStateMachine.name + ")";
            return "<value>";
        }

        /// <summary>
        /// Writes a "Blend Tree = name" line with its type and parameters, then one "- motion" line
        /// per child, recursing into child trees 4 spaces deeper. visited is shared across a single
        /// state's tree, so a tree met again prints a "(cycle)" line and stops.
        /// </summary>
        private static void AppendBlendTree(StringBuilder builder, BlendTree? blendTree,
            string indent, bool serialize, HashSet<BlendTree> visited, NimbleRegistry? registry)
        {
            if (blendTree == null)
                return;

            if (!visited.Add(blendTree))
            {
                builder.Append(indent).Append("Blend Tree = ").Append(blendTree.name).AppendLine(" (cycle)");
                return;
            }

            builder.Append(indent).Append("Blend Tree = ").Append(blendTree.name);
            StringBuilder blendTreeSettings = new StringBuilder(128);
            // BlendType is written unconditionally, so every blend tree line opens a settings
            // list.
            AppendSetting(blendTreeSettings, "BlendType", GetBlendTreeType(blendTree.blendType));
            // The parameter names written depend on the type: 1D writes one parameter and its
            // threshold mode, the 2D types write X and Y, and other types write only the
            // parameters that are set.
            switch (blendTree.blendType)
            {
                case BlendTreeType.Simple1D:
                    AppendSetting(blendTreeSettings, "BlendParameter", Quote(blendTree.blendParameter));
                    AppendSetting(blendTreeSettings, "UseAutomaticThresholds", blendTree.useAutomaticThresholds,
                        DefaultValues.DefaultAutomaticThresholds, serialize);
                    break;
                case BlendTreeType.FreeformCartesian2D:
                case BlendTreeType.FreeformDirectional2D:
                case BlendTreeType.SimpleDirectional2D:
                    AppendSetting(blendTreeSettings, "X Parameter", Quote(blendTree.blendParameter));
                    AppendSetting(blendTreeSettings, "Y Parameter", Quote(blendTree.blendParameterY));
                    break;
                case BlendTreeType.Direct:
                    // Direct trees take their weights from each child's own parameter, so
                    // tree-level parameters are shown only when non-empty.
                    if (!string.IsNullOrEmpty(blendTree.blendParameter))
                        AppendSetting(blendTreeSettings, "BlendParameter", Quote(blendTree.blendParameter));
                    if (!string.IsNullOrEmpty(blendTree.blendParameterY))
                        AppendSetting(blendTreeSettings, "Y Parameter", Quote(blendTree.blendParameterY));
                    break;
                default:
                    AppendSetting(blendTreeSettings, "BlendParameter", Quote(blendTree.blendParameter));
                    if (!string.IsNullOrEmpty(blendTree.blendParameterY))
                        AppendSetting(blendTreeSettings, "Y Parameter", Quote(blendTree.blendParameterY));
                    break;
            }

            if (blendTreeSettings.Length > 0)
                builder.Append(" {").Append(blendTreeSettings);
            builder.AppendLine();

            ChildMotion[]? childMotions = blendTree.children;
            foreach (ChildMotion childMotion in childMotions)
            {
                // IndentFour is all spaces, so TrimEnd yields an empty string and the dash sits
                // right at the current indent.
                builder.Append(indent).Append(IndentFour.TrimEnd()).Append("- ")
                    .Append(GetMotionName(childMotion.motion, registry));

                StringBuilder childSettings = new StringBuilder(128);
                // Child settings follow the tree type: threshold for 1D, position for the 2D types
                // and the child's own parameter for Direct; any other type adds none here.
                switch (blendTree.blendType)
                {
                    case BlendTreeType.Simple1D:
                        AppendSetting(childSettings, "Threshold", childMotion.threshold);
                        break;
                    case BlendTreeType.FreeformCartesian2D:
                    case BlendTreeType.FreeformDirectional2D:
                    case BlendTreeType.SimpleDirectional2D:
                        AppendSetting(childSettings, "Position", Format(childMotion.position));
                        break;
                    case BlendTreeType.Direct:
                        AppendSetting(childSettings, "BlendParameter", Quote(childMotion.directBlendParameter));
                        break;
                }

                AppendSetting(childSettings, "TimeScale", childMotion.timeScale, DefaultValues.DefaultTimeScale,
                    serialize);
                AppendSetting(childSettings, "CycleOffset", childMotion.cycleOffset, DefaultValues.DefaultBlendOffset,
                    serialize);
                AppendSetting(childSettings, "Mirror", childMotion.mirror, DefaultValues.DefaultBlendMirror, serialize);

                if (childSettings.Length > 0)
                    builder.Append(" {").Append(childSettings);
                builder.AppendLine();

                // A child that is itself a blend tree first appears through GetMotionName as
                // "Nested Blend Tree = name)", and its full listing follows beneath.
                if (childMotion.motion is BlendTree childBlendTree)
                {
                    AppendBlendTree(builder, childBlendTree, $"{indent}{IndentTwo}", serialize, visited, registry);
                }
            }
        }

        private static string GetBlendTreeType(BlendTreeType blendTreeType)
        {
            switch (blendTreeType)
            {
                case BlendTreeType.Simple1D:
                    return "Simple 1D";
                case BlendTreeType.SimpleDirectional2D:
                    return "Simple Directional 2D";
                case BlendTreeType.FreeformCartesian2D:
                    return "Freeform Cartesian 2D";
                case BlendTreeType.FreeformDirectional2D:
                    return "Freeform Directional 2D";
                case BlendTreeType.Direct:
                    return "Direct";
                default:
                    return blendTreeType.ToString();
            }
        }

        /// <summary>
        /// Returns None for null, the quoted registry id or clip name for clips, a nested-tree
        /// label for blend trees, and TypeName("name") for any other motion.
        /// </summary>
        private static string GetMotionName(Motion? motion, NimbleRegistry? registry)
        {
            if (motion == null)
                return "None";

            if (motion is AnimationClip clip)
            {
                // With a file registry, the clip's asset path is resolved through AssetPathManager
                // and looked up; a hit replaces the clip name with the entry's quoted Id.
                if (registry?.FileRegistry != null)
                {
                    var path = AssetDatabase.GetAssetPath(clip);
                    var regEntry = registry.FileRegistry.GetByPath(AssetPathManager.ResolveFullPath(path));
                    if (regEntry != null)
                        return $"{Quote(regEntry.Id)}";
                    // On a miss, or with no registry at all, a note is logged and the quoted clip
                    // name is used, so the dump continues either way.
                    TicketProcessing.Logger.LogNote($"Could not get registry for {clip.name}.anim at path: {path}");
                }
                else
                {
                    TicketProcessing.Logger.LogNote(
                        "No registry was assigned, and could not determine the registry path for an animation clip used in the animation controller. This may prevent correct tracking of this animation controller in game.");
                }

                return Quote(clip.name);
            }

            if (motion is BlendTree nestedBlendTree)
                return "Nested Blend Tree = " + nestedBlendTree.name + ")";

            return motion.GetType().Name + "(" + Quote(motion.name) + ')';
        }

        /// <summary>
        /// Each parameter gets one "name = Type" line; " {value" is appended in serialize mode or
        /// when the stored default isn't zero or false.
        /// </summary>
        private static void AppendParameters(StringBuilder builder, AnimatorController animController, bool serialize)
        {
            AnimatorControllerParameter[]? parameters = animController.parameters;
            foreach (AnimatorControllerParameter parameter in parameters)
            {
                builder.Append(parameter.name).Append(" = ").Append(GetParameterType(parameter.type));
                if (serialize || !IsDefaultParameterValue(parameter))
                    builder.Append(" {").Append(GetParameterDefaultValue(parameter));
                builder.AppendLine();
            }
        }

        /// <summary>
        /// Unknown parameter types return false, so their value is always written.
        /// </summary>
        private static bool IsDefaultParameterValue(AnimatorControllerParameter parameter)
        {
            switch (parameter.type)
            {
                case AnimatorControllerParameterType.Bool:
                    return !parameter.defaultBool;
                case AnimatorControllerParameterType.Int:
                    return parameter.defaultInt == 0;
                case AnimatorControllerParameterType.Float:
                    // A float within 0.0001 of zero counts as the default.
                    return Approximately(parameter.defaultFloat, 0f);
                case AnimatorControllerParameterType.Trigger:
                    return !parameter.defaultBool;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Unknown parameter types print "0".
        /// </summary>
        private static string GetParameterDefaultValue(AnimatorControllerParameter parameter)
        {
            switch (parameter.type)
            {
                case AnimatorControllerParameterType.Bool:
                case AnimatorControllerParameterType.Trigger:
                    return parameter.defaultBool ? "true" : "false";
                case AnimatorControllerParameterType.Int:
                    return parameter.defaultInt.ToString(InvariantCulture);
                case AnimatorControllerParameterType.Float:
                    return Format(parameter.defaultFloat);
                default:
                    return "0";
            }
        }

        private static string GetParameterType(AnimatorControllerParameterType parameterType)
        {
            switch (parameterType)
            {
                case AnimatorControllerParameterType.Bool:
                    return "Bool";
                case AnimatorControllerParameterType.Int:
                    return "Int";
                case AnimatorControllerParameterType.Float:
                    return "Float";
                case AnimatorControllerParameterType.Trigger:
                    return "Trigger";
                default:
                    return parameterType.ToString();
            }
        }

        /// <summary>
        /// Keys compare ordinally and so are case-sensitive; duplicate names don't throw, and the
        /// last parameter's type wins.
        /// </summary>
        private static Dictionary<string, AnimatorControllerParameterType> GetParameterTypesByName(
            AnimatorController animController)
        {
            Dictionary<string, AnimatorControllerParameterType> parameterTypes =
                new Dictionary<string, AnimatorControllerParameterType>(StringComparer.Ordinal);
            AnimatorControllerParameter[]? parameters = animController.parameters;
            foreach (AnimatorControllerParameter parameter in parameters)
            {
                parameterTypes[parameter.name] = parameter.type;
            }

            return parameterTypes;
        }

        /// <summary>
        /// Each line has its own settings builder, so the first setting gets no leading comma and
        /// later ones are joined with ", ", as in "Speed=0.5, Mirror=true". This overload always
        /// writes.
        /// </summary>
        private static void AppendSetting(StringBuilder builder, string name, string value)
        {
            if (builder.Length > 0)
                builder.Append(", ");
            builder.Append(name).Append('=').Append(value);
        }

        /// <summary>
        /// Has no default to compare with, so it always writes; blend-tree child thresholds use it.
        /// </summary>
        private static void AppendSetting(StringBuilder builder, string name, float value)
        {
            if (builder.Length > 0)
                builder.Append(", ");
            builder.Append(name).Append('=').Append(Format(value));
        }

        /// <summary>
        /// The setting is skipped when not serializing and the value equals its default; otherwise
        /// it is written as lowercase true or false.
        /// </summary>
        private static void AppendSetting(StringBuilder builder, string name, bool value, bool defaultValue,
            bool serialize)
        {
            if (!serialize && value == defaultValue)
                return;

            if (builder.Length > 0)
                builder.Append(", ");

            builder.Append(name).Append('=').Append(value ? "true" : "false");
        }

        private static void AppendSetting(StringBuilder builder, string name, int value, int defaultValue,
            bool serialize)
        {
            if (!serialize && value == defaultValue)
                return;

            if (builder.Length > 0)
                builder.Append(", ");

            builder.Append(name).Append('=').Append(value.ToString(InvariantCulture));
        }

        /// <summary>
        /// Float defaults are compared with Approximately, so 1.00005 counts as the default 1 and
        /// is omitted, while 1.001 is written as "1.001".
        /// </summary>
        private static void AppendSetting(StringBuilder builder, string name, float value, float defaultValue,
            bool serialize)
        {
            if (!serialize && Approximately(value, defaultValue))
                return;

            if (builder.Length > 0)
                builder.Append(", ");

            builder.Append(name).Append('=').Append(Format(value));
        }

        /// <summary>
        /// Handles enum settings: equality comes from EqualityComparer and the text from ToString,
        /// which gives the member name such as Additive.
        /// </summary>
        private static void AppendSetting<T>(StringBuilder builder, string name, T value, T defaultValue,
            bool serialize) where T : struct
        {
            if (!serialize && EqualityComparer<T>.Default.Equals(value, defaultValue))
                return;

            if (builder.Length > 0)
                builder.Append(", ");

            builder.Append(name).Append('=').Append(value.ToString());
        }

        /// <summary>
        /// null becomes &lt;null&gt; with no quotes. Backslashes are doubled before quotes are
        /// escaped, because escaping quotes first would then double the backslash added for each
        /// quote. Example: a"b\c becomes "a\"b\\c".
        /// </summary>
        private static string Quote(string? value)
        {
            if (value == null)
                return "<null>";
            return "\"" + value.Replace(@"\", @"\\").Replace("\"", "\\\"") + "\"";
        }

        private static string Format(float value)
        {
            // Prints up to six decimals and drops trailing zeros and a bare point: 1f gives "1",
            // 0.25f gives "0.25" and 0.1234567f gives "0.123457".
            return value.ToString("0.######", InvariantCulture);
        }

        private static string Format(Vector2 value)
        {
            // Example: (0.5f, -1f) prints as "(0.5, -1)".
            return "(" + Format(value.x) + ", " + Format(value.y) + ")";
        }

        private static bool Approximately(float a, float b)
        {
            // The tolerance is an absolute 0.0001 whatever the magnitude of the values.
            return Math.Abs(a - b) <= 0.0001f;
        }

        /// <summary>
        /// Dotted join used for state machine header lines: an empty side returns the other, so
        /// Join("", "Sub") is "Sub" and Join("A", "Sub") is "A.Sub".
        /// </summary>
        private static string Join(string? path, string? name)
        {
            if (string.IsNullOrEmpty(path))
                return name;
            if (string.IsNullOrEmpty(name))
                return path;
            return path + '.' + name;
        }

        /// <summary>
        /// Indent steps of 2, 4, 6 and 8 spaces, for machine headers, state lines, transitions and
        /// condition lines.
        /// </summary>
        private const string IndentOne = "  ";
        private const string IndentTwo = "    ";
        private const string IndentThree = "      ";
        private const string IndentFour = "        ";

    }
}
