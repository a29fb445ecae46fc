/*
 * Serializes a command envelope to JSON. The command name depends on the scan result, targets and
 * explicit components are trimmed, de-duplicated name lists, and the object id is echoed back. The
 * class also gathers MonoBehaviour type names from registered objects. It sorts component types
 * into built-in and user ones by searching loaded assemblies by simple type name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using App.Factories;
using Execution;
using Localization;
using Newtonsoft.Json;
using ElvoLia.Interactors.Commands;
using ElvoLia.Tickets;
using UnityEngine;

namespace Common;

internal static class ScriptPayloadBuilder
{
    internal static string BuildPayloadJson(List<string> files, List<string> components, ScanResult relationshipMap, string objectId)
    {
        // Any scan result other than Found selects the second command name.
        string relationshipType = relationshipMap == ScanResult.Found ? StringTable.Mb() : StringTable.MB();
        // A null object id is serialized as an empty string.
        var payload = new CommandEnvelope()
        {
          Command = relationshipType,
          Params = new CommandParameters()
          {
            Filters = new SearchFilters()
            {
              FloatDecimals = new int?(2),
              MaxDepth = new int?(-1),
              Query = string.Empty
            },
            Targets = NormalizeNames(files),
            Include = new IncludeOptions()
            {
              Components = new ComponentSelection()
              {
                Explicit = BuildExplicitComponents(components)
              }
            }
          },
          Result = new CommandContext()
          {
            Id = objectId ?? string.Empty
          }
        };
        return JsonConvert.SerializeObject(payload);
    }

    private static List<ExplicitComponent> BuildExplicitComponents(List<string> files)
    {
        // Each distinct component name becomes one entry carrying the same single string-table
        // value.
        return NormalizeNames(files).Select<string, ExplicitComponent>(path => new ExplicitComponent()
        {
          Name = path,
          Values = new List<string>()
          {
            StringTable.lT()
          }
        }).ToList<ExplicitComponent>();
    }

    private static List<string> NormalizeNames(List<string> files)
    {
        // Trims entries, skips null or blank ones, and drops repeats ignoring case while keeping
        // first spelling and order: [" A ", "a", null, "B"] gives ["A", "B"]; a null list gives an
        // empty one.
        var copied = new List<string>();
        HashSet<string> seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        if (files == null)
            return copied;
        for (int idx = 0; idx < files.Count; ++idx)
        {
            string trimmed = files[idx]?.Trim();
            if (!string.IsNullOrWhiteSpace(trimmed) && seen.Add(trimmed))
                copied.Add(trimmed);
        }
        return copied;
    }

    /// <summary>
    /// Skips missing knowledge entries and ids the registry cannot find; names are not
    /// de-duplicated here, so two objects with the same script add it twice.
    /// </summary>
    internal static List<string> CollectComponentNames(ObjectContextGroup context, NimbleRegistry NimbleRegistry)
    {
        var found = new List<string>();
        for (int idx = 0; idx < context.ObjectKnowledges.Count; ++idx)
        {
            var knowledge = context.ObjectKnowledges[idx];
            if (knowledge == null)
                continue;
            var gameObject = NimbleRegistry.GameObjectRegistry.FindObjectById(knowledge.Id, Direction.Neutral);
            if (gameObject == null)
                continue;
            foreach (var behaviour in gameObject.GetComponents<MonoBehaviour>())
            {
                // Unity's overloaded equality also treats destroyed components as null.
                if (behaviour == null)
                    continue;
                string typeName = behaviour.GetType().Name;
                // Keeps names that IsComponentTypeName rejects, that is names not found as a
                // built-in Component type.
                if (!IsComponentTypeName(typeName))
                    found.Add(typeName);
            }
        }
        return found;
    }

    internal static bool IsComponentTypeName(string monoBehaviourName)
    {
        if (string.IsNullOrWhiteSpace(monoBehaviourName))
            return false;
        // The lookup is by simple name, so a user class sharing a name with a built-in one is
        // judged by whichever loaded type is found first.
        var mono = FindComponentType(monoBehaviourName);
        return !(mono == null) && typeof(Component).IsAssignableFrom(mono) && IsBuiltInType(mono);
    }

    internal static bool IsUserMonoBehaviour(Component monoComponent)
    {
        return !(monoComponent == null) && monoComponent is MonoBehaviour && !IsComponentTypeName(monoComponent.GetType().Name);
    }

    private static Type FindComponentType(string componentName)
    {
        if (string.IsNullOrWhiteSpace(componentName))
            return null;
        var assemblies = AppDomain.CurrentDomain.GetAssemblies();
        foreach (var assembly in assemblies)
        {
            Type[] types;
            try
            {
                types = assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                // When some types fail to load, the partially filled array is used; its failed
                // slots are null, hence the check below.
                types = ex.Types;
            }
            if (types == null)
                continue;
            foreach (var type in types)
            {
                if (type == null)
                    continue;
                // Names compare case-sensitively, and only Component subclasses match.
                if (string.Equals(type.Name, componentName, StringComparison.Ordinal))
                    if (typeof(Component).IsAssignableFrom(type))
                        return type;
            }   
        }
        return null;
    }

    private static bool IsBuiltInType(Type type)
    {
        if (type == null)
            return false;
        string assemblyName = type.Assembly.GetName().Name;
        string typeNamespace = type.Namespace ?? string.Empty;
        // A type counts as built-in when its assembly name starts with one of two string-table
        // prefixes, or its namespace equals the first or starts with a third.
        return assemblyName.StartsWith(StringTable.MC(), StringComparison.Ordinal)
        || assemblyName.StartsWith(StringTable.Mc(), StringComparison.Ordinal)
        || string.Equals(typeNamespace, StringTable.MC(), StringComparison.Ordinal)
        || typeNamespace.StartsWith(StringTable.MD(), StringComparison.Ordinal);
    }
}
