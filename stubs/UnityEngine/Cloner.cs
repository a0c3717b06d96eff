/*
 * A plain stand-in for part of the Unity engine: its serializer as far as Instantiate and
 * AddComponent need it. Serialized fields are found by reflection and copied the way Unity copies
 * a prefab: references into the cloned hierarchy are remapped, arrays, lists and [Serializable]
 * class values are copied deeply, and everything else is left to the new instance's initialisers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        private const int MaxDepth = 10;
        private static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        internal static Object Clone(Object original, bool place, Vector3 position, Quaternion rotation)
        {
            if (Object.IsNull(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject root = original is Component component ? component.gameObject : original as GameObject;
            if (root == null)
            {
                Object copy = original.ShallowCopy();
                copy.name = original.name + "(Clone)";
                return copy;
            }

            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            List<Component> sources = new List<Component>();
            GameObject clone = CloneTree(root, null, map, sources);
            clone.name = root.name + "(Clone)";
            if (place)
            {
                clone.transform.rotation = rotation;
                clone.transform.position = position;
            }

            foreach (Component source in sources)
            {
                Component target = (Component)map[source];
                CopyFields(source, target, source.GetType(), map, 0);
                if (source is Behaviour behaviour)
                {
                    ((Behaviour)target).enabled = behaviour.enabled;
                }
            }
            return map[original];
        }

        private static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map, List<Component> sources)
        {
            GameObject clone = new GameObject(source.name);
            clone.SetActive(source.activeSelf);
            map[source] = clone;
            map[source.transform] = clone.transform;

            Transform from = source.transform;
            Transform to = clone.transform;
            to.position = from.position;
            to.rotation = from.rotation;
            to.localScale = from.localScale;
            to.parent = parent;

            foreach (Component component in source.components)
            {
                if (component is Transform)
                {
                    continue;
                }
                Component copy = (Component)Activator.CreateInstance(component.GetType(), true);
                clone.Attach(copy);
                map[component] = copy;
                sources.Add(component);
            }
            foreach (Transform child in from.children)
            {
                CloneTree(child.gameObject, to, map, sources);
            }
            return clone;
        }

        /// <summary>AddComponent: a null serialized field of a [Serializable] class gets a new instance.</summary>
        internal static void FillNulls(object target, Type type, int depth)
        {
            if (depth >= MaxDepth)
            {
                return;
            }
            foreach (FieldInfo field in SerializedFields(type))
            {
                if (!IsSerializableClass(field.FieldType))
                {
                    continue;
                }
                object value = field.GetValue(target);
                if (value == null)
                {
                    value = New(field.FieldType);
                    field.SetValue(target, value);
                }
                FillNulls(value, field.FieldType, depth + 1);
            }
        }

        private static void CopyFields(object from, object to, Type type, Dictionary<Object, Object> map, int depth)
        {
            foreach (FieldInfo field in SerializedFields(type))
            {
                field.SetValue(to, CopyValue(field.GetValue(from), field.FieldType, map, depth));
            }
        }

        private static object CopyValue(object value, Type type, Dictionary<Object, Object> map, int depth)
        {
            if (value == null)
            {
                return null;
            }
            if (value is Object reference)
            {
                return map.TryGetValue(reference, out Object counterpart) ? counterpart : reference;
            }
            if (type.IsArray)
            {
                Array source = (Array)value;
                Type elementType = type.GetElementType();
                Array copy = Array.CreateInstance(elementType, source.Length);
                for (int i = 0; i < source.Length; i++)
                {
                    copy.SetValue(CopyValue(source.GetValue(i), elementType, map, depth), i);
                }
                return copy;
            }
            if (IsList(type))
            {
                Type elementType = type.GetGenericArguments()[0];
                IList copy = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)value)
                {
                    copy.Add(CopyValue(item, elementType, map, depth));
                }
                return copy;
            }
            if (IsSerializableClass(type))
            {
                if (depth >= MaxDepth)
                {
                    return null;
                }
                object copy = New(type);
                CopyFields(value, copy, type, map, depth + 1);
                return copy;
            }
            return value;
        }

        /// <summary>
        /// Instance fields below the stand-in's own base classes that Unity would serialize: public or
        /// [SerializeField], not readonly or [NonSerialized], of a serializable type.
        /// </summary>
        private static FieldInfo[] SerializedFields(Type type)
        {
            if (fieldCache.TryGetValue(type, out FieldInfo[] cached))
            {
                return cached;
            }
            List<FieldInfo> fields = new List<FieldInfo>();
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null && !IsStopType(t); t = t.BaseType)
            {
                foreach (FieldInfo field in t.GetFields(flags))
                {
                    if (field.IsInitOnly || field.IsDefined(typeof(NonSerializedAttribute), false))
                    {
                        continue;
                    }
                    if (!field.IsPublic && !field.IsDefined(typeof(SerializeField), false))
                    {
                        continue;
                    }
                    if (IsSerializable(field.FieldType, true))
                    {
                        fields.Add(field);
                    }
                }
            }
            FieldInfo[] result = fields.ToArray();
            fieldCache[type] = result;
            return result;
        }

        private static bool IsStopType(Type type)
        {
            return type == typeof(object) || type == typeof(Object) || type == typeof(Component)
                || type == typeof(Behaviour) || type == typeof(MonoBehaviour);
        }

        private static bool IsSerializable(Type type, bool allowCollection)
        {
            // Any value type passes this check, so Instantiate copies a custom struct without
            // [Serializable] whole. Unity serializes only built-in and [Serializable] structs and
            // leaves such a field to the new instance's initialisers.
            if (type.IsValueType || type == typeof(string) || typeof(Object).IsAssignableFrom(type))
            {
                return true;
            }
            if (type.IsArray)
            {
                return allowCollection && type.GetArrayRank() == 1 && IsSerializable(type.GetElementType(), false);
            }
            if (IsList(type))
            {
                return allowCollection && IsSerializable(type.GetGenericArguments()[0], false);
            }
            return IsSerializableClass(type);
        }

        private static bool IsList(Type type)
            => type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>);

        private static bool IsSerializableClass(Type type)
        {
            return type.IsClass && !type.IsAbstract && !type.IsGenericType && !type.IsArray
                && type.IsDefined(typeof(SerializableAttribute), false)
                && !typeof(Object).IsAssignableFrom(type) && !typeof(Delegate).IsAssignableFrom(type)
                && type.Assembly != typeof(object).Assembly;
        }

        private static object New(Type type)
        {
            try
            {
                return Activator.CreateInstance(type, true);
            }
            catch (MissingMethodException)
            {
                return RuntimeHelpers.GetUninitializedObject(type);
            }
        }
    }
}
