/*
 * Stand-in for UnityEngine.Component: anything attached to a GameObject. Its name,
 * transform, component lookups and messages are those of its GameObject.
 */
using System;

namespace UnityEngine
{
    /// <summary>
    /// Unlike Unity's Component, this stub has no tag, CompareTag or GetComponentsInParent, and
    /// GetComponentsInChildren always needs its includeInactive argument.
    /// </summary>
    public class Component : Object
    {
        internal GameObject gameObjectRef;

        public GameObject gameObject
        {
            get { return gameObjectRef; }
        }

        public Transform transform
        {
            get { return (object)gameObjectRef != null ? gameObjectRef.transformComponent : null; }
        }

        public override string name
        {
            get { return (object)gameObjectRef != null ? gameObjectRef.name : base.name; }
            set
            {
                if ((object)gameObjectRef != null)
                    gameObjectRef.name = value;
                else
                    base.name = value;
            }
        }

        public T GetComponent<T>()
        {
            return gameObjectRef.GetComponent<T>();
        }

        public Component GetComponent(Type type)
        {
            return gameObjectRef.GetComponent(type);
        }

        public T[] GetComponents<T>()
        {
            return gameObjectRef.GetComponents<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return gameObjectRef.GetComponentInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return gameObjectRef.GetComponentsInChildren<T>(includeInactive);
        }

        public T GetComponentInParent<T>()
        {
            return gameObjectRef.GetComponentInParent<T>(false);
        }

        public void SendMessage(string methodName)
        {
            gameObjectRef.SendMessage(methodName, null, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, object value)
        {
            gameObjectRef.SendMessage(methodName, value, SendMessageOptions.RequireReceiver);
        }

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            gameObjectRef.SendMessage(methodName, null, options);
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            gameObjectRef.SendMessage(methodName, value, options);
        }

        public void BroadcastMessage(string methodName)
        {
            gameObjectRef.BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver);
        }

        public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            gameObjectRef.SendMessageUpwards(methodName, value, options);
        }
    }
}
