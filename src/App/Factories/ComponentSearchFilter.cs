/*
 * Holds the parsed include rules for a component search: per-type rules keyed by name ignoring
 * case, plus two flags set by the wildcard entry.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace App.Factories
{
    internal sealed class ComponentSearchFilter
    {
        internal bool HasWildcardRule;

        internal bool IncludesAllMembers;

        internal Dictionary<string, ComponentSearchRule> RulesByType;

        /// <summary>
        /// A wildcard entry alone counts as having rules even when RulesByType is empty.
        /// </summary>
        internal bool HasRules()
        {
            if (HasWildcardRule)
            {
                return true;
            }
            return RulesByType != null && RulesByType.Count > 0;
        }

        internal ComponentSearchFilter()
        {
            HasWildcardRule = false;
            IncludesAllMembers = false;
            RulesByType = new Dictionary<string, ComponentSearchRule>(StringComparer.OrdinalIgnoreCase);
        }
    }

    internal sealed class ComponentSearchRule
    {
        internal bool AllMembers;

        /// <summary>
        /// SearchFilterBuilder keeps this list free of duplicates, ignoring case.
        /// </summary>
        internal List<string> MemberNames;

        internal ComponentSearchRule()
        {
            AllMembers = false;
            MemberNames = new List<string>();
        }
    }
}
