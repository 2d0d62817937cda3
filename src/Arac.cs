/*
 * Builds and runs one vehicle instance from an AracSablon template. Yap instantiates the template
 * model under a "Model" child turned 180°, swaps in split stop-lamp meshes, sorts material slots
 * into per-name lists, collects wheels and, where allowed, sets up front-wheel steering, which can
 * cut brake parts out of the body mesh. Kur must follow; it applies paint, glass and headlight
 * colours, writes the plate text, and creates the glows and ground patches. Each frame, callers
 * drive the vehicle through Uygula, Tekerler, Stop, Far and EgzozKare. Several materials, one
 * texture, a MaterialPropertyBlock and the brake-split cache are static, so every vehicle shares
 * them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ObneRex;
using UnityEngine;
using UnityEngine.Rendering;
using Random = UnityEngine.Random;
namespace Cevirme
{
    /// <summary>
    /// The x, y, z and rot fields hold the state that Uygula turns into the transform. The
    /// renderer-slot lists filled in Yap and FrenAyir are what Kur, Stop and Far later write to.
    /// </summary>
    public class Arac : MonoBehaviour
    {
        public AracSablon sb;
        public string tip;
        public KKKisi kisi;
        public string plaka;
        public OzelArac ozel;
        public string hediye;

        /// <summary>
        /// Starting z; Uygula adds zEk on top of it when placing the object.
        /// </summary>
        public float z = -60;
        public float x, hiz, hedefZ;
        public float yas;
        public float y, rotX, rotY, rotZ;
        public float uzunluk => sb.uzunluk;
        public string durum = "kuyruk";
        public List<KontrolKalem> kontrol = new();
        public bool temiz = true;
        public int sesDb = -1;
        public float faz = -1f;
        public bool tekFar, koyuCam, sesSistemi, modifiye;
        public bool selektorSurekli;
        public bool? yukBagsiz;
        public bool? yukFazla;
        public float selektorBitis;
        public float durma;
        public bool cakti, xrayli;
        public bool sirenCaldi, kovalanan, yolVeriyor;
        public bool takip, takipBitti;
        public float takipBitis;
        public (float z, float sure)? planIste;
        public Saha saha;
        public Yanla yanla;
        public string motorAile;
        public Sesler.Motor motor;
        public Mesh kendiMesh;
        /// <summary>
        /// Each entry is a (renderer, submesh index) pair for one material slot with a matching
        /// name. A renderer with two such slots appears twice, and each slot gets its own property
        /// block.
        /// </summary>
        readonly List<(Renderer r, int s)> boyaY = new(), farY = new(), stopY = new(), camY = new();
        public readonly List<Renderer> plakalar = new();
        /// <summary>
        /// Filled by PlakaYaz, one entry per plate, in the root transform's local space: the plate
        /// centre, its horizontal outward normal, its width and its height.
        /// </summary>
        public readonly List<(Vector3 dunya, Vector3 ileri, float en, float boy)> plakaYuz = new();
        public readonly List<Transform> tekerler = new();
        /// <summary>
        /// tekerTaban holds each wheel's rest rotation and tekerEksen its spin axis. Both are
        /// index-aligned with tekerler, so all three lists must grow together.
        /// </summary>
        readonly List<Quaternion> tekerTaban = new();
        readonly List<Vector3> tekerEksen = new();
        /// <summary>
        /// Pivot transforms that DumenKur inserts above the front wheels, each with its steering
        /// axis in the pivot's parent space.
        /// </summary>
        public readonly List<(Transform oynayan, Vector3 eksen)> dumenler = new();
        /// <summary>
        /// Length and width of the ground light-pool quads that Kur places ahead of each headlight.
        /// </summary>
        public const float FAR_HUZME_BOY = 7.5f, FAR_HUZME_EN = 3f;
        public const float FAR_PARLAMA = 0.62f;
        static Texture2D havuzDokusu;
        static Material havuzMalz;
        /// <summary>
        /// Created on first use and then shared by every vehicle. Its base map is the procedural
        /// HavuzDokusu texture.
        /// </summary>
        static Material HavuzMalz
        {
            get
            {
                if (!havuzMalz)
                {
                    havuzMalz = new Material(Varliklar.O.M("Yansima")) { name = "FarHavuzu" };
                    havuzMalz.SetTexture("_BaseMap", HavuzDokusu);
                }
                return havuzMalz;
            }
        }
        /// <summary>
        /// Builds a 128×256 texture once, white with an alpha-only shape. Row v runs along the beam
        /// and column x across it. The width factor boy grows from 0.16 at v=0 to 1 at the top. The
        /// strength boyuk ramps up over the first 12% of rows, fades toward the far end, and is cut
        /// off further by kirik over the last 14%.
        /// </summary>
        static Texture2D HavuzDokusu
        {
            get
            {
                if (havuzDokusu) return havuzDokusu;
                var px = new Color32[128 * 256];
                for (int v = 0; v < 256; v++)
                {
                    float u = v / 255f;
                    float boy = 0.16f + 0.84f * Mathf.Pow(u, 0.8f);
                    float kirik = Mathf.Max(0f, (u - 0.86f) / 0.14f);
                    // Worked example for u=0.5: boy = 0.16+0.84·0.5^0.8 ≈ 0.642 and boyuk =
                    // 1·0.5^1.6 ≈ 0.33. At the centre column x01 ≈ 0.012, so enCok ≈ 1 and a =
                    // min(1, 0.33·2.1) ≈ 0.69, giving alpha 177.
                    float boyuk = Mathf.Pow(Mathf.Min(1f, u / 0.12f), 1.5f) * Mathf.Pow(1f - u, 1.6f) * (1f - kirik * kirik);
                    for (int x = 0; x < 128; x++)
                    {
                        float x01 = Mathf.Abs(x / 127f * 2f - 1f) / boy;
                        float enCok = x01 >= 1f ? 0f : Mathf.Pow(1f - x01 * x01, 1.8f);
                        float a = Mathf.Min(1f, boyuk * enCok * 2.1f);
                        // The index v*128+x fills the array row by row, and SetPixels32 starts at
                        // the bottom row, so v=0 is the bottom edge.
                        px[v * 128 + x] = new Color32(255, 255, 255, (byte)Mathf.RoundToInt(a * 255));
                    }
                }
                havuzDokusu = new Texture2D(128, 256, TextureFormat.RGBA32, true) { wrapMode = TextureWrapMode.Clamp, name = "FarHavuzu" };
                havuzDokusu.SetPixels32(px);
                // Apply(true, true) builds the mipmaps and marks the texture no longer readable,
                // so the cached texture cannot be edited afterwards.
                havuzDokusu.Apply(true, true);
                return havuzDokusu;
            }
        }
        /// <summary>
        /// Kur adds pairs with a null second item; Stop reaches that item through ?. so null
        /// entries are skipped.
        /// </summary>
        public readonly List<(Parlama k, YerIzi h)> stopParlama = new();
        static Material stopSonuk;
        /// <summary>
        /// Copies the first non-null stop material it receives, once, and keeps the emission at 8%
        /// of STOP_ISIMA. Every later call returns that same copy whatever the argument. Before any
        /// copy exists, a null argument returns null.
        /// </summary>
        static Material StopSonuk(Material stop)
        {
            if (stopSonuk || !stop) return stopSonuk;
            stopSonuk = new Material(stop) { name = "StopSonuk" };
            stopSonuk.SetColor("_EmissionColor", (STOP_ISIMA * 0.08f).gamma);
            return stopSonuk;
        }
        public readonly List<Parlama> farParlama = new();
        public readonly List<YerIzi> izler = new(), havuzlar = new();
        public bool cakNow;
        public YerIzi stopLeke;
        /// <summary>
        /// One block is reused for every renderer. Each use first calls GetPropertyBlock, which
        /// replaces the block's contents with that renderer slot's current values, so settings from
        /// another renderer never carry over.
        /// </summary>
        static readonly MaterialPropertyBlock mpb = new();
        static readonly Color STOP_ISIMA = new Color(1f, 0.012f, 0.006f);
        /// <summary>
        /// The last levels that Far and Stop applied. Starting at -1 makes the first call always
        /// write.
        /// </summary>
        float farSon = -1, stopSon = -1;
        public float frenK = -1;
        public Transform model, etiketYeri;
        public Transform fbx;
        public float zEk;
        public float isimY;
        /// <summary>
        /// Read from the template's "Far" and "Stop" materials in Yap; they stay white when no such
        /// slot exists. Kur may recolour farEmis, and Far scales it.
        /// </summary>
        Color farEmis = Color.white, stopEmis = Color.white;
        Color boya;
        float tekerAci;
        public static readonly Color FAR_RENK = K.Hex(0xFFF1DC, 1);
        public static readonly Color MOD_RENK = K.Hex(0x8FD0FF, 1);
        /// <summary>
        /// Returns null when AracSablon.Al finds no template. The paint colour is only stored here
        /// and is applied later by Kur.
        /// </summary>
        public static Arac Yap(string tip, KKKisi kisi, string plaka, Color boya, OzelArac ozel, string hediye)
        {
            var sb = AracSablon.Al(tip);
            if (sb == null) return null;
            var go = new GameObject("Arac_" + tip);
            var a = go.AddComponent<Arac>();
            a.sb = sb; a.tip = tip; a.kisi = kisi; a.plaka = plaka; a.ozel = ozel; a.hediye = hediye;
            a.sesSistemi = hediye == "ses";
            var model = new GameObject("Model").transform;
            model.SetParent(go.transform, false);
            // The model child is turned 180° about Y. Because of this, WebZ, which negates the
            // root-local z, measures positions along the model's own z axis.
            model.localRotation = Quaternion.Euler(0f, 180f, 0f);
            var fbx = UnityEngine.Object.Instantiate(sb.model, model, false);
            fbx.transform.localPosition = Vector3.zero;
            fbx.transform.localRotation = Quaternion.identity;
            a.model = model;
            a.fbx = fbx.transform;
            // stopBolunmus maps an original mesh to a replacement mesh. The material array is
            // resized to the replacement's submesh count, existing slots are kept, and the last
            // slot gets the dimmed StopSonuk copy.
            if (sb.stopBolunmus.Count > 0)
                foreach (var mf in fbx.GetComponentsInChildren<MeshFilter>())
                {
                    if (!mf.sharedMesh || !sb.stopBolunmus.TryGetValue(mf.sharedMesh, out var son)) continue;
                    var r = mf.GetComponent<Renderer>();
                    var mats = r.sharedMaterials;
                    var stopMalz = Array.Find(mats, m => m && m.name == "Stop");
                    Array.Resize(ref mats, son.subMeshCount);
                    mats[mats.Length - 1] = StopSonuk(stopMalz);
                    mf.sharedMesh = son;
                    r.sharedMaterials = mats;
                }
            // Slots are matched by exact material name. For "Far" and "Stop", the emission from
            // the last matching slot wins. A "Plaka" slot adds the whole renderer, once for each
            // such slot.
            foreach (var r in fbx.GetComponentsInChildren<Renderer>())
            {
                var mats = r.sharedMaterials;
                for (int i = 0; i < mats.Length; i++)
                {
                    if (!mats[i]) continue;
                    switch (mats[i].name)
                    {
                        case "Boya": a.boyaY.Add((r, i)); break;
                        case "Far": a.farY.Add((r, i)); a.farEmis = mats[i].GetColor("_EmissionColor"); break;
                        case "Stop": a.stopY.Add((r, i)); a.stopEmis = mats[i].GetColor("_EmissionColor"); break;
                        case "Cam": a.camY.Add((r, i)); break;
                        case "Plaka": a.plakalar.Add(r); break;
                    }
                }
                r.shadowCastingMode = ShadowCastingMode.On;
                r.receiveShadows = true;
            }
            // Moves only the first transform named "Plaka_On". The offset is given in fbx-local
            // units and turned into a world vector, so fbx rotation and scale apply to it.
            if (sb.onPlakaKayma != Vector3.zero)
                foreach (var t in fbx.GetComponentsInChildren<Transform>())
                    if (t.name == "Plaka_On") { t.position += fbx.transform.TransformVector(sb.onPlakaKayma); break; }
            // Collects every transform whose name starts with "Teker_", nested ones included;
            // DumenKur later ignores the nested ones.
            foreach (var t in fbx.GetComponentsInChildren<Transform>())
                if (t.name.StartsWith("Teker_"))
                {
                    a.tekerler.Add(t);
                    a.tekerTaban.Add(t.localRotation);
                    a.tekerEksen.Add(AracSablon.TekerEkseni(t, fbx.transform));
                }
            // Must run after the wheels are gathered. Its brake fragments register material slots
            // before Kur runs, so they receive paint too.
            if (!Oyun.Direksiyonsuz(tip)) a.DumenKur(fbx.transform);
            if (sb.plakaEkle)
            {
                var pa = GameObject.CreatePrimitive(PrimitiveType.Quad);
                pa.name = "Plaka_Arka";
                K.ColliderSil(pa);
                pa.transform.SetParent(fbx.transform, false);
                pa.transform.localPosition = sb.motorPlakaYer;
                pa.transform.localRotation = Quaternion.identity;
                // The 0.19 × 0.11 size matches the fallback plate size that PlakaYaz uses when it
                // cannot read a mesh.
                pa.transform.localScale = new Vector3(0.19f, 0.11f, 1f);
                var mr = pa.GetComponent<MeshRenderer>();
                mr.sharedMaterial = Varliklar.O.M("Plaka");
                a.plakalar.Add(mr);
            }
            a.boya = boya;
            return a;
        }
        /// <summary>
        /// Needs Yap's result, and koyuCam, tekFar, kontrol and ozel must already be set because
        /// they are read here. Each call appends new glows and ground patches to the lists.
        /// </summary>
        public void Kur(bool siyah)
        {
            var v = Varliklar.O;
            bool spor = tip == "tofas";
            // modifiye is true for "tofas", for any type in Oyun.MODIFIYELI, with the sound-system
            // gift, or when the "egzoz" check is failed with the value "Abartı".
            modifiye = spor || Array.IndexOf(Oyun.MODIFIYELI, tip) >= 0 || sesSistemi ||
                kontrol.Exists(k => k.id == "egzoz" && k.kotu && k.deger == "Abartı");
            selektorSurekli = spor;
            gameObject.layer = Sahne.ARAC_KATMANI;
            K.Katman(gameObject, Sahne.ARAC_KATMANI);
            Color boyaRenk;
            if (siyah) boyaRenk = K.Hex(0x0B0C0E, 1);
            else if (spor) boyaRenk = new Color(0.1348f, 0.0012f, 0.0065f).gamma;
            else
            {
                // Scales the paint in linear space using its Rec. 709 luminance L (floored at
                // 0.01): kat = min(0.3+0.4√L, 0.3·L^-0.4). For white, L=1 gives min(0.7, 0.3) =
                // 0.3. For L=0.2 it gives min(0.479, 0.571) = 0.479. For L=0.01 it gives 0.34.
                // Bright paints are therefore pulled down the most.
                var lin = boya.linear;
                float parlaklik = lin.r * 0.2126f + lin.g * 0.7152f + lin.b * 0.0722f;
                float kat = Mathf.Min(0.3f + 0.4f * Mathf.Sqrt(parlaklik), 0.3f * Mathf.Pow(Mathf.Max(parlaklik, 0.01f), -0.4f));
                boyaRenk = new Color(lin.r * kat, lin.g * kat, lin.b * kat).gamma;
            }
            foreach (var (r, s) in boyaY)
            {
                r.GetPropertyBlock(mpb, s);
                mpb.SetColor("_BaseColor", boyaRenk);
                if (spor) { mpb.SetFloat("_Smoothness", 0.8f); mpb.SetFloat("_Metallic", 0.05f); }
                r.SetPropertyBlock(mpb, s);
            }
            // Dark glass uses alpha 0.85 and is applied only to slots named "Cam".
            if (koyuCam)
                foreach (var (r, s) in camY)
                {
                    r.GetPropertyBlock(mpb, s);
                    mpb.SetColor("_BaseColor", new Color(0.012f, 0.012f, 0.016f, 0.85f));
                    r.SetPropertyBlock(mpb, s);
                }
            // farGuc is the strongest channel of the original headlight emission. It keeps the
            // brightness when the hue changes: ×1.6 for spor and ×1.4 for modifiye. spor is tested
            // first because it also counts as modifiye.
            float farGuc = farEmis.maxColorComponent;
            foreach (var (r, s) in farY)
            {
                r.GetPropertyBlock(mpb, s);
                if (spor)
                {
                    mpb.SetColor("_BaseColor", MOD_RENK);
                    mpb.SetFloat("_FarDesen", 0);
                    farEmis = K.Hex(0x2F8FFF, 1) * farGuc * 1.6f;
                }
                else if (modifiye)
                {
                    mpb.SetColor("_BaseColor", K.Hex(0xE6F6FF, 1));
                    farEmis = K.Hex(0x8FD4FF, 1) * farGuc * 1.4f;
                }
                // Passes the shader a single-lamp flag and the x centre of the lamp mesh's bounds
                // in mesh space, using 0 when there is no mesh.
                if (tekFar)
                {
                    var farMf = r.GetComponent<MeshFilter>();
                    float ort = farMf && farMf.sharedMesh ? farMf.sharedMesh.bounds.center.x : 0;
                    mpb.SetFloat("_FarTek", 1);
                    mpb.SetFloat("_FarMerkez", ort);
                }
                r.SetPropertyBlock(mpb, s);
            }
            foreach (var p in plakalar) PlakaYaz(p);
            var isikRenk = modifiye ? MOD_RENK : FAR_RENK;
            // Each template headlight gets one glow, one light pool and one ground streak. With
            // tekFar, even indices are created unlit and inactive, so in a pair at indices 0 and 1
            // only index 1 lights.
            for (int i = 0; i < sb.farlar.Count; i++)
            {
                var f = sb.farlar[i];
                bool sonuk = tekFar && i % 2 == 0;
                var pk = new Parlama(model, f + new Vector3(0, 0, 0.14f), isikRenk, FAR_PARLAMA, sonuk ? 0 : 1, false);
                farParlama.Add(pk);
                // The pool is centred half its length ahead, so it starts 0.25 in front of the
                // lamp. For example, f.z=2 puts the centre at 6.0, covering z 2.25 to 9.75, with x
                // pushed out by 1.15.
                var hz = new YerIzi(model, new Vector3(f.x * 1.15f, 0.03f, f.z + 0.25f + FAR_HUZME_BOY / 2), FAR_HUZME_EN, FAR_HUZME_BOY, isikRenk, "Yansima", true);
                hz.r.sharedMaterial = HavuzMalz;
                hz.r.transform.localRotation = Quaternion.Euler(90f, 0, 0);
                if (sonuk) hz.r.gameObject.SetActive(false);
                havuzlar.Add(hz);
                // The streak is 0.42 wide and 6.5 long, starting 0.2 ahead of the lamp, so its
                // centre sits at f.z+3.45.
                var iz = new YerIzi(model, new Vector3(f.x, 0.025f, f.z + 0.2f + 3.25f), 0.42f, 6.5f, isikRenk, "Yansima", true);
                iz.r.transform.localRotation = Quaternion.Euler(90f, 0, 0);
                if (sonuk) iz.r.gameObject.SetActive(false);
                izler.Add(iz);
            }
            foreach (var s in sb.stoplar)
            {
                // Each stop glow sits 0.06 toward lower z, behind its lamp; the template's
                // rearmost stop lamp is the one with the smallest z.
                var pk = new Parlama(model, new Vector3(s.x, s.y, s.z - 0.06f), K.Hex(0xFF2414, 1), 1f, 0.9f, false);
                stopParlama.Add((pk, null));
            }
            // A single patch is placed 1 m behind the rearmost stop lamp. stopLeke stays null when
            // the template has no stop lamps, which is why Stop uses ?. on it.
            if (sb.stoplar.Count > 0)
            {
                float arka = sb.stoplar.Min(f => f.z);
                stopLeke = new YerIzi(model, new Vector3(0, 0.028f, arka - 1f), 2.4f, 2.2f, K.Hex(0xFF1A10, 1), "Parlama", true);
                stopLeke.r.transform.localRotation = Quaternion.Euler(90f, 0, 0);
                stopLeke.r.sortingOrder = 2;
            }
            // The underglow is 1.7× the width and 1.2× the length of the template at a fixed level
            // of 0.9. It is not kept in any field, so later calls never change it.
            if (ozel != null && ozel.ad == "modifiye")
            {
                var mavi = new YerIzi(model, new Vector3(0, 0.035f, 0), sb.genislik * 1.7f, sb.uzunluk * 1.2f, K.Hex(0xA040FF, 1), "Parlama", true);
                mavi.r.transform.localRotation = Quaternion.Euler(90f, 0, 0);
                mavi.r.sortingOrder = 2;
                mavi.Ayarla(0.9f);
            }
            Sahne.O.BlobGolge(transform, sb.genislik, sb.uzunluk);
            // The label anchor sits 0.55 above the template height.
            isimY = sb.yukseklik + 0.55f;
            etiketYeri = new GameObject("EtiketYeri").transform;
            etiketYeri.SetParent(transform, false);
            etiketYeri.localPosition = new Vector3(0, isimY, 0);
            // Runs last so the transform matches the current x, y, z and rotation fields.
            Uygula();
        }
        static Font plakaFont;
        static Material yaziMalz;
        /// <summary>
        /// Relies on plakaFont already being loaded, which PlakaYaz does before any Yazi call. When
        /// the font atlas is rebuilt its texture changes, so the handler re-points the material at
        /// the new one.
        /// </summary>
        static Material YaziMalz
        {
            get
            {
                if (yaziMalz) return yaziMalz;
                yaziMalz = new Material(Varliklar.O.M("Yazi")) { name = "PlakaYazi" };
                yaziMalz.mainTexture = plakaFont.material.mainTexture;
                Font.textureRebuilt += f =>
                {
                    if (f == plakaFont && yaziMalz) yaziMalz.mainTexture = f.material.mainTexture;
                };
                return yaziMalz;
            }
        }
        /// <summary>
        /// These characters are requested up front at size 96 in bold, the same settings Yazi uses,
        /// so the glyphs are in the atlas before the text meshes build.
        /// </summary>
        const string PLAKA_HARFLER = "ABCDEFGHIJKLMNOPRSTUVYZ0123456789 ";
        /// <summary>
        /// Sets the plate texture on the whole renderer, then finds the plate's frame in root-local
        /// space, adds the number and "TR" text above it, and records the frame in plakaYuz.
        /// </summary>
        void PlakaYaz(Renderer p)
        {
            var v = Varliklar.O;
            p.GetPropertyBlock(mpb);
            mpb.SetTexture("_BaseMap", v.D("plaka"));
            mpb.SetColor("_BaseColor", Color.white);
            p.SetPropertyBlock(mpb);
            var mf = p.GetComponent<MeshFilter>();
            var mesh = mf ? mf.sharedMesh : null;
            if (!mesh) return;
            // This matrix maps the plate mesh's local space into the root's local space; every
            // measurement below is made in that space.
            var baseLocal = transform.worldToLocalMatrix * p.transform.localToWorldMatrix;
            Vector3 sag, normal = Vector3.zero, merkez;
            float en, boy;
            // Readable-mesh path: the width direction runs from the vertex with the lowest u to
            // the one with the highest u, the normal is the sum of the vertex normals, and the
            // bounding box gives the centre and size.
            if (mesh.isReadable && mesh.uv != null && mesh.uv.Length == mesh.vertexCount && mesh.vertexCount > 0)
            {
                var verts = mesh.vertices;
                var uvs = mesh.uv;
                var normals = mesh.normals;
                int enU = 0, enK = 0;
                var kutu = new Bounds(baseLocal.MultiplyPoint3x4(verts[0]), Vector3.zero);
                for (int i = 0; i < verts.Length; i++)
                {
                    if (uvs[i].x < uvs[enU].x) enU = i;
                    if (uvs[i].x > uvs[enK].x) enK = i;
                    kutu.Encapsulate(baseLocal.MultiplyPoint3x4(verts[i]));
                    if (normals != null && normals.Length > i) normal += baseLocal.MultiplyVector(normals[i]);
                }
                sag = baseLocal.MultiplyPoint3x4(verts[enK]) - baseLocal.MultiplyPoint3x4(verts[enU]);
                sag.y = 0; merkez = kutu.center;
                normal.y = 0;
                // If the normals are missing or cancel out, the normal is built from the width
                // direction instead. sag is then rebuilt from the normal so it is exactly
                // horizontal and at right angles to it.
                if (normal.sqrMagnitude < 1e-6f) normal = Vector3.Cross(sag, Vector3.up);
                normal.Normalize();
                sag = Vector3.Cross(Vector3.up, -normal).normalized;
                // Width is the box size projected onto the horizontal width direction;
                // sag=(1,0,0), for example, gives size.x. A result under 0.05 falls back to the
                // larger horizontal extent.
                en = Mathf.Abs(Vector3.Dot(kutu.size, new Vector3(Mathf.Abs(sag.x), 0, Mathf.Abs(sag.z))));
                boy = kutu.size.y;
                if (en < 0.05f) en = Mathf.Max(kutu.size.x, kutu.size.z);
            }
            else
            {
                // Fallback path: the mesh origin is the centre, local back is the normal, and the
                // size is fixed at 0.19 × 0.11.
                merkez = baseLocal.MultiplyPoint3x4(Vector3.zero);
                normal = baseLocal.MultiplyVector(Vector3.back).normalized;
                en = 0.19f; boy = 0.11f;
                sag = Vector3.Cross(Vector3.up, -normal).normalized;
            }
            if (!plakaFont) { plakaFont = Resources.GetBuiltinResource<Font>("LegacyRuntime.ttf"); plakaFont.RequestCharactersInTexture(PLAKA_HARFLER, 96, FontStyle.Bold); }
            var kok = new GameObject("PlakaYazi").transform;
            kok.SetParent(transform, false);
            // The text sits 4 mm out along the normal so it lies above the plate surface. Its
            // forward axis points into the plate, so the text reads correctly from outside.
            kok.localPosition = merkez + normal * 0.004f;
            kok.localRotation = Quaternion.LookRotation(-normal, Vector3.up);
            // Placement is given as fractions of the plate: the number is shifted right by 5.6% of
            // the width and fills 80% of it, while "TR" sits 44.3% to the left in a narrow strip.
            Yazi(kok, plaka, new Vector3(en * 0.056f, -boy * 0.020f, 0), en * 0.800f, boy * 0.62f, new Color(0.04f, 0.04f, 0.05f));
            Yazi(kok, "TR", new Vector3(en * -0.443f, -boy * 0.28f, 0), en * 0.075f, boy * 0.26f, new Color(0.75f, 0.75f, 0.75f));
            plakaYuz.Add((merkez, normal, en, boy));
        }
        /// <summary>
        /// Fits the text into an enCok × boyCok box. Height is measured at 72% of the bounds and
        /// both sizes are floored at 1e-4, so an empty string cannot divide by zero. Scaling is
        /// uniform at the smaller factor, but x may stretch up to 1.25× of it. For example, sx=0.4
        /// and sy=0.2 give a y scale of 0.2 and an x scale of 0.25.
        /// </summary>
        static void Yazi(Transform kok, string s, Vector3 yer, float enCok, float boyCok, Color renk)
        {
            var g = new GameObject("Y");
            g.transform.SetParent(kok, false);
            g.transform.localPosition = yer;
            g.layer = Sahne.ARAC_KATMANI;
            var tm = g.AddComponent<TextMesh>();
            tm.font = plakaFont;
            tm.fontSize = 96;
            tm.fontStyle = FontStyle.Bold;
            tm.characterSize = 0.01f;
            tm.anchor = TextAnchor.MiddleCenter;
            tm.alignment = TextAlignment.Center;
            tm.color = renk;
            tm.text = s;
            var mr = g.GetComponent<MeshRenderer>();
            mr.sharedMaterial = YaziMalz;
            mr.shadowCastingMode = ShadowCastingMode.Off;
            mr.receiveShadows = false;
            var e = mr.localBounds;
            float ew = Mathf.Max(e.size.x, 1e-4f), eh = Mathf.Max(e.size.y * 0.72f, 1e-4f);
            float sx = enCok / ew, sy = boyCok / eh;
            float s2 = Mathf.Min(sx, sy);
            g.transform.localScale = new Vector3(Mathf.Min(sx, s2 * 1.25f), s2, 1f);
        }
        /// <summary>
        /// rotX, rotY and rotZ are radians. The rotations apply in X·Y·Z order, with the X and Y
        /// angles negated.
        /// </summary>
        public void Uygula()
        {
            transform.position = K.W(x, y, z + zEk);
            transform.rotation = Quaternion.AngleAxis(-rotX * Mathf.Rad2Deg, Vector3.right) *
                                 Quaternion.AngleAxis(-rotY * Mathf.Rad2Deg, Vector3.up) *
                                 Quaternion.AngleAxis(rotZ * Mathf.Rad2Deg, Vector3.forward);
        }
        /// <summary>
        /// Wheel spin treats 0.33 as the radius. For example, hiz 10 over dt 0.02 travels 0.2,
        /// which is 0.606 rad or about 34.7°. All wheels share one angle, wrapped at 360, applied
        /// on top of their rest rotation. Steering turns each pivot by -dumen radians.
        /// </summary>
        public void Tekerler(float dt)
        {
            tekerAci += hiz * dt / 0.33f * Mathf.Rad2Deg;
            tekerAci %= 360;
            for (int i = 0; i < tekerler.Count; i++)
                if (tekerler[i])
                    tekerler[i].localRotation = Quaternion.AngleAxis(tekerAci, tekerEksen[i]) * tekerTaban[i];
            foreach (var (oynayan, eksen) in dumenler)
                if (oynayan)
                    oynayan.localRotation = Quaternion.AngleAxis(-dumen * Mathf.Rad2Deg, eksen);
        }
        float WebZ(Vector3 dunya) => -transform.InverseTransformPoint(dunya).z;
        public float dumen;
        public float dumenT;
        public float dingilL, dingilZr;
        public bool dingilVar;
        /// <summary>
        /// Skips any wheel nested under another "Teker_" transform and needs at least four wheels
        /// to continue. Wheels are split front and back at the midpoint of their z range. Each
        /// front wheel gets a "Dumen_" pivot named after its "Teker_" suffix, and the axle figures
        /// are averaged per side.
        /// </summary>
        public void DumenKur(Transform kok)
        {
            var asilTekerler = new List<Transform>();
            foreach (var t in tekerler) { bool ic = false; for (var k = t.parent; k && k != kok; k = k.parent) if (k.name.StartsWith("Teker_")) ic = true; if (!ic) asilTekerler.Add(t); }
            if (asilTekerler.Count < 4) return;
            // For example, wheels spanning z -1.3 to 1.4 give bolen = 0.05. Only wheels with z
            // strictly greater count as front, so a wheel exactly on the midpoint counts as rear.
            float bolen = (asilTekerler.Min(t => WebZ(t.position)) + asilTekerler.Max(t => WebZ(t.position))) / 2;
            float on = 0, arka = 0; int onN = 0, arkaN = 0;
            var onlar = new List<(Transform oynayan, Vector3 pivot, float yari, float xMin, float xMax)>();
            foreach (var t in asilTekerler)
            {
                float z = WebZ(t.position);
                if (z > bolen) { on += z; onN++; } else { arka += z; arkaN++; continue; }
                Bounds b = default;
                bool ilk = true;
                foreach (var r in t.GetComponentsInChildren<Renderer>())
                {
                    var bb = AracSablon.Yerel(r, kok);
                    if (ilk) { b = bb; ilk = false; }
                    else b.Encapsulate(bb);
                }
                var pivot = new GameObject("Dumen_" + t.name.Substring(6)).transform;
                pivot.SetParent(t.parent, false);
                pivot.localPosition = t.localPosition;
                pivot.localRotation = Quaternion.identity;
                pivot.localScale = Vector3.one;
                // The pivot takes the wheel's old local spot with identity rotation and unit
                // scale. The wheel keeps its local rotation under it, so its stored rest rotation
                // and spin axis stay valid.
                t.SetParent(pivot, false);
                t.localPosition = Vector3.zero;
                dumenler.Add((pivot, pivot.parent.InverseTransformDirection(kok.up).normalized));
                // The brake cut region is the wheel's centre, a radius of half its larger y/z
                // size, and an x range widened 3 cm on one side and 1 cm on the other, depending
                // on which side of x=0 the wheel lies.
                if (!ilk) onlar.Add((pivot, b.center, Mathf.Max(b.size.y, b.size.z) / 2, b.min.x - (b.center.x > 0 ? 0.03f : 0.01f), b.max.x + (b.center.x > 0 ? 0.01f : 0.03f)));
            }
            // dingilL is the average front z minus the average rear z, and dingilZr is the average
            // rear z. dingilVar is set only when the spacing is over 1.
            if (onN == 0 || arkaN == 0) return;
            dingilL = on / onN - arka / arkaN;
            dingilZr = arka / arkaN;
            dingilVar = dingilL > 1;
            if (onlar.Count > 0) FrenAyir(kok, onlar);
        }
        /// <summary>
        /// Keyed by the source mesh only, so the first vehicle's split of a shared mesh is reused
        /// by every later instance. A value of (null, null) marks a mesh that was checked and had
        /// nothing cut.
        /// </summary>
        static readonly Dictionary<Mesh, (Mesh govde, Mesh[] onler)> frenOnbellek = new();
        /// <summary>
        /// For every readable mesh outside the wheels and pivots, finds the connected pieces that
        /// lie wholly inside one front wheel's brake region. It moves those triangles into new
        /// meshes under that wheel's pivot so they turn with steering.
        /// </summary>
        void FrenAyir(Transform kok, List<(Transform oynayan, Vector3 pivot, float yari, float xMin, float xMax)> onler)
        {
            int frenSayisi = 0;
            foreach (var mf in kok.GetComponentsInChildren<MeshFilter>())
            {
                bool tekerli = false;
                for (var t = mf.transform; t && t != kok; t = t.parent) if (t.name.StartsWith("Teker_") || t.name.StartsWith("Dumen_")) tekerli = true;
                var mesh = mf.sharedMesh;
                var r = mf.GetComponent<MeshRenderer>();
                if (tekerli || !mesh || !r || !mesh.isReadable) continue;
                if (!frenOnbellek.TryGetValue(mesh, out var dograr))
                {
                    var baz = kok.worldToLocalMatrix * mf.transform.localToWorldMatrix;
                    var v = mesh.vertices;
                    var sahip = new int[v.Length];                     // -1: gövde, 0..n: o tekerin frenine ait
                    for (int i = 0; i < v.Length; i++)
                    {
                        var p = baz.MultiplyPoint3x4(v[i]);
                        sahip[i] = -1;
                        for (int k = 0; k < onler.Count; k++)
                        {
                            var fren = onler[k];
                            if (p.x <= fren.xMin || p.x >= fren.xMax) continue;
                            // A vertex belongs to a wheel when it lies inside that wheel's x range
                            // and within 80% of its radius in the y-z plane; the first matching
                            // wheel wins. For example, yari 0.33 gives a radius of 0.264.
                            if (new Vector2(p.y - fren.pivot.y, p.z - fren.pivot.z).magnitude < fren.yari * 0.8f) { sahip[i] = k; break; }
                        }
                    }
                    int alt = mesh.subMeshCount;
                    bool kesik = false;
                    var bagli = new int[v.Length];
                    // Union-find with path halving; Bir links one root to the other.
                    int Kok(int i) { while (bagli[i] != i) { bagli[i] = bagli[bagli[i]]; i = bagli[i]; } return i; }
                    void Bir(int a, int b) { a = Kok(a); b = Kok(b); if (a != b) bagli[a] = b; }
                    var yakin = new Dictionary<(int, int, int), int>();
                    var alan = new Dictionary<int, int>();
                    var govdeA = new List<int>[alt];
                    var onA = new List<int>[onler.Count, alt];
                    for (int s = 0; s < alt; s++)
                    {
                        var ucgen = mesh.GetTriangles(s);
                        govdeA[s] = new List<int>(ucgen.Length);
                        for (int k = 0; k < onler.Count; k++) onA[k, s] = new List<int>();
                        // Only the vertices this submesh uses are reset, so the union-find state
                        // is rebuilt for each submesh.
                        for (int i = 0; i < ucgen.Length; i++) bagli[ucgen[i]] = ucgen[i];
                        yakin.Clear();
                        for (int i = 0; i < ucgen.Length; i++)
                        {
                            var p = v[ucgen[i]];
                            // Vertices whose mesh-space positions round to the same 0.1 mm grid
                            // cell are joined, so copies split at seams end up in the same piece.
                            var anahtar = (Mathf.RoundToInt(p.x * 1e4f), Mathf.RoundToInt(p.y * 1e4f), Mathf.RoundToInt(p.z * 1e4f));
                            if (yakin.TryGetValue(anahtar, out var eski)) Bir(ucgen[i], eski);
                            else yakin[anahtar] = ucgen[i];
                        }
                        for (int i = 0; i < ucgen.Length; i += 3) { Bir(ucgen[i], ucgen[i + 1]); Bir(ucgen[i], ucgen[i + 2]); }
                        alan.Clear();
                        // A piece takes the owner of its first vertex, and any disagreement among
                        // its vertices turns it to -1. A piece therefore moves only if every one
                        // of its vertices lies in the same wheel region.
                        for (int i = 0; i < ucgen.Length; i++)
                        {
                            int d = Kok(ucgen[i]);
                            if (!alan.TryGetValue(d, out int a)) { alan[d] = sahip[ucgen[i]]; continue; }
                            if (a != sahip[ucgen[i]]) alan[d] = -1;
                        }
                        for (int i = 0; i < ucgen.Length; i += 3)
                        {
                            int a = ucgen[i], b = ucgen[i + 1], c = ucgen[i + 2];
                            int k = alan[Kok(a)];
                            if (k >= 0) { onA[k, s].Add(a); onA[k, s].Add(b); onA[k, s].Add(c); kesik = true; }
                            else { govdeA[s].Add(a); govdeA[s].Add(b); govdeA[s].Add(c); }
                        }
                    }
                    dograr = (null, null);
                    if (kesik)
                    {
                        // Each copy keeps all the original vertices and changes only its index
                        // lists. Bounds are skipped during SetTriangles and recalculated once at
                        // the end.
                        var govde = UnityEngine.Object.Instantiate(mesh);
                        govde.name = mesh.name + "_govde";
                        for (int s = 0; s < alt; s++) govde.SetTriangles(govdeA[s], s, false);
                        govde.RecalculateBounds();
                        var onlar = new Mesh[onler.Count];
                        for (int k = 0; k < onler.Count; k++)
                        {
                            int toplam = 0;
                            for (int s = 0; s < alt; s++) toplam += onA[k, s].Count;
                            // A wheel that received no triangles leaves a null slot, which the
                            // loop below skips.
                            if (toplam == 0) continue;
                            var on = UnityEngine.Object.Instantiate(mesh);
                            on.name = mesh.name + "_fren" + k;
                            for (int s = 0; s < alt; s++) on.SetTriangles(onA[k, s], s, false);
                            on.RecalculateBounds();
                            onlar[k] = on;
                            frenSayisi += toplam / 3;
                        }
                        dograr = (govde, onlar);
                    }
                    frenOnbellek[mesh] = dograr;
                }
                // A mesh with no cut pieces stays as it is.
                if (!dograr.govde) continue;
                mf.sharedMesh = dograr.govde;
                for (int parca = 0; parca < dograr.onler.Length; parca++)
                {
                    if (!dograr.onler[parca]) continue;
                    var hedef = new GameObject(mf.name + "_fren");
                    var t = hedef.transform;
                    // The fragment is first placed with the same local transform as the source,
                    // then reparented to the pivot keeping its world pose, so it starts in place
                    // and follows steering from then on.
                    t.SetParent(mf.transform.parent, false);
                    t.localPosition = mf.transform.localPosition;
                    t.localRotation = mf.transform.localRotation;
                    t.localScale = mf.transform.localScale;
                    t.SetParent(onler[parca].oynayan, true);
                    var onMf = hedef.AddComponent<MeshFilter>();
                    onMf.sharedMesh = dograr.onler[parca];
                    var onR = hedef.AddComponent<MeshRenderer>();
                    onR.sharedMaterials = r.sharedMaterials;
                    onR.shadowCastingMode = ShadowCastingMode.On;
                    onR.receiveShadows = true;
                    // The fragment's slots join the lists so that Kur and Far also colour and
                    // light it. "Plaka" slots are not copied here.
                    var kopyaMalz = onR.sharedMaterials;
                    for (int m = 0; m < kopyaMalz.Length; m++)
                        if (kopyaMalz[m]) switch (kopyaMalz[m].name)
                        {
                            case "Boya": boyaY.Add((onR, m)); break;
                            case "Far": farY.Add((onR, m)); break;
                            case "Stop": stopY.Add((onR, m)); break;
                            case "Cam": camY.Add((onR, m)); break;
                        }
                }
            }
            if (frenSayisi > 0) Debug.Log($"[cevirme] {tip} dümen: ön tekerle kırılan gövde parçası {frenSayisi} üçgen");
        }
        /// <summary>
        /// The glows are updated on every call, but the material emission is rewritten only when k
        /// moves by at least 0.004. Emission scale is 0.42+0.6·(k-0.32)/0.68, which gives about
        /// 0.138 at k=0, 0.42 at k=0.32 and 1.02 at k=1.
        /// </summary>
        public void Stop(float k, float yansima, bool yagmur)
        {
            foreach (var (pk, hz) in stopParlama)
            {
                pk.Ayarla(0.55f + 0.45f * k, 0.28f + 0.34f * k);
                hz?.Ayarla(yansima * 0.75f * k);
            }
            stopLeke?.Ayarla((yagmur ? 0.30f : 0.22f) * k);
            if (Mathf.Abs(k - stopSon) < 0.004f) return;
            stopSon = k;
            var c = (STOP_ISIMA * (0.42f + 0.6f * (k - 0.32f) / 0.68f)).gamma;
            foreach (var (r, s) in stopY)
            {
                r.GetPropertyBlock(mpb, s);
                mpb.SetColor("_EmissionColor", c);
                r.SetPropertyBlock(mpb, s);
            }
        }
        /// <summary>
        /// Headlight emission is farEmis×k, and farEmis may have been recoloured by Kur, so this
        /// should be called after Kur. Calls with a nearly unchanged k are skipped.
        /// </summary>
        public void Far(float k)
        {
            if (Mathf.Approximately(k, farSon)) return;
            farSon = k;
            foreach (var (r, s) in farY)
            {
                r.GetPropertyBlock(mpb, s);
                mpb.SetColor("_EmissionColor", farEmis * k);
                r.SetPropertyBlock(mpb, s);
            }
        }
        /// <summary>
        /// One exhaust flame: a root transform, a scaled body holding two crossed quads, and two
        /// glows.
        /// </summary>
        class Alev
        {
            public Transform kok, govde;
            public MeshRenderer[] dil;
            public Parlama cekirdek, parlak;
        }
        /// <summary>
        /// Exhaust tips in model space, with z given as positive and negated by AlevKur. EgzozKare
        /// must only be called for a tip listed here, because the dictionary indexer throws
        /// KeyNotFoundException for any other.
        /// </summary>
        public static readonly Dictionary<string, Vector3[]> EGZOZ_UC = new()
        {
            { "genis", new[] { new Vector3(-0.506f, 0.327f, 2.349f), new Vector3(0.506f, 0.327f, 2.349f) } },
            { "basik", new[] { new Vector3(-0.286f, 0.224f, 2.283f), new Vector3(0.286f, 0.224f, 2.283f) } },
            { "lukskupe", new[] { new Vector3(-0.45f, 0.267f, 2.367f), new Vector3(0.45f, 0.267f, 2.367f) } },
            { "roadster", new[] { new Vector3(-0.428f, 0.266f, 1.997f), new Vector3(0.428f, 0.266f, 1.997f) } },
            { "basik2", new[] { new Vector3(-0.587f, 0.307f, 2.297f) } },
        };
        const float ALEV_BOY = 0.6f;
        List<Alev> alevler;
        static Material alevMalz;
        /// <summary>
        /// Builds a 64×256 flame gradient once. The colour comes from key points along u. Rows are
        /// written reversed, so u=0 is the top row. The width rises over the first quarter and then
        /// narrows with √(1-u), and alpha fades to zero at u=1.
        /// </summary>
        static Material AlevMalz
        {
            get
            {
                if (alevMalz) return alevMalz;
                var px = new Color32[64 * 256];
                var anahtar = new (float u, Color renk)[]
                {
                    (0f, new Color32(170, 200, 255, 255)),
                    (0.10f, new Color32(255, 246, 214, 255)),
                    (0.32f, new Color32(255, 196, 90, 255)),
                    (0.62f, new Color32(255, 108, 24, 255)),
                    (1f, new Color32(190, 34, 6, 255)),
                };
                for (int v = 0; v < 256; v++)
                {
                    float u = v / 255f;
                    int j = 0;
                    while (j < anahtar.Length - 2 && u > anahtar[j + 1].u) j++;
                    var renk = Color.Lerp(anahtar[j].renk, anahtar[j + 1].renk, Mathf.Clamp01((u - anahtar[j].u) / (anahtar[j + 1].u - anahtar[j].u)));
                    float yuk = 0.18f + 0.82f * Mathf.Sin(Mathf.Min(1f, u * 4f) * Mathf.PI / 2) * Mathf.Pow(1f - u, 0.5f);
                    float sonik = Mathf.Pow(1f - u, 1.3f);
                    for (int x = 0; x < 64; x++)
                    {
                        // Sampling at pixel centres keeps the two edge columns symmetric, and
                        // flooring the width at 0.02 avoids dividing by zero.
                        float x01 = Mathf.Abs((x + 0.5f) / 64f * 2f - 1f) / Mathf.Max(0.02f, yuk);
                        float odak = Mathf.Max(0f, 1f - x01 * x01);
                        renk.a = odak * sonik;
                        px[(255 - v) * 64 + x] = renk;
                    }
                }
                var tex = new Texture2D(64, 256, TextureFormat.RGBA32, true) { wrapMode = TextureWrapMode.Clamp, name = "Alev" };
                tex.SetPixels32(px);
                tex.Apply(true, true);
                alevMalz = new Material(Varliklar.O.M("Parlama")) { name = "Alev" };
                alevMalz.SetTexture("_BaseMap", tex);
                return alevMalz;
            }
        }
        /// <summary>
        /// For each tip, builds a root just behind the model with two crossed quads and two glows
        /// that start at 0. The root takes the vehicle's layer and stays inactive until EgzozKare
        /// lights it.
        /// </summary>
        void AlevKur()
        {
            alevler = new List<Alev>();
            foreach (var ag in EGZOZ_UC[tip])
            {
                var kok = new GameObject("Alev").transform;
                kok.SetParent(model, false);
                kok.localPosition = new Vector3(ag.x, ag.y, -ag.z - 0.01f);
                var govde = new GameObject("Dil").transform;
                govde.SetParent(kok, false);
                var dil = new MeshRenderer[2];
                for (int iki = 0; iki < 2; iki++)
                {
                    var d = GameObject.CreatePrimitive(PrimitiveType.Quad);
                    d.name = "AlevDili";
                    K.ColliderSil(d);
                    d.transform.SetParent(govde, false);
                    d.transform.localPosition = new Vector3(0, 0, -0.30f);
                    d.transform.localScale = new Vector3(0.17f, ALEV_BOY, 1f);
                    // Both quads are laid flat by 90° about x, and the second is also turned 90°
                    // about z, so the flame shows from the side and from above.
                    d.transform.localRotation = (iki == 0 ? Quaternion.identity : Quaternion.AngleAxis(90, Vector3.forward)) * Quaternion.Euler(90f, 0, 0);
                    var mr = d.GetComponent<MeshRenderer>();
                    mr.sharedMaterial = AlevMalz;
                    mr.shadowCastingMode = ShadowCastingMode.Off;
                    mr.receiveShadows = false;
                    dil[iki] = mr;
                }
                var cekirdek = new Parlama(kok, new Vector3(0, 0, -0.16f), K.Hex(0xFF5A14, 1), 1f, 0, false);
                var parlak = new Parlama(kok, new Vector3(0, 0, -0.03f), K.Hex(0xFFB870, 1), 1f, 0, false);
                K.Katman(kok.gameObject, gameObject.layer);
                kok.gameObject.SetActive(false);
                alevler.Add(new Alev { kok = kok, govde = govde, dil = dil, cekirdek = cekirdek, parlak = parlak });
            }
        }
        int patlaKalan;
        /// <summary>
        /// patlaKalan is the pops left in the current burst and patlaSonra the countdown to the
        /// next pop. patlaYas starts at 9 so there is no flame before the first pop.
        /// </summary>
        float patlaSonra = 0.5f, patlaYas = 9f, patlaSure = 0.15f, patlaBoy = 1f;
        /// <summary>
        /// Pops fire only while hiz is over 6. The countdown keeps running below that, so a pop
        /// comes as soon as the speed passes 6. Each burst has 1 to 3 pops 0.07–0.14 s apart,
        /// followed by a 0.6–1.6 s gap. Returns the strength and a point 0.35 behind the first
        /// flame, or the vehicle position when there are no tips.
        /// </summary>
        public (float siddet, Vector3 degdigi) EgzozKare(float dt)
        {
            if (alevler == null) AlevKur();
            patlaSonra -= dt;
            patlaYas += dt;
            if (patlaSonra <= 0 && hiz > 6)
            {
                if (patlaKalan <= 0) patlaKalan = Random.Range(1, 4);
                patlaKalan--;
                patlaSonra = patlaKalan > 0 ? 0.07f + Random.value * 0.07f : 0.6f + Random.value * 1.0f;
                patlaYas = 0;
                patlaSure = 0.18f + Random.value * 0.1f;
                patlaBoy = 0.75f + Random.value * 0.6f;
                PatlamaSesi();
            }
            float yas = patlaYas / patlaSure;
            // Strength rises linearly over the first 15% of the pop and then falls with power 1.4.
            // With patlaSure 0.2, age 0.015 gives 0.5 and age 0.1 gives (1-0.35/0.85)^1.4 ≈ 0.48.
            float siddet = yas >= 1 ? 0 : yas < 0.15f ? yas / 0.15f : Mathf.Pow(1 - (yas - 0.15f) / 0.85f, 1.4f);
            foreach (var a in alevler)
            {
                bool acik = siddet > 0.01f;
                if (a.kok.gameObject.activeSelf != acik) a.kok.gameObject.SetActive(acik);
                if (!acik) continue;
                float rastgele = 0.85f + Random.value * 0.3f;
                // A random factor between 0.85 and 1.15 and a random roll each frame make the
                // flame flicker.
                a.govde.localScale = new Vector3(0.8f + 0.5f * siddet, 0.8f + 0.5f * siddet, patlaBoy * (0.35f + 0.65f * siddet) * rastgele);
                a.govde.localRotation = Quaternion.AngleAxis(Random.value * 180f, Vector3.forward);
                foreach (var mr in a.dil)
                {
                    mr.GetPropertyBlock(mpb);
                    mpb.SetColor("_BaseColor", new Color(1, 0.59f, 0.31f, Mathf.Min(1, siddet * 1.25f)));
                    mr.SetPropertyBlock(mpb);
                }
                a.cekirdek.Ayarla(siddet * 0.85f, 0.22f + 0.7f * siddet * patlaBoy * rastgele);
                a.parlak.Ayarla(siddet, 0.10f + 0.16f * siddet * rastgele);
            }
            return (siddet, alevler.Count > 0 ? alevler[0].kok.position + model.TransformDirection(Vector3.back) * 0.35f : transform.position);
        }
        static string[] patlamaAdlari;
        Sesler.Motor.TekSes patlamaSes;
        /// <summary>
        /// The list of available pop clips is built once and shared by all vehicles. The previous
        /// pop's sus is set just after the current time before a random clip plays at a pitch
        /// between 0.94 and 1.06.
        /// </summary>
        void PatlamaSesi()
        {
            if (motor == null) return;
            if (patlamaAdlari == null)
            {
                var l = new List<string>();
                foreach (var ad in new[] { "patlama", "patlama1", "patlama2", "patlama3", "patlama4", "patlama5", "patlama6" })
                    if (Sesler.Kayit(ad)) l.Add(ad);
                patlamaAdlari = l.ToArray();
            }
            if (patlamaAdlari.Length == 0) return;
            if (patlamaSes != null && patlamaSes.s) patlamaSes.sus = Time.time + 0.03f;
            patlamaSes = motor.Tek(patlamaAdlari[Random.Range(0, patlamaAdlari.Length)], 0.85f, 0f, 0f);
            if (patlamaSes != null && patlamaSes.s) patlamaSes.s.pitch = 0.94f + Random.value * 0.12f;
        }
        /// <summary>
        /// Only the motor and kendiMesh are released here; the static materials, texture and split
        /// cache stay alive.
        /// </summary>
        void OnDestroy()
        {
            motor?.Kapat(true);
            if (kendiMesh) UnityEngine.Object.Destroy(kendiMesh);
        }
        /// <summary>
        /// Plain data holders with no logic in this class; Saha.t starts at -1.
        /// </summary>
        public class Saha { public float y, z, basZ, sure, aci; public float t = -1; }
        public class Yanla
        {
            public float t, e, aci, per, faz, dumanT;
            public List<Transform> arkalar;
            public float basZ = -128f;
            public float bitZ = -10f;
        }
    }
}
