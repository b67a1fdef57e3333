// Stand-in for the Unity engine: Transform, position/rotation/scale relative to the parent, world values
// computed through the parents, the child list (Find by name or "a/b" path, GetChild, foreach).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Vector3 localPos;
        internal Quaternion localRot = Quaternion.identity;
        internal Vector3 localScl = Vector3.one;
        internal Transform parentTr;
        internal readonly List<Transform> children = new List<Transform>();

        protected Transform() { }

        public Vector3 localPosition { get { return localPos; } set { localPos = value; } }
        public Quaternion localRotation { get { return localRot; } set { localRot = value; } }
        public Vector3 localScale { get { return localScl; } set { localScl = value; } }
        public Vector3 localEulerAngles { get { return localRot.eulerAngles; } set { localRot = Quaternion.Euler(value); } }

        public Vector3 position
        {
            get { return parentTr == null ? localPos : parentTr.TransformPoint(localPos); }
            set { localPos = parentTr == null ? value : parentTr.InverseTransformPoint(value); }
        }

        public Quaternion rotation
        {
            get { return parentTr == null ? localRot : parentTr.rotation * localRot; }
            set { localRot = parentTr == null ? value : Quaternion.Inverse(parentTr.rotation) * value; }
        }

        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }

        // Scale multiplied through the parents (rotation ignored).
        public Vector3 lossyScale { get { return parentTr == null ? localScl : Vector3.Scale(parentTr.lossyScale, localScl); } }

        public Vector3 forward
        {
            get { return rotation * Vector3.forward; }
            set { rotation = Quaternion.LookRotation(value, Vector3.up); }
        }

        /// <summary>
        /// right has no setter in this stub; in Unity, setting right turns the object so that its x
        /// axis points along the value.
        /// </summary>
        public Vector3 right { get { return rotation * Vector3.right; } }

        // Setting up turns the object by the shortest rotation from world up to the value, as Unity does.
        public Vector3 up
        {
            get { return rotation * Vector3.up; }
            set
            {
                Vector3 axis = Vector3.Cross(Vector3.up, value);
                float angle = Vector3.Angle(Vector3.up, value);
                if (axis.sqrMagnitude < 1e-12f) axis = Vector3.right;
                rotation = Quaternion.AngleAxis(angle, axis.normalized);
            }
        }

        public Transform parent { get { return parentTr; } set { SetParent(value, true); } }

        public Transform root
        {
            get
            {
                Transform t = this;
                while (t.parentTr != null) t = t.parentTr;
                return t;
            }
        }

        public void SetParent(Transform p) { SetParent(p, true); }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, parentTr)) return;
            Vector3 pos = position;
            Quaternion rot = rotation;
            Vector3 scale = lossyScale;
            if (parentTr != null) parentTr.children.Remove(this);
            parentTr = p;
            if (p != null)
            {
                p.children.Add(this);
                go.SetSceneTree(p.go.scene);
            }
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                if (p != null)
                {
                    Vector3 ps = p.lossyScale;
                    scale = new Vector3(ps.x != 0f ? scale.x / ps.x : 0f, ps.y != 0f ? scale.y / ps.y : 0f, ps.z != 0f ? scale.z / ps.z : 0f);
                }
                localScl = scale;
            }
            Life.ReconcileTree(go);
        }

        public int childCount { get { return children.Count; } }
        /// <summary>
        /// An index out of range throws the list's ArgumentOutOfRangeException here, while Unity
        /// throws a UnityException.
        /// </summary>
        public Transform GetChild(int index) { return children[index]; }

        // A direct child by name, or a path "a/b" below this transform; inactive children too.
        public Transform Find(string name)
        {
            Transform t = this;
            foreach (string part in name.Split('/'))
            {
                Transform next = null;
                foreach (Transform child in t.children)
                    if (child.go.name == part) { next = child; break; }
                if (next == null) return null;
                t = next;
            }
            return t;
        }

        [System.Obsolete("FindChild has been deprecated. Use Transform.Find instead.")]
        public Transform FindChild(string name) { return Find(name); }

        /// <summary>
        /// Enumerates a copy of the children taken when the loop starts, so reparenting children
        /// inside a foreach does not change the walk here; Unity's enumerator reads the live child
        /// list by index.
        /// </summary>
        public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

        public Vector3 TransformPoint(Vector3 position)
        {
            Vector3 p = localRot * Vector3.Scale(localScl, position) + localPos;
            return parentTr == null ? p : parentTr.TransformPoint(p);
        }

        public Vector3 InverseTransformPoint(Vector3 position)
        {
            Vector3 p = parentTr == null ? position : parentTr.InverseTransformPoint(position);
            p = Quaternion.Inverse(localRot) * (p - localPos);
            return new Vector3(localScl.x != 0f ? p.x / localScl.x : 0f, localScl.y != 0f ? p.y / localScl.y : 0f, localScl.z != 0f ? p.z / localScl.z : 0f);
        }

        public Vector3 TransformDirection(Vector3 direction) { return rotation * direction; }
        public Vector3 InverseTransformDirection(Vector3 direction) { return Quaternion.Inverse(rotation) * direction; }

        // Turns about the object's own axes (Space.Self).
        public void Rotate(Vector3 eulerAngles) { localRot = localRot * Quaternion.Euler(eulerAngles); }
        public void Rotate(float xAngle, float yAngle, float zAngle) { Rotate(new Vector3(xAngle, yAngle, zAngle)); }

        public void LookAt(Transform target)
        {
            Vector3 direction = target.position - position;
            if (direction != Vector3.zero) rotation = Quaternion.LookRotation(direction, Vector3.up);
        }
    }
}
