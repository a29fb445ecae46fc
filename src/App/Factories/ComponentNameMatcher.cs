/*
 * Decides from the rule key alone whether a rule selects a component: the trimmed key must equal
 * StringTable.SF() or StringTable.vx(), and ScriptPayloadBuilder.IsUserMonoBehaviour must accept
 * the component.
 */
using UnityEngine;
using System;
using Common;
using Localization;

namespace App.Factories
{
    internal static class ComponentNameMatcher
    {
        internal static bool IsTargetComponent(string ruleKey, Component component)
        {
            if (component == null)
            {
                return false;
            }
            if (string.IsNullOrWhiteSpace(ruleKey))
            {
                return false;
            }
            // The key is never compared with the component's type name, and any other key returns
            // false.
            string key = ruleKey.Trim();
            bool isScriptKey;
            if (!(key == StringTable.SF()))
            {
                isScriptKey = key == StringTable.vx();
            }
            else
            {
                isScriptKey = true;
            }
            if (!isScriptKey)
            {
                return false;
            }
            return ScriptPayloadBuilder.IsUserMonoBehaviour(component);
        }
    }
}
