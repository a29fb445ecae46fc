/*
 * Reads, writes and looks up the type of instance fields by name through reflection. It also
 * grows, shrinks or removes items in array and List fields on their owner, and parses text into
 * primitive, enum, string and a few Unity struct types. Field access accepts only fields Unity
 * itself would serialize; if a property has the requested name, a detail is logged and the call
 * fails. Resizing runs ResizeList, then PrepareListForResize, then TryGetCollectionSize, and any
 * new array is written back through TrySetFieldValue. Parsing enters at TryParseValue, which sends
 * Unity structs to TryParseUnityValue and everything else to TryParsePrimitive.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using App.AssetPaths;
using TicketProcessing;

namespace App.Config
{
    /// <summary>
    /// This is mostly a utility class
    /// </summary>
    internal static class MemberAccessor
    {
        /// <summary>
        /// Names match case-insensitively, so "Items" finds a field declared as items. Only
        /// instance members are searched, and both public and non-public fields are found so that
        /// IsSupportedField makes the final accept or reject decision.
        /// </summary>
        private const BindingFlags binding = BindingFlags.IgnoreCase | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        /// <summary>
        /// Splits a trailing non-negative index off a member name, for example "items[3]" gives
        /// leadField "items" and index 3. Any input that does not fit this shape comes back
        /// unchanged with a null index, such as "[3]", "a[-1]", "a[x]", "a[1]b", or "a[1][2]",
        /// where the inner text "1][2" fails to parse.
        /// </summary>
        internal static void SplitIndexSuffix(string fileData, out string leadField, out int? index)
        {
            leadField = fileData;
            index = null;

            if (string.IsNullOrEmpty(fileData)) return;

            int bracketIndex = fileData.IndexOf('[');
            int closeBracketIndex = fileData.LastIndexOf(']');

            // The bracket must have a name before it and the closing bracket must be the last
            // character, so a nested or trailing suffix is never split.
            if (bracketIndex > 0 && closeBracketIndex == (fileData.Length - 1) && closeBracketIndex > bracketIndex)
            {
                string indexString = fileData.Substring(bracketIndex + 1, closeBracketIndex - bracketIndex - 1);
                // Invariant culture keeps parsing independent of locale; a negative value fails
                // the check and leaves both outputs at their defaults.
                if (int.TryParse(indexString, NumberStyles.Integer, CultureInfo.InvariantCulture, out int parsedIndex) && parsedIndex >= 0)
                {
                    leadField = fileData.Substring(0, bracketIndex);
                    index = parsedIndex;
                }
            }
        }

        /// <summary>
        /// Returns true only for a field that passes IsSupportedField, and the returned value may
        /// still be null. A missing owner or name, a rejected field, or a property of that name all
        /// return false.
        /// </summary>
        internal static bool TryGetFieldValue(object owner, string memberName, out object value)
        {
            value = null;
            if (owner == null || string.IsNullOrEmpty(memberName)) return false;

            Type ownerType = owner.GetType();
            FieldInfo fieldInfo = ownerType.GetField(memberName, binding);
            if (fieldInfo != null)
            {
                if (!IsSupportedField(fieldInfo))
                {
                    Logger.LogDetail($"Not field: {ownerType.Name}.{memberName}");
                    return false;
                }

                value = fieldInfo.GetValue(owner);
                return true;
            }

            // Properties are never read or written here; finding one only produces a log detail,
            // so the caller can tell a property from a misspelled name.
            if (HasPropertyMember(ownerType, memberName))
            {
                Logger.LogDetail($"Not field: {ownerType.Name}.{memberName}");
            }

            return false;
        }

        /// <summary>
        /// Uses the same lookup and support rules as TryGetFieldValue. The value must be assignable
        /// to the field type, because FieldInfo.SetValue throws rather than returning false when it
        /// is not.
        /// </summary>
        internal static bool TrySetFieldValue(object owner, string memberName, object value)
        {
            if (owner == null || string.IsNullOrEmpty(memberName)) return false;

            Type ownerType = owner.GetType();
            FieldInfo fieldInfo = ownerType.GetField(memberName, binding);
            if (fieldInfo != null)
            {
                if (!IsSupportedField(fieldInfo))
                {
                    Logger.LogDetail($"Not field: {ownerType.Name}.{memberName}");
                    return false;
                }

                fieldInfo.SetValue(owner, value);
                return true;
            }

            if (HasPropertyMember(ownerType, memberName))
            {
                Logger.LogDetail($"Not field: {ownerType.Name}.{memberName}");
            }

            return false;
        }

        /// <summary>
        /// Gives the declared field type, not the runtime type of its current value, so callers can
        /// parse or create values before any value exists.
        /// </summary>
        internal static bool TryGetFieldType(object owner, string memberName, out Type memberType)
        {
            memberType = null;
            if (owner == null || string.IsNullOrEmpty(memberName)) return false;

            Type ownerType = owner.GetType();
            FieldInfo fieldInfo = ownerType.GetField(memberName, binding);
            if (fieldInfo != null)
            {
                if (!IsSupportedField(fieldInfo))
                {
                    Logger.LogDetail($"Not field: {ownerType.Name}.{memberName}");
                    return false;
                }

                memberType = fieldInfo.FieldType;
                return true;
            }

            if (HasPropertyMember(ownerType, memberName))
            {
                Logger.LogDetail($"Not field: {ownerType.Name}.{memberName}");
            }

            return false;
        }

        /// <summary>
        /// Indexers are excluded, because they also appear as properties but need arguments.
        /// </summary>
        private static bool HasPropertyMember(Type ownerType, string memberName)
        {
            var propertyInfo = ownerType.GetProperty(memberName, binding);
            return propertyInfo != null && propertyInfo.GetIndexParameters().Length == 0;
        }

        /// <summary>
        /// Static, const and readonly fields are rejected before any attribute is checked, since
        /// none of them can be set on an instance.
        /// </summary>
        private static bool IsSupportedField(FieldInfo fieldInfo)
        {
            if (fieldInfo == null || fieldInfo.IsStatic || fieldInfo.IsLiteral || fieldInfo.IsInitOnly)
            {
                return false;
            }

            // Unity serialization only treats fields as updatable members when they are public or
            // carry serialized-field metadata. Respect NonSerialized even for public fields.
            if (Attribute.IsDefined(fieldInfo, typeof(NonSerializedAttribute), true))
            {
                return false;
            }

            if (fieldInfo.IsPublic)
            {
                return true;
            }

            return Attribute.IsDefined(fieldInfo, typeof(UnityEngine.SerializeField), true)
                   || Attribute.IsDefined(fieldInfo, typeof(UnityEngine.SerializeReference), true);
        }

        /// <summary>
        /// Treats arrays, List&lt;T&gt; and anything implementing the non-generic IList as lists.
        /// String is excluded explicitly.
        /// </summary>
        internal static bool IsListType(Type type)
        {
            if (type == null || type == typeof(string)) return false;
            if (type.IsArray) return true;
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return true;
            return typeof(IList).IsAssignableFrom(type);
        }

        /// <summary>
        /// Falls back to object when no element type can be found, for example for a non-generic
        /// ArrayList.
        /// </summary>
        internal static Type GetListElementType(Type type)
        {
            if (type == null) return typeof(object);
            if (type.IsArray)
            {
                return type.GetElementType() ?? typeof(object);
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                return type.GetGenericArguments()[0];
            }
            foreach (var iface in type.GetInterfaces())
            {
                if (iface.IsGenericType && iface.GetGenericTypeDefinition() == typeof(IList<>))
                {
                    return iface.GetGenericArguments()[0];
                }
            }

            return typeof(object);
        }

        /// <summary>
        /// Makes sure the field holds an IList with at least minimumCount items. A null field
        /// becomes a new array or List; other collection types return false. collectionType is used
        /// only to create that new instance. A new array starts with default elements, because
        /// TryGetCollectionSize then finds its length already met.
        /// </summary>
        internal static bool PrepareListForResize(object owner, string memberName, Type collectionType, ref object collection, int minimumCount)
        {
            if (minimumCount < 0) return false;

            bool changed = false;
            if (collection == null)
            {
                if (collectionType.IsArray)
                {
                    collection = Array.CreateInstance(GetListElementType(collectionType), minimumCount);
                }
                else if (collectionType.IsGenericType && collectionType.GetGenericTypeDefinition() == typeof(List<>))
                {
                    collection = Activator.CreateInstance(collectionType);
                }
                else
                {
                    return false;
                }

                changed = true;
            }

            // For an array that is too short this swaps the ref argument for a longer copy, and
            // the copy has to be written back below.
            if (!TryGetCollectionSize(ref collection, minimumCount, out bool collectionChanged))
            {
                return false;
            }

            if (collectionChanged)
            {
                changed = true;
            }

            // The field is written only when the instance changed. A List grown in place is
            // already the object the field holds.
            if (changed && !TrySetFieldValue(owner, memberName, collection))
            {
                return false;
            }

            return collection is IList;
        }

        /// <summary>
        /// Sets the list to exactly size items. The growing happens in PrepareListForResize and the
        /// shrinking happens here. If the field cannot be read, collection stays null and a new
        /// instance is made, but writing it back then fails and false is returned.
        /// </summary>
        internal static bool ResizeList(object owner, string memberName, Type collectionType, int size)
        {
            TryGetFieldValue(owner, memberName, out object collection);
            if (!PrepareListForResize(owner, memberName, collectionType, ref collection, size))
            {
                return false;
            }

            // Lists are trimmed from the end in place, one RemoveAt per extra item.
            if (collection is IList list && !(collection is Array))
            {
                while (list.Count > size)
                {
                    list.RemoveAt(list.Count - 1);
                }
                return true;
            }

            // After PrepareListForResize the array is at least size long, so this branch only
            // shrinks it: for example, 5 items with size 3 copy the first 3 into a new array,
            // which is then assigned to the field.
            if (collection is Array arr && arr.Length != size)
            {
                Type elementType = GetListElementType(arr.GetType());
                Array trimmed = Array.CreateInstance(elementType, size);
                Array.Copy(arr, trimmed, Math.Min(arr.Length, size));

                for (int i = arr.Length; i < size; i++)
                {
                    trimmed.SetValue(CreateCollectionItem(elementType), i);
                }

                return TrySetFieldValue(owner, memberName, trimmed);
            }

            return true;
        }

        /// <summary>
        /// Removes one item by index and keeps the order of the rest. Lists change in place; arrays
        /// are rebuilt one shorter and written back.
        /// </summary>
        internal static bool RemoveListItemAt(object owner, string memberName, int index)
        {
            if (owner == null || string.IsNullOrEmpty(memberName) || index < 0) return false;
            if (!TryGetFieldValue(owner, memberName, out object collection) || collection == null) return false;

            if (collection is IList list && !(collection is Array))
            {
                // Read-only and fixed-size lists are rejected up front. A NotSupportedException
                // from RemoveAt is still turned into false.
                if (list.IsReadOnly || list.IsFixedSize || index >= list.Count) return false;

                try
                {
                    list.RemoveAt(index);
                    return true;
                }
                catch (NotSupportedException)
                {
                    return false;
                }
            }

            if (collection is Array arr)
            {
                // Only single-dimension, zero-based arrays are handled, because the copy
                // arithmetic below assumes index 0 is the first element.
                if (arr.Rank != 1 || arr.GetLowerBound(0) != 0 || index >= arr.Length) return false;

                Type elementType = arr.GetType().GetElementType();
                if (elementType == null) return false;

                Array updated = Array.CreateInstance(elementType, arr.Length - 1);
                if (index > 0)
                {
                    Array.Copy(arr, 0, updated, 0, index);
                }

                // With length 5 and index 2, indices 0 to 1 are copied first, then
                // remainingAfterSkip = 5 - 2 - 1 = 2 items (indices 3 and 4) land at 2 and 3 of
                // the new length-4 array.
                int remainingAfterSkip = arr.Length - index - 1;
                if (remainingAfterSkip > 0)
                {
                    Array.Copy(arr, index + 1, updated, index, remainingAfterSkip);
                }

                return TrySetFieldValue(owner, memberName, updated);
            }

            return false;
        }

        /// <summary>
        /// Creates the value used to fill new slots. Unity objects stay null, because they cannot
        /// be created with a plain constructor.
        /// </summary>
        private static object CreateCollectionItem(Type type)
        {
            if (type == null) return null;
            // This check comes first because Unity object types would otherwise reach
            // Activator.CreateInstance below.
            if (typeof(UnityEngine.Object).IsAssignableFrom(type)) return null;
            if (type.IsValueType)
            {
                return Activator.CreateInstance(type);
            }
            // Reference types need a public parameterless constructor. Any exception, such as the
            // one thrown for string, gives a null slot instead.
            try
            {
                return Activator.CreateInstance(type);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Despite the name, this grows the collection to minimumCount and reports through changed
        /// whether a new instance replaced it. It returns false for null, a negative count or a
        /// non-list object.
        /// </summary>
        private static bool TryGetCollectionSize(ref object collection, int minimumCount, out bool changed)
        {
            changed = false;
            if (collection == null || minimumCount < 0)
            {
                return false;
            }

            Type element = GetListElementType(collection.GetType());

            if (collection is Array array)
            {
                // An array of length 2 with minimum 4 becomes a new length-4 array: indices 0 and
                // 1 are copied and indices 2 and 3 are filled by CreateCollectionItem.
                if (array.Length >= minimumCount) return true;

                Array resized = Array.CreateInstance(element, minimumCount);
                Array.Copy(array, resized, array.Length);

                for (int i = array.Length; i < minimumCount; i++)
                {
                    resized.SetValue(CreateCollectionItem(element), i);
                }

                collection = resized;
                changed = true;
                return true;
            }

            // Lists grow in place, so changed stays false and the field does not need reassigning.
            if (collection is IList arr)
            {
                while (arr.Count < minimumCount)
                {
                    arr.Add(CreateCollectionItem(element));
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Simple here means enum, string, bool, char or one of the built-in numeric types. Other
        /// types, such as DateTime, are not included.
        /// </summary>
        internal static bool IsSimpleType(Type type)
        {
            if (type == null) return false;
            if (type.IsEnum || type == typeof(string)) return true;

            var typeCode = Type.GetTypeCode(type);
            if (typeCode == TypeCode.Boolean || typeCode == TypeCode.Char ||
                typeCode == TypeCode.SByte || typeCode == TypeCode.Byte ||
                typeCode == TypeCode.Int16 || typeCode == TypeCode.UInt16 ||
                typeCode == TypeCode.Int32 || typeCode == TypeCode.UInt32 ||
                typeCode == TypeCode.Int64 || typeCode == TypeCode.UInt64 ||
                typeCode == TypeCode.Single || typeCode == TypeCode.Double ||
                typeCode == TypeCode.Decimal)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// The Unity structs that TryParseUnityValue can read from text.
        /// </summary>
        internal static bool IsUnityValueType(Type type)
        {
            return type == typeof(Color) || type == typeof(Vector2) || type == typeof(Vector3) || type == typeof(Quaternion);
        }

        internal static bool IsParsableType(Type type)
        {
            return IsSimpleType(type) || IsUnityValueType(type);
        }

        /// <summary>
        /// Blank text fails at once. If the type matches but ValueConverter cannot parse the text,
        /// control falls through to the final false.
        /// </summary>
        internal static bool TryParseUnityValue(Type type, string data, out object parsed)
        {
            parsed = null;
            if (type == null || string.IsNullOrWhiteSpace(data)) return false;

            if (type == typeof(Color))
            {
                if (ValueConverter.TryParseColor(data, out Color parsedColor))
                {
                    parsed = parsedColor;
                    return true;
                }
            }

            if (type == typeof(Vector2))
            {
                if (ValueConverter.TryParseVector2(data, out Vector2 parsedVector2))
                {
                    parsed = parsedVector2;
                    return true;
                }
            }

            if (type == typeof(Vector3))
            {
                if (ValueConverter.TryParseVector3(data, out Vector3 parsedVector3))
                {
                    parsed = parsedVector3;
                    return true;
                }
            }

            if (type == typeof(Quaternion))
            {
                if (ValueConverter.TryParseQuaternion(data, out Quaternion parsedQuaternion))
                {
                    parsed = parsedQuaternion;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Entry point for parsing: Unity structs go to TryParseUnityValue and every other type
        /// goes to TryParsePrimitive, which rejects unsupported types.
        /// </summary>
        internal static bool TryParseValue(Type type, string data, out object parsed)
        {
            if (IsUnityValueType(type))
            {
                return TryParseUnityValue(type, data, out parsed);
            }

            return TryParsePrimitive(type, data, out parsed);
        }

        /// <summary>
        /// On failure, parsed may still hold a boxed default such as 0 or false, so callers must
        /// check the return value.
        /// </summary>
        internal static bool TryParsePrimitive(Type type, string data, out object parsed)
        {
            parsed = null;
            if (type == null) return false;

            if (type == typeof(string))
            {
                // String always succeeds: text that equals TweakedConstants.DefaultNoneValue,
                // ignoring case, becomes null, and any other input, including null or empty, is
                // kept unchanged.
                parsed = string.Equals(data, TweakedConstants.DefaultNoneValue, StringComparison.OrdinalIgnoreCase) ? null : data;
                return true;
            }

            if (type.IsEnum)
            {
                // Enum names match case-insensitively, and Enum.TryParse also accepts numeric
                // text.
                return Enum.TryParse(type, data, true, out parsed);
            }

            switch (Type.GetTypeCode(type))
            {
                case TypeCode.Boolean:
                    bool boolValue;
                    bool booleanParsed = bool.TryParse(data, out boolValue);
                    parsed = boolValue;
                    return booleanParsed;
                // The integer cases accept an optional sign and surrounding whitespace. Values
                // outside the target range fail, for example "300" for byte.
                case TypeCode.Byte:
                    byte byteValue;
                    bool byteParsed = byte.TryParse(data, NumberStyles.Integer, CultureInfo.InvariantCulture, out byteValue);
                    parsed = byteValue;
                    return byteParsed;
                case TypeCode.SByte:
                    sbyte sbyteValue;
                    bool sbyteParsed = sbyte.TryParse(data, NumberStyles.Integer, CultureInfo.InvariantCulture, out sbyteValue);
                    parsed = sbyteValue;
                    return sbyteParsed;
                case TypeCode.Int16:
                    short shortValue;
                    bool shortParsed = short.TryParse(data, NumberStyles.Integer, CultureInfo.InvariantCulture, out shortValue);
                    parsed = shortValue;
                    return shortParsed;
                case TypeCode.UInt16:
                    ushort ushortValue;
                    bool ushortParsed = ushort.TryParse(data, NumberStyles.Integer, CultureInfo.InvariantCulture, out ushortValue);
                    parsed = ushortValue;
                    return ushortParsed;
                case TypeCode.Int32:
                    int intValue;
                    bool intParsed = int.TryParse(data, NumberStyles.Integer, CultureInfo.InvariantCulture, out intValue);
                    parsed = intValue;
                    return intParsed;
                case TypeCode.UInt32:
                    uint uintValue;
                    bool uintParsed = uint.TryParse(data, NumberStyles.Integer, CultureInfo.InvariantCulture, out uintValue);
                    parsed = uintValue;
                    return uintParsed;
                case TypeCode.Int64:
                    long longValue;
                    bool longParsed = long.TryParse(data, NumberStyles.Integer, CultureInfo.InvariantCulture, out longValue);
                    parsed = longValue;
                    return longParsed;
                case TypeCode.UInt64:
                    ulong ulongValue;
                    bool ulongParsed = ulong.TryParse(data, NumberStyles.Integer, CultureInfo.InvariantCulture, out ulongValue);
                    parsed = ulongValue;
                    return ulongParsed;
                // Float styles allow exponents such as "1e3" but not thousands separators; the
                // invariant culture always expects '.' as the decimal point.
                case TypeCode.Single:
                    float floatValue;
                    bool floatParsed = float.TryParse(data, NumberStyles.Float, CultureInfo.InvariantCulture, out floatValue);
                    parsed = floatValue;
                    return floatParsed;
                case TypeCode.Double:
                    double doubleValue;
                    bool doubleParsed = double.TryParse(data, NumberStyles.Float, CultureInfo.InvariantCulture, out doubleValue);
                    parsed = doubleValue;
                    return doubleParsed;
                case TypeCode.Decimal:
                    decimal decimalValue;
                    // NumberStyles.Number accepts thousands separators such as "1,000.5" but not
                    // exponent notation.
                    bool decimalParsed = decimal.TryParse(data, NumberStyles.Number, CultureInfo.InvariantCulture, out decimalValue);
                    parsed = decimalValue;
                    return decimalParsed;
                case TypeCode.Char:
                    char charValue;
                    // Needs exactly one character, so "ab" or an empty string fails.
                    bool charParsed = char.TryParse(data, out charValue);
                    parsed = charValue;
                    return charParsed;
                // Any other type code, such as DateTime or Object, cannot be parsed from text
                // here.
                default:
                    return false;
            }
        }
    }
}
