/*
 * Renders the animator modification tree as indented, labelled plain text, one entry per line.
 * FormatController walks layers and parameters, FormatLayer walks states and transitions, and
 * FormatTransition walks conditions. Each child call gets the parent's indent plus two, so it sits
 * below the count line that was printed at the parent's indent plus one. Labels come from
 * StringTable, and each optional field is printed through its own ToString(colors), so the colors
 * flag passes unchanged down the whole recursion. Each method trims trailing whitespace from its
 * block, so the caller can append it as one line.
 */
using System.Text;
using Localization;
using ElvoLia.Animations;

namespace AnimatorExport
{
    internal static class ModificationFormatter
    {
        /// <summary>
        /// Example at indent 0: the controller header sits at level 0 and the layer count at level
        /// 1. Each layer header is at level 2, its fields and state count at level 3, each state at
        /// level 4, and that state's fields at level 5.
        /// </summary>
        internal static string FormatController(AnimatorControllerModification modification, bool colors, int indent = 0)
        {
            var builder = new StringBuilder();
            // The controller header carries no count or value, only the label at the caller's
            // indent.
            builder.AppendLine(AnimatorConversions.Indent(indent) + StringTable.YB());

            // A null layer list prints a count of 0 and skips the loop; the format string receives
            // the indent and the count as its two arguments.
            builder.AppendLine(string.Format(StringTable.Yb(), AnimatorConversions.Indent(indent + 1), modification.layers?.Count ?? 0));
            if (modification.layers != null)
                foreach (var layer in modification.layers)
                    builder.AppendLine(FormatLayer(layer, colors, indent + 2));

            // Parameters are listed after all layers, each at indent plus two, the same depth as
            // the layers.
            builder.AppendLine(string.Format(StringTable.YC(), AnimatorConversions.Indent(indent + 1), modification.parameters?.Count ?? 0));
            if (modification.parameters != null)
                foreach (var parameter in modification.parameters)
                    builder.AppendLine(FormatParameter(parameter, colors, indent + 2));

            // TrimEnd drops the newline left by the last AppendLine, so a parent that AppendLines
            // this result gets no empty line between blocks.
            return builder.ToString().TrimEnd();
        }

        internal static string FormatLayer(LayerModification modification, bool colors, int indent = 0)
        {
            var builder = new StringBuilder();
            var outerIndent = AnimatorConversions.Indent(indent);
            var innerIndent = AnimatorConversions.Indent(indent + 1);

            builder.AppendLine(outerIndent + StringTable.Yc());
            // The index is printed on every call, unlike the optional fields below it.
            builder.AppendLine(string.Format(StringTable.YD(), innerIndent, modification.index));

            // An optional field is skipped when its wrapper is null or its text is empty, so an
            // unset field leaves no labelled line behind.
            var layerNameText = modification.layerName?.ToString(colors);
            if (!string.IsNullOrEmpty(layerNameText))
                builder.AppendLine(innerIndent + StringTable.Yd() + layerNameText);

            var deleteText = modification.deleteThisLayer?.ToString(colors);
            if (!string.IsNullOrEmpty(deleteText))
                builder.AppendLine(innerIndent + StringTable.YE() + deleteText);

            var defaultStateText = modification.defaultStateName?.ToString(colors);
            if (!string.IsNullOrEmpty(defaultStateText))
                builder.AppendLine(innerIndent + StringTable.Ye() + defaultStateText);

            // States and transitions are nested two levels deeper than the layer header, which
            // puts them one level below their count line.
            builder.AppendLine(string.Format(StringTable.YF(), innerIndent, modification.states?.Count ?? 0));
            if (modification.states != null)
                foreach (var state in modification.states)
                    builder.AppendLine(FormatState(state, colors, indent + 2));

            builder.AppendLine(string.Format(StringTable.Yf(), innerIndent, modification.transitions?.Count ?? 0));
            if (modification.transitions != null)
                foreach (var transition in modification.transitions)
                    builder.AppendLine(FormatTransition(transition, colors, indent + 2));

            return builder.ToString().TrimEnd();
        }

        /// <summary>
        /// Produces the header plus up to four optional lines; unlike a layer or a transition, a
        /// state has no collection to recurse into.
        /// </summary>
        internal static string FormatState(StateModification modification, bool colors, int indent = 0)
        {
            var builder = new StringBuilder();
            var outerIndent = AnimatorConversions.Indent(indent);
            var innerIndent = AnimatorConversions.Indent(indent + 1);

            builder.AppendLine(outerIndent + StringTable.YG());

            var deleteText = modification.deleteThisState?.ToString(colors);
            if (!string.IsNullOrEmpty(deleteText))
                builder.AppendLine(innerIndent + StringTable.Yg() + deleteText);

            var identifierText = modification.stateIdentifier?.ToString(colors);
            if (!string.IsNullOrEmpty(identifierText))
                builder.AppendLine(innerIndent + StringTable.YH() + identifierText);

            var renamedText = modification.renamedStateName?.ToString(colors);
            if (!string.IsNullOrEmpty(renamedText))
                builder.AppendLine(innerIndent + StringTable.Yh() + renamedText);

            var motionText = modification.motionClip?.ToString(colors);
            if (!string.IsNullOrEmpty(motionText))
                builder.AppendLine(innerIndent + StringTable.YI() + motionText);

            var speedText = modification.speed?.ToString(colors);
            if (!string.IsNullOrEmpty(speedText))
                builder.AppendLine(innerIndent + StringTable.Yi() + speedText);

            return builder.ToString().TrimEnd();
        }

