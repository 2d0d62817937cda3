// Stand-in for the Unity engine: meshes, materials, textures, renderers, colliders and primitives; nothing is drawn.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using StbImageWriteSharp;
using UnityEngine.Rendering;

namespace UnityEngine.Rendering
{
    /// <summary>
    /// Imitates Unity's rendering types as plain data. A mesh keeps its vertex arrays and one index
    /// array per sub-mesh. Materials and property blocks keep their values in tables keyed by name.
    /// Renderers hand out their own material copies, and CreatePrimitive builds each primitive mesh
    /// once, through a small builder, and shares it. Nothing reaches a GPU; only the texture
    /// encoders produce real output, through StbImageWriteSharp.
    /// </summary>
    public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
    public enum IndexFormat { UInt16, UInt32 }
    public struct SubMeshDescriptor
    {
        public int indexStart, indexCount, firstVertex, vertexCount;
        public Bounds bounds;
    }
}

namespace UnityEngine
{
    public enum PrimitiveType { Sphere, Capsule, Cylinder, Cube, Plane, Quad }
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
    public enum TextureWrapMode { Repeat, Clamp, Mirror, MirrorOnce }
    public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, ARGBHalf = 2, Default = 7, DefaultHDR = 9 }
    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public enum TextAlignment { Left, Center, Right }
    [Flags] public enum MaterialGlobalIlluminationFlags { None = 0, RealtimeEmissive = 1, BakedEmissive = 2, EmissiveIsBlack = 4, AnyEmissive = 3 }

    public class Mesh : Object
    {
        Vector3[] v = new Vector3[0], n = new Vector3[0];
        Vector2[] uvs = new Vector2[0];
        List<int[]> alt = new List<int[]> { new int[0] };

        public Mesh() { name = ""; }
        public Bounds bounds { get; set; }
        public IndexFormat indexFormat { get; set; }
        /// <summary>
        /// This is always true in this stub; in Unity, a mesh imported without Read/Write enabled
        /// reports false.
        /// </summary>
        public bool isReadable => true;
        public int lodCount { get; set; } = 1;
        public int vertexCount => v.Length;

        /// <summary>Assigning the vertices also recalculates the bounds, as in Unity.</summary>
        public Vector3[] vertices { get => (Vector3[])v.Clone(); set { v = (Vector3[])value.Clone(); RecalculateBounds(); } }
        public Vector3[] normals { get => (Vector3[])n.Clone(); set => n = (Vector3[])value.Clone(); }
        public Vector2[] uv { get => (Vector2[])uvs.Clone(); set => uvs = (Vector2[])value.Clone(); }
        /// <summary>All sub-meshes' indices in a row; assigning makes one sub-mesh and recalculates the bounds.</summary>
        public int[] triangles
        {
            get => alt.SelectMany(a => a).ToArray();
            set { alt = new List<int[]> { (int[])value.Clone() }; RecalculateBounds(); }
        }
        public int subMeshCount
        {
            get => alt.Count;
            set { while (alt.Count < value) alt.Add(new int[0]); if (alt.Count > value) alt.RemoveRange(value, alt.Count - value); }
        }

        public void SetVertices(List<Vector3> l) => vertices = l.ToArray();
        public void SetVertices(Vector3[] a) => vertices = a;
        public void SetNormals(List<Vector3> l) => n = l.ToArray();
        public void SetNormals(Vector3[] a) => normals = a;
        public void SetTriangles(int[] t, int submesh, bool calculateBounds = true)
        {
            // Indices are stored unchecked here. Unity rejects triangles that refer to vertices
            // beyond the vertex array and logs an error.
            alt[submesh] = (int[])t.Clone();
            if (calculateBounds) RecalculateBounds();
        }
        public void SetTriangles(List<int> t, int submesh, bool calculateBounds = true) => SetTriangles(t.ToArray(), submesh, calculateBounds);
        public int[] GetTriangles(int submesh) => (int[])alt[submesh].Clone();

        /// <summary>A sub-mesh spans the vertices from its smallest to its largest index; its bounds cover them.</summary>
        public SubMeshDescriptor GetSubMesh(int i)
        {
            var t = alt[i];
            var d = new SubMeshDescriptor { indexStart = alt.Take(i).Sum(a => a.Length), indexCount = t.Length };
            if (t.Length == 0) return d;
            d.firstVertex = t.Min();
            d.vertexCount = t.Max() - d.firstVertex + 1;
            d.bounds = Kutu(v.Skip(d.firstVertex).Take(d.vertexCount));
            return d;
        }

        public void RecalculateBounds() => bounds = Kutu(v);
        static Bounds Kutu(IEnumerable<Vector3> ps)
        {
            bool ilk = true;
            var b = new Bounds();
            foreach (var p in ps) { if (ilk) { b = new Bounds(p, Vector3.zero); ilk = false; } else b.Encapsulate(p); }
            return b;
        }

        /// <summary>Each instance adds all its vertices and the triangles of its subMeshIndex; normals go through the inverse transpose.</summary>
        public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes = true, bool useMatrices = true)
        {
            // Only positions, normals and the first uv set are combined here; Unity also carries
            // over each instance's colors, tangents and other uv channels.
            var vs = new List<Vector3>(); var ns = new List<Vector3>(); var us = new List<Vector2>();
            var subs = new List<List<int>>();
            foreach (var c in combine)
            {
                if (!c.mesh) continue;
                var m = useMatrices ? c.transform : Matrix4x4.identity;
                var nm = m.inverse.transpose;
                int taban = vs.Count;
                foreach (var p in c.mesh.v) vs.Add(m.MultiplyPoint3x4(p));
                for (int i = 0; i < c.mesh.v.Length; i++)
                {
                    ns.Add(i < c.mesh.n.Length ? nm.MultiplyVector(c.mesh.n[i]).normalized : Vector3.zero);
                    us.Add(i < c.mesh.uvs.Length ? c.mesh.uvs[i] : Vector2.zero);
                }
                if (!mergeSubMeshes || subs.Count == 0) subs.Add(new List<int>());
                foreach (int k in c.mesh.alt[c.subMeshIndex]) subs[subs.Count - 1].Add(k + taban);
            }
            v = vs.ToArray(); n = ns.ToArray(); uvs = us.ToArray();
            alt = subs.Count > 0 ? subs.Select(l => l.ToArray()).ToList() : new List<int[]> { new int[0] };
            RecalculateBounds();
        }

        internal override Object Kopya() => new Mesh
        {
            name = name, v = (Vector3[])v.Clone(), n = (Vector3[])n.Clone(), uvs = (Vector2[])uvs.Clone(),
            alt = alt.Select(a => (int[])a.Clone()).ToList(), bounds = bounds, indexFormat = indexFormat, lodCount = lodCount
        };

        // ---- the meshes of GameObject.CreatePrimitive, Unity's sizes ----
        internal static Mesh Dortgen()
        {
            var y = new Yapici();
            y.Yuz(Vector3.back, Vector3.right, Vector3.up, 0f);
            return y.Bitir("Quad");
        }
        internal static Mesh Kup()
        {
            var y = new Yapici();
            y.Yuz(Vector3.back, Vector3.right, Vector3.up, 0.5f);
            y.Yuz(Vector3.forward, Vector3.left, Vector3.up, 0.5f);
            y.Yuz(Vector3.right, Vector3.forward, Vector3.up, 0.5f);
            y.Yuz(Vector3.left, Vector3.back, Vector3.up, 0.5f);
            y.Yuz(Vector3.up, Vector3.right, Vector3.forward, 0.5f);
            y.Yuz(Vector3.down, Vector3.right, Vector3.back, 0.5f);
            return y.Bitir("Cube");
        }
        /// <summary>UV sphere of diameter 1: 24 segments round, 16 from pole to pole.</summary>
        internal static Mesh Kure()
        {
            const int M = 24, L = 16;
            var y = new Yapici();
            for (int j = 0; j <= L; j++)
                for (int i = 0; i <= M; i++)
                {
                    float th = Mathf.PI * j / L, fi = 2f * Mathf.PI * i / M;
                    var d = new Vector3(Mathf.Sin(th) * Mathf.Cos(fi), Mathf.Cos(th), Mathf.Sin(th) * Mathf.Sin(fi));
                    y.Nokta(d * 0.5f, d, new Vector2((float)i / M, 1f - (float)j / L));
                }
            for (int j = 0; j < L; j++)
                for (int i = 0; i < M; i++)
                {
                    int a = j * (M + 1) + i, b = a + 1, c = a + M + 1, e = c + 1;
                    var dis = y.n[a] + y.n[e];
                    y.Ucgen(a, c, b, dis); y.Ucgen(b, c, e, dis);
                }
            return y.Bitir("Sphere");
        }
        /// <summary>Cylinder of height 2 along y and diameter 1, 20 segments, with caps.</summary>
        internal static Mesh Silindir()
        {
            const int M = 20;
            var y = new Yapici();
            for (int i = 0; i <= M; i++)
            {
                float fi = 2f * Mathf.PI * i / M;
                var d = new Vector3(Mathf.Cos(fi), 0f, Mathf.Sin(fi));
                y.Nokta(d * 0.5f + Vector3.down, d, new Vector2((float)i / M, 0f));
                y.Nokta(d * 0.5f + Vector3.up, d, new Vector2((float)i / M, 1f));
            }
            for (int i = 0; i < M; i++) { int a = 2 * i; var dis = y.n[a] + y.n[a + 2]; y.Ucgen(a, a + 1, a + 2, dis); y.Ucgen(a + 1, a + 3, a + 2, dis); }
            foreach (var yon in new[] { Vector3.down, Vector3.up })
            {
                int merkez = y.v.Count;
                y.Nokta(yon, yon, new Vector2(0.5f, 0.5f));
                for (int i = 0; i <= M; i++)
                {
                    float fi = 2f * Mathf.PI * i / M;
                    var d = new Vector3(Mathf.Cos(fi), 0f, Mathf.Sin(fi));
                    y.Nokta(d * 0.5f + yon, yon, new Vector2(0.5f + d.x * 0.5f, 0.5f + d.z * 0.5f));
                }
                for (int i = 0; i < M; i++) y.Ucgen(merkez, merkez + 1 + i, merkez + 2 + i, yon);
            }
            return y.Bitir("Cylinder");
        }
        class Yapici
        {
            internal readonly List<Vector3> v = new List<Vector3>(), n = new List<Vector3>();
            readonly List<Vector2> u = new List<Vector2>();
            readonly List<int> t = new List<int>();
            internal void Nokta(Vector3 p, Vector3 nr, Vector2 uv) { v.Add(p); n.Add(nr); u.Add(uv); }
            // A square face of side 1 with normal nr at distance uzak from the centre; Cross(yukari, sag) = nr.
            internal void Yuz(Vector3 nr, Vector3 sag, Vector3 yukari, float uzak)
            {
                int b = v.Count;
                for (int k = 0; k < 4; k++)
                {
                    float x = (k & 1) == 0 ? -0.5f : 0.5f, y = (k & 2) == 0 ? -0.5f : 0.5f;
                    Nokta(nr * uzak + sag * x + yukari * y, nr, new Vector2(x + 0.5f, y + 0.5f));
                }
                t.AddRange(new[] { b, b + 2, b + 1, b + 2, b + 3, b + 1 });
            }
            // Adds the triangle turned to face dis (clockwise seen from there); degenerate ones are left out.
            internal void Ucgen(int a, int b, int c, Vector3 dis)
            {
                var f = Vector3.Cross(v[b] - v[a], v[c] - v[a]);
                if (f.sqrMagnitude < 1e-12f) return;
                if (Vector3.Dot(f, dis) < 0f) { int x = b; b = c; c = x; }
                t.Add(a); t.Add(b); t.Add(c);
            }
            internal Mesh Bitir(string ad)
            {
                var m = new Mesh { name = ad, v = v.ToArray(), n = n.ToArray(), uvs = u.ToArray() };
                m.alt[0] = t.ToArray();
                m.RecalculateBounds();
                return m;
            }
        }
    }

    public struct CombineInstance
    {
        public Mesh mesh;
        public int subMeshIndex;
        public Matrix4x4 transform;
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> hepsi = new Dictionary<string, Shader>();
        /// <summary>
        /// Any name gives a shader, which is created on first request and reused after that;
        /// Unity's Shader.Find returns null for a name it cannot find.
        /// </summary>
        public static Shader Find(string ad)
        {
            if (!hepsi.TryGetValue(ad, out var s)) hepsi[ad] = s = new Shader { name = ad };
            return s;
        }
    }

    /// <summary>Properties kept by name: floats, colors, vectors and textures in one table.</summary>
    public class Material : Object
    {
        Dictionary<string, object> d = new Dictionary<string, object>();
        HashSet<string> kelimeler = new HashSet<string>();
        public Shader shader { get; set; }
        public int renderQueue { get; set; } = 2000;
        public MaterialGlobalIlluminationFlags globalIlluminationFlags { get; set; } = MaterialGlobalIlluminationFlags.EmissiveIsBlack;

        public Material(Shader shader) { this.shader = shader; name = ""; }
        public Material(Material kaynak)
        {
            name = kaynak.name; shader = kaynak.shader; renderQueue = kaynak.renderQueue;
            globalIlluminationFlags = kaynak.globalIlluminationFlags;
            d = new Dictionary<string, object>(kaynak.d); kelimeler = new HashSet<string>(kaynak.kelimeler);
        }
        internal override Object Kopya() => new Material(this);

        /// <summary>URP's main color and texture: _BaseColor / _BaseMap, else _Color / _MainTex.</summary>
        public Color color { get => GetColor(d.ContainsKey("_BaseColor") || !d.ContainsKey("_Color") ? "_BaseColor" : "_Color"); set => SetColor("_BaseColor", value); }
        public Texture mainTexture { get => GetTexture(d.ContainsKey("_BaseMap") || !d.ContainsKey("_MainTex") ? "_BaseMap" : "_MainTex"); set => SetTexture("_BaseMap", value); }

        /// <summary>
        /// This is true only for names set through this material. Unity answers from the shader, so
        /// a property the shader declares is found even before any value is set.
        /// </summary>
        public bool HasProperty(string ad) => d.ContainsKey(ad);
        public void SetColor(string ad, Color c) => d[ad] = c;
        /// <summary>
        /// An unset name gives default here, where Unity returns the shader's default value for
        /// that property.
        /// </summary>
        public Color GetColor(string ad) => d.TryGetValue(ad, out var o) && o is Color c ? c : o is Vector4 v ? (Color)v : default;
        public void SetFloat(string ad, float f) => d[ad] = f;
        /// <summary>
        /// An unset name gives 0 here, where Unity returns the shader's default value.
        /// </summary>
        public float GetFloat(string ad) => d.TryGetValue(ad, out var o) && o is float f ? f : 0f;
        public void SetVector(string ad, Vector4 v) => d[ad] = v;
        public void SetTexture(string ad, Texture t) => d[ad] = t;
        public Texture GetTexture(string ad) => d.TryGetValue(ad, out var o) ? o as Texture : null;
        public void EnableKeyword(string k) => kelimeler.Add(k);
    }

    public class MaterialPropertyBlock
    {
        internal Dictionary<string, object> d = new Dictionary<string, object>();
        public void SetColor(string ad, Color c) => d[ad] = c;
        public Color GetColor(string ad) => d.TryGetValue(ad, out var o) && o is Color c ? c : default;
        public void SetFloat(string ad, float f) => d[ad] = f;
        public float GetFloat(string ad) => d.TryGetValue(ad, out var o) && o is float f ? f : 0f;
        public void SetTexture(string ad, Texture t) => d[ad] = t;
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
        public TextureWrapMode wrapMode { get; set; }
    }

    /// <summary>Pixels kept as Color32, bottom row first as in Unity; EncodeToPNG/JPG write them for real.</summary>
    public class Texture2D : Texture
    {
        Color32[] px;
        public TextureFormat format { get; }
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height, textureFormat, mipChain, false) { }
        /// <summary>
        /// mipChain and linear are ignored, and only one level of pixels is kept; Unity also
        /// allocates the mip levels when mipChain is true.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear)
        {
            base.width = width; base.height = height; format = textureFormat; name = "";
            px = new Color32[width * height];
        }
        internal override Object Kopya()
            => new Texture2D(width, height, format, true) { name = name, wrapMode = wrapMode, px = (Color32[])px.Clone() };
        internal void Doldur(Color32 c) { for (int i = 0; i < px.Length; i++) px[i] = c; }

        public void SetPixels32(Color32[] c) => Array.Copy(c, px, Math.Min(c.Length, px.Length));
        /// <summary>
        /// Both Apply overloads do nothing here. Unity uploads the pixels to the GPU, and with
        /// makeNoLongerReadable it frees the CPU copy; in this stub the pixels always stay
        /// readable.
        /// </summary>
        public void Apply() { }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable = false) { }

        public byte[] EncodeToPNG() { var s = new MemoryStream(); new ImageWriter().WritePng(Ham(), width, height, ColorComponents.RedGreenBlueAlpha, s); return s.ToArray(); }
        public byte[] EncodeToJPG(int quality = 75) { var s = new MemoryStream(); new ImageWriter().WriteJpg(Ham(), width, height, ColorComponents.RedGreenBlueAlpha, s, quality); return s.ToArray(); }
        // RGBA bytes top row first, as image files are stored.
        byte[] Ham()
        {
            var b = new byte[px.Length * 4];
            for (int y = 0; y < height; y++)
                for (int x = 0; x < width; x++)
                {
                    var c = px[(height - 1 - y) * width + x];
                    int i = (y * width + x) * 4;
                    b[i] = c.r; b[i + 1] = c.g; b[i + 2] = c.b; b[i + 3] = c.a;
                }
            return b;
        }
    }

    public class RenderTexture : Texture
    {
        public int depth { get; set; }
        public RenderTextureFormat format { get; set; }
        public int antiAliasing { get; set; } = 1;
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format = RenderTextureFormat.Default)
        {
            base.width = width; base.height = height; this.depth = depth; this.format = format; name = "";
        }
    }

    public class Cubemap : Texture { }

    /// <summary>A font: its atlas is a blank texture; RequestCharactersInTexture only keeps the request.</summary>
    public class Font : Object
    {
        /// <summary>
        /// Handlers are dropped when added, so this event never fires; Unity raises it when a
        /// font's atlas texture is rebuilt.
        /// </summary>
        public static event Action<Font> textureRebuilt { add { } remove { } }
        Material malz;
        public Font() { name = ""; }
        public Font(string name) { this.name = name; }
        public Material material
        {
            get => malz ??= new Material(Shader.Find("GUI/Text Shader")) { name = "Font Material", mainTexture = new Texture2D(256, 256) { name = "Font Texture" } };
            set => malz = value;
        }
        public void RequestCharactersInTexture(string characters, int size = 0, FontStyle style = FontStyle.Normal) { }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
    }

    /// <summary>
    /// Materials and property blocks of one renderer. materials/material hand out copies named "Name (Instance)"
    /// once and keep them; property blocks are kept for the whole renderer and per material slot.
    /// </summary>
    public class Renderer : Component
    {
        Material[] m = new Material[0];
        HashSet<Material> kopyalar = new HashSet<Material>();
        MaterialPropertyBlock blok = new MaterialPropertyBlock();
        Dictionary<int, MaterialPropertyBlock> dilimBlok = new Dictionary<int, MaterialPropertyBlock>();

        public bool enabled { get; set; } = true;
        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;
        public bool receiveShadows { get; set; } = true;
        public int sortingOrder { get; set; }

        public Material sharedMaterial
        {
            get => m.Length > 0 ? m[0] : null;
            set { if (m.Length == 0) m = new Material[1]; m[0] = value; }
        }
        public Material[] sharedMaterials { get => (Material[])m.Clone(); set => m = (Material[])value.Clone(); }
        public Material material
        {
            get { if (m.Length == 0) return null; Ornekle(0); return m[0]; }
            set => sharedMaterial = value;
        }
        public Material[] materials
        {
            get { for (int i = 0; i < m.Length; i++) Ornekle(i); return (Material[])m.Clone(); }
            set => sharedMaterials = value;
        }
        void Ornekle(int i)
        {
            if (!m[i] || kopyalar.Contains(m[i])) return;
            var k = new Material(m[i]) { name = m[i].name + " (Instance)" };
            kopyalar.Add(k);
            m[i] = k;
        }

        public void SetPropertyBlock(MaterialPropertyBlock b) => blok.d = new Dictionary<string, object>(b.d);
        public void SetPropertyBlock(MaterialPropertyBlock b, int materialIndex) => (dilimBlok[materialIndex] = new MaterialPropertyBlock()).d = new Dictionary<string, object>(b.d);
        public void GetPropertyBlock(MaterialPropertyBlock b) => b.d = new Dictionary<string, object>(blok.d);
        public void GetPropertyBlock(MaterialPropertyBlock b, int materialIndex)
            => b.d = dilimBlok.TryGetValue(materialIndex, out var k) ? new Dictionary<string, object>(k.d) : new Dictionary<string, object>();

        /// <summary>The bounds in the object's own space: its mesh's, or a TextMesh's estimate.</summary>
        public virtual Bounds localBounds
        {
            get
            {
                var mf = GetComponent<MeshFilter>();
                if (mf && mf.sharedMesh) return mf.sharedMesh.bounds;
                var tm = GetComponent<TextMesh>();
                return tm ? tm.Sinir() : new Bounds();
            }
        }
        /// <summary>The local bounds' 8 corners carried to world space by localToWorldMatrix.</summary>
        public Bounds bounds
        {
            get
            {
                var yb = localBounds;
                var mx = transform.localToWorldMatrix;
                Vector3 c = yb.center, e = yb.extents;
                var b = new Bounds(mx.MultiplyPoint3x4(c), Vector3.zero);
                for (int k = 0; k < 8; k++)
                    b.Encapsulate(mx.MultiplyPoint3x4(c + new Vector3((k & 1) == 0 ? -e.x : e.x, (k & 2) == 0 ? -e.y : e.y, (k & 4) == 0 ? -e.z : e.z)));
                return b;
            }
        }

        internal override Component Klonla(GameObject g)
        {
            var k = (Renderer)base.Klonla(g);
            k.m = (Material[])m.Clone();
            k.kopyalar = new HashSet<Material>();
            k.blok = new MaterialPropertyBlock { d = new Dictionary<string, object>(blok.d) };
            k.dilimBlok = dilimBlok.ToDictionary(p => p.Key, p => new MaterialPropertyBlock { d = new Dictionary<string, object>(p.Value.d) });
            return k;
        }
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh { get; set; }
        public bool updateWhenOffscreen { get; set; }
        public override Bounds localBounds => sharedMesh ? sharedMesh.bounds : base.localBounds;
    }

    [RequireComponent(typeof(MeshRenderer))]
    public class TextMesh : Component
    {
        public string text { get; set; } = "";
        public Font font { get; set; }
        public int fontSize { get; set; }
        public FontStyle fontStyle { get; set; }
        public float characterSize { get; set; } = 1f;
        public TextAnchor anchor { get; set; } = TextAnchor.UpperLeft;
        public TextAlignment alignment { get; set; } = TextAlignment.Left;
        public Color color { get; set; } = Color.white;

        /// <summary>
        /// Plain estimate: a line is fontSize × characterSize / 10 high (font size 13 when 0), a character
        /// 0.55 of that wide (0.6 bold); placed about the origin by the anchor.
        /// </summary>
        internal Bounds Sinir()
        {
            var satir = (text ?? "").Split('\n');
            float h = (fontSize > 0 ? fontSize : 13) * characterSize * 0.1f;
            float w = satir.Max(s => s.Length) * h * (fontStyle == FontStyle.Bold || fontStyle == FontStyle.BoldAndItalic ? 0.6f : 0.55f);
            float top = h * satir.Length;
            int a = (int)anchor;
            var merkez = new Vector3((1 - a % 3) * w * 0.5f, (a / 3 - 1) * top * 0.5f, 0f);
            return new Bounds(merkez, new Vector3(w, top, 0f));
        }
    }

    public class Collider : Component
    {
    }
    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
    }
    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
    }
    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public int direction { get; set; } = 1;
    }
    public class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }
    }

    public partial class GameObject
    {
        static readonly Dictionary<PrimitiveType, Mesh> ilkel = new Dictionary<PrimitiveType, Mesh>();
        static Material ilkelMalz;

        /// <summary>
        /// A primitive of Unity's size with MeshFilter, MeshRenderer (default material) and a collider;
        /// its mesh is one shared readable mesh per type, as Unity's built-in ones.
        /// </summary>
        public static GameObject CreatePrimitive(PrimitiveType tip)
        {
            if (!ilkel.TryGetValue(tip, out var mesh))
                ilkel[tip] = mesh = tip switch
                {
                    PrimitiveType.Quad => Mesh.Dortgen(),
                    PrimitiveType.Cube => Mesh.Kup(),
                    PrimitiveType.Sphere => Mesh.Kure(),
                    PrimitiveType.Cylinder => Mesh.Silindir(),
                    _ => throw new NotSupportedException("Stand-in: no " + tip + " primitive"),
                };
            var g = new GameObject(tip.ToString());
            g.AddComponent<MeshFilter>().sharedMesh = mesh;
            g.AddComponent<MeshRenderer>().sharedMaterial = ilkelMalz ??= new Material(Shader.Find("Universal Render Pipeline/Lit")) { name = "Default-Material" };
            switch (tip)
            {
                case PrimitiveType.Quad: g.AddComponent<MeshCollider>().sharedMesh = mesh; break;
                case PrimitiveType.Cube: g.AddComponent<BoxCollider>(); break;
                case PrimitiveType.Sphere: g.AddComponent<SphereCollider>(); break;
                case PrimitiveType.Cylinder: g.AddComponent<CapsuleCollider>(); break;
            }
            return g;
        }
    }
}
