// Stand-in for the Unity engine: Object, GameObject, Component, Behaviour, MonoBehaviour.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum FindObjectsSortMode { None, InstanceID }
    public enum FindObjectsInactive { Exclude, Include }

    public class Object
    {
        static int sonId;
        int id = ++sonId;
        internal void YeniKimlik() => id = ++sonId;
        internal bool yok;
        string ad = "";
        public virtual string name { get => ad; set => ad = value; }

        public int GetInstanceID() => id;
        /// <summary>
        /// This stub prints the short type name, while Unity prints the full name with its
        /// namespace, as in "Cube (UnityEngine.GameObject)".
        /// </summary>
        public override string ToString() => name + " (" + GetType().Name + ")";
        public override bool Equals(object o) => o is Object b ? this == b : o == null && !this;
        public override int GetHashCode() => id;

        static bool Canli(Object o) => !ReferenceEquals(o, null) && !o.yok;
        public static implicit operator bool(Object o) => Canli(o);
        public static bool operator ==(Object a, Object b) => Canli(a) || Canli(b) ? ReferenceEquals(a, b) : true;
        public static bool operator !=(Object a, Object b) => !(a == b);

        public static void Destroy(Object o) { if (Canli(o)) EngineLoop.YokEt(o); }
        /// <summary>
        /// This stub does nothing here, while Unity keeps the object alive across scene loads.
        /// </summary>
        public static void DontDestroyOnLoad(Object o) { }

        /// <summary>Destroys at once: the engine calls it at the end of the frame.</summary>
        internal virtual void Sil() { yok = true; }
        /// <summary>A copy for Instantiate: assets copy themselves, scene objects copy their hierarchy.</summary>
        internal virtual Object Kopya() => (Object)MemberwiseClone();

        public static T Instantiate<T>(T original) where T : Object => (T)Kopyala(original, null, false);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => Instantiate(original, parent, false);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
            => (T)Kopyala(original, parent, worldPositionStays);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
            => Instantiate(original, position, rotation, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
            => (T)Kopyala(original, parent, true, (position, rotation));

        /// <summary>The copy, placed (at a given world pose, if any) before its Awake, as in Unity.</summary>
        static Object Kopyala(Object o, Transform parent, bool stays, (Vector3 p, Quaternion r)? poz = null)
        {
            if (!Canli(o)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject kaynak = o as GameObject ?? (o as Component)?.gameObject;
            if (kaynak == null) { var k = o.Kopya(); k.yok = false; k.YeniKimlik(); k.name = o.name + "(Clone)"; return k; }
            var harita = new Dictionary<Object, Object>();
            var yeni = kaynak.Klonla(harita);
            yeni.name = kaynak.name + "(Clone)";
            var tr = yeni.transform;
            if (poz.HasValue)
            {
                tr.localPosition = poz.Value.p; tr.localRotation = poz.Value.r;
                if (parent) tr.SetParent(parent, true);
            }
            else if (parent)
            {
                if (stays)
                {
                    tr.localPosition = kaynak.transform.position; tr.localRotation = kaynak.transform.rotation;
                    tr.localScale = kaynak.transform.lossyScale;
                }
                tr.SetParent(parent, stays);
            }
            else if (kaynak.transform.parent)
            {
                tr.localPosition = kaynak.transform.position; tr.localRotation = kaynak.transform.rotation;
                tr.localScale = kaynak.transform.lossyScale;
            }
            yeni.Uyandir();
            return o is GameObject ? yeni : harita[o];
        }

        public static T FindFirstObjectByType<T>() where T : Object => FindObjectsByType<T>(FindObjectsSortMode.None).FirstOrDefault();
        public static T FindFirstObjectByType<T>(FindObjectsInactive i) where T : Object => FindObjectsByType<T>(i, FindObjectsSortMode.None).FirstOrDefault();
        public static T[] FindObjectsByType<T>(FindObjectsSortMode s) where T : Object => FindObjectsByType<T>(FindObjectsInactive.Exclude, s);
        /// <summary>
        /// The sort mode is ignored, so InstanceID gives no sorting here, unlike Unity, which sorts
        /// the results by instance ID when asked.
        /// </summary>
        public static T[] FindObjectsByType<T>(FindObjectsInactive i, FindObjectsSortMode s) where T : Object
        {
            var l = new List<T>();
            foreach (var g in EngineLoop.Nesneler.ToArray())
            {
                if (!g || g.Varlik || i == FindObjectsInactive.Exclude && !g.activeInHierarchy) continue;
                if (g is T gt) l.Add(gt);
                foreach (var c in g.bilesenler) if (c is T ct && (i == FindObjectsInactive.Include || !(c is Behaviour b) || b.enabled)) l.Add(ct);
            }
            return l.ToArray();
        }
    }

    public partial class GameObject : Object
    {
        internal readonly List<Component> bilesenler = new List<Component>();
        bool aktif = true;
        public int layer;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, new Type[0]) { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            EngineLoop.Nesneler.Add(this);
            // A RectTransform among the components takes the place of the Transform.
            var tr = Array.Find(components, typeof(Transform).IsAssignableFrom) ?? typeof(Transform);
            Ekle(tr);
            foreach (var t in components) if (t != tr) AddComponent(t);
        }
        GameObject(bool bos) { EngineLoop.Nesneler.Add(this); }

        public Transform transform => (Transform)bilesenler[0];
        public GameObject gameObject => this;
        public bool activeSelf => aktif;
        public bool activeInHierarchy => aktif && !yok && (!transform.parent || transform.parent.gameObject.activeInHierarchy);
        /// <summary>Under an inactive holder of assets (prefabs): not in the scene.</summary>
        internal bool Varlik => EngineLoop.VarlikKoku != null && transform.IsChildOf(EngineLoop.VarlikKoku.transform);

        public void SetActive(bool a)
        {
            if (a == aktif) return;
            bool once = activeInHierarchy;
            aktif = a;
            if (!once && activeInHierarchy) Uyandir();
            else if (once && !activeInHierarchy) Uyut();
        }

        /// <summary>Awake and OnEnable for the behaviours that just became active in the hierarchy.</summary>
        internal void Uyandir()
        {
            if (!activeInHierarchy) return;
            foreach (var c in bilesenler.ToArray()) if (c is MonoBehaviour m) m.Etkinlesti();
            foreach (var c in transform.cocuklar.ToArray()) c.gameObject.Uyandir();
        }
        void Uyut()
        {
            foreach (var c in bilesenler.ToArray()) if (c is MonoBehaviour m) m.Sondu();
            foreach (var c in transform.cocuklar.ToArray()) if (c.gameObject.aktif) c.gameObject.Uyut();
        }

        Component Ekle(Type t)
        {
            var c = (Component)Activator.CreateInstance(t, true);
            c.gameObject = this;
            bilesenler.Add(c);
            return c;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type t)
        {
            foreach (var g in Gerekenler(t)) if (!GetComponent(g)) AddComponent(g);
            var c = Ekle(t);
            if (c is MonoBehaviour m && activeInHierarchy) m.Etkinlesti();
            return c;
        }
        static IEnumerable<Type> Gerekenler(Type t)
            => t.GetCustomAttributes(typeof(RequireComponent), true).Cast<RequireComponent>().SelectMany(r => r.Turler);

        public T GetComponent<T>() => bilesenler.OfType<T>().FirstOrDefault();
        public Component GetComponent(Type t) => bilesenler.FirstOrDefault(t.IsInstanceOfType);
        public T[] GetComponents<T>() => bilesenler.OfType<T>().ToArray();
        public T GetComponentInChildren<T>(bool inactive = false) => GetComponentsInChildren<T>(inactive).FirstOrDefault();
        public T GetComponentInParent<T>()
        {
            for (var t = transform; t; t = t.parent) { var c = t.gameObject.GetComponent<T>(); if (c != null) return c; }
            return default;
        }
        public T[] GetComponentsInChildren<T>(bool inactive = false)
        {
            var l = new List<T>();
            Topla(l, inactive);
            return l.ToArray();
        }
        void Topla<T>(List<T> l, bool inactive)
        {
            if (!inactive && !activeInHierarchy) return;
            l.AddRange(bilesenler.OfType<T>());
            foreach (var c in transform.cocuklar) c.gameObject.Topla(l, inactive);
        }

        /// <summary>
        /// Only a whole name matches here, while Unity also accepts a hierarchy path with '/'
        /// separators.
        /// </summary>
        public static GameObject Find(string ad)
            => EngineLoop.Nesneler.FirstOrDefault(g => g && g.name == ad && !g.Varlik && g.activeInHierarchy);

        internal GameObject Klonla(Dictionary<Object, Object> harita)
        {
            var y = new GameObject(true) { name = name, layer = layer, aktif = aktif };
            harita[this] = y;
            foreach (var c in bilesenler)
            {
                var k = c.Klonla(y);
                harita[c] = k;
                y.bilesenler.Add(k);
            }
            foreach (var c in transform.cocuklar) c.gameObject.Klonla(harita).transform.SetParent(y.transform, false);
            return y;
        }

        internal override void Sil()
        {
            if (yok) return;
            bool etkin = activeInHierarchy;
            foreach (var c in transform.cocuklar.ToArray()) c.gameObject.Sil();
            foreach (var c in bilesenler.ToArray()) if (c is MonoBehaviour m && etkin) m.Sondu();
            if (transform.ust) transform.ust.cocuklar.Remove(transform);
            transform.ust = null;
            foreach (var c in bilesenler.Skip(1).Reverse().ToArray()) c.Sil();
            transform.Sil();
            yok = true;
            EngineLoop.Nesneler.Remove(this);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public Component GetComponent(Type t) => gameObject.GetComponent(t);
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>(bool inactive = false) => gameObject.GetComponentInChildren<T>(inactive);
        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
        public T[] GetComponentsInChildren<T>(bool inactive = false) => gameObject.GetComponentsInChildren<T>(inactive);

        /// <summary>A copy of this component for a cloned object: fields copied, assets shared.</summary>
        internal virtual Component Klonla(GameObject g)
        {
            var k = (Component)MemberwiseClone();
            k.gameObject = g;
            k.yok = false;
            k.YeniKimlik();
            return k;
        }
        internal override void Sil()
        {
            if (yok) return;
            if (this is MonoBehaviour m && !gameObject.yok && gameObject.activeInHierarchy) m.Sondu();
            if (this is MonoBehaviour mb) mb.Yikildi();
            yok = true;
            gameObject.bilesenler.Remove(this);
        }
    }

    public class Behaviour : Component
    {
        bool acik = true;
        public bool enabled
        {
            get => acik;
            set
            {
                if (acik == value) return;
                acik = value;
                if (this is MonoBehaviour m && gameObject.activeInHierarchy) { if (value) m.Etkinlesti(); else m.Sondu(); }
            }
        }
        public bool isActiveAndEnabled => enabled && gameObject && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool uyandi, basladi, etkin;
        internal readonly List<Coroutine> eslemeler = new List<Coroutine>();

        internal void Etkinlesti()
        {
            if (!uyandi) { uyandi = true; EngineLoop.Davranislar.Add(this); EngineLoop.Mesaj(this, "Awake"); }
            if (enabled && !etkin && gameObject.activeInHierarchy && !yok) { etkin = true; EngineLoop.Mesaj(this, "OnEnable"); }
        }
        internal void Sondu()
        {
            if (etkin) { etkin = false; EngineLoop.Mesaj(this, "OnDisable"); }
            if (!gameObject.activeInHierarchy || yok) StopAllCoroutines();
        }
        internal void Yikildi()
        {
            if (uyandi) EngineLoop.Mesaj(this, "OnDestroy");
            EngineLoop.Davranislar.Remove(this);
            StopAllCoroutines();
        }
        internal override Component Klonla(GameObject g)
        {
            var k = (MonoBehaviour)base.Klonla(g);
            k.uyandi = k.basladi = k.etkin = false;
            typeof(MonoBehaviour).GetField(nameof(eslemeler), System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .SetValue(k, new List<Coroutine>());
            return k;
        }

        /// <summary>
        /// This stub starts the coroutine even when the GameObject is inactive, while Unity refuses
        /// with an error in that case.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator e)
        {
            var c = new Coroutine(this, e);
            eslemeler.Add(c);
            c.Ilerle();
            return c;
        }
        public void StopAllCoroutines() { foreach (var c in eslemeler.ToArray()) c.bitti = true; eslemeler.Clear(); }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        internal readonly Type[] Turler;
        public RequireComponent(params Type[] t) { Turler = t; }
    }
    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute { public HeaderAttribute(string h) { } }
    public enum RuntimeInitializeLoadType { AfterSceneLoad, BeforeSceneLoad }
    [AttributeUsage(AttributeTargets.Method)]
    public class RuntimeInitializeOnLoadMethodAttribute : Attribute
    {
        public readonly RuntimeInitializeLoadType loadType;
        public RuntimeInitializeOnLoadMethodAttribute(RuntimeInitializeLoadType t = RuntimeInitializeLoadType.AfterSceneLoad) { loadType = t; }
    }
}
