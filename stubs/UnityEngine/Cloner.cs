/*
 * Stand-in engine helper (not a Unity class): Object.Instantiate. A GameObject (or a component's
 * GameObject) is cloned with its children and components; the components' serialized field values
 * are copied (game scripts: public and [SerializeField] fields; engine components: all their state),
 * references to parts of the original pointing at the matching parts of the clone, other references
 * kept. Awake and OnEnable run once the clone is in place, as in Unity.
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
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        const int MaxDepth = 10;

        internal static Object Instantiate(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            if ((object)original == null || original.destroyed)
                throw new ArgumentException("The Object you want to instantiate is null.");
            Component comp = original as Component;
            GameObject source = (object)comp != null ? comp.gameObject : original as GameObject;
            if ((object)source == null)
                return CloneAsset(original);

            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
            GameObject clone = CloneTree(source, map, pairs);
            clone.name = source.name + "(Clone)";
            foreach (KeyValuePair<Component, Component> p in pairs)
                CopyFields(p.Key, p.Value, map);

            Transform t = clone.transformComponent;
            Transform st = source.transformComponent;
            if (parent != null)
            {
                t.parentTransform = parent;
                parent.childList.Add(t);
            }
            if (position.HasValue)
            {
                t.position = position.Value;
                t.rotation = rotation.Value;
            }
            else if ((parent == null && st.parentTransform != null) || (parent != null && worldSpace))
            {
                t.position = st.position;
                t.rotation = st.rotation;
            }
            Transform.SetAsset(t, parent != null && parent.gameObjectRef.isAsset);
            if (parent == null)
                Engine.AddRoot(clone);
            foreach (KeyValuePair<Component, Component> p in pairs)
                if (p.Value is MonoBehaviour)
                    Engine.RegisterLive((MonoBehaviour)p.Value);
            if (clone.activeInHierarchy)
                Engine.ActivationChanged(clone, true);

            return (object)comp != null ? map[comp] : clone;
        }

        /// <summary>The clone of an object and its children, outside the scene, components not yet filled.</summary>
        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            GameObject go = new GameObject(src.name, true);
            map[src] = go;
            go.activeSelfValue = src.activeSelfValue;
            go.tag = src.tag;
            go.layer = src.layer;
            go.placeholder = src.placeholder;
            Transform st = src.transformComponent;
            if (st is RectTransform)
            {
                Engine.UpgradeToRect(go);
                ((RectTransform)go.transformComponent).CopyRectFrom((RectTransform)st);
            }
            Transform t = go.transformComponent;
            t.localPosition = st.localPosition;
            t.localRotation = st.localRotation;
            t.localScale = st.localScale;
            map[st] = t;

            foreach (Component c in src.components)
            {
                if (c is Transform || c.destroyed)
                    continue;
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.gameObjectRef = go;
                go.components.Add(copy);
                map[c] = copy;
                pairs.Add(new KeyValuePair<Component, Component>(c, copy));
            }
            foreach (Transform child in st.childList)
            {
                if (child.gameObjectRef.destroyed)
                    continue;
                GameObject childClone = CloneTree(child.gameObjectRef, map, pairs);
                childClone.transformComponent.parentTransform = t;
                t.childList.Add(childClone.transformComponent);
            }
            return go;
        }

        static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
        {
            Behaviour b = src as Behaviour;
            if ((object)b != null)
                ((Behaviour)dst).enabledValue = b.enabledValue;
            Assembly engine = typeof(Object).Assembly;
            for (Type t = src.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                bool engineType = t.Assembly == engine;
                foreach (FieldInfo f in t.GetFields(Fields))
                {
                    if (f.IsLiteral || (!engineType && !IsSerialized(f)))
                        continue;
                    f.SetValue(dst, CopyValue(f.GetValue(src), map, engineType, 0));
                }
            }
        }

        /// <summary>Whether Unity would serialize the field (so Instantiate copies it and the inspector fills it).</summary>
        internal static bool IsSerialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false))
                return false;
            if (!f.IsPublic && !HasAttribute(f, "SerializeField"))
                return false;
            return SerializableType(f.FieldType);
        }

        static bool HasAttribute(FieldInfo f, string name)
        {
            foreach (CustomAttributeData a in f.GetCustomAttributesData())
                if (a.AttributeType.Name == name || a.AttributeType.Name == name + "Attribute")
                    return true;
            return false;
        }

        static bool SerializableType(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
                return true;
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsPointer)
                return false;
            // Jagged arrays and lists of arrays or lists pass this check, whereas Unity does not
            // serialize nested containers, so such fields are copied here but keep their initial
            // values in a Unity clone.
            if (t.IsArray)
                return t.GetArrayRank() == 1 && SerializableType(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                return SerializableType(t.GetGenericArguments()[0]);
            // Every value type from a System namespace counts as serializable here, DateTime and
            // Guid included, though Unity does not serialize those.
            if (IsSystemType(t))
                return t.IsValueType;
            if (t.IsValueType)
                return true;
            return t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract && !t.IsGenericTypeDefinition;
        }

        static bool IsSystemType(Type t)
        {
            string ns = t.Namespace ?? "";
            return ns == "System" || ns.StartsWith("System.");
        }

        static object CopyValue(object v, Dictionary<Object, Object> map, bool allFields, int depth)
        {
            if (v == null)
                return null;
            Object o = v as Object;
            if ((object)o != null)
            {
                Object mapped;
                return map.TryGetValue(o, out mapped) ? mapped : o;
            }
            Type t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string)
                return v;
            if (v is Delegate)
                return null;
            if (depth >= MaxDepth)
                return t.IsValueType ? v : null;
            Array a = v as Array;
            if (a != null)
            {
                if (a.Rank != 1)
                    return a.Clone();
                Array copy = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++)
                    copy.SetValue(CopyValue(a.GetValue(i), map, allFields, depth + 1), i);
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)Activator.CreateInstance(t);
                if (!typeof(Delegate).IsAssignableFrom(t.GetGenericArguments()[0]))
                    foreach (object e in (IList)v)
                        list.Add(CopyValue(e, map, allFields, depth + 1));
                return list;
            }
            if (IsSystemType(t))
            {
                if (t.IsValueType)
                    return v;
                return t.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(t) : v;
            }
            object result = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true)
                : RuntimeHelpers.GetUninitializedObject(t);
            for (Type bt = t; bt != null && bt != typeof(object) && bt != typeof(ValueType); bt = bt.BaseType)
            {
                bool all = allFields || bt.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo f in bt.GetFields(Fields))
                {
                    if (f.IsLiteral || (!all && !IsSerialized(f)))
                        continue;
                    f.SetValue(result, CopyValue(f.GetValue(v), map, all, depth + 1));
                }
            }
            return result;
        }

        /// <summary>A copy of an asset (Sprite, Material ...): its own fields copied, named "(Clone)".</summary>
        static Object CloneAsset(Object original)
        {
            // Every declared field below Object is copied as it stands, so nested objects are
            // shared with the original, while Unity gives the copy its own duplicate of the
            // asset's serialized data.
            Type t = original.GetType();
            Object copy = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? (Object)Activator.CreateInstance(t, true)
                : (Object)RuntimeHelpers.GetUninitializedObject(t);
            for (Type bt = t; bt != typeof(Object); bt = bt.BaseType)
                foreach (FieldInfo f in bt.GetFields(Fields))
                    if (!f.IsLiteral)
                        f.SetValue(copy, f.GetValue(original));
            copy.name = original.name + "(Clone)";
            return copy;
        }
    }
}
