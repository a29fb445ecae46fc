/*
 * Sets a value on a member of a script component from text, and rewrites script source text.
 * ScriptTypeResolver finds a component type by file name across the loaded assemblies. If the type
 * is not found, it force-imports the matching script asset and looks again. ScriptMemberBinder
 * locates the game object through the ticket registry and walks a dotted member path to a
 * MemberTarget. It then chooses whether the value text is a literal, asset ids or scene object
 * paths, builds the value and writes it. Prefab assets are edited through loaded prefab contents,
 * and writes into struct members are pushed back up the recorded parent chain.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using App.AssetPaths;
using App.Factories;
using Execution;
using Localization;
using ElvoLia.Interactors;
using ElvoLia.Tickets;
using TicketProcessing;
using UnityEditor;
using UnityEngine;
using Logger = TicketProcessing.Logger;

namespace App.Config
{
    internal static class ScriptTypeResolver
    {
        /// <summary>
        /// Three literal key/value pairs that NormalizeScriptText applies as its last step,
        /// replacing every occurrence of each key with its value.
        /// </summary>
        private static readonly System.Collections.Generic.Dictionary<string, string> DangerReplacements =
            new System.Collections.Generic.Dictionary<string, string>
                {
                    { StringTable.So(), StringTable.SP() },
                    { StringTable.Sp(), StringTable.SQ() },
                    { StringTable.Sq(), StringTable.SR() }
                };

        /// <summary>
        /// The directory and extension are stripped before the lookup, so "Scripts/Player.cs"
        /// searches for a type whose simple name is Player.
        /// </summary>
        internal static System.Type GetTypeByFileName(string scriptName)
        {
            return FindTypeByName(Path.GetFileNameWithoutExtension(scriptName));
        }

        /// <summary>
        ///     Returns the script component based on the script name and script index.
        /// </summary>
        /// <param name="gameObject">Gameobject to have the script search on</param>
        /// <param name="scriptName">Script who needs to be found</param>
        /// <param name="script">Result of the script</param>
        /// <param name="scriptIndex">Index if multiple of the same script exists</param>
        /// <returns></returns>
        internal static bool TryGetComponentByScript(GameObject gameObject, string scriptName, out Component script,
            int scriptIndex = 0)
        {
            // The out value is cleared first, so every false return leaves script null.
            script = null;

            if (gameObject == null || string.IsNullOrWhiteSpace(scriptName) || scriptIndex < 0)
            {
                return false;
            }

            // The bare name drives the type lookup, while the full scriptName is kept for the
            // asset path match in TryImportScriptType.
            var rawName = Path.GetFileNameWithoutExtension(scriptName);

            var tScript = FindTypeByName(rawName);

            // A type that is not yet loaded triggers a forced import of its script asset and a
            // second lookup. Only when both fail is false returned.
            if (tScript == null && !TryImportScriptType(scriptName, rawName, out tScript))
            {
                return false;
            }


            var componentsOfType = gameObject.GetComponents(tScript);

            // scriptIndex picks among the components of that type on the object. With two matches,
            // index 1 is the second, and index 2 fails the bounds check before any array access. A
            // null entry also reports failure.
            if (componentsOfType == null || scriptIndex >= componentsOfType.Length ||
                (script = componentsOfType[scriptIndex]) == null)
            {
                return false;
            }

            return true;
        }

        internal static bool TryImportScriptType(string scriptName, string rawName, out Type scriptType)
        {
            scriptType = null;
            // Refresh the asset database to ensure the asset is imported
            foreach (var findAsset in AssetDatabase.FindAssets(Path.GetFileNameWithoutExtension(scriptName) + " t:Script"))
            {
                var assetPath = AssetDatabase.GUIDToAssetPath(findAsset);
                if (!assetPath.EndsWith(scriptName, StringComparison.OrdinalIgnoreCase)) continue;

                AssetDatabase.ImportAsset(assetPath, ImportAssetOptions.ForceUpdate);
                AssetDatabase.Refresh();
                break;
            }

            // Now repeat the attempt to get the type from the script
            scriptType = FindTypeByName(rawName);

            // If it still fails, output an error
            if (scriptType == null)
            {
                Logger.LogDetail(StringTable.SD() + rawName + StringTable.bH());
            }

            return scriptType != null;
        }

        /// <summary>
        ///     Will search for a type based on the name provided across all assemblies.
        ///     Will search for and return a type that has the Exact name.
        ///     Match case is ignored.
        /// </summary>
        /// <param name="typeName">Name of the type</param>
        /// <returns>Type with that name, or "null" if not found</returns>
        internal static System.Type FindTypeByName(string typeName)
        {
            // Every type of every loaded assembly is enumerated on each call. Only the simple Name
            // is compared, not the namespace, so two classes with the same name in different
            // namespaces resolve to whichever is enumerated first.
            return System.AppDomain.CurrentDomain.GetAssemblies()
                .SelectMany(d => d.GetTypes())
                .FirstOrDefault(d => d.Name.Equals(typeName, StringComparison.OrdinalIgnoreCase));
        }

        internal static string NormalizeScriptText(string content, string contentPath)
        {
            content = content.Trim();
            contentPath = contentPath.Trim();

            // Each rule prepends or substitutes table text when one marker is present and another
            // is absent. The rules run in order, so text added here is visible to the Contains
            // checks of every later rule.
            if (content.Contains(StringTable.Sd()) && !content.Contains(StringTable.SE()))
            {
                content = StringTable.Se() + content;
            }

            if (content.Contains(StringTable.SF()) && !content.Contains(StringTable.Sf()))
            {
                content = StringTable.SG() + content;
            }

            if (content.Contains(StringTable.Sg()) && !content.Contains(StringTable.SH()))
            {
                content = content.Replace(StringTable.Sg(), StringTable.Sh());
            }

            // This replacement shares the SH absence guard with the one above and runs on content
            // that the previous replacement may already have changed.
            if (content.Contains(StringTable.SI()) && !content.Contains(StringTable.SH()))
            {
                content = content.Replace(StringTable.SI(), StringTable.Si());
            }

            if (!content.Contains(StringTable.SJ()))
            {
                if (content.Contains(StringTable.Sj()) || content.Contains(StringTable.SK()) ||
                    content.Contains(StringTable.Sk()) || content.Contains(StringTable.SL()) ||
                    content.Contains(StringTable.Sl()))
                {
                    content = StringTable.SM() + content;
                }
            }

            // isEditor can become true because of text prepended by the earlier rules, so this
            // step depends on running after them. The substitution happens only when isEditor
            // holds and at least one of two further markers appears.
            var isEditor = content.Contains(StringTable.SJ()) && content.Contains(StringTable.Sf());
            if ((content.Contains(StringTable.Sm()) || content.Contains(StringTable.SN())) & isEditor)
            {
                content = content.Replace(StringTable.Sn(), StringTable.SO());
            }

            // Legacy token rewriting depends on the global editor flag and runs before the line
            // filter and the final replacements.
            if (GlobalState.IsLegacyUnity) content = TicketTextHelpers.ReplaceLegacyTokens(content);

            // The text is split on '\n' only, so a '\r' stays at the end of each line. TrimEnd is
            // applied before EndsWith, so that '\r' does not stop the match. A line matching all
            // three markers is dropped only when it has three or more commas; with two it is kept.
            var newLines = content.Split('\n', StringSplitOptions.None)
                .Where(line =>
                {
                    if (line.TrimStart().StartsWith(StringTable.hD()) && line.Contains(StringTable.aCv()) &&
                        line.TrimEnd().EndsWith(StringTable.Cj()))
                    {
                        return line.Count(c => c == ',') <= 2;
                    }

                    return true;
                });

            // Lines are joined with a table separator, which need not be the '\n' used to split
            // them.
            content = String.Join(StringTable.bZ(), newLines);

            // The replacements run last so they also apply to text added by every earlier step.
            foreach (var replacement in DangerReplacements)
            {
                content = content.Replace(replacement.Key, replacement.Value);
            }

            return content;
        }
    }

    /// <summary>
    /// Binds a text value to a member of a script component on a game object found by registry id.
    /// Every true result comes from a write step that reported success; a false result means the
    /// member was not changed.
    /// </summary>
    internal static class ScriptMemberBinder
    {
        /// <summary>
        ///     This will set the member variable/property for a component
        /// </summary>
        internal static bool TryBindScriptMember(Ticket ticket, ScriptMemberSetup setup)
        {
            // Both the script name and the member path are required. An empty memberValue is
            // allowed here and is handled later as a clear request.
            if (string.IsNullOrEmpty(setup.scriptName) || string.IsNullOrEmpty(setup.memberPath))
            {
                return false;
            }

            var gameObject = ticket.registry.GameObjectRegistry.FindObjectById(setup.targetID, Direction.Neutral);

            if (gameObject == null)
            {
                return false;
            }

            try
            {
                // Objects that belong to a prefab asset are edited through loaded prefab contents
                // that are saved back; other objects are edited directly.
                if (PrefabUtility.IsPartOfPrefabAsset(gameObject))
                {
                    return SetPrefabScriptValue(ticket, setup, gameObject);
                }

                return SetScriptValue(ticket, gameObject, setup);
            }
            catch (Exception ex)
            {
                Logger.LogDetail(string.Format(StringTable.rW(), ex));
                return false;
            }
        }

        private static bool SetPrefabScriptValue(Ticket ticket, ScriptMemberSetup setup, GameObject prefabAsset)
        {
            var assetPath = AssetDatabase.GetAssetPath(prefabAsset);

            if (string.IsNullOrEmpty(assetPath))
            {
                return false;
            }

            // Undo for the prefab file is recorded before loading, so the file content is captured
            // even when the edit later fails or changes nothing.
            ticket.FileUndoManager.RecordPrefabContent(setup.targetID, assetPath, ticket.registry.GameObjectRegistry,
                new AssetPathManager(PathProvider.GetRootPath()));

            GameObject prefabRoot = null;

            try
            {
                prefabRoot = PrefabUtility.LoadPrefabContents(assetPath);

                if (prefabRoot == null)
                {
                    return false;
                }

                // The member is set on the loaded prefab root, not on the asset object itself, so
                // the component lookup runs inside the loaded contents.
                var changed = SetScriptValue(ticket, prefabRoot, setup);

                if (changed)
                {
                    // The prefab is saved only when a member changed, so an unchanged prefab file
                    // is not rewritten.
                    PrefabUtility.SaveAsPrefabAsset(prefabRoot, assetPath);
                }

                return changed;
            }
            finally
            {
                // Unloading in finally releases the loaded contents on every exit, including
                // exceptions and the unchanged case.
                if (prefabRoot != null)
                {
                    PrefabUtility.UnloadPrefabContents(prefabRoot);
                }
            }
        }

        private static bool SetScriptValue(Ticket ticket, GameObject gameObject, ScriptMemberSetup setup)
        {
            var component = ScriptTypeResolver.TryGetComponentByScript(gameObject, setup.scriptName, out var script, setup.scriptIndex);

            if (!component)
            {
                return false;
            }

            // Undo is recorded on the component before any change is attempted, even when the
            // member path turns out to be invalid.
            ObjectUtility.RecordUndo(script, StringTable.rw());

            if (GetScriptMember(script, setup.memberPath, setup.memberValue, out var memberContext))
            {
                // List commands (clear, or remove at an index) are checked first. Once a command
                // is recognised, its outcome is final and no value parsing follows.
                if (TryLoadSpecialMember(memberContext, setup.memberValue, out bool isDirty))
                {
                    if (isDirty)
                    {
                        ObjectUtility.MarkDirty(script, false);
                    }

                    return isDirty;
                }

                //If want to clear the object array or the object or string value
                if (IsBlank(setup.memberValue))
                {
                    // A blank value clears a reference-type member, including arrays and lists, to
                    // null. For a value-type member, an empty string returns false, while the
                    // literal "null" falls through to normal parsing.
                    if (memberContext.ValueType != null && !memberContext.ValueType.IsValueType)
                    {
                        bool wasDirty = TrySetValue(memberContext, null);
                     
                        if (wasDirty)
                        {
                            ObjectUtility.MarkDirty(script, false);
                        }

                        return wasDirty;
                    }

                    if (String.IsNullOrEmpty(setup.memberValue))
                    {
                        return false;
                    }
                }

                // The member's declared type and the value text together pick which reader builds
                // the new value.
                var vi = GetValueType(ticket.registry, memberContext.ValueType, setup.memberValue);

                switch (vi)
                {
                    case ResolveMode.ObjectReference:
                        if((isDirty = SetAssetMember(ticket, memberContext, setup.scriptName, setup.memberPath, setup.memberValue)))
                        {
                            ObjectUtility.MarkDirty(script, false);
                        }
                        break;

                    case ResolveMode.PlainValue:
                        if ((isDirty = SetLiteralMember(memberContext, setup.scriptName, setup.memberPath, setup.memberValue)))
                        {
                            ObjectUtility.MarkDirty(script, false);
                        }
                        break;

                    case ResolveMode.ComponentValue:
                        if ((isDirty = SetGameObjectOrComponent(ticket, gameObject, memberContext, setup.scriptName, setup.memberPath, setup.memberValue)))
                        {
                            ObjectUtility.MarkDirty(script, false);
                        }
                        break;

                    // Unsupported types are only logged, and TrySetSpecialValue always reports no
                    // change.
                    default:
                        isDirty = TrySetSpecialValue(setup.scriptName, setup.memberPath, memberContext.ValueType);

                        if (isDirty)
                        {
                            ObjectUtility.MarkDirty(script, false);
                        }
                        break;
                    
                } 

                // isDirty first comes from TryLoadSpecialMember's out parameter and is overwritten
                // by whichever branch ran.
                return isDirty;
            }

            return false;
        }

        private static ResolveMode GetValueType(NimbleRegistry registry, Type mentType, string value)
        {
            // For arrays and List<T>, the element type decides the mode. The checks run in a fixed
            // order: parsable literals, then non-Unity-Object types (unsupported), then
            // Components, then GameObject and Object members, which depend on the ids. Any other
            // Unity Object subtype, such as Material, is read as asset ids.
            var mentTypeOfType = GetTypeOfType(mentType);

            if (MemberAccessor.IsParsableType(mentTypeOfType))
            {
                return ResolveMode.PlainValue;
            }

            if (mentTypeOfType == null || !typeof(UnityEngine.Object).IsAssignableFrom(mentTypeOfType))
            {
                return ResolveMode.Unsupported;
            }

            if (typeof(Component).IsAssignableFrom(mentTypeOfType))
            {
                return ResolveMode.ComponentValue;
            }

            if (mentTypeOfType == typeof(GameObject))
            {
                // The value is read as asset ids only when every non-null id is a known file id
                // and at least one exists. Otherwise the entries are treated as scene object
                // paths, so a value of "null" alone gives ComponentValue.
                if (!HasPossibleAssetValues(registry, value))
                {
                    //This means we are trying to reference a component but the value is null, so we don't know which component they want.
                    return ResolveMode.ComponentValue;
                }
                else
                {
                    return ResolveMode.ObjectReference;
                }
            }

            if (mentTypeOfType == typeof(UnityEngine.Object))
            {
                if (!HasPossibleAssetValues(registry, value))
                {
                    //This means we are trying to reference a component but the value is null, so we don't know which component they want.
                    return ResolveMode.ComponentValue;
                }
                else
                {
                    return ResolveMode.ObjectReference;
                }

            }

            return ResolveMode.ObjectReference;
        }

        private static bool TrySetSpecialValue(string scriptName, string memberPath, Type memberType)
        {
            // Logs the script, the member path and the type name, or "null" when the type is
            // unknown, and reports no change.
            string parameterName = memberType?.Name ?? "null";

            Logger.LogDetail(StringTable.Sa() + scriptName + StringTable.HP() + memberPath + StringTable.SB() +
                             parameterName + StringTable.bH());
            return false;
        }

        private static bool SetLiteralMember(MemberTarget memberContext, string scriptName, string memberPath,
            string valueStr)
        {
            Type valueType = memberContext.ValueType;

            // Arrays and List<T> take a comma list of literals. Any other type parses the whole
            // string at once, and a parse failure is logged with the value, script and path.
            bool isArray = valueType != null && valueType.IsArray;
            bool isList = valueType != null && valueType.IsGenericType &&
                          valueType.GetGenericTypeDefinition() == typeof(List<>);

            if (isArray || isList)
            {
                return SetLiteralArrayOrList(memberContext, scriptName, memberPath, valueStr, valueType, isArray, isList);
            }


            if (!MemberAccessor.TryParseValue(valueType, valueStr, out var finalValued))
            {
                Logger.LogDetail(StringTable.rz() + valueStr + StringTable.rx() + scriptName + StringTable.HP() +
                                 memberPath + StringTable.bH());
                return false;
            }

            return TrySetValue(memberContext, finalValued);
        }

        private static bool SetAssetMember(Ticket ticket, MemberTarget memberContext, string scriptName, string memberPath,
        string valueStr)
        {
            // Every id must load as an asset. One missing asset fails the whole assignment before
            // the member is touched.
            if (!TryGetAssetObjects(ticket, valueStr, out var assets))
            {
                Logger.LogDetail(StringTable.SA() + valueStr + StringTable.rx() + scriptName + StringTable.HP() +
                                 memberPath + StringTable.bH());
                return false;
            }

            return TrySetAssetMemberValue(memberContext, assets, scriptName, memberPath);
        }

        private static bool SetGameObjectOrComponent(Ticket ticket, GameObject gameObjectContext,
            MemberTarget memberContext, string scriptName,
            string memberPath,
           string valueStr)
        {

            // Each entry must be registered as a game object and must resolve along its path
            // relative to gameObjectContext. Any failure logs and returns false without writing.
            if (!TryGetGameObjectOrComponentObjects(ticket, gameObjectContext, valueStr, out var assets))
            {
                Logger.LogDetail(StringTable.rX() + valueStr + StringTable.rx() + scriptName + StringTable.HP() +
                                 memberPath + StringTable.bH());
                return false;
            }

            //Explicitly mentions a component
            return TrySetAssetMemberValue(memberContext, assets, scriptName, memberPath);
        }

        /// <summary>
        /// Tells TrySetValue how to write: Direct sets the named field, ListItem replaces one list
        /// slot, and IntValue resizes a list to the given count.
        /// </summary>
        private enum BindingKind
        {
            Direct = 0,
            ListItem = 1,
            IntValue = 2
        }

        /// <summary>
        /// One step of the path walked by GetScriptMember. It holds the object that owns the
        /// member, the member name, an optional list index, and whether the stored value is a
        /// struct that must be written back after a change below it.
        /// </summary>
        private struct ParentLink
        {
            internal object Parent;
            internal string MemberName;
            internal int? ListIndex;
            internal bool IsValueType;
        }

        /// <summary>
        /// Stores the context of a target object member that needs to be interacted with.
        /// </summary>
        private struct MemberTarget
        {
            /// <summary>
            /// ValueType is the type the new value must have: the member type for Direct, the list
            /// element type for ListItem, and int for IntValue. ParentChain runs from the component
            /// downward to the owner's parent.
            /// </summary>
            internal System.Type ValueType;
            internal BindingKind Kind;
            internal object Owner;
            internal string MemberName;
            internal int? ListIndex;
            internal List<ParentLink> ParentChain;
        }

        /// <summary>
        /// Result of GetValueType, selecting which reader in SetScriptValue interprets the value
        /// text.
        /// </summary>
        private enum ResolveMode
        {
            ComponentValue = 0,
            PlainValue = 1,
            ObjectReference = 2,
            Unsupported = 3
        }

        private static bool TryGetGameObjectOrComponentObjects(Ticket ticket, GameObject gameObjectContext, string valueStr, out List<UnityEngine.Object> objects)
        {
            // objects is always assigned, even on failure. A literal "null" entry adds a null
            // element, which allows gaps in arrays or a cleared single reference.
            objects = new List<UnityEngine.Object>();

            if (string.IsNullOrWhiteSpace(valueStr))
            {
                return false;
            }

            var assetIDs = SplitTopLevel(valueStr);

            if (assetIDs.Count == 0)
            {
                return false;
            }

            foreach (var assetId in assetIDs)
            {
                if (string.Equals(assetId, "null", StringComparison.OrdinalIgnoreCase))
                {
                    objects.Add(null);
                    continue;
                }

                // The registry check uses the id with any dotted suffix removed, so
                // "abc.Rigidbody" is checked as "abc", while the full entry is still passed to
                // ResolveObjectAtPath.
                var assetGuid = SanitizeAssetFromArray(assetId);

                // While the game object could still hold the right asset on the game object we need to be in sync with the asset registry.
                if (ticket.registry.FindGameObject(assetGuid, Direction.Forward) == null)
                {
                    // The object does not exist in the registry
                    return false;
                }

                var obj = ObjectPathAccessor.ResolveObjectAtPath(ticket.registry, gameObjectContext, assetId, Direction.Forward);

                if (obj == null)
                {
                    return false;
                }

                objects.Add(obj);
            }

            return true;

        }

        private static bool TryGetAssetObjects(Ticket ticket, string valueStr,
            out List<UnityEngine.Object> objects)

        {
            objects = new List<UnityEngine.Object>();

            if (string.IsNullOrWhiteSpace(valueStr))
            {
                return false;
            }

            var assetIDs = SplitTopLevel(valueStr);

            if (assetIDs.Count == 0)
            {
                return false;
            }

            foreach (var assetID in assetIDs)
            {
                if (string.Equals(assetID, "null", StringComparison.OrdinalIgnoreCase))
                {
                    objects.Add(null);
                    continue;
                }

                // Each id is looked up in the file registry, and its full file path is converted
                // to an asset path. Only the main asset at that path is loaded.
                var assetIDHierarchy = ticket.registry.FileRegistry.GetById(assetID);

                var mainAsset = AssetDatabase.LoadAssetAtPath<UnityEngine.Object>(AssetPathManager.ToAssetPath(assetIDHierarchy.FullFilePath));

                if (mainAsset == null)
                {
                    return false;
                }

                objects.Add(mainAsset);
            }

            return true;

        }

        private static UnityEngine.Object ResolveObjectForType(UnityEngine.Object obj, Type targetType)
        {
            // For a component-typed target, a GameObject or a sibling component is swapped for the
            // component of the target type on the same object. That result is null when no such
            // component is attached. For other targets the object passes through unchanged.
            if (obj == null || targetType == null)
            {
                return obj;
            }

            if (typeof(Component).IsAssignableFrom(targetType))
            {
                if (obj is GameObject go)
                {
                    return go.GetComponent(targetType);
                }

                if (obj is Component comp)
                {
                    return comp.GetComponent(targetType);
                }
            }

            return obj;
        }

        private static bool TrySetAssetMemberValue(MemberTarget memberContext,
            List<UnityEngine.Object> objects,
            string scriptName, string memberPath)
        {
            if (objects == null)
            {
                return false;
            }

            var elementType = memberContext.ValueType;

            var isArray = elementType.IsArray;
            var isList = elementType.IsGenericType && elementType.GetGenericTypeDefinition() == typeof(List<>);

            if (!isArray && !isList)
            {
                // A single-value member needs exactly one object. For example, two ids given for a
                // plain field are logged and rejected.
                if (objects.Count != 1)
                {
                    Logger.LogDetail(StringTable.Sb() + scriptName + StringTable.HP() + memberPath + StringTable.SC());
                    return false;
                }

                var resolved = ResolveObjectForType(objects[0], elementType);

                // The type check happens after resolving. A null result skips the check and is
                // written as null.
                if (resolved != null && !elementType.IsAssignableFrom(resolved.GetType()))
                {
                    return false;
                }

                return TrySetValue(memberContext, resolved);
            }

            var listElementType = GetTypeOfType(elementType);

            // For arrays and lists, the element type must be a Unity Object. Each element is
            // resolved for that type and all are checked before anything is written, so one
            // mismatch leaves the member unchanged.
            if (listElementType == null || !typeof(UnityEngine.Object).IsAssignableFrom(listElementType))
            {
                return false;
            }

            for (int i = 0; i < objects.Count; i++)
            {
                objects[i] = ResolveObjectForType(objects[i], listElementType);
            }

            foreach (var obj in objects)
            {
                if (obj != null && !listElementType.IsAssignableFrom(obj.GetType()))
                {
                    return false;
                }
            }

            if (isArray)
            {
                // A new typed array or list is built and assigned as a whole, replacing the old
                // collection rather than editing it.
                var typedArray = Array.CreateInstance(listElementType, objects.Count);
                for (int i = 0; i < objects.Count; i++)
                {
                    typedArray.SetValue(objects[i], i);
                }

                return TrySetValue(memberContext, typedArray);
            }
            else
            {
                var list = (IList)Activator.CreateInstance(elementType);
                foreach (var obj in objects)
                {
                    list.Add(obj);
                }

                return TrySetValue(memberContext, list);
            }
        }

        private static bool TryLoadSpecialMember(MemberTarget memberContext, string valueStr, out bool shouldSet)
        {
            // Returns true whenever the value is a recognised list command, even if the command
            // then failed; shouldSet tells whether the list actually changed. Only Direct bindings
            // of list-typed members can match.
            shouldSet = false;

            if (memberContext.Kind != BindingKind.Direct || !MemberAccessor.IsListType(memberContext.ValueType) || string.IsNullOrEmpty(valueStr))
            {
                return false;
            }

            if (string.Equals(valueStr, StringTable.fw(), StringComparison.OrdinalIgnoreCase))
            {
                shouldSet = MemberAccessor.ResizeList(memberContext.Owner, memberContext.MemberName, memberContext.ValueType, 0) &&
                            ApplyParentChain(memberContext.Owner, memberContext.ParentChain);

                return true;
            }

            // The remove command is the oQ table prefix directly followed by a non-negative
            // integer, parsed with the invariant culture, which is the index to remove. A negative
            // or non-numeric suffix is not a command and falls through to normal value handling.
            if (valueStr.StartsWith(StringTable.oQ(), StringComparison.OrdinalIgnoreCase) &&
                int.TryParse(valueStr.Substring(StringTable.oQ().Length), NumberStyles.Integer, CultureInfo.InvariantCulture,
                    out var n) &&
                n >= 0)
            {
                shouldSet = MemberAccessor.RemoveListItemAt(memberContext.Owner, memberContext.MemberName, n) &&
                            ApplyParentChain(memberContext.Owner, memberContext.ParentChain);

                return true;
            }

            return false;
        }

        private static bool SetLiteralArrayOrList(
            MemberTarget memberContext,
            string scriptName,
            string memberPath,
            string valueStr,
            Type valueType,
            bool isArray,
            bool isList)
        {
            var elementType = GetTypeOfType(valueType);

            // Only element types that MemberAccessor can parse are accepted; any other type is
            // logged and rejected.
            if (!MemberAccessor.IsParsableType(elementType))
            {
                Logger.LogDetail(StringTable.rY() + scriptName + StringTable.HP() + memberPath + StringTable.ry());
                return false;
            }

            // Text such as "{1, 2, 3}" or "[1,2,3]" becomes three parts. Each part is parsed in
            // order, and the first failure logs its index and aborts, leaving the member
            // unchanged.
            var parts = SplitTopLevel(valueStr);

            if (isArray)
            {
                var typedArray = Array.CreateInstance(elementType, parts.Count);
                for (int i = 0; i < parts.Count; i++)
                {
                    if (!MemberAccessor.TryParseValue(elementType, parts[i], out var element))
                    {
                        Logger.LogDetail(string.Format(StringTable.rZ(), parts[i], scriptName, memberPath, i));
                        return false;
                    }

                    typedArray.SetValue(element, i);
                }

                return TrySetValue(memberContext, typedArray);
            }

            // Activator creates an empty instance of the member's own List<T> type, which is then
            // filled.
            var list = (IList)Activator.CreateInstance(valueType);
            for (int i = 0; i < parts.Count; i++)
            {
                if (!MemberAccessor.TryParseValue(elementType, parts[i], out var element))
                {
                    Logger.LogDetail(string.Format(StringTable.rZ(), parts[i], scriptName, memberPath, i));
                    return false;
                }

                list.Add(element);
            }

            return TrySetValue(memberContext, list);
        }

        private static Type GetTypeOfType(System.Type type)
        {
            // Unwraps one level: int[] gives int, List<string> gives string, and any other type,
            // including other generic collections, is returned as it is.
            if (type == null)
            {
                return null;
            }

            if (type.IsArray)
            {
                return type.GetElementType();
            }

            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                return type.GetGenericArguments()[0];
            }

            return type;
        }


        private static bool HasPossibleAssetValues(NimbleRegistry registry, string valueStr)
        {
            // True only when at least one entry is not "null" and every such entry is a known file
            // id. "null, null", an empty string, or one unknown id among known ones all give
            // false.
            if (registry == null)
            {
                return false;
            }

            var ids = SplitTopLevel(valueStr);

            var hasNonNull = false;

            foreach (var id in ids)
            {
                if (string.Equals(id, "null", StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                if (registry.FileRegistry.GetById(id) == null)
                {
                    return false;
                }

                hasNonNull = true;
            }

            return hasNonNull;
        }

        private static bool TrySetValue(MemberTarget memberContext, object value)
        {
            // Writes according to Kind, then re-applies the parent chain so struct ancestors
            // receive the changed copy. A false from either step means the change did not fully
            // reach the component.
            if (memberContext.Owner == null || string.IsNullOrEmpty(memberContext.MemberName))
            {
                return false;
            }

            switch (memberContext.Kind)
            {
                case BindingKind.Direct:
                    if (!MemberAccessor.TrySetFieldValue(memberContext.Owner, memberContext.MemberName, value))
                    {
                        return false;
                    }

                    break;

                case BindingKind.ListItem:
                    if (!memberContext.ListIndex.HasValue)
                    {
                        return false;
                    }

                    // The list is read again and the index must be below its current Count; the
                    // slot is replaced, not inserted.
                    if (!MemberAccessor.TryGetFieldValue(memberContext.Owner, memberContext.MemberName,
                            out object container) ||
                        !(container is IList listAsset) || memberContext.ListIndex.Value >= listAsset.Count)
                    {
                        return false;
                    }

                    listAsset[memberContext.ListIndex.Value] = value;
                    break;

                case BindingKind.IntValue:
                    // IntValue treats the number as a new list length: 0 empties the list, and 5
                    // grows or shrinks it to five elements. A value that is not an int returns
                    // false.
                    if(value is int)
                    {
                        int numValue = (int)value;
                        if (MemberAccessor.TryGetFieldType(memberContext.Owner, memberContext.MemberName, out Type type))
                        {
                            if(MemberAccessor.ResizeList(memberContext.Owner, memberContext.MemberName, type, numValue))
                            {
                                break;
                            }
                        }
                    }

                    return false;

                default:
                    return false;
            }

            return ApplyParentChain(memberContext.Owner, memberContext.ParentChain);
        }

        private static bool ApplyParentChain(object leafTarget, List<ParentLink> chain)
        {
            // Walks the chain from the deepest link up to the component. A reference-type link
            // needs no write because its parent already holds the same object. A struct link
            // writes the changed copy back into its parent's field or list slot. For
            // component.settings.offset.x, with settings and offset as structs, offset is written
            // into settings, then settings into the component.
            if (chain == null || chain.Count == 0)
            {
                return true;
            }

            var childValue = leafTarget;

            for (var i = chain.Count - 1; i >= 0; i--)
            {
                var step = chain[i];

                if (!step.IsValueType)
                {
                    childValue = step.Parent;
                    continue;
                }

                if (step.ListIndex.HasValue)
                {
                    if (!MemberAccessor.TryGetFieldValue(step.Parent, step.MemberName, out object containerObj) ||
                        !(containerObj is System.Collections.IList list) ||
                        step.ListIndex.Value >= list.Count)
                    {
                        return false;
                    }

                    list[step.ListIndex.Value] = childValue;
                }
                else
                {
                    if (!MemberAccessor.TrySetFieldValue(step.Parent, step.MemberName, childValue))
                    {
                        return false;
                    }
                }

                childValue = step.Parent;
            }

            return true;
        }

        internal static List<string> CollectUniqueAssetPaths(string valueStr)
        {
            // Returns the distinct ids in first-seen order, skipping "null" entries and dotted
            // suffixes. "{a.b, a, null, c}" yields a and c. The duplicate check is ordinal, so it
            // is case-sensitive.
            var list = new List<string>();

            if (string.IsNullOrWhiteSpace(valueStr))
            {
                return list;
            }

            var items = SplitTopLevel(valueStr);

            foreach (var item in items)
            {
                if (string.Equals(item, "null", StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                var clean = SanitizeAssetFromArray(item);

                if (clean.Length == 0)
                {
                    continue;
                }

                bool exists = false;

                for (int i = 0; i < list.Count; i++)
                {
                    if (string.Equals(list[i], clean, StringComparison.Ordinal))
                    {
                        exists = true;
                        break;
                    }
                }

                if (!exists)
                {
                    list.Add(clean);
                }
            }

            return list;
        }

        private static string SanitizeAssetFromArray(string item)
        {
            // Keeps the trimmed text before the first dot: " abc.def " gives "abc", and a leading
            // dot gives an empty string.
            if (string.IsNullOrWhiteSpace(item))
            {
                return string.Empty;
            }

            var trimmedItem = item.Trim();

            var dotIndex = trimmedItem.IndexOf('.');

            if (dotIndex >= 0)
            {
                trimmedItem = trimmedItem.Substring(0, dotIndex).Trim();
            }
            return trimmedItem;
        }

        private static List<string> SplitTopLevel(string s)
        {
            // Strips trailing semicolons, then takes the text inside the outer braces, or inside
            // square brackets when no braces are found. It then splits on commas that are not
            // nested in (), [] or {}. "{a, f(b,c), [d]};" gives a, f(b,c) and [d]. Empty segments
            // are dropped.
            if (string.IsNullOrWhiteSpace(s))
            {
                return new List<string>();
            }

            string t = s.Trim().TrimEnd(';');

            int openBrace = t.IndexOf('{');

            int closeBrace = t.LastIndexOf('}');

            if (openBrace >= 0 && closeBrace > openBrace)
            {
                t = t.Substring(openBrace + 1, closeBrace - openBrace - 1);
            }
            else
            {
                int openBracket = t.IndexOf('[');
                int closeBracket = t.LastIndexOf(']');

                if (openBracket >= 0 && closeBracket > openBracket)
                {
                    t = t.Substring(openBracket + 1, closeBracket - openBracket - 1);
                }
            }

            var parts = new List<string>();

            var current = new StringBuilder();

            var depth = 0;

            for (var i = 0; i < t.Length; i++)
            {
                char c = t[i];
                switch (c)
                {
                    case '(':
                    case '[':
                    case '{':
                        depth++;
                        current.Append(c);
                        continue;
                    case ')':
                    case ']':
                    case '}':
                        // An unmatched closer never pushes depth below zero.
                        if (depth > 0) depth--;
                        current.Append(c);
                        continue;
                }

                // A comma splits only at depth zero; commas inside nested brackets stay in the
                // current segment.
                if (c == ',' && depth == 0)
                {
                    var seg = current.ToString().Trim();
                    if (seg.Length > 0) parts.Add(seg);
                    current.Clear();
                }
                else
                {
                    current.Append(c);
                }
            }

            var last = current.ToString().Trim();
            if (last.Length > 0) parts.Add(last);

            return parts;
        }

        private static bool IsBlank(string s)
        {
            // Empty text and a literal "null" in any case count as blank, but whitespace-only text
            // does not.
            return string.IsNullOrEmpty(s) || string.Equals(s, "null", StringComparison.OrdinalIgnoreCase);

        }

        private static bool GetScriptMember(Component component, string memberPath, string valueStr,
            out MemberTarget memberContext)
        {
            // Walks a dotted path from the component, one field per segment, where a segment may
            // carry an index suffix. Intermediate values must be non-null and are recorded in the
            // parent chain, and the last segment becomes the MemberTarget. Any missing field or
            // null intermediate returns false.
            memberContext = default;

            if (component == null || String.IsNullOrWhiteSpace(memberPath))
            {
                return false;
            }

            // RemoveEmptyEntries means "a..b" walks a and then b.
            var parts = memberPath.Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries);

            if (parts.Length == 0)
            {
                return false;
            }

            object curr = component;

            var rebind = new List<ParentLink>();

            for (var i = 0; i < parts.Length; i++)
            {
                MemberAccessor.SplitIndexSuffix(parts[i], out var pName, out var pIndex);

                if (!MemberAccessor.TryGetFieldType(curr, pName, out var type))
                {
                    return false;
                }

                System.Collections.IList ilist;
                MemberTarget boundTarget;

                if (i == parts.Length - 1)
                {
                    if (pIndex.HasValue)
                    {
                        object listValue = null;

                        //If this specific variable exists
                        MemberAccessor.TryGetFieldValue(curr, pName, out listValue);
                        // PrepareListForResize receives index+1 as the required size, and the
                        // index is then checked against the resulting Count, so the slot must
                        // exist afterwards.
                        if (!MemberAccessor.PrepareListForResize(curr, pName, type, ref listValue, pIndex.Value + 1))

                        {
                            return false;
                        }

                        if ((ilist = listValue as System.Collections.IList) == null ||
                            pIndex.Value >= ilist.Count)
                        {
                            return false;
                        }

                        boundTarget = default;
                        boundTarget.ValueType = MemberAccessor.GetListElementType(type);
                        boundTarget.Kind = BindingKind.ListItem;
                        boundTarget.Owner = curr;
                        boundTarget.MemberName = pName;
                        boundTarget.ListIndex = pIndex.Value;
                        boundTarget.ParentChain = rebind;
                        memberContext = boundTarget;

                        return true;
                    }

                    // An unindexed list member given a non-negative integer is bound as IntValue,
                    // so "3" later goes to ResizeList with 3 instead of assigning a list.
                    if (MemberAccessor.IsListType(type) && int.TryParse(valueStr, NumberStyles.Integer, CultureInfo.InvariantCulture,
                            out var number) && number >= 0
                       )
                    {
                        boundTarget = default;
                        boundTarget.ValueType = typeof(int);
                        boundTarget.Kind = BindingKind.IntValue;
                        boundTarget.Owner = curr;
                        boundTarget.MemberName = pName;
                        boundTarget.ListIndex = default;
                        boundTarget.ParentChain = rebind;
                        memberContext = boundTarget;

                        return true;
                    }

                    // Every other last segment is a Direct binding of the field's declared type.
                    // This includes list members given non-numeric text, such as a command or a
                    // comma list.
                    boundTarget = default;
                    boundTarget.ValueType = type;
                    boundTarget.Kind = BindingKind.Direct;
                    boundTarget.Owner = curr;
                    boundTarget.MemberName = pName;
                    boundTarget.ListIndex = default;
                    boundTarget.ParentChain = rebind;
                    memberContext = boundTarget;
                    return true;
                }

                // A failed read is treated as null. That ends the walk with false below unless an
                // index suffix lets the list be prepared.
                if (!MemberAccessor.TryGetFieldValue(curr, pName, out object fieldValue))
                {
                    fieldValue = null;
                }

                if (pIndex.HasValue)
                {
                    if (MemberAccessor.PrepareListForResize(curr, pName, type, ref fieldValue, pIndex.Value + 1) &&
                        (ilist = fieldValue as System.Collections.IList) != null && pIndex.Value < ilist.Count)
                    {
                        var elementType = MemberAccessor.GetListElementType(type);
                        var element = ilist[pIndex.Value];
                        // A null list element cannot be walked into, so the whole bind fails.
                        if (element == null)
                        {
                            return false;
                        }

                        // The link records whether the list element type is a struct, so
                        // ApplyParentChain writes a changed struct element back into its slot.
                        rebind.Add(new ParentLink
                        {
                            Parent = curr, MemberName = pName, ListIndex = pIndex, IsValueType = elementType.IsValueType
                        });

                        curr = element;
                        continue;
                    }

                    return false;
                }

                if (fieldValue == null)
                {
                    return false;
                }

                // For a struct field, curr becomes a boxed copy, so this link is what later writes
                // the change back into the parent.
                rebind.Add(new ParentLink
                {
                    Parent = curr, MemberName = pName, ListIndex = default, IsValueType = type.IsValueType
                });

                curr = fieldValue;
            }

            return false;
        }
    }
}
