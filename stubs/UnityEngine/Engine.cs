/*
 * The stand-in engine's frame loop (not a Unity class): it keeps the root objects, the live
 * scripts, their coroutines, Invokes and pending destroys, and runs one frame per Step in Unity's
 * order (OnApplicationQuit goes out at the end of the frame in which Application.Quit was called).
 * The host drives it: Step(dt), Roots(), MarkPlaceholder(go), ResourcesPath.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        sealed class InvokeEntry
        {
            public MonoBehaviour owner;
            public string method;
            public float due;
            public int frame;
            public bool cancelled;
        }

        sealed class DestroyEntry
        {
            public Object target;
            public float due;
        }

        static readonly List<GameObject> roots = new List<GameObject>();
        static readonly List<MonoBehaviour> live = new List<MonoBehaviour>();
        static readonly List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        static readonly List<DestroyEntry> destroys = new List<DestroyEntry>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        static float fixedTime;
        static bool quitSent;

        /// <summary>Frames run so far (Step calls).</summary>
        internal static int frame;
        internal static bool inEndOfFrame;

        /// <summary>The folder that Resources.Load reads (a file there is a TextAsset).</summary>
        public static string ResourcesPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");

        // ---- The frame ----

        /// <summary>Runs one frame of dt seconds.</summary>
        public static void Step(float dt)
        {
            // Step itself sends no OnGUI, physics or collision messages and runs no physics
            // simulation between FixedUpdate calls, all of which a Unity frame does.
            Time.Advance(dt);
            frame++;
            LoadPendingScenes();
            RunStarts();

            fixedTime += Time.deltaTime;
            float fixedStep = Time.fixedDeltaTime > 0f ? Time.fixedDeltaTime : 0.02f;
            while (fixedTime >= fixedStep)
            {
                fixedTime -= fixedStep;
                RunMessage("FixedUpdate");
            }

            RunMessage("Update");
            RunCoroutines(false);
            RunInvokes();
            RunMessage("LateUpdate");
            RenderCameras();

            inEndOfFrame = true;
            RunCoroutines(true);
            inEndOfFrame = false;
            RunDestroys();
            if (Application.QuitRequested && !quitSent)
            {
                quitSent = true;
                RunMessage("OnApplicationQuit");
            }
            Input.EndFrame();
        }

        static void LoadPendingScenes()
        {
            try
            {
                UnityEngine.SceneManagement.SceneManager.ProcessPending();
            }
            catch (Exception e)
            {
                LogException(e);
            }
        }

        static void RunStarts()
        {
            for (int round = 0; round < 100 && pendingStart.Count > 0; round++)
            {
                MonoBehaviour[] batch = pendingStart.ToArray();
                pendingStart.Clear();
                foreach (MonoBehaviour mb in batch)
                {
                    if (mb.started || !mb.isActiveAndEnabled)
                        continue;
                    mb.started = true;
                    object result = Call(mb, "Start");
                    if (result is IEnumerator && mb.isActiveAndEnabled)
                        mb.StartCoroutine((IEnumerator)result);
                }
            }
        }

        static void RunMessage(string message)
        {
            foreach (MonoBehaviour mb in live.ToArray())
            {
                if (!mb.started || !mb.isActiveAndEnabled)
                    continue;
                if (FindMethod(mb.GetType(), message, 0) != null)
                    Call(mb, message);
            }
        }

        /// <summary>Each enabled camera renders (nothing is drawn): its object's scripts hear OnPreRender, then OnPostRender.</summary>
        static void RenderCameras()
        {
            // Cameras get their messages in hierarchy order from FindObjects, not sorted by
            // Camera.depth as Unity renders them.
            foreach (Object o in FindObjects(typeof(Camera)))
            {
                Camera camera = (Camera)o;
                if (!camera.isActiveAndEnabled)
                    continue;
                foreach (string message in new[] { "OnPreRender", "OnPostRender" })
                    foreach (Component c in camera.gameObject.components.ToArray())
                        if (c is MonoBehaviour mb && mb.started && mb.isActiveAndEnabled)
                            Call(mb, message);
            }
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.done)
                    continue;
                if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy)
                {
                    c.Stop();
                    continue;
                }
                if (c.Ready(endOfFrame))
                    c.Run();
            }
            coroutines.RemoveAll(c => c.done);
        }

        static void RunInvokes()
        {
            foreach (InvokeEntry e in invokes.ToArray())
            {
                if (e.cancelled || e.frame >= frame || Time.time < e.due)
                    continue;
                if (e.owner.destroyed)
                {
                    e.cancelled = true;
                    continue;
                }
                e.cancelled = true;
                MethodInfo m = FindMethod(e.owner.GetType(), e.method, 0);
                if (m == null)
                {
                    LogError("Trying to Invoke method: " + e.owner.GetType().Name + "." + e.method + " couldn't be called.");
                    continue;
                }
                Invoke(m, e.owner, new object[0]);
            }
            invokes.RemoveAll(e => e.cancelled);
        }

        static void RunDestroys()
        {
            foreach (DestroyEntry d in destroys.ToArray())
            {
                if (Time.time < d.due)
                    continue;
                destroys.Remove(d);
                DestroyNow(d.target);
            }
        }

        // ---- Roots ----

        /// <summary>The live root objects: the open scene's, then those kept by DontDestroyOnLoad.</summary>
        public static IEnumerable<GameObject> Roots()
        {
            List<GameObject> list = new List<GameObject>();
            foreach (GameObject go in roots)
                if (!go.destroyed && !go.dontDestroyOnLoad)
                    list.Add(go);
            foreach (GameObject go in roots)
                if (!go.destroyed && go.dontDestroyOnLoad)
                    list.Add(go);
            return list;
        }

        internal static void AddRoot(GameObject go)
        {
            if (!roots.Contains(go))
                roots.Add(go);
        }

        internal static void RemoveRoot(GameObject go)
        {
            roots.Remove(go);
        }

        internal static void SetRootIndex(GameObject go, int index)
        {
            roots.Remove(go);
            roots.Insert(Math.Max(0, Math.Min(index, roots.Count)), go);
        }

        /// <summary>Every object active in the hierarchy, depth first from the roots.</summary>
        internal static IEnumerable<GameObject> AllActiveObjects()
        {
            List<GameObject> list = new List<GameObject>();
            foreach (GameObject root in Roots())
                CollectActive(root.transformComponent, list);
            return list;
        }

        static void CollectActive(Transform t, List<GameObject> list)
        {
            if (!t.gameObjectRef.activeSelfValue)
                return;
            list.Add(t.gameObjectRef);
            foreach (Transform c in t.childList)
                CollectActive(c, list);
        }

        internal static IEnumerable<Object> FindObjects(Type type)
        {
            List<Object> list = new List<Object>();
            foreach (GameObject go in AllActiveObjects())
            {
                if (type.IsInstanceOfType(go))
                    list.Add(go);
                foreach (Component c in go.components)
                    if (!c.destroyed && type.IsInstanceOfType(c))
                        list.Add(c);
            }
            return list;
        }

        /// <summary>Turns an object into a blank placeholder: Find and GetComponent hand out what they are asked.</summary>
        public static void MarkPlaceholder(GameObject go)
        {
            go.placeholder = true;
            UpgradeToRect(go);
            foreach (Component c in go.components.ToArray())
                Placeholders.Fill(c);
        }

        // ---- Components and the life cycle ----

        internal static Component AddComponent(GameObject go, Type type)
        {
            if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type.IsInterface)
            {
                LogError("AddComponent asking for invalid type " + type);
                return null;
            }
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform))
                    UpgradeToRect(go);
                return type.IsInstanceOfType(go.transformComponent) ? go.transformComponent : null;
            }
            if (NeedsRect(type))
                UpgradeToRect(go);
            foreach (Type required in RequiredTypes(type))
                if (go.GetComponentStrict(required) == null)
                    AddComponent(go, required);

            Component c = (Component)Activator.CreateInstance(type, true);
            c.gameObjectRef = go;
            go.components.Add(c);
            if (go.placeholder)
                Placeholders.Fill(c);
            MonoBehaviour mb = c as MonoBehaviour;
            if ((object)mb != null)
            {
                live.Add(mb);
                if (go.activeInHierarchy)
                    Activate(mb);
            }
            return c;
        }

        static bool NeedsRect(Type type)
        {
            string ns = type.Namespace ?? "";
            return ns == "UnityEngine.UI" || type.Name == "Canvas" || type.Name == "CanvasGroup" || type.Name == "CanvasRenderer";
        }

        /// <summary>The component types named by [RequireComponent] on the type and its bases.</summary>
        static IEnumerable<Type> RequiredTypes(Type type)
        {
            List<Type> list = new List<Type>();
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (CustomAttributeData a in t.GetCustomAttributesData())
                    if (a.AttributeType.Name == "RequireComponent")
                        foreach (CustomAttributeTypedArgument arg in a.ConstructorArguments)
                        {
                            Type req = arg.Value as Type;
                            if (req != null && req != type && typeof(Component).IsAssignableFrom(req) && !req.IsAbstract)
                                list.Add(req);
                        }
            return list;
        }

        /// <summary>Swaps a plain Transform for a RectTransform keeping its place and values.</summary>
        internal static void UpgradeToRect(GameObject go)
        {
            Transform old = go.transformComponent;
            if (old is RectTransform)
                return;
            RectTransform rt = new RectTransform();
            rt.gameObjectRef = go;
            rt.localPosition = old.localPosition;
            rt.localRotation = old.localRotation;
            rt.localScale = old.localScale;
            rt.parentTransform = old.parentTransform;
            if (old.parentTransform != null)
            {
                List<Transform> siblings = old.parentTransform.childList;
                siblings[siblings.IndexOf(old)] = rt;
            }
            foreach (Transform child in old.childList)
            {
                child.parentTransform = rt;
                rt.childList.Add(child);
            }
            old.childList.Clear();
            go.components[go.components.IndexOf(old)] = rt;
            go.transformComponent = rt;
            old.destroyed = true;
        }

        internal static void RegisterLive(MonoBehaviour mb)
        {
            live.Add(mb);
        }

        /// <summary>Awake (first time) and OnEnable of a script whose object is active.</summary>
        static void Activate(MonoBehaviour mb)
        {
            if (!mb.awoken)
            {
                mb.awoken = true;
                Call(mb, "Awake");
            }
            if (mb.enabledValue && !mb.enabledCalled && !mb.destroyed && mb.gameObject.activeInHierarchy)
            {
                mb.enabledCalled = true;
                Call(mb, "OnEnable");
                if (!mb.started)
                    pendingStart.Add(mb);
            }
        }

        static void Deactivate(MonoBehaviour mb)
        {
            if (!mb.enabledCalled)
                return;
            mb.enabledCalled = false;
            Call(mb, "OnDisable");
        }

        /// <summary>An object became active or inactive in the hierarchy: its subtree's scripts follow.</summary>
        internal static void ActivationChanged(GameObject go, bool active)
        {
            if (go.isAsset)
                return;
            foreach (MonoBehaviour mb in ScriptsBelow(go))
            {
                if (mb.destroyed)
                    continue;
                if (active)
                {
                    if (mb.gameObject.activeInHierarchy)
                        Activate(mb);
                }
                else if (!mb.gameObject.activeInHierarchy)
                {
                    Deactivate(mb);
                    StopCoroutines(mb, c => true);
                }
            }
        }

        static List<MonoBehaviour> ScriptsBelow(GameObject go)
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            CollectScripts(go.transformComponent, list);
            return list;
        }

        static void CollectScripts(Transform t, List<MonoBehaviour> list)
        {
            foreach (Component c in t.gameObjectRef.components)
                if (c is MonoBehaviour)
                    list.Add((MonoBehaviour)c);
            foreach (Transform child in t.childList)
                CollectScripts(child, list);
        }

        internal static void EnabledChanged(Behaviour b, bool value)
        {
            MonoBehaviour mb = b as MonoBehaviour;
            if ((object)mb == null || mb.destroyed || !mb.gameObjectRef.activeInHierarchy)
                return;
            if (value)
                Activate(mb);
            else
                Deactivate(mb);
        }

        // ---- Destroy ----

        internal static void QueueDestroy(Object obj, float t)
        {
            destroys.Add(new DestroyEntry { target = obj, due = t > 0f ? Time.time + t : float.MinValue });
        }

        internal static void DestroyNow(Object obj)
        {
            if ((object)obj == null || obj.destroyed)
                return;
            GameObject go = obj as GameObject;
            if ((object)go != null)
            {
                DestroyGameObject(go);
                return;
            }
            Component c = obj as Component;
            if ((object)c != null)
            {
                if (c is Transform)
                {
                    LogError("Destroying the transform component is not allowed.");
                    return;
                }
                DestroyComponent(c);
                if ((object)c.gameObjectRef != null)
                    c.gameObjectRef.components.Remove(c);
                return;
            }
            obj.destroyed = true;
        }

        static void DestroyGameObject(GameObject go)
        {
            if (go.activeInHierarchy)
                foreach (MonoBehaviour mb in ScriptsBelow(go))
                    Deactivate(mb);
            DestroyTree(go.transformComponent);
            Transform parent = go.transformComponent.parentTransform;
            if (parent != null)
                parent.childList.Remove(go.transformComponent);
            else
                roots.Remove(go);
        }

        static void DestroyTree(Transform t)
        {
            GameObject go = t.gameObjectRef;
            foreach (Transform child in t.childList.ToArray())
                DestroyTree(child);
            foreach (Component c in go.components.ToArray())
                DestroyComponent(c);
            go.destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if ((object)mb != null && !mb.destroyed)
            {
                Deactivate(mb);
                if (mb.awoken)
                    Call(mb, "OnDestroy");
                StopCoroutines(mb, x => true);
                CancelInvokes(mb, null);
                live.Remove(mb);
                pendingStart.Remove(mb);
            }
            c.destroyed = true;
        }

        /// <summary>SceneManager: destroys the roots not kept by DontDestroyOnLoad.</summary>
        internal static void UnloadScene()
        {
            foreach (GameObject go in roots.ToArray())
                if (!go.dontDestroyOnLoad)
                    DestroyNow(go);
        }

        // ---- Coroutines and Invoke ----

        internal static void AddCoroutine(Coroutine c)
        {
            coroutines.Add(c);
        }

        /// <summary>A coroutine ended: those waiting for it resume at once, as in Unity.</summary>
        internal static void CoroutineFinished(Coroutine finished)
        {
            foreach (Coroutine c in coroutines.ToArray())
                if (c.waitingOn == finished && !c.done && !c.owner.destroyed && c.owner.gameObjectRef.activeInHierarchy)
                    c.Run();
        }

        internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> which)
        {
            foreach (Coroutine c in coroutines)
                if (c.owner == (object)owner && !c.done && which(c))
                    c.Stop();
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float time)
        {
            invokes.Add(new InvokeEntry { owner = owner, method = method, due = Time.time + time, frame = frame });
        }

        internal static void CancelInvokes(MonoBehaviour owner, string method)
        {
            foreach (InvokeEntry e in invokes)
                if (e.owner == (object)owner && (method == null || e.method == method))
                    e.cancelled = true;
        }

        internal static bool IsInvoking(MonoBehaviour owner, string method)
        {
            foreach (InvokeEntry e in invokes)
                if (!e.cancelled && e.owner == (object)owner && (method == null || e.method == method))
                    return true;
            return false;
        }

        // ---- Messages by reflection ----

        /// <summary>An instance method by name with that many parameters (private or public, inherited too).</summary>
        internal static MethodInfo FindMethod(Type type, string name, int parameters)
        {
            var key = (type, name, parameters);
            MethodInfo found;
            if (methods.TryGetValue(key, out found))
                return found;
            for (Type t = type; t != null && found == null; t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && m.GetParameters().Length == parameters && !m.IsGenericMethodDefinition)
                    {
                        found = m;
                        break;
                    }
            methods[key] = found;
            return found;
        }

        /// <summary>Calls a parameterless message if the script has it; exceptions are logged.</summary>
        static object Call(MonoBehaviour mb, string message)
        {
            MethodInfo m = FindMethod(mb.GetType(), message, 0);
            if (m == null)
                return null;
            return Invoke(m, mb, new object[0]);
        }

        static object Invoke(MethodInfo m, object target, object[] args)
        {
            try
            {
                return m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                LogException(e.InnerException ?? e);
            }
            catch (Exception e)
            {
                LogException(e);
            }
            return null;
        }

        /// <summary>SendMessage to every script on an active object; true when one had the method.</summary>
        internal static bool SendMessageTo(GameObject go, string methodName, object value)
        {
            if (!go.activeInHierarchy)
                return false;
            bool received = false;
            foreach (Component c in go.components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if ((object)mb == null || mb.destroyed)
                    continue;
                MethodInfo one = FindMethod(mb.GetType(), methodName, 1);
                MethodInfo none = FindMethod(mb.GetType(), methodName, 0);
                if (one != null && (value != null || none == null))
                {
                    Type p = one.GetParameters()[0].ParameterType;
                    if (value != null && !p.IsInstanceOfType(value))
                    {
                        LogError("Failed to call function " + methodName + " of class " + mb.GetType().Name + ": the parameter does not match.");
                        continue;
                    }
                    object arg = value ?? (p.IsValueType ? Activator.CreateInstance(p) : null);
                    Invoke(one, mb, new object[] { arg });
                    received = true;
                }
                else if (none != null)
                {
                    Invoke(none, mb, new object[0]);
                    received = true;
                }
            }
            return received;
        }

        internal static void LogError(string message)
        {
            Debug.LogError(message);
        }

        internal static void LogException(Exception e)
        {
            Debug.LogError(e.ToString());
        }
    }
}
