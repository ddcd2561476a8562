/*
 * Stand-in for UnityEngine.GameObject: a named node of the hierarchy holding its components
 * (the Transform first). Activation runs the life cycle of the components below it; the frame loop
 * (Engine) runs the rest. A blank placeholder object (Engine.MarkPlaceholder, Resources.Load) adds
 * any component that GetComponent asks for.
 */
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal Transform transformComponent;
        internal bool activeSelfValue = true;
        internal bool placeholder;
        /// <summary>A Resources asset: outside the scene, its components never run.</summary>
        internal bool isAsset;
        internal bool dontDestroyOnLoad;

        string tagValue = "Untagged";

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, false)
        {
        }

        public GameObject(string name, params Type[] components) : this(name, false)
        {
            foreach (Type type in components)
                AddComponent(type);
        }

        internal GameObject(string name, bool asset)
        {
            this.name = name;
            isAsset = asset;
            transformComponent = new Transform();
            transformComponent.gameObjectRef = this;
            components.Add(transformComponent);
            if (!asset)
                Engine.AddRoot(this);
        }

        public Transform transform
        {
            get { return transformComponent; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public string tag
        {
            get { return tagValue; }
            // Any string is accepted here, and null or empty becomes "Untagged", whereas Unity
            // reports an error for a tag that is not defined in its tag list.
            set { tagValue = string.IsNullOrEmpty(value) ? "Untagged" : value; }
        }

        /// <summary>
        /// Any int is stored here, whereas Unity only allows layers 0 to 31 and reports an error
        /// for any other value.
        /// </summary>
        public int layer { get; set; }

        // ---- Activation ----

        public bool activeSelf
        {
            get { return activeSelfValue; }
        }

        public bool activeInHierarchy
        {
            get
            {
                if (isAsset || destroyed)
                    return false;
                for (Transform t = transformComponent; t != null; t = t.parentTransform)
                    if (!t.gameObjectRef.activeSelfValue)
                        return false;
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (activeSelfValue == value)
                return;
            bool wasActive = activeInHierarchy;
            activeSelfValue = value;
            bool isActive = activeInHierarchy;
            if (wasActive != isActive)
                Engine.ActivationChanged(this, isActive);
        }

        // ---- Components ----

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type componentType)
        {
            return Engine.AddComponent(this, componentType);
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type)
        {
            Component c = GetComponentStrict(type);
            // Unity's GetComponent never adds a component, but here a placeholder object that
            // lacks the type gets one through Placeholders.AddOnAsk. So this returns a component
            // where Unity would return null.
            if (c == null && placeholder && !destroyed)
                c = Placeholders.AddOnAsk(this, type);
            return c;
        }

        internal Component GetComponentStrict(Type type)
        {
            foreach (Component c in components)
                if (!c.destroyed && type.IsInstanceOfType(c))
                    return c;
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            foreach (Component c in components.ToArray())
                if (!c.destroyed && c is T)
                    list.Add((T)(object)c);
            return list.ToArray();
        }

        public Component[] GetComponents(Type type)
        {
            List<Component> list = new List<Component>();
            foreach (Component c in components.ToArray())
                if (!c.destroyed && type.IsInstanceOfType(c))
                    list.Add(c);
            return list.ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            return (T)(object)GetComponentInChildren(typeof(T), includeInactive);
        }

        /// <summary>On this object or below (depth first); a placeholder with none adds one to itself.</summary>
        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            Component found = FindInChildren(type, includeInactive);
            // As in GetComponent, a placeholder adds the missing component to itself, which Unity
            // never does, and it does so only when inactive objects are included or this object is
            // active.
            if ((object)found == null && placeholder && !destroyed && (includeInactive || activeInHierarchy))
                found = Placeholders.AddOnAsk(this, type);
            return found;
        }

        Component FindInChildren(Type type, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy)
                return null;
            foreach (Component c in components)
                if (!c.destroyed && type.IsInstanceOfType(c))
                    return c;
            foreach (Transform child in transformComponent.childList)
            {
                Component found = child.gameObjectRef.FindInChildren(type, includeInactive);
                if ((object)found != null)
                    return found;
            }
            return null;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> list = new List<T>();
            foreach (Component c in GetComponentsInChildren(typeof(T), includeInactive))
                list.Add((T)(object)c);
            return list.ToArray();
        }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive)
        {
            List<Component> list = new List<Component>();
            CollectInChildren(type, includeInactive, list);
            return list.ToArray();
        }

        void CollectInChildren(Type type, bool includeInactive, List<Component> list)
        {
            if (!includeInactive && !activeInHierarchy)
                return;
            foreach (Component c in components)
                if (!c.destroyed && type.IsInstanceOfType(c))
                    list.Add(c);
            foreach (Transform child in transformComponent.childList.ToArray())
                child.gameObjectRef.CollectInChildren(type, includeInactive, list);
        }

        public T GetComponentInParent<T>(bool includeInactive)
        {
            return (T)(object)GetComponentInParent(typeof(T), includeInactive);
        }

        /// <summary>On this object or above; a placeholder with none adds one to itself.</summary>
        public Component GetComponentInParent(Type type, bool includeInactive)
        {
            for (Transform t = transformComponent; (object)t != null; t = t.parentTransform)
            {
                GameObject go = t.gameObjectRef;
                if (!includeInactive && !go.activeInHierarchy)
                    continue;
                foreach (Component c in go.components)
                    if (!c.destroyed && type.IsInstanceOfType(c))
                        return c;
            }
            // The placeholder addition happens here too, after the walk up the parents finds
            // nothing, unlike Unity, which would return null.
            if (placeholder && !destroyed && (includeInactive || activeInHierarchy))
                return Placeholders.AddOnAsk(this, type);
            return null;
        }

        // ---- Messages ----

        public void SendMessage(string methodName)
        {
            SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            SendMessage(methodName, null, options);
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (!Engine.SendMessageTo(this, methodName, value) && options == SendMessageOptions.RequireReceiver)
                Engine.LogError("SendMessage " + methodName + " has no receiver!");
        }

        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
        {
            if (!Broadcast(methodName, parameter) && options == SendMessageOptions.RequireReceiver)
                Engine.LogError("BroadcastMessage " + methodName + " has no receiver!");
        }

        bool Broadcast(string methodName, object parameter)
        {
            if (!activeInHierarchy)
                return false;
            bool received = Engine.SendMessageTo(this, methodName, parameter);
            foreach (Transform child in transformComponent.childList.ToArray())
                received |= child.gameObjectRef.Broadcast(methodName, parameter);
            return received;
        }

        public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            bool received = false;
            for (Transform t = transformComponent; t != null; t = t.parentTransform)
                if (t.gameObjectRef.activeInHierarchy)
                    received |= Engine.SendMessageTo(t.gameObjectRef, methodName, value);
            if (!received && options == SendMessageOptions.RequireReceiver)
                Engine.LogError("SendMessageUpwards " + methodName + " has no receiver!");
        }

        // ---- Searches ----

        /// <summary>An active object by name, or by a path of names with '/' ("/Root/Child" from a root).</summary>
        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name))
                return null;
            if (name.StartsWith("/"))
            {
                Transform t = Transform.FindFromRoots(name.Substring(1));
                return t != null && t.gameObjectRef.activeInHierarchy ? t.gameObjectRef : null;
            }
            int slash = name.IndexOf('/');
            foreach (GameObject go in Engine.AllActiveObjects())
            {
                if (slash < 0)
                {
                    if (go.name == name)
                        return go;
                }
                else if (go.name == name.Substring(0, slash))
                {
                    Transform t = go.transformComponent.FindStrict(name.Substring(slash + 1));
                    if (t != null && t.gameObjectRef.activeInHierarchy)
                        return t.gameObjectRef;
                }
            }
            return null;
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            // A tag that is not defined just matches nothing here and gives null, unlike Unity,
            // which throws for an undefined tag.
            foreach (GameObject go in Engine.AllActiveObjects())
                if (go.tagValue == tag)
                    return go;
            return null;
        }
    }
}
