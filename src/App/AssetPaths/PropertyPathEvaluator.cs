/*
 * Checks whether a dotted member path can be resolved on an object, and reads serialized property
 * values from Unity objects. HasPropertyPath resolves tokens in the path and, for a GameObject,
 * either strips a prefix that targets the object itself or lets ObjectPathAccessor move to a
 * child. It then reads each intermediate segment's value and only tests that the final segment
 * exists, first by reflection and then through Unity serialization. TryGetSerializedValue shares
 * the same serialized-property lookup and converts the found property into a boxed value.
 */
using System;
using System.Reflection;
using UnityEditor;
using UnityEngine;
using App.Config;
using Localization;

namespace App.AssetPaths
{
	internal static class PropertyPathEvaluator
{
	/// <summary>
	/// Returns true only when every segment but the last yields a non-null value and the last names
	/// a member. For "a.b.c" it reads a, then b from a's value, and then only checks that c exists
	/// on b's value.
	/// </summary>
	internal static bool HasPropertyPath(object me, string propertyPath)
	{
		if (me == null || string.IsNullOrWhiteSpace(propertyPath))
		{
			return false;
		}

		// Tokens are resolved first, so the prefix check and the split both see the final path
		// text.
		propertyPath = PathNormalizer.ResolveTokens(me, propertyPath);

		if (me is GameObject)
		{
			bool targetsGameObject = false;

			// With the prefix, the rest of the path addresses the GameObject itself. Without it,
			// DescendIntoChild may replace me and shorten propertyPath through its ref arguments.
			if (propertyPath.StartsWith(StringTable.Pm(), StringComparison.OrdinalIgnoreCase))
			{
				propertyPath = propertyPath.Substring(StringTable.Pm().Length);
				targetsGameObject = true;
			}

			if (!targetsGameObject && !ObjectPathAccessor.DescendIntoChild(ref me, ref propertyPath, true))
			{
				return false;
			}
		}

		var segments = propertyPath.Split('.');

		object current = me;

		for (int i = 0; i < segments.Length; i++)
		{
			if (current == null)
			{
				return false;
			}

			string segment = segments[i];

			// The last segment is tested for existence, not read, so a member whose current value
			// is null still counts as present.
			if (i == segments.Length - 1)
			{
				return ResolveTarget(current, segment);
			}

			if (!ObjectPathAccessor.TryGetMemberValue(current, segment, out object next))
			{
				return false;
			}

			current = next;
		}

		return false;
	}

	private static bool ResolveTarget(object root, string segment)
	{
		if (root == null || string.IsNullOrWhiteSpace(segment))
		{
			return false;
		}

		// Walks up the base types because private members declared on an ancestor are not returned
		// when asking the derived type, even with NonPublic.
		for (Type type = root.GetType(); type != null; type = type.BaseType)
		{
			if (type.GetProperty(segment, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.IgnoreCase) != null)
			{
				return true;
			}

			if (type.GetField(segment, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.IgnoreCase) != null)
			{
				return true;
			}
		}

		// Falls back to Unity serialization for names that reflection cannot find on the object's
		// types.
		if (root is UnityEngine.Object unityObject)
		{
			var serializedObject = new UnityEditor.SerializedObject(unityObject);
			var property = FindSerializedProperty(serializedObject, segment);

			if (property != null)
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Any exception during lookup or conversion yields false with value left null; a found
	/// property of an unsupported type yields true with a null value.
	/// </summary>
	internal static bool TryGetSerializedValue(UnityEngine.Object unityObject, string path, out object value)
	{
		value = null;

		if (unityObject == null || string.IsNullOrWhiteSpace(path))
			return false;

		try
		{
			var serialized = new SerializedObject(unityObject);
			var property = FindSerializedProperty(serialized, path);

			if (property == null)
				return false;

			value = ExtractSerializedValue(property);
			return true;
		}
		catch
		{
			return false;
		}
	}

	private static SerializedProperty FindSerializedProperty(SerializedObject serialized, string path)
	{
		if (serialized == null || string.IsNullOrWhiteSpace(path))
			return null;

		string normalized = path.Trim();
		if (string.IsNullOrEmpty(normalized))
			return null;

		// Lookup order is the exact trimmed path, then the path with the Ru() prefix, then a
		// case-insensitive scan of visible properties.
		SerializedProperty direct = serialized.FindProperty(normalized);
		if (direct != null)
			return direct;

		SerializedProperty alt = serialized.FindProperty(StringTable.Ru() + normalized);
		if (alt != null)
			return alt;

		var iterator = serialized.GetIterator();
		bool enterChildren = true;

		// Children are entered only on the first step, so the scan covers the root's top-level
		// visible properties and does not search nested ones.
		while (iterator.NextVisible(enterChildren))
		{
			enterChildren = false;
			string name = iterator.name;

			if (string.Equals(name, normalized, StringComparison.OrdinalIgnoreCase))
			{
				// Copy detaches the result from the iterator, which would otherwise keep moving.
				return iterator.Copy();
			}

			if (name.StartsWith(StringTable.Ru(), StringComparison.OrdinalIgnoreCase))
			{
				// Drops the first two characters of the name. The rest must equal the path or end
				// with it, so a path "Speed" would also match an unprefixed name "MaxSpeed".
				var unprefixed = name.Substring(2);
				if (string.Equals(unprefixed, normalized, StringComparison.OrdinalIgnoreCase))
				{
					return iterator.Copy();
				}

				if (unprefixed.EndsWith(normalized, StringComparison.OrdinalIgnoreCase))
				{
					return iterator.Copy();
				}
			}
		}

		return null;
	}

	/// <summary>
	/// Integers come back as long, LayerMask as int, and enums as their name when the index is in
	/// range, otherwise as the raw index; unlisted types give null.
	/// </summary>
	private static object ExtractSerializedValue(SerializedProperty property)
	{
		if (property == null)
		{
			return null;
		}

		switch (property.propertyType)
		{
			case SerializedPropertyType.ObjectReference:
				return property.objectReferenceValue;
			case SerializedPropertyType.Boolean:
				return property.boolValue;
			case SerializedPropertyType.Integer:
				return property.longValue;
			case SerializedPropertyType.Float:
				return property.floatValue;
			case SerializedPropertyType.String:
				return property.stringValue;
			case SerializedPropertyType.Enum:
				if (property.enumNames != null && property.enumValueIndex >= 0 && property.enumValueIndex < property.enumNames.Length)
				{
					return property.enumNames[property.enumValueIndex];
				}
				return property.enumValueIndex;
			case SerializedPropertyType.Vector2:
				return property.vector2Value;
			case SerializedPropertyType.Vector3:
				return property.vector3Value;
			case SerializedPropertyType.Vector4:
				return property.vector4Value;
			case SerializedPropertyType.Color:
				return property.colorValue;
			case SerializedPropertyType.Quaternion:
				return property.quaternionValue;
			case SerializedPropertyType.Rect:
				return property.rectValue;
			case SerializedPropertyType.Bounds:
				return property.boundsValue;
			case SerializedPropertyType.AnimationCurve:
				return property.animationCurveValue;
			case SerializedPropertyType.LayerMask:
				return property.intValue;
			default:
				return null;
		}
	}
}
}