        internal static string FormatTransition(TransitionModification modification, bool colors, int indent = 0)
        {
            var builder = new StringBuilder();
            var outerIndent = AnimatorConversions.Indent(indent);
            var innerIndent = AnimatorConversions.Indent(indent + 1);

            builder.AppendLine(outerIndent + StringTable.YJ());
            // The id is printed unconditionally, and a null id simply concatenates as nothing
            // between the two StringTable pieces. FormatCondition reuses the same leading piece
            // for its own id line.
            builder.AppendLine(innerIndent + StringTable.Yj() + modification.id + StringTable.hc());

            var deleteText = modification.deleteThisTransition?.ToString(colors);
            if (!string.IsNullOrEmpty(deleteText))
                builder.AppendLine(innerIndent + StringTable.YK() + deleteText);

            var displayNameText = modification.displayName?.ToString(colors);
            if (!string.IsNullOrEmpty(displayNameText))
                builder.AppendLine(innerIndent + StringTable.Yk() + displayNameText);

            // Boolean and float settings are shown through the wrappers' ToString(colors) in the
            // same way as strings, so how they look depends on those wrapper types.
            var hasExitTimeText = modification.hasExitTime?.ToString(colors);
            if (!string.IsNullOrEmpty(hasExitTimeText))
                builder.AppendLine(innerIndent + StringTable.YL() + hasExitTimeText);

            var exitTimeText = modification.exitTime?.ToString(colors);
            if (!string.IsNullOrEmpty(exitTimeText))
                builder.AppendLine(innerIndent + StringTable.Yl() + exitTimeText);

            var hasFixedDurationText = modification.hasFixedDuration?.ToString(colors);
            if (!string.IsNullOrEmpty(hasFixedDurationText))
                builder.AppendLine(innerIndent + StringTable.YM() + hasFixedDurationText);

            var durationText = modification.duration?.ToString(colors);
            if (!string.IsNullOrEmpty(durationText))
                builder.AppendLine(innerIndent + StringTable.Ym() + durationText);

            var offsetText = modification.offset?.ToString(colors);
            if (!string.IsNullOrEmpty(offsetText))
                builder.AppendLine(innerIndent + StringTable.YN() + offsetText);

            var canTransitionToSelfText = modification.canTransitionToSelf?.ToString(colors);
            if (!string.IsNullOrEmpty(canTransitionToSelfText))
                builder.AppendLine(innerIndent + StringTable.Yn() + canTransitionToSelfText);

            var fromStateText = modification.fromStateName?.ToString(colors);
            if (!string.IsNullOrEmpty(fromStateText))
                builder.AppendLine(innerIndent + StringTable.YO() + fromStateText);

            var toStateText = modification.toStateName?.ToString(colors);
            if (!string.IsNullOrEmpty(toStateText))
                builder.AppendLine(innerIndent + StringTable.Yo() + toStateText);

            // Conditions are the only nested collection of a transition and follow the same
            // count-then-items pattern as layers.
            builder.AppendLine(string.Format(StringTable.YP(), innerIndent, modification.conditions?.Count ?? 0));
            if (modification.conditions != null)
                foreach (var condition in modification.conditions)
                    builder.AppendLine(FormatCondition(condition, colors, indent + 2));

            return builder.ToString().TrimEnd();
        }

        /// <summary>
        /// Parameters have no id line and no children; only the delete flag, the name and the type
        /// can appear.
        /// </summary>
        internal static string FormatParameter(ParameterModification modification, bool colors, int indent = 0)
        {
            var builder = new StringBuilder();
            var outerIndent = AnimatorConversions.Indent(indent);
            var innerIndent = AnimatorConversions.Indent(indent + 1);

            builder.AppendLine(outerIndent + StringTable.Yp());

            var deleteText = modification.deleteThisParam?.ToString(colors);
            if (!string.IsNullOrEmpty(deleteText))
                builder.AppendLine(innerIndent + StringTable.YQ() + deleteText);

            var nameText = modification.name?.ToString(colors);
            if (!string.IsNullOrEmpty(nameText))
                builder.AppendLine(innerIndent + StringTable.Yq() + nameText);

            var typeText = modification.type?.ToString(colors);
            if (!string.IsNullOrEmpty(typeText))
                builder.AppendLine(innerIndent + StringTable.YR() + typeText);

            return builder.ToString().TrimEnd();
        }

        /// <summary>
        /// Sits at the deepest level of the tree. Under FormatController at indent 0, its header
        /// lands at indent 6: the controller is at 0, the layer at 2, the transition at 4 and the
        /// condition at 6.
        /// </summary>
        internal static string FormatCondition(ConditionModification modification, bool colors, int indent = 0)
        {
            var builder = new StringBuilder();
            var outerIndent = AnimatorConversions.Indent(indent);
            var innerIndent = AnimatorConversions.Indent(indent + 1);

            builder.AppendLine(outerIndent + StringTable.Yr());
            builder.AppendLine(innerIndent + StringTable.Yj() + modification.id + StringTable.hc());

            var deleteText = modification.deleteThisCondition?.ToString(colors);
            if (!string.IsNullOrEmpty(deleteText))
                builder.AppendLine(innerIndent + StringTable.YS() + deleteText);

            var parameterText = modification.parameter?.ToString(colors);
            if (!string.IsNullOrEmpty(parameterText))
                builder.AppendLine(innerIndent + StringTable.Ys() + parameterText);

            var modeText = modification.mode?.ToString(colors);
            if (!string.IsNullOrEmpty(modeText))
                builder.AppendLine(innerIndent + StringTable.YT() + modeText);

            // Threshold is the last line of a condition block, and the trailing newline is trimmed
            // before returning.
            var thresholdText = modification.threshold?.ToString(colors);
            if (!string.IsNullOrEmpty(thresholdText))
                builder.AppendLine(innerIndent + StringTable.Yt() + thresholdText);

            return builder.ToString().TrimEnd();
        }
    }
}
