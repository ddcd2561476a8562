/*
 * Stand-in for UnityEngine.Transform: the place of a GameObject in the hierarchy (parent,
 * ordered children, Find by path) and its local and world position, rotation and scale.
 * On a blank placeholder Find hands out a placeholder child for any path.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform parentTransform;
        internal readonly List<Transform> childList = new List<Transform>();

        Vector3 localPositionValue = new Vector3(0f, 0f, 0f);
        Quaternion localRotationValue = new Quaternion(0f, 0f, 0f, 1f);
        Vector3 localScaleValue = new Vector3(1f, 1f, 1f);

        // ---- Hierarchy ----

        public Transform parent
        {
            get { return parentTransform; }
            set { SetParent(value, true); }
        }

        public Transform root
        {
            get
            {
                Transform t = this;
                while (t.parentTransform != null)
                    t = t.parentTransform;
                return t;
            }
        }

        public int childCount
        {
            get { return childList.Count; }
        }

        public Transform GetChild(int index)
        {
            // This stub throws ArgumentOutOfRangeException here, where Unity throws a
            // UnityException with the same message.
            if (index < 0 || index >= childList.Count)
                throw new ArgumentOutOfRangeException("index", "Transform child out of bounds");
            return childList[index];
        }

        public IEnumerator GetEnumerator()
        {
            // Loops run over a copy of the child list, so children added, removed or moved during
            // the loop do not change it, unlike Unity's enumerator, which reads the live children
            // by index.
            return childList.ToArray().GetEnumerator();
        }

        public void SetParent(Transform p)
        {
            SetParent(p, true);
        }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == parentTransform)
                return;
            for (Transform t = p; t != null; t = t.parentTransform)
                if (t == this)
                    return;
            Vector3 worldPos = position;
            Quaternion worldRot = rotation;
            Vector3 worldScale = lossyScale;
            bool wasActive = gameObjectRef.activeInHierarchy;

            if (parentTransform != null)
                parentTransform.childList.Remove(this);
            else
                Engine.RemoveRoot(gameObjectRef);
            parentTransform = p;
            if (p != null)
            {
                p.childList.Add(this);
                if (p.gameObjectRef.isAsset != gameObjectRef.isAsset)
                    SetAsset(gameObjectRef.transformComponent, p.gameObjectRef.isAsset);
            }
            else if (!gameObjectRef.isAsset)
                Engine.AddRoot(gameObjectRef);

            if (worldPositionStays)
            {
                rotation = worldRot;
                position = worldPos;
                Vector3 ps = p != null ? p.lossyScale : new Vector3(1f, 1f, 1f);
                localScaleValue = new Vector3(Div(worldScale.x, ps.x), Div(worldScale.y, ps.y), Div(worldScale.z, ps.z));
            }

            bool isActive = gameObjectRef.activeInHierarchy;
            if (wasActive != isActive)
                Engine.ActivationChanged(gameObjectRef, isActive);
        }

        internal static void SetAsset(Transform t, bool asset)
        {
            t.gameObjectRef.isAsset = asset;
            foreach (Transform c in t.childList)
                SetAsset(c, asset);
        }

        public void DetachChildren()
        {
            foreach (Transform child in childList.ToArray())
                child.SetParent(null, true);
        }

        public void SetSiblingIndex(int index)
        {
            if (parentTransform == null)
            {
                Engine.SetRootIndex(gameObjectRef, index);
                return;
            }
            List<Transform> list = parentTransform.childList;
            list.Remove(this);
            list.Insert(Math.Max(0, Math.Min(index, list.Count)), this);
        }

        public void SetAsFirstSibling()
        {
            SetSiblingIndex(0);
        }

        public void SetAsLastSibling()
        {
            SetSiblingIndex(int.MaxValue);
        }

        /// <summary>A descendant by name or by a path of names with '/'; "/A/B" starts from the roots.</summary>
        public Transform Find(string n)
        {
            if (n == null)
                return null;
            if (n.StartsWith("/"))
                return FindFromRoots(n.Substring(1));
            if (!gameObjectRef.placeholder)
                return FindStrict(n);
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                if (part.Length == 0)
                    continue;
                Transform next = t.ChildNamed(part);
                if (next == null)
                {
                    if (!t.gameObjectRef.placeholder)
                        return null;
                    // On a placeholder this stub makes up a missing child with that name, where
                    // Unity's Find returns null.
                    next = Placeholders.MakeChild(t, part);
                }
                t = next;
            }
            return t;
        }

        public Transform FindChild(string n)
        {
            return Find(n);
        }

        internal Transform FindStrict(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                if (part.Length == 0)
                    continue;
                t = t.ChildNamed(part);
                if (t == null)
                    return null;
            }
            return t;
        }

        internal static Transform FindFromRoots(string path)
        {
            int slash = path.IndexOf('/');
            string first = slash < 0 ? path : path.Substring(0, slash);
            foreach (GameObject root in Engine.Roots())
            {
                if (root.name != first)
                    continue;
                if (slash < 0)
                    return root.transformComponent;
                Transform t = root.transformComponent.Find(path.Substring(slash + 1));
                if (t != null)
                    return t;
            }
            return null;
        }

        Transform ChildNamed(string n)
        {
            foreach (Transform c in childList)
                if (c.gameObjectRef.name == n && !c.destroyed)
                    return c;
            return null;
        }

        // ---- Local values ----

        public Vector3 localPosition
        {
            get { return localPositionValue; }
            set { localPositionValue = value; }
        }

        public Quaternion localRotation
        {
            get { return localRotationValue; }
            set { localRotationValue = Normalize(value); }
        }

        public Vector3 localScale
        {
            get { return localScaleValue; }
            set { localScaleValue = value; }
        }

        // ---- World values ----

        public Vector3 position
        {
            get { return parentTransform == null ? localPositionValue : parentTransform.TransformPoint(localPositionValue); }
            set { localPositionValue = parentTransform == null ? value : parentTransform.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return parentTransform == null ? localRotationValue : Mul(parentTransform.rotation, localRotationValue); }
            set { localRotation = parentTransform == null ? value : Mul(Inverse(parentTransform.rotation), value); }
        }

        public Vector3 lossyScale
        {
            get
            {
                if (parentTransform == null)
                    return localScaleValue;
                Vector3 p = parentTransform.lossyScale;
                return new Vector3(p.x * localScaleValue.x, p.y * localScaleValue.y, p.z * localScaleValue.z);
            }
        }

        public Vector3 TransformPoint(Vector3 p)
        {
            Vector3 scaled = new Vector3(p.x * localScaleValue.x, p.y * localScaleValue.y, p.z * localScaleValue.z);
            Vector3 r = Rotate(localRotationValue, scaled);
            Vector3 local = new Vector3(r.x + localPositionValue.x, r.y + localPositionValue.y, r.z + localPositionValue.z);
            return parentTransform == null ? local : parentTransform.TransformPoint(local);
        }

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 local = parentTransform == null ? p : parentTransform.InverseTransformPoint(p);
            Vector3 d = new Vector3(local.x - localPositionValue.x, local.y - localPositionValue.y, local.z - localPositionValue.z);
            Vector3 r = Rotate(Inverse(localRotationValue), d);
            return new Vector3(Div(r.x, localScaleValue.x), Div(r.y, localScaleValue.y), Div(r.z, localScaleValue.z));
        }

        /// <summary>Turns by angle degrees about axis, given in the object's own space.</summary>
        public void Rotate(Vector3 axis, float angle)
        {
            localRotation = Mul(localRotationValue, AngleAxis(angle, axis));
        }

        // ---- Quaternion helpers (plain maths on x, y, z, w) ----

        static float Div(float a, float b)
        {
            return b == 0f ? 0f : a / b;
        }

        internal static Quaternion Mul(Quaternion a, Quaternion b)
        {
            return new Quaternion(
                a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
                a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
                a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
                a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
        }

        internal static Quaternion Inverse(Quaternion q)
        {
            float n = q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w;
            if (n == 0f)
                return new Quaternion(0f, 0f, 0f, 1f);
            return new Quaternion(-q.x / n, -q.y / n, -q.z / n, q.w / n);
        }

        static Quaternion Normalize(Quaternion q)
        {
            float n = (float)Math.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
            if (n == 0f)
                return new Quaternion(0f, 0f, 0f, 1f);
            return new Quaternion(q.x / n, q.y / n, q.z / n, q.w / n);
        }

        static Quaternion AngleAxis(float angle, Vector3 axis)
        {
            float len = (float)Math.Sqrt(axis.x * axis.x + axis.y * axis.y + axis.z * axis.z);
            if (len == 0f)
                return new Quaternion(0f, 0f, 0f, 1f);
            double half = angle * Math.PI / 360.0;
            float s = (float)Math.Sin(half) / len;
            return new Quaternion(axis.x * s, axis.y * s, axis.z * s, (float)Math.Cos(half));
        }

        internal static Vector3 Rotate(Quaternion q, Vector3 v)
        {
            // v' = v + 2w(u x v) + 2u x (u x v), with u the vector part of q
            float cx = q.y * v.z - q.z * v.y;
            float cy = q.z * v.x - q.x * v.z;
            float cz = q.x * v.y - q.y * v.x;
            float ccx = q.y * cz - q.z * cy;
            float ccy = q.z * cx - q.x * cz;
            float ccz = q.x * cy - q.y * cx;
            return new Vector3(v.x + 2f * (q.w * cx + ccx), v.y + 2f * (q.w * cy + ccy), v.z + 2f * (q.w * cz + ccz));
        }
    }
}
