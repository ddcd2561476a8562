/*
 * Stand-in for UnityEngine.Object: the base of everything the engine owns. A destroyed object
 * compares equal to null and is false as a bool, as in Unity. Destroy, Instantiate, the object
 * searches and DontDestroyOnLoad live here and hand over to the frame loop (Engine).
 */
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        static int nextInstanceId = 1;

        readonly int instanceId = nextInstanceId++;
        string objectName = "";

        /// <summary>True once the object is really gone (end of frame after Destroy, or DestroyImmediate).</summary>
        internal bool destroyed;

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value ?? ""; }
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        public override bool Equals(object other)
        {
            Object o = other as Object;
            if ((object)o == null && other != null)
                return false;
            return CompareBaseObjects(this, o);
        }

        public override int GetHashCode()
        {
            return instanceId;
        }

        static bool IsAlive(Object o)
        {
            return !o.destroyed;
        }

        static bool CompareBaseObjects(Object a, Object b)
        {
            bool aNull = (object)a == null;
            bool bNull = (object)b == null;
            if (aNull && bNull)
                return true;
            if (bNull)
                return !IsAlive(a);
            if (aNull)
                return !IsAlive(b);
            return ReferenceEquals(a, b);
        }

        public static bool operator ==(Object a, Object b)
        {
            return CompareBaseObjects(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !CompareBaseObjects(a, b);
        }

        public static implicit operator bool(Object o)
        {
            return (object)o != null && IsAlive(o);
        }

        // ---- Destroy ----

        /// <summary>Removes a GameObject, a component or an asset at the end of the frame (or after t seconds).</summary>
        public static void Destroy(Object obj, float t)
        {
            if ((object)obj == null)
                return;
            Engine.QueueDestroy(obj, t);
        }

        public static void Destroy(Object obj)
        {
            Destroy(obj, 0f);
        }

        /// <summary>Unity's old name of Destroy.</summary>
        public static void DestroyObject(Object obj)
        {
            Destroy(obj, 0f);
        }

        public static void DestroyImmediate(Object obj)
        {
            if ((object)obj == null)
                return;
            Engine.DestroyNow(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            if ((object)go == null && target is Component)
                go = ((Component)target).gameObject;
            if ((object)go == null)
                return;
            go.transform.root.gameObject.dontDestroyOnLoad = true;
        }

        // ---- Instantiate ----

        public static Object Instantiate(Object original)
        {
            return Cloner.Instantiate(original, null, false, null, null);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return Cloner.Instantiate(original, null, false, position, rotation);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Cloner.Instantiate(original, null, false, null, null);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Cloner.Instantiate(original, null, false, position, rotation);
        }

        // ---- Searches ----

        /// <summary>The first live component of that type on an active object (or null).</summary>
        public static Object FindObjectOfType(Type type)
        {
            foreach (Object o in Engine.FindObjects(type))
                return o;
            return null;
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return (T)FindObjectOfType(typeof(T));
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            List<T> list = new List<T>();
            foreach (Object o in Engine.FindObjects(typeof(T)))
                list.Add((T)o);
            return list.ToArray();
        }
    }
}
