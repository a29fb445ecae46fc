/*
 * Turns the include section of SearchArguments into a ComponentSearchFilter and answers, for each
 * component, which rule applies and which member names to report. BuildFilter runs once per
 * search. Callers then pass each component to TryGetRule and hand the rule it returns, which may
 * be null, to GetMemberNames. A type key matching IsAllKeyword lets every component through, and
 * the keyword in that key's member list makes every component report all its members.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using ElvoLia.Interactors.Commands;
using Localization;

namespace App.Factories
{
    internal static class SearchFilterBuilder
    {
        private const string AllKeyword = "all";

        internal static ComponentSearchFilter BuildFilter(SearchArguments arguments)
        {
            ComponentSearchFilter filter = new ComponentSearchFilter();
            if (arguments == null || arguments.Include == null || arguments.Include.Components == null)
            {
                return filter;
            }
            // Keys are trimmed before use, so " Light " and "light" land in one rule through the
            // case-insensitive dictionary, and their member lists merge.
            foreach (KeyValuePair<string, List<string>> entry in arguments.Include.Components)
            {
                string typeName;
                if (!string.IsNullOrWhiteSpace(entry.Key))
                {
                    typeName = entry.Key.Trim();
                }
                else
                {
                    typeName = string.Empty;
                }
                if (string.IsNullOrEmpty(typeName))
                {
                    continue;
                }
                // The wildcard key creates no per-type rule; only its flags are set, and the other
                // entries in its list are ignored.
                if (IsAllKeyword(typeName))
                {
                    filter.HasWildcardRule = true;
                    if (ContainsAllKeyword(entry.Value))
                    {
                        filter.IncludesAllMembers = true;
                    }
                    continue;
                }
                ComponentSearchRule rule;
                if (!filter.RulesByType.TryGetValue(typeName, out rule))
                {
                    rule = new ComponentSearchRule();
                    filter.RulesByType.Add(typeName, rule);
                }
                if (entry.Value != null)
                {
                    for (int index = 0; index < entry.Value.Count; index++)
                    {
                        string memberName;
                        if (!string.IsNullOrWhiteSpace(entry.Value[index]))
                        {
                            memberName = entry.Value[index].Trim();
                        }
                        else
                        {
                            memberName = string.Empty;
                        }
                        if (string.IsNullOrEmpty(memberName))
                        {
                            continue;
                        }
                        // The keyword inside a member list marks the rule as all-members. Other
                        // names are added once ignoring case, keeping the first spelling and
                        // order, so ["intensity", "Intensity", "color"] gives ["intensity",
                        // "color"].
                        if (IsAllKeyword(memberName))
                        {
                            rule.AllMembers = true;
                            continue;
                        }
                        AddUnique(rule.MemberNames, memberName);
                    }
                }
            }
            return filter;
        }

        /// <summary>
        /// Checks in order: an exact type name match ignoring case, then the first rule whose key
        /// ComponentNameMatcher accepts, then the wildcard. The wildcard case returns true with
        /// rule still null, so callers must accept a null rule when the result is true.
        /// </summary>
        internal static bool TryGetRule(Component component, string typeName, ComponentSearchFilter filter, out ComponentSearchRule rule)
        {
            rule = null;
            if (filter == null || string.IsNullOrWhiteSpace(typeName))
            {
                return false;
            }
            if (filter.RulesByType.TryGetValue(typeName, out rule))
            {
                return true;
            }
            rule = FindMatchingRule(component, filter);
            if (rule != null)
            {
                return true;
            }
            if (filter.HasWildcardRule)
            {
                return true;
            }
            return false;
        }

        private static ComponentSearchRule FindMatchingRule(Component component, ComponentSearchFilter filter)
        {
            if (component == null || (filter != null ? filter.RulesByType : null) == null)
            {
                return null;
            }
            // Returns the first accepting rule in dictionary enumeration order.
            foreach (KeyValuePair<string, ComponentSearchRule> entry in filter.RulesByType)
            {
                if (ComponentNameMatcher.IsTargetComponent(entry.Key, component))
                {
                    return entry.Value;
                }
            }
            return null;
        }

        internal static List<string> GetMemberNames(Component component, string typeName, ComponentSearchFilter filter, ComponentSearchRule rule)
        {
            if (filter == null)
            {
                return new List<string>();
            }
            // The filter-wide all-members flag overrides any rule, so even a null rule then yields
            // every readable member.
            bool includeAll;
            if (filter.IncludesAllMembers)
            {
                includeAll = true;
            }
            else
            {
                if (rule != null)
                {
                    includeAll = rule.AllMembers;
                }
                else
                {
                    includeAll = false;
                }
            }
            // When all members are included, the rule's explicit names are ignored in favor of the
            // reflected list from ComponentMemberReader.
            if (includeAll)
            {
                return ComponentMemberReader.ReadMemberNames(component, typeName);
            }
            if (rule == null || rule.MemberNames == null || rule.MemberNames.Count == 0)
            {
                return new List<string>();
            }
            // Returns a copy, so callers can change the list without altering the rule kept in the
            // filter.
            return new List<string>(rule.MemberNames);
        }

        private static bool ContainsAllKeyword(List<string> values)
        {
            if (values != null)
            {
                for (int index = 0; index < values.Count; index++)
                {
                    if (IsAllKeyword(values[index]))
                    {
                        return true;
                    }
                }
                return false;
            }
            return false;
        }

        private static bool IsAllKeyword(string value)
        {
            if (!string.IsNullOrWhiteSpace(value))
            {
                // The keyword is the string StringTable.lT() returns, compared after trimming and
                // ignoring case.
                return string.Equals(value.Trim(), StringTable.lT(), StringComparison.OrdinalIgnoreCase);
            }
            return false;
        }

        private static void AddUnique(List<string> values, string value)
        {
            if (values == null || string.IsNullOrWhiteSpace(value))
            {
                return;
            }
            // A linear scan ignoring case, so the first spelling of a name is the one kept.
            for (int index = 0; index < values.Count; index++)
            {
                if (string.Equals(values[index], value, StringComparison.OrdinalIgnoreCase))
                {
                    return;
                }
            }
            values.Add(value);
        }
    }
}
