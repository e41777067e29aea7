// Stand-in for Unity's Instantiate: copies a GameObject hierarchy with its components and their
// serialized fields (public or [SerializeField]; [Serializable] classes, arrays and lists by value),
// pointing references to objects inside the original at their copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    static class Cloner
    {
        static readonly Assembly engine = typeof(Object).Assembly;
        static readonly object NotSerialized = new object();

        internal static Object Clone(Object original, Transform parent)
        {
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            Frames.Suspend();
            GameObject copy = CopyTree(source, map);
            foreach (KeyValuePair<Object, Object> pair in map)
                if (pair.Key is Component from && !(from is Transform)) CopyFields(from, (Component)pair.Value, map);
            copy.name = source.name + "(Clone)";
            copy.transform.SetParent(parent, false);
            Frames.Resume();
            return map[original];
        }

        static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name);
            map[source] = copy;
            for (int i = 0; i < source.components.Count; i++)
            {
                Component from = source.components[i];
                Component to = i == 0 ? copy.transform : (Component)Activator.CreateInstance(from.GetType(), true);
                if (i > 0) copy.AttachComponent(to);
                map[from] = to;
            }
            // Only local position, rotation, scale and size delta of the transform are copied;
            // Unity's Instantiate copies the whole transform, anchors and pivot included.
            var t = (RectTransform)source.transform;
            var ct = (RectTransform)copy.transform;
            ct.localPosition = t.localPosition;
            ct.localRotation = t.localRotation;
            ct.localScale = t.localScale;
            ct.sizeDelta = t.sizeDelta;
            if (!source.activeSelf) copy.SetActive(false);
            foreach (Transform child in source.transform.children)
                CopyTree(child.gameObject, map).transform.SetParent(copy.transform, false);
            return copy;
        }

        static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            for (Type type = from.GetType(); type != null && type != typeof(object); type = type.BaseType)
            {
                if (type == typeof(MonoBehaviour) || type == typeof(Component) || type == typeof(Object)) continue;
                foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!IsSerialized(f)) continue;
                    object value = CopyValue(f.GetValue(from), map);
                    if (value != NotSerialized) f.SetValue(to, value);
                }
            }
        }

        static bool IsSerialized(FieldInfo f)
        {
            if (f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsInitOnly || typeof(Delegate).IsAssignableFrom(f.FieldType)) return false;
            if (f.DeclaringType.Assembly == engine) return true;
            return f.IsPublic || f.IsDefined(typeof(SerializeField), false);
        }

        static object CopyItem(object value, Dictionary<Object, Object> map)
        {
            object copy = CopyValue(value, map);
            return copy == NotSerialized ? null : copy;
        }

        static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            // A null value stays null in the copy, even for a field whose type is a [Serializable]
            // class; Unity's Instantiate gives such a field a fresh instance instead.
            if (value == null) return null;
            if (value is Object obj) return map.TryGetValue(obj, out Object mapped) ? mapped : obj;
            Type type = value.GetType();
            if (type.IsPrimitive || type.IsEnum || value is string || type.IsValueType) return value;
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(CopyItem(array.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list && type.IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(type);
                foreach (object item in list) copy.Add(CopyItem(item, map));
                return copy;
            }
            if (type.IsDefined(typeof(SerializableAttribute), false))
            {
                object copy = Activator.CreateInstance(type, true);
                CopyFields(value, copy, map);
                return copy;
            }
            return NotSerialized;
        }
    }
}
