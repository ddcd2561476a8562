/*
 * Stand-in engine helper (not a Unity class): blank placeholders, which stand where the editor's
 * content would be. A placeholder object hands out a child for any path Transform.Find asks and a
 * component of any type GetComponent asks (added on first ask); the null serialized reference
 * fields of components on it are filled with placeholders (lists and arrays with a few elements).
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Placeholders
    {
        /// <summary>How many elements a placeholder-filled array or list gets.</summary>
        // Objects of the scene come eight to a list; assets (sprites, sounds) enough for the indices the game reads.
        const int ListSize = 8;
        const int AssetListSize = 48;

        /// <summary>Scripts filled inside the filling of another (a placeholder field holding a script) go this deep at most.</summary>
        const int MaxDepth = 4;
        static int depth;

        /// <summary>A new placeholder child of a placeholder object.</summary>
        internal static Transform MakeChild(Transform parent, string name)
        {
            GameObject go = new GameObject(name, parent.gameObjectRef.isAsset);
            go.placeholder = true;
            Engine.UpgradeToRect(go);
            go.transformComponent.SetParent(parent, false);
            return go.transformComponent;
        }

        /// <summary>GetComponent on a placeholder: adds a component of a concrete type, else null.</summary>
        internal static Component AddOnAsk(GameObject go, Type type)
        {
            if (type.IsAbstract || type.IsInterface || !typeof(Component).IsAssignableFrom(type) || type.ContainsGenericParameters)
                return null;
            return go.AddComponent(type);
        }

        /// <summary>Fills the null serialized reference fields of a game script on a placeholder.</summary>
        internal static void Fill(Component c)
        {
            if (!(c is MonoBehaviour) || depth >= MaxDepth)
                return;
            depth++;
            try
            {
                FillFields(c);
            }
            finally
            {
                depth--;
            }
        }

        static void FillFields(Component c)
        {
            Assembly engine = typeof(Object).Assembly;
            for (Type t = c.GetType(); t != null && t.Assembly != engine; t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!Cloner.IsSerialized(f))
                        continue;
                    try
                    {
                        FillField(c, f);
                    }
                    catch (Exception e)
                    {
                        Engine.LogException(e);
                    }
                }
            }
        }

        static void FillField(Component owner, FieldInfo f)
        {
            Type ft = f.FieldType;
            object value = f.GetValue(owner);
            if (typeof(Object).IsAssignableFrom(ft))
            {
                if (value == null)
                    f.SetValue(owner, Make(owner, ft, f.Name, f.Name));
            }
            else if (ft.IsArray && ft.GetArrayRank() == 1 && typeof(Object).IsAssignableFrom(ft.GetElementType()))
            {
                Array a = (Array)value;
                if (a == null || a.Length == 0)
                {
                    Type et = ft.GetElementType();
                    int size = SizeFor(et);
                    Array filled = Array.CreateInstance(et, size);
                    for (int i = 0; i < size; i++)
                        filled.SetValue(Make(owner, et, f.Name + "_" + i, f.Name), i);
                    f.SetValue(owner, filled);
                }
            }
            else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>) && typeof(Object).IsAssignableFrom(ft.GetGenericArguments()[0]))
            {
                IList list = (IList)value;
                if (list == null || list.Count == 0)
                {
                    Type et = ft.GetGenericArguments()[0];
                    if (list == null)
                    {
                        list = (IList)Activator.CreateInstance(ft);
                        f.SetValue(owner, list);
                    }
                    for (int i = 0, size = SizeFor(et); i < size; i++)
                        list.Add(Make(owner, et, f.Name + "_" + i, f.Name));
                }
            }
            // Unity's serializer leaves no string, list or array of plain values null.
            else if (value == null && ft == typeof(string))
                f.SetValue(owner, string.Empty);
            else if (value == null && ft.IsArray)
                f.SetValue(owner, Array.CreateInstance(ft.GetElementType(), 0));
            else if (value == null && ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))
                f.SetValue(owner, Activator.CreateInstance(ft));
        }

        static int SizeFor(Type element)
        {
            return element == typeof(GameObject) || typeof(Component).IsAssignableFrom(element) ? ListSize : AssetListSize;
        }

        /// <summary>
        /// A placeholder of that type for a field: for objects and components, the owner's child of
        /// that name (found or made), or an asset outside the scene when the field names a prefab;
        /// for other types an asset instance.
        /// </summary>
        static Object Make(Component owner, Type type, string name, string field)
        {
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                if (type.IsAbstract || type.IsInterface)
                    return null;
                GameObject go;
                if (field.IndexOf("prefab", StringComparison.OrdinalIgnoreCase) >= 0)
                    go = (GameObject)MakeAsset(typeof(GameObject), name);
                else
                    go = owner.transform.Find(name).gameObjectRef;
                if (type == typeof(GameObject))
                    return go;
                return go.GetComponent(type);
            }
            return MakeAsset(type, name);
        }

        /// <summary>An instance of a non-object asset type (Sprite, AudioClip ...) named so, or null.</summary>
        internal static Object MakeAsset(Type type, string name)
        {
            if (type.IsAbstract || type.IsInterface)
                return null;
            if (type == typeof(Object))
                type = typeof(GameObject);
            if (type == typeof(GameObject))
            {
                GameObject go = new GameObject(name, true);
                go.placeholder = true;
                Engine.UpgradeToRect(go);
                return go;
            }
            try
            {
                Object o = (Object)Activator.CreateInstance(type, true);
                o.name = name;
                return o;
            }
            catch (MissingMethodException)
            {
                return null;
            }
        }
    }
}
