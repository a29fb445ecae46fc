/*
 * Reads, writes, adds and removes members and components on Unity GameObjects by following dotted
 * text paths such as "Child.Component.member.sub". ApplyValueAtPath and ResolveObjectAtPath first
 * move from a GameObject into a child or special component through DescendIntoChild. They then
 * walk each segment by reflection as a property or field, convert text values with ValueConverter,
 * and wrap changes in RecordUndo and MarkDirty. A write to a nested member keeps a stack of the
 * objects it passed through, so TryApplyFieldValue can store each changed value back into its
 * parent. AssignComponent and the removal methods create, update or destroy components by script
 * type name; on prefab instances only added overrides are removed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using AnimatorExport;
using App.AssetPaths;
using App.Factories;
using Common;
using Execution;
using ElvoLia.Interactors;
using ElvoLia.NimbleModifications;
using ElvoLia.Tickets;
using TicketProcessing;
using UnityEditor;
using UnityEngine;
using Logger = TicketProcessing.Logger;
using Object = UnityEngine.Object;

namespace App.Config
{
    internal static class ObjectPathAccessor
    {
        /// <summary>
        /// Sets the member named by a dotted path below currentContext to the text value, converted
        /// to that member's type, and returns true when the write succeeds. A GameObject context is
        /// first replaced by the child or component named in the first segment. A Component context
        /// keeps its GameObject for the mesh follow-up. A null context gives false.
        /// </summary>
        internal static bool ApplyValueAtPath(NimbleRegistry registry, object currentContext, string actualPropName, string value)
        {
            if (currentContext == null) return false;

            GameObject targetGameObject = null;
            // path keeps the untouched text because DescendIntoChild may rewrite actualPropName
            // through its ref parameter even when it returns false.
            var path = actualPropName;
            if (currentContext is GameObject go)
            {
                targetGameObject = go;
                // When the first segment names no special component, the path is retried as a
                // child-object path. For a GameObject "Root" and the path
                // "Root.Arm.Renderer.enabled", the own-name prefix is dropped, child "Arm" is
                // found by Transform.Find, and the method recurses on it with "Renderer.enabled".
                if (!DescendIntoChild(ref currentContext, ref actualPropName))
                {
                    if (go != null)
                    {
                        string goName = go.name;
                        string strippedPath = path;
                        string prefixToStrip = goName + ".";
                        if (strippedPath.StartsWith(prefixToStrip, StringComparison.OrdinalIgnoreCase))
                        {
                            strippedPath = strippedPath.Substring(prefixToStrip.Length);
                        }
                        
                        string[] segments = strippedPath.Split('.');
                        // A single remaining segment cannot name both a child and a member, so it
                        // falls through to false.
                        if (segments.Length > 1)
                        {
                            Transform child = go.transform.Find(segments[0]);
                            if (child != null)
                            {
                                string remainingPath = string.Join(".", segments.Skip(1));
                                return ApplyValueAtPath(registry, child.gameObject, remainingPath, value);
                            }
                        }
                    }
                    return false;
                }
            }
            else if (currentContext is Component comp)
            {
                targetGameObject = comp.gameObject;
            }

            // Tokens are resolved against the object finally chosen as context, after any descent,
            // so they refer to that component or child.
            actualPropName = PathNormalizer.ResolveTokens(currentContext, actualPropName);
            // unityObject is the root that field writes record undo on and mark dirty, since a
            // field change is written back through the whole chain up to it.
            var unityObject = currentContext as Object;

            var segmentsList = actualPropName.Split('.');
            var currentType = currentContext.GetType();
            object derivedValue = currentContext;
            
            // Holds the root and every intermediate value read on the way down, in path order.
            // TryApplyFieldValue pops it to write each changed value back into its parent. This
            // matters when an intermediate is a struct: reflection returns a boxed copy, and a
            // change to that copy is otherwise lost.
            var stack = new Stack<object>();
            stack.Push(currentContext);

            for (int i = 0; i < segmentsList.Length; i++)
            {
                var name = segmentsList[i];
                // The access type is chosen from the value reached so far, not from the root, so
                // each segment is classified against its own owner.
                var accessType = PathNormalizer.GetAccessType(derivedValue, name);

                if (accessType == AccessType.Property)
                {
                    var prop = currentType.GetProperty(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.IgnoreCase);
                    
                    // A segment that is not the last only needs to be readable; only the last must
                    // be writable. When the property is missing, or read-only at the end, no
                    // branch runs and the next segment is tried against the same object. After the
                    // last segment the method returns false.
                    if (prop != null && (prop.CanWrite || i < segmentsList.Length - 1))
                    {
                        if (i == segmentsList.Length - 1)
                        {
                            object result = ValueConverter.ConvertValue(registry, prop.PropertyType, value, name, prop.Name, string.Empty);
                            
                            // A null conversion means the text could not be turned into the
                            // property type. The one exception is the DEFAULT_KEY text, which is
                            // let through so that the null is written.
                            if (result == null && !value.Equals(Defaults.DEFAULT_KEY, StringComparison.OrdinalIgnoreCase))
                            {
                                Logger.LogDetail($"Failed to resolve resource asset for '{value}' applied to {name}.");
                                return false;
                            }
                            
                            // Undo and dirty marking apply only when the owner is a Unity object;
                            // plain objects such as structs are set directly.
                            if (derivedValue is Object derivedObject)
                            {
                                ObjectUtility.RecordUndo(derivedObject, $"Customization set property {currentType.Name}.{prop.Name}");
                                CameraFlagSetter.SetPropertyValue(prop, derivedValue, result);
                                ObjectUtility.MarkDirty(derivedObject, false);
                            }
                            else
                            {
                                CameraFlagSetter.SetPropertyValue(prop, derivedValue, result);
                            }

                            // Assigning a Mesh also hands the same value text to ApplyBlockPrefab
                            // for the GameObject found at the start. That GameObject is null when
                            // the context was neither a GameObject nor a Component.
                            if (prop.PropertyType == typeof(UnityEngine.Mesh))
                            {
                                NimbleBlockImporter.ApplyBlockPrefab(registry, targetGameObject, value);
                            }

                            return true;
                        }
                        
                        // Descending one level: the next segment is looked up on the runtime type
                        // of the value just read, so members declared on subclasses are found.
                        derivedValue = prop.GetValue(derivedValue);
                        if (derivedValue == null)
                        {
                            Logger.LogDetail($"Failed to get value for {name} on {currentType.Name}. Skipping.");
                            return false;
                        }
                        currentType = derivedValue.GetType();
                        stack.Push(derivedValue);
                        continue;
                    }
                }
                else if (accessType == AccessType.Field)
                {
                    var field = currentType.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.IgnoreCase);
                    
                    // For a field at the last segment, conversion runs here only as a check;
                    // CreateAndAssignMember converts again for the actual write.
                    if (i == segmentsList.Length - 1)
                    {
                        if (ValueConverter.ConvertValue(registry, field.FieldType, value, name, string.Empty, string.Empty) == null && !value.Equals(Defaults.DEFAULT_KEY, StringComparison.OrdinalIgnoreCase))
                        {
                            Logger.LogDetail($"Failed to resolve resource asset for '{value}' applied to {name}.");
                            return false;
                        }

                        // Undo is recorded on the root before any change, because
                        // TryApplyFieldValue may write into every object on the stack; dirty
                        // marking follows only a successful write-back.
                        ObjectUtility.RecordUndo(unityObject, $"Customization set property {string.Join(".", segmentsList)}");
                        if (!CreateAndAssignMember(registry, derivedValue, name, value, out var finalDerived))
                        {
                            Logger.LogDetail($"Failed to build value for {name} on {currentType.Name}. Skipping.");
                            return false;
                        }
                        // finalDerived is the owner of the leaf field after the set.
                        // TryApplyFieldValue stores it into its parent, then that parent into its
                        // own parent, up to the root.
                        var success = TryApplyFieldValue(stack, segmentsList, finalDerived);
                        if (success)
                        {
                            ObjectUtility.MarkDirty(unityObject, false);
                        }

                        if (field.FieldType == typeof(UnityEngine.Mesh))
                        {
                            NimbleBlockImporter.ApplyBlockPrefab(registry, targetGameObject, value);
                        }

                        return success;
                    }

                    // Reading through a field follows the same descent as properties; a null value
                    // ends the walk, since no member can be read on it.
                    var sub = field.GetValue(derivedValue);
                    if (sub == null)
                    {
                        Logger.LogUnityWarning($"Failed to get value for {name} on {currentType.Name}. Skipping.");
                        return false;
                    }
                    currentType = sub.GetType();
                    derivedValue = sub;
                    stack.Push(sub);
                    continue;
                }
                else
                {
                    // Segments that are neither property nor field are offered to
                    // TrySetCameraFlag, whose success counts as a completed write even if more
                    // segments follow.
                    if (CameraFlagSetter.TrySetCameraFlag(derivedValue, name, value))
                    {
                        return true;
                    }

                    Logger.LogUnityWarning($"Failed to set {name} via undefined key on {currentType.Name}. Skipping.");
                    return false;
                }
            }

            // Reached only when the last segment was a missing or read-only property.
            return false;
        }

        /// <summary>
        /// Tells whether the dotted path exists on o; the check is made entirely by
        /// PropertyPathEvaluator.HasPropertyPath.
        /// </summary>
        internal static bool HasMemberPath(object o, string name)
        {
            return PropertyPathEvaluator.HasPropertyPath(o, name);
        }

        /// <summary>
        /// Returns the Unity object reached by a dotted path whose first segment names a GameObject
        /// in the registry, searched in the given direction. If none matches, the passed gameObject
        /// is used and its name becomes the first segment. Any exception is logged and gives null.
        /// </summary>
        internal static UnityEngine.Object ResolveObjectAtPath(NimbleRegistry registry, GameObject gameObject, string prop, Direction direction = Direction.Forward)
        {
            try
            {
                var propNames = prop.Split('.');
                string first = propNames[0].Trim();

                GameObject newContext = registry?.FindGameObject(first, direction);
                if (newContext == null)
                {
                    newContext = gameObject;
                    first = gameObject.name;
                }

                // The path is rewritten around the chosen first segment and then split again, so
                // later steps see the rewritten form.
                prop = TicketTextHelpers.NormalizeLeadingTag(prop, first, propNames, false);

                propNames = prop.Split('.');
                // A path that names only the object returns that GameObject itself.
                if (propNames.Length == 1)
                {
                    return newContext;
                }
                // Only the first occurrence of the first segment plus a dot is removed. With first
                // "Door", "Door.Hinge.enabled" becomes "Hinge.enabled", relative to the chosen
                // object.
                var firstIndexOf = prop.IndexOf($"{first}.", StringComparison.Ordinal);
                if (firstIndexOf >= 0)
                {
                    prop = prop.Remove(firstIndexOf, first.Length + 1);
                }
                
                prop = PathNormalizer.ResolveTokens(newContext, prop);
                object val = newContext;
                
                // With more than one segment, the first must lead into a child or special
                // component; if it does not, nothing can be resolved and null is returned.
                if (val is GameObject && prop.Split('.').Length > 1)
                {
                    if (!DescendIntoChild(ref val, ref prop))
                    {
                        return null;
                    }
                }
                
                propNames = prop.Split('.');
                var curObj = val.GetType();

                for (int index = 0; index < propNames.Length; index++)
                {
                    var actualProp = propNames[index];
                    // On a GameObject each segment is tried as a special component first, so a
                    // component name wins over a property or field of the same name.
                    if (val is GameObject go && PathNormalizer.TryResolveSpecialComponent(go, actualProp, out var dynComp, false))
                    {
                        if (index == propNames.Length - 1)
                        {
                            return dynComp as UnityEngine.Object;
                        }
                        val = dynComp;
                        curObj = val.GetType();
                        continue;
                    }
                    
                    var accessType = PathNormalizer.GetAccessType(val, actualProp);
                    if (accessType == AccessType.Property)
                    {
                        
                        var propInfo = curObj.GetProperty(actualProp, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);

                        if (propInfo == null)
                        {
                            Logger.LogDetail($"Unable to find property {actualProp} on type {curObj.Name}");
                            return null;
                        }

                        // GetParticleSystem may supply the value in place of the plain property
                        // read. It is passed the original gameObject argument, not the registry
                        // match.
                        var resource = ValueConverter.GetParticleSystem(actualProp, gameObject, val);
                        var result = resource ?? propInfo.GetValue(val);
                        
                        // At the last segment the value is returned only if it is a
                        // UnityEngine.Object; other values, such as numbers or structs, give null.
                        if (index == propNames.Length - 1)
                        {
                            return result as UnityEngine.Object;
                        }

                        if (result == null)
                        {
                            Logger.LogDetail($"Unable to get value from property {actualProp} on type {curObj.Name}");
                            return null;
                        }

                        val = result;
                        curObj = val.GetType();
                        continue;
                    }
                    if (accessType == AccessType.Field)
                    {
                        var fieldInfo = curObj.GetField(actualProp, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                        
                        if (fieldInfo == null)
                        {
                            Logger.LogDetail($"Unable to find field {actualProp} on type {curObj.Name}");
                            return null;
                        }

                        var result = fieldInfo.GetValue(val);
                        
                        if (index == propNames.Length - 1)
                        {
                            return result as UnityEngine.Object;
                        }
                        
                        if (result == null)
                        {
                            Logger.LogDetail($"Unable to get value from field {actualProp} on type {curObj.Name}");
                            return null;
                        }

                        val = result;
                        curObj = val.GetType();
                        continue;
                    }
                    // A SpecialComponent segment that fails to resolve is passed over, and the
                    // next segment is tried on the same GameObject.
                    if (accessType == AccessType.SpecialComponent && val is GameObject specialGo)
                    {
                        if (!PathNormalizer.TryResolveSpecialComponent(specialGo, actualProp, out var dynamicComponent, false))
                        {
                            continue;
                        }

                        if (index == propNames.Length - 1)
                        {
                            return dynamicComponent as UnityEngine.Object;
                        }

                        val = dynamicComponent;
                        curObj = val.GetType();
                        continue;
                    }
                    // Any other access type, or SpecialComponent on an object that is not a
                    // GameObject, stops the walk with null.
                    return null;
                }

                // Reached when the last segment was a special-component name that did not resolve.
                return null;
            }
            catch (Exception e)
            {
                // The log shows prop as rewritten so far, which may differ from the text the
                // caller passed.
                Logger.LogNote($"Unable to get {prop} from {gameObject.name}. {e}");
                Logger.LogUnityWarning($"Please revise customizations on {GlobalState.Text08}");
                return null;
            }
        }

        /// <summary>
        /// Moves contextObject from a GameObject to the child or component named by the first
        /// segment of propName, shortens propName to the rest, and returns true on success. It
        /// needs a GameObject and at least two segments. With recursive on, a failed first segment
        /// is removed and the next one is tried once, so "Root.Arm.Renderer.enabled" can skip a
        /// leading "Root".
        /// </summary>
        internal static bool DescendIntoChild(ref object contextObject, ref string propName, bool recursive = true)
        {
            if (!(contextObject is GameObject go))
            {
                return false;
            }

            var segments = propName.Split('.');
            if (segments.Length < 2)
            {
                return false;
            }

            string firstSegment = segments[0];
            string remainingPath = string.Join(".", segments.Skip(1));

            if (PathNormalizer.TryResolveSpecialComponent(go, firstSegment, out var childComponentOrGo, false))
            {
                propName = remainingPath;
                contextObject = childComponentOrGo;
                return true;
            }

            if (recursive)
            {
                // String.Replace removes every occurrence of the segment followed by a dot, and
                // propName stays changed even if the retry fails. The retry runs with recursive
                // off, so at most one segment is skipped.
                propName = propName.Replace($"{firstSegment}.", string.Empty);
                return DescendIntoChild(ref contextObject, ref propName, false);
            }

            return false;
        }

        /// <summary>
        /// Reads one member by name, case-insensitively, whether public or not and instance or
        /// static, and returns false when nothing matches. Each class in the hierarchy is searched
        /// in turn from the runtime type upward, property before field at each level, so a member
        /// declared on a subclass hides a base-class member of the same name. Unity objects fall
        /// back to a serialized-property lookup.
        /// </summary>
        internal static bool TryGetMemberValue(object target, string name, out object result)
        {
            result = null;
            if (target == null || string.IsNullOrWhiteSpace(name)) return false;

            Type type = target.GetType();
            while (type != null)
            {
                PropertyInfo prop = type.GetProperty(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly | BindingFlags.IgnoreCase);
                if (prop != null)
                {
                    // Reading MeshFilter.mesh makes Unity create a per-object copy of the mesh, so
                    // that property is refused rather than read.
                    if (target is MeshFilter && string.Equals(prop.Name, "mesh", StringComparison.OrdinalIgnoreCase)) return false;
                    if (target is Collider && string.Equals(prop.Name, "sharedMaterial", StringComparison.OrdinalIgnoreCase)) return false;
                    
                    // Outside play mode, shared materials on renderers are read directly.
                    if (!Application.isPlaying)
                    {
                        if (target is Collider c && string.Equals(prop.Name, "sharedMaterial", StringComparison.OrdinalIgnoreCase))
                        {
                            result = c.sharedMaterial;
                            return true;
                        }
                        if (target is Renderer r)
                        {
                            if (string.Equals(prop.Name, "sharedMaterial", StringComparison.OrdinalIgnoreCase))
                            {
                                result = r.sharedMaterial;
                                return true;
                            }
                            if (string.Equals(prop.Name, "sharedMaterials", StringComparison.OrdinalIgnoreCase))
                            {
                                result = r.sharedMaterials;
                                return true;
                            }
                        }
                    }

                    // Static members are read with a null target, as reflection requires.
                    result = prop.GetValue((prop.GetMethod != null && prop.GetMethod.IsStatic) ? null : target);
                    return true;
                }
                FieldInfo field = type.GetField(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly | BindingFlags.IgnoreCase);
                if (field != null)
                {
                    result = field.GetValue(field.IsStatic ? null : target);
                    return true;
                }
                type = type.BaseType;
            }

            // Serialized fields that are not visible as C# members can still be found this way.
            if (target is UnityEngine.Object uo && PropertyPathEvaluator.TryGetSerializedValue(uo, name, out result))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Writes leafDerived back up the chain held in stack. Each pop leaves the parent on top,
        /// and the segment at the parent's index names the member that holds the popped value. For
        /// "a.b.c" the stack holds root, a-value and b-value: the loop sets a-value.b to the
        /// changed b-value, then root.a to a-value, and stops when only the root remains.
        /// </summary>
        private static bool TryApplyFieldValue(
            Stack<object> stack,
            string[] segmentsList, object leafDerived)
        {
            object currentVal = leafDerived;

            while (stack.Count > 1)
            {
                stack.Pop();
                object parent = stack.Peek();

                var name = segmentsList[stack.Count - 1];
                var type = parent.GetType();

                var prop = type.GetProperty(
                    name,
                    BindingFlags.Instance | BindingFlags.Public | BindingFlags.IgnoreCase);
                // Writable properties are preferred, otherwise a field of the same name is used. A
                // name matching neither stops the write-back with false and leaves the levels
                // already set in place.
                if (prop != null && prop.CanWrite)
                {
                    if (parent is UnityEngine.Object unityObj)
                    {
                        ObjectUtility.RecordUndo(unityObj, $"Customization set property {type.Name}.{prop.Name}");
                        CameraFlagSetter.SetPropertyValue(prop, parent, currentVal);
                        ObjectUtility.MarkDirty(unityObj, false);
                    }
                    else
                    {
                        CameraFlagSetter.SetPropertyValue(prop, parent, currentVal);
                    }
                }
                else
                {
                    var field = type.GetField(
                        name,
                        BindingFlags.Instance | BindingFlags.Public | BindingFlags.IgnoreCase);
                    if (field != null)
                    {
                        if (parent is UnityEngine.Object unityObj)
                        {
                            ObjectUtility.RecordUndo(unityObj, $"Customization set property {type.Name}.{field.Name}");
                            CameraFlagSetter.SetFieldValue(field, parent, currentVal);
                            ObjectUtility.MarkDirty(unityObj, false);
                        }
                        else
                        {
                            CameraFlagSetter.SetFieldValue(field, parent, currentVal);
                        }
                    }
                    else
                    {
                        Logger.LogUnityWarning($"Failed to set {name} on {type.Name}. Skipping.");
                        return false;
                    }
                }

                // The parent just updated becomes the value to store one level higher.
                currentVal = parent;
            }

            return true;
        }

        /// <summary>
        /// Converts value to the type of the member propKey on derivedValue and assigns it,
        /// checking properties before fields. result is derivedValue itself after the assignment,
        /// so a boxed struct carries the change back to the caller for write-back. Returns false
        /// when no member matches or the conversion fails.
        /// </summary>
        internal static bool CreateAndAssignMember(
            NimbleRegistry registry,
             object derivedValue, string propKey, string value, out object result)
        {
            result = null;

            var type = derivedValue.GetType();

            var prop = type.GetProperty(
                propKey,
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.IgnoreCase);

            if (prop != null)
            {
                var argType = prop.PropertyType;
                // Conversion is given CURRENT_KEY and the member key. As in ApplyValueAtPath, a
                // null result is accepted only for the DEFAULT_KEY text.
                object arg = ValueConverter.ConvertValue(registry, argType, value, Defaults.CURRENT_KEY, propKey, string.Empty);

                if (arg == null && !value.Equals(Defaults.DEFAULT_KEY, StringComparison.OrdinalIgnoreCase))
                {
                    Logger.LogDetail($"Failed to resolve resource asset for '{value}' applied to {propKey}.");
                    return false;
                }

                object current = derivedValue;
                CameraFlagSetter.SetPropertyValue(prop, current, arg);

                result = current;
                return true;
            }

            var field = type.GetField(
                propKey,
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.IgnoreCase);

            if (field != null)
            {
                var argType = field.FieldType;
                object arg = ValueConverter.ConvertValue(registry, argType, value, Defaults.CURRENT_KEY, propKey, string.Empty);

                if (arg == null && !value.Equals(Defaults.DEFAULT_KEY, StringComparison.OrdinalIgnoreCase))
                {
                    Logger.LogDetail($"Failed to resolve resource asset for '{value}' applied to {propKey}.");
                    return false;
                }

                object current = derivedValue;
                CameraFlagSetter.SetFieldValue(field, current, arg);
                result = current;
                return true;
            }

            Logger.LogDetail($"Failed to set {propKey} via undefined key on {type.Name}. Skipping.");
            return false;
        }
 
        /// <summary>
        /// Reads the value at a dotted path and returns null when any step is missing or reaches
        /// null. On a GameObject, a path starting with SELF_PREFIX is read from the GameObject
        /// itself, and a single name is tried on it directly. Any other path must lead into a child
        /// or special component first.
        /// </summary>
        internal static object ResolveMemberPath(object val, string propName)
        {
            propName = PathNormalizer.ResolveTokens(val, propName);
            if (val is GameObject go)
            {
                bool isSelfPath = false;
                if (propName.StartsWith(Defaults.SELF_PREFIX, StringComparison.OrdinalIgnoreCase))
                {
                    propName = propName.Substring(Defaults.SELF_PREFIX.Length);
                    isSelfPath = true;
                }
                else if (!propName.Contains(".") && TryGetMemberValue(go, propName, out var dynamicValue))
                {
                    return dynamicValue;
                }

                // A single name not found on the GameObject also ends here with null, since
                // DescendIntoChild needs two segments.
                if (!isSelfPath && !DescendIntoChild(ref val, ref propName))
                {
                    return null;
                }
            }

            var names = propName.Split('.');
            object curVal = val;
            // Each step is read by TryGetMemberValue, so non-public and static members and
            // serialized properties are all reachable. A null value at the end returns null as
            // well, the same as a failure.
            foreach (var n in names)
            {
                if (curVal == null) return null;
                if (!TryGetMemberValue(curVal, n, out var v)) return null;
                curVal = v;
            }

            return curVal;
        }

        /// <summary>
        /// Makes sure a component named by propName exists on gameObject. It returns -1 for empty
        /// text and 0 when the name already resolves as a special component; otherwise it returns
        /// the result of AssignComponentByName: 1 added, 0 already present, -1 type not found.
        /// </summary>
        internal static int EnsureComponentAtPath(NimbleRegistry tree, string propName, GameObject gameObject)
        {
            if (string.IsNullOrEmpty(propName))
            {
                Logger.LogDetail($"Undefined object referenced");
                return -1;
            }
            
            if (PathNormalizer.TryResolveSpecialComponent(gameObject, propName, out _, false))
            {
                return 0;
            }
            
            return AssignComponentByName(tree, propName, gameObject);
        }

        /// <summary>
        /// DestroyImmediate refuses to destroy asset objects unless allowDestroyingAssets is true,
        /// so that flag is set only for components that belong to a prefab asset.
        /// </summary>
        private static void DestroyTargetComponent(Component c)
        {
            var isPrefabAsset = PrefabUtility.IsPartOfPrefabAsset(c);
            Object.DestroyImmediate(c, isPrefabAsset);
        }

        /// <summary>
        /// Removes one component named by compType and returns how many were removed, 0 or 1. A
        /// script type found by file name is tried first, then a special-component name. Empty text
        /// is logged and returns 0.
        /// </summary>
        internal static int RemoveComponentByType(string compType, GameObject gameObject)
        {
            if (string.IsNullOrEmpty(compType))
            {
                Logger.LogDetail($"Undefined object referenced");
                return 0;
            }

            var matchingType = ScriptTypeResolver.GetTypeByFileName(compType);

            if (matchingType != null)
            {
                var component = gameObject.GetComponent(matchingType);

                if (component != null)
                {
                    DestroyTargetComponent(component);
                    ObjectUtility.MarkDirty(gameObject, false);
                    return 1;
                }
            }

            if (PathNormalizer.TryResolveSpecialComponent(gameObject, compType, out var result, false))
            {
                if (result is Component nestedComp)
                {
                    DestroyTargetComponent(nestedComp);
                    ObjectUtility.MarkDirty(gameObject, false);
                    return 1;
                }
            }

            return 0;
        }

        /// <summary>
        /// On a prefab instance only components added as overrides can be removed, so the first
        /// exact-type match that is an added override is destroyed. The exact type check skips
        /// subclasses that GetComponents also returns. Returns 0 for objects that are not
        /// instances, for unknown types and when nothing matches.
        /// </summary>
        internal static int RemovePrefabAddedComponent(string compType, GameObject gameObject)
        {
            if (string.IsNullOrEmpty(compType) || gameObject == null)
            {
                return 0;
            }

            if (!PrefabUtility.IsPartOfPrefabInstance(gameObject))
            {
                return 0;
            }

            var matchingType = ScriptTypeResolver.GetTypeByFileName(compType);
            if (matchingType == null) return 0;
            
            foreach (var candidate in gameObject.GetComponents(matchingType))
            {
                if (candidate == null || candidate.GetType() != matchingType) continue;
                if (!PrefabUtility.IsAddedComponentOverride(candidate)) continue;

                DestroyTargetComponent(candidate);
                ObjectUtility.MarkDirty(gameObject, true);
                return 1;
            }

            return 0;
        }

        /// <summary>
        /// Chooses the removal path by whether gameObject is part of a prefab instance; a null
        /// object gives 0.
        /// </summary>
        internal static int RemoveComponentFromObject(string name, GameObject gameObject)
        {
            if (gameObject == null) return 0;
            return PrefabUtility.IsPartOfPrefabInstance(gameObject)
                ? RemovePrefabAddedComponent(name, gameObject)
                : RemoveComponentByType(name, gameObject);
        }

        /// <summary>
        /// Adds each type named by RequireComponent attributes on type, inherited ones included,
        /// that go does not already have. Each attribute carries up to three types, and null slots
        /// are skipped.
        /// </summary>
        internal static void AddRequiredComponents(GameObject go, Type type)
        {
            foreach (RequireComponent attribute in type.GetCustomAttributes(typeof(RequireComponent), true).Cast<RequireComponent>())
            {
                if (attribute.m_Type0 != null && go.GetComponent(attribute.m_Type0) == null)
                {
                    ObjectUtility.AddComponent(go, attribute.m_Type0);
                    ObjectUtility.MarkDirty(go, false);
                }
                if (attribute.m_Type1 != null && go.GetComponent(attribute.m_Type1) == null)
                {
                    ObjectUtility.AddComponent(go, attribute.m_Type1);
                    ObjectUtility.MarkDirty(go, false);
                }
                if (attribute.m_Type2 != null && go.GetComponent(attribute.m_Type2) == null)
                {
                    ObjectUtility.AddComponent(go, attribute.m_Type2);
                    ObjectUtility.MarkDirty(go, false);
                }
            }
        }

        /// <summary>
        /// Wraps a bare name in a ComponentAssignment with no property pairs, so only the
        /// add-or-find part of AssignComponent applies.
        /// </summary>
        internal static int AssignComponentByName(NimbleRegistry registry, string propName, GameObject gameObject)
        {
            return AssignComponent(registry, new ComponentAssignment() { Name = propName }, gameObject);
        }

        /// <summary>
        /// Adds or updates the component named in the assignment and applies its property pairs.
        /// Returns 1 when a component was added; 0 when an existing one was used or the BASENAME
        /// properties went to the Transform; -1 when the type is unknown or the lookup throws.
        /// </summary>
        internal static int AssignComponent(NimbleRegistry tree, ComponentAssignment propName, GameObject gameObject)
        {
            if (propName.Name.Equals(Defaults.BASENAME, StringComparison.OrdinalIgnoreCase))
            {
                SetComponentProperties(tree, propName, gameObject.transform);
                return 0;
            }
            var type = ScriptTypeResolver.GetTypeByFileName(propName.Name);

            if (type != null)
            {
                if (typeof(MonoBehaviour).IsAssignableFrom(type))
                {
                    // For MonoBehaviour types whose name is not a normalized match, an existing
                    // instance is left as it is and no properties are applied.
                    if (!AssignmentParser.IsNormalizedMatch(propName.Name))
                    {
                        if (gameObject.GetComponent(type) != null)
                        {
                            return 0;
                        }
                    }
                }

                Component existingBuildComp = null;
                try
                {
                    existingBuildComp = gameObject.GetComponent(type);
                }
                catch (Exception ex)
                {
                    Logger.LogNote($"Failed to find {propName.Name} on GameObject {gameObject.name}. {ex.Message}");
                    return -1;
                }

                if (existingBuildComp != null)
                {
                    SetComponentProperties(tree, propName, existingBuildComp);
                    // Renderers that were just added or updated get any missing materials filled
                    // in.
                    FixRendererMaterials(gameObject, type);
                    return 0;
                }

                var comp = ObjectUtility.AddComponent(gameObject, type);
                SetComponentProperties(tree, propName, comp);
                FixRendererMaterials(gameObject, type);
                return 1;
            }

            return -1;
        }

        /// <summary>
        /// Runs only when type is a Renderer type and the GameObject's renderer has no shared
        /// material. It then fills empty materials on that renderer and on active child renderers.
        /// Each renderer first gets the material MaterialLoader finds from its mesh's asset path,
        /// and otherwise the default material of a temporary primitive cube.
        /// </summary>
        internal static void FixRendererMaterials(GameObject go, Type type)
        {
            if (typeof(Renderer).IsAssignableFrom(type))
            {
                var renderer = go.GetComponent<Renderer>();
                if (renderer == null || renderer.sharedMaterial != null)
                {
                    return;
                }

                // GetComponentsInChildren without includeInactive skips inactive children; the
                // result includes go's own renderer.
                var allRenderers = go.GetComponentsInChildren<Renderer>();
                
                // Cache keyed case-insensitively by mesh asset path. Null results are cached too,
                // so a path with no material is not loaded twice.
                var meshToAssetPathCache = new Dictionary<string, Material>(StringComparer.OrdinalIgnoreCase);
                Material defaultMaterial = null;
                bool hasAttemptedDefaultMaterial = false;
                foreach (var r in allRenderers)
                {
                    if (r == null || r.sharedMaterial != null) continue;
                    
                    var mat = FindMeshLoadedMaterialForRenderer(r);
                    if (mat != null)
                    {
                        r.sharedMaterial = mat;
                        continue;
                    }

                    // The temporary cube is created at most once per call and destroyed at once;
                    // its material is reused for every remaining renderer.
                    if (!hasAttemptedDefaultMaterial)
                    {
                        var tempCube = GameObject.CreatePrimitive(PrimitiveType.Cube);
                        if (tempCube != null)
                        {
                            defaultMaterial = tempCube.GetComponent<Renderer>()?.sharedMaterial;
                            Object.DestroyImmediate(tempCube);
                        }
                        hasAttemptedDefaultMaterial = true;
                    }

                    if (r.sharedMaterial == null && defaultMaterial != null)
                    {
                        r.sharedMaterial = defaultMaterial;
                    }
                }

                UnityEngine.Material FindMeshLoadedMaterialForRenderer(Renderer target)
                {
                    if (target == null) return null;

                    Mesh mesh = null;
                    // Skinned renderers keep their mesh on the renderer; others read it from a
                    // MeshFilter on the same object.
                    if (target is SkinnedMeshRenderer smr)
                    {
                        mesh = smr.sharedMesh;
                    }
                    else
                    {
                        var mf = target.GetComponent<MeshFilter>();
                        if (mf != null)
                        {
                            mesh = mf.sharedMesh;
                        }
                    }

                    if (mesh == null) return null;

                    var meshPath = UnityEditor.AssetDatabase.GetAssetPath(mesh);
                    // Meshes not saved as assets have no path and get no loaded material.
                    if (string.IsNullOrWhiteSpace(meshPath)) return null;

                    if (meshToAssetPathCache.TryGetValue(meshPath, out var cachedMat))
                    {
                        return cachedMat;
                    }

                    var loaded = MaterialLoader.LoadMaterial(meshPath, null);
                    meshToAssetPathCache[meshPath] = loaded;
                    return loaded;
                }
            }
        }

        /// <summary>
        /// Applies each assignment in list order; the individual results are not collected.
        /// </summary>
        internal static void AssignComponents(NimbleRegistry tree, List<ComponentAssignment> componentsToAdd,
            GameObject gameObject)
        {
            foreach (var component in componentsToAdd)
            {
                AssignComponent(tree, component, gameObject);
            }
        }

        private static void SetComponentProperties(NimbleRegistry registry, ComponentAssignment name, Component comp)
        {
            // Names and values are paired by index, and extra entries in the longer list are
            // ignored; three names and two values set only the first two.
            var maxCount = Mathf.Min(name.PropertyNames.Count, name.PropertyValues.Count);
            for (var ind = 0; ind < maxCount; ind++)
            {
                var prop = name.PropertyNames[ind];
                var val = name.PropertyValues[ind];

                // Each path is applied relative to the component. A failure is logged, and the
                // remaining pairs still run.
                if (!ApplyValueAtPath(registry, comp, prop, val))
                {
                    var unityName = comp != null ? comp.GetType().Name : Defaults.NULL_KEY;
                    Logger.LogUnityWarning($"Failed to set {prop} on {val} on component {unityName}");
                }
            }
        }
    }
}
