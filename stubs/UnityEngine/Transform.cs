// Stand-in for the Unity engine: Transform, positions, rotations and scales through the parent chain.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform ust;
        internal List<Transform> cocuklar = new List<Transform>();
        Vector3 lp = Vector3.zero, ls = Vector3.one;
        Quaternion lr = Quaternion.identity;

        internal override Component Klonla(GameObject g)
        {
            var k = (Transform)base.Klonla(g);
            k.ust = null; k.cocuklar = new List<Transform>();
            return k;
        }

        public Vector3 localPosition { get => lp; set => lp = value; }
        public Quaternion localRotation { get => lr; set => lr = value; }
        public Vector3 localScale { get => ls; set => ls = value; }

        public Transform parent { get => ust; set => SetParent(value, true); }
        public IEnumerator GetEnumerator() => cocuklar.ToArray().GetEnumerator();
        /// <summary>
        /// Only direct children are matched, by exact name, unlike Unity, which also accepts a
        /// slash-separated path to reach deeper descendants.
        /// </summary>
        public Transform Find(string ad) => cocuklar.Find(c => c.name == ad);
        public bool IsChildOf(Transform t) { for (var x = this; x != null; x = x.ust) if (x == t) return true; return false; }

        public Matrix4x4 localToWorldMatrix
            => ust ? ust.localToWorldMatrix * Matrix4x4.TRS(lp, lr, ls) : Matrix4x4.TRS(lp, lr, ls);
        public Matrix4x4 worldToLocalMatrix => localToWorldMatrix.inverse;

        public Vector3 position
        {
            get => ust ? ust.localToWorldMatrix.MultiplyPoint3x4(lp) : lp;
            set => lp = ust ? ust.worldToLocalMatrix.MultiplyPoint3x4(value) : value;
        }
        public Quaternion rotation
        {
            get => ust ? ust.rotation * lr : lr;
            set => lr = ust ? Quaternion.Inverse(ust.rotation) * value : value;
        }
        public Vector3 lossyScale => ust ? Vector3.Scale(ust.lossyScale, ls) : ls;

        public Vector3 forward { get => rotation * Vector3.forward; set => rotation = Quaternion.LookRotation(value); }
        public Vector3 right => rotation * Vector3.right;
        public Vector3 up => rotation * Vector3.up;

        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, ust)) return;
            Vector3 wp = position, ws = lossyScale; Quaternion wr = rotation;
            bool once = gameObject.activeInHierarchy;
            if (ust) ust.cocuklar.Remove(this);
            ust = p ? p : null;
            if (ust) ust.cocuklar.Add(this);
            if (worldPositionStays)
            {
                position = wp; rotation = wr;
                if (ust) { var us = ust.lossyScale; ls = new Vector3(Bol(ws.x, us.x), Bol(ws.y, us.y), Bol(ws.z, us.z)); } else ls = ws;
            }
            if (!once && gameObject.activeInHierarchy) gameObject.Uyandir();
        }
        static float Bol(float a, float b) => b == 0f ? 0f : a / b;

        public void SetPositionAndRotation(Vector3 p, Quaternion r) { position = p; rotation = r; }

        public Vector3 TransformPoint(Vector3 p) => localToWorldMatrix.MultiplyPoint3x4(p);
        public Vector3 TransformPoint(float x, float y, float z) => TransformPoint(new Vector3(x, y, z));
        public Vector3 InverseTransformPoint(Vector3 p) => worldToLocalMatrix.MultiplyPoint3x4(p);
        public Vector3 TransformDirection(Vector3 d) => rotation * d;
        public Vector3 InverseTransformDirection(Vector3 d) => Quaternion.Inverse(rotation) * d;
        public Vector3 TransformVector(Vector3 v) => localToWorldMatrix.MultiplyVector(v);
    }
}
