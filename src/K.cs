/*
 * Shared scene helpers. K mirrors right-handed web coordinates and angles into Unity space, builds
 * colors from packed hex, scales colors in linear space, and applies collider, layer and shadow
 * settings to whole hierarchies. IsikYuva scales the emission of one material slot through a
 * property block, and Bul gathers every slot whose material name contains a given string. Parlama
 * flares sit in a static list; their static Dondur turns them to the camera each frame with parent
 * scale cancelled. YerIzi is a flat ground patch faded by opacity. Tarz holds two preset look
 * settings, chosen by name.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

namespace Cevirme
{
    public static class K
    {
        /// <summary>WEB sagcil (+x sag, +y yukari, +z ileri): Unity solcul.
        /// x kalir, z isaret degistirir (ayna). Tersi de odur.</summary>
        public static Vector3 W(float x, float y, float z) { return new Vector3(x, y, -z); }
        /// <summary>
        /// Applying the mirror twice gives back the input, e.g. (1,2,3) becomes (1,2,-3) and then
        /// (1,2,3) again.
        /// </summary>
        public static Vector3 W(Vector3 web) { return new Vector3(web.x, web.y, -web.z); }

        /// <summary>WEB acisi: pozitif sola donme. Unity'de dikey eksen yukari (+y),
        /// dolayisiyla saat yonunun tersi; hepsi bununla cevrilir, tek sigortadir.</summary>
        public static Quaternion Yaw(float a) { return Quaternion.Euler(0f, -a * Mathf.Rad2Deg, 0f); }

        /// <summary>
        /// Same conversion as Yaw: a is in radians and is negated, e.g. a = π/2 gives a Euler y of
        /// -90.
        /// </summary>
        public static Quaternion ModelYaw(float a) { return Quaternion.Euler(0f, -a * Mathf.Rad2Deg, 0f); }

        // 0xRRGGBB degerinden renk
        public static Color Hex(uint h, float a = 1f)
        {
            // Each byte is shifted down and masked, e.g. 0xFF8000 gives r 1, g 128/255 ≈ 0.502, b
            // 0.
            return new Color(((h >> 16) & 255) / 255f, ((h >> 8) & 255) / 255f, (h & 255) / 255f, a);
        }

        /// <summary>Shader degeri (linear renk bileseni) carpar, yayilmasi renk degerini degil.</summary>
        public static Color Carp(Color c, float k)
        {
            // The scaling happens on linear values and the result is converted back to gamma, with
            // alpha left as is; k = 2 doubles linear intensity, so the gamma value rises by less
            // than double.
            Color l = c.linear;
            return new Color(l.r * k, l.g * k, l.b * k, c.a).gamma;
        }

        public static float Rnd() { return Random.value; }
        /// <summary>
        /// Random.Range with ints excludes the upper bound, so the index runs from 0 to Count-1; an
        /// empty list has no valid index and the indexer throws.
        /// </summary>
        public static T Sec<T>(IList<T> l) { return l[Random.Range(0, l.Count)]; }

        public static void ColliderSil(GameObject g)
        {
            Collider[] cs = g.GetComponentsInChildren<Collider>();
            // Object.Destroy is deferred, so the colliders still exist for the rest of the current
            // frame.
            for (int i = 0; i < cs.Length; i++) Object.Destroy(cs[i]);
        }

        public static void Katman(GameObject g, int k)
        {
            // The true argument includes inactive children; the root's own Transform is in the
            // array too.
            Transform[] ts = g.GetComponentsInChildren<Transform>(true);
            for (int i = 0; i < ts.Length; i++) ts[i].gameObject.layer = k;
        }

        public static void Golge(GameObject g, bool at, bool al = true)
        {
            Renderer[] rs = g.GetComponentsInChildren<Renderer>(true);
            for (int i = 0; i < rs.Length; i++)
            {
                // at controls casting only; receiving follows al, which defaults to true.
                rs[i].shadowCastingMode = at ? ShadowCastingMode.On : ShadowCastingMode.Off;
                rs[i].receiveShadows = al;
            }
        }
    }

    /// <summary>Bir yuvadaki isik materyali.</summary>
    public class IsikYuva
    {
        public Renderer r;
        public int i;
        public Color taban;              // desen baska renk tasisa bile isigin rengi bu
        /// <summary>
        /// One block per slot, because the block is read and written for slot index i.
        /// </summary>
        MaterialPropertyBlock mpb = new MaterialPropertyBlock();
        /// <summary>
        /// Starts at -1 so the first Guc call always writes, unless k is itself -1.
        /// </summary>
        float son = -1f;

        public IsikYuva(Renderer r, int i)
        {
            this.r = r;
            this.i = i;
            Material m = r.sharedMaterials[i];
            // A missing material or one without an emission property falls back to white, so taban
            // * k stays defined.
            taban = m && m.HasProperty("_EmissionColor")
                ? m.GetColor("_EmissionColor") : Color.white;
        }

        public void Guc(float k)
        {
            if (!r || Mathf.Approximately(k, son)) return;   // MPB aktarimi ucuz degil; degisim yoksa gecme
            son = k;
            r.GetPropertyBlock(mpb, i);
            // The multiplication scales all four channels, alpha included.
            mpb.SetColor("_EmissionColor", taban * k);
            r.SetPropertyBlock(mpb, i);
        }

        /// <summary>Materyal adi ad parcasi tasiyan tum dilimler; bir degerle hepsi tutulur</summary>
        public static List<IsikYuva> Bul(GameObject g, string icerir)
        {
            List<IsikYuva> l = new List<IsikYuva>();
            Renderer[] rs = g.GetComponentsInChildren<Renderer>(true);
            for (int i = 0; i < rs.Length; i++)
            {
                Material[] m = rs[i].sharedMaterials;
                for (int k = 0; k < m.Length; k++)
                    if (m[k] && m[k].name.Contains(icerir)) l.Add(new IsikYuva(rs[i], k));
            }
            return l;
        }
    }

    /// <summary>Kameraya bakan nokta isik parlamasi.</summary>
    public class Parlama
    {
        static readonly MaterialPropertyBlock mpb = new MaterialPropertyBlock();
        public static readonly List<Parlama> Hepsi = new List<Parlama>();

        public Transform t;
        public MeshRenderer r;
        public Color renk;
        public float boy, guc, olcek = 1f;

        /// <summary>
        /// When dunya is true, yer is a world position and parenting keeps it; otherwise yer is
        /// taken as local to ust.
        /// </summary>
        public Parlama(Transform ust, Vector3 yer, Color renk, float boy, float guc, bool dunya = true)
        {
            GameObject o = GameObject.CreatePrimitive(PrimitiveType.Quad);
            o.name = "Parlama";
            K.ColliderSil(o);
            t = o.transform;
            t.SetParent(ust, dunya);
            if (dunya) t.position = yer; else t.localPosition = yer;
            r = o.GetComponent<MeshRenderer>();
            r.sharedMaterial = Varliklar.O.M("Parlama");
            r.shadowCastingMode = ShadowCastingMode.Off;
            r.receiveShadows = false;
            this.renk = renk;
            this.boy = boy;
            this.guc = guc;
            // Applies the starting power at scale 1, so the enabled state is correct from the
            // first frame.
            Ayarla(guc, 1f);
            Hepsi.Add(this);
        }

        /// <summary>guc emissive'i (bloom esigini asabilir); olcek yalniz gorunur boyutu</summary>
        public void Ayarla(float guc, float olcek)
        {
            this.guc = guc;
            this.olcek = olcek;
            if (!r) return;
            r.enabled = guc > 0.002f;                      // sona erdiginde pikselimse kalmasin
            // renk * guc can exceed 1 for bloom; alpha is then forced to 1.
            Color e = renk * guc;
            e.a = 1f;
            r.GetPropertyBlock(mpb);
            mpb.SetColor("_BaseColor", e);
            r.SetPropertyBlock(mpb);
        }

        public static void Dondur(Camera k)
        {
            Quaternion kk = k.transform.rotation;
            for (int i = Hepsi.Count - 1; i >= 0; i--)
            {
                Parlama p = Hepsi[i];
                if (!p.t) { Hepsi.RemoveAt(i); continue; }
                // Flares that are hidden or inside an inactive hierarchy keep their last rotation
                // and scale.
                if (!p.r.enabled || !p.t.gameObject.activeInHierarchy) continue;
                p.t.rotation = kk;
                // Example: boy 0.5, olcek 2 and parent lossyScale (2,2,2) give b = 1 and a local
                // scale of 0.5, so the world size is 1. The 0.0001 floor avoids dividing by a zero
                // scale.
                float b = p.boy * p.olcek;
                Vector3 ps = p.t.parent ? p.t.parent.lossyScale : Vector3.one;
                // ustun olcegi bolunur; gorunur boyut ustten bagimsiz kalir
                p.t.localScale = new Vector3(b / Mathf.Max(ps.x, 0.0001f), b / Mathf.Max(ps.y, 0.0001f), b / Mathf.Max(ps.z, 0.0001f));
            }
        }
    }

    /// <summary>Yere dusen yumusak isik hali.</summary>
    public class YerIzi
    {
        static readonly MaterialPropertyBlock mpb = new MaterialPropertyBlock();
        public MeshRenderer r;
        public Color renk;
        public float guc = 1f;

        /// <summary>webYer: WEB konumu;
        /// yerel konumlarda WEB koordinati dogrudan girilir</summary>
        public YerIzi(Transform ust, Vector3 webYer, float gen, float boy, Color renk,
            string malz = "Yansima", bool yerel = false)
        {
            GameObject o = GameObject.CreatePrimitive(PrimitiveType.Quad);
            o.name = "YerIzi";
            K.ColliderSil(o);
            o.transform.SetParent(ust, false);
            // With yerel the web coordinate goes in unmirrored as a local position; otherwise it
            // is mirrored by K.W and set as a world position.
            if (yerel) o.transform.localPosition = webYer; else o.transform.position = K.W(webYer);
            // The quad faces along z; 90° about x lays it in the ground plane.
            o.transform.localRotation = Quaternion.Euler(90f, 0f, 0f);  // yere yatik
            // gen sets the width; boy sets the quad's y, which lies along the ground after the
            // rotation.
            o.transform.localScale = new Vector3(gen, boy, 1f);
            r = o.GetComponent<MeshRenderer>();
            r.sharedMaterial = Varliklar.O.M(malz);
            r.shadowCastingMode = ShadowCastingMode.Off;
            r.receiveShadows = false;
            this.renk = renk;
            // Starts hidden until a caller gives an opacity above the threshold.
            Ayarla(0f);
        }

        public void Ayarla(float op)
        {
            if (!r) return;
            r.enabled = op > 0.003f;
            if (!r.enabled) return;
            Color c = renk; c.a = op;
            r.GetPropertyBlock(mpb);
            mpb.SetColor("_BaseColor", c);
            r.SetPropertyBlock(mpb);
        }
    }

    public class Tarz
    {
        /// <summary>
        /// Rain preset, also returned by Bul for any unknown name.
        /// </summary>
        public static readonly Tarz Yagmur = new Tarz
        {
            ad = "yagmur",
            sis = K.Hex(0x161A26), sisYog = 0.020f,
            // yukari da koyu: toprak sis bandi bittigi yerde sert bir cizgi atiyordu
            gokUst = K.Hex(0x04060C), yildiz = false, yagmur = true,
            ufuk = "ufuk_yagmur", ufukParlak = 0.09f, ufukDon = 0f, ufukTon = new Vector3(0.72f, 0.80f, 1.00f),
            yolRenk = K.Hex(0x5E5E64), yolPuruz = 0.3f,
            lamba = K.Hex(0xFFA04A), anaIsik = K.Hex(0xFFE6C8), anaGuc = 520f,
            ay = K.Hex(0x5A6A90), ayGuc = 0.25f,
            yansima = 0.75f, ortam = 0.22f
        };
        public static readonly Tarz Acik = new Tarz
        {
            ad = "acik",
            sis = K.Hex(0x0A1222), sisYog = 0.0085f,
            gokUst = K.Hex(0x010309), yildiz = true, yagmur = false,
            ufuk = "ufuk_acik", ufukParlak = 0.2f, ufukDon = 0.77f, ufukTon = new Vector3(0.6f, 0.74f, 1.00f),
            yolRenk = K.Hex(0x8A8A8E), yolPuruz = 1f,
            lamba = K.Hex(0xDFE9FF), anaIsik = K.Hex(0xEEF3FF), anaGuc = 760f,
            ay = K.Hex(0x8AA2D8), ayGuc = 0.55f,
            yansima = 0f, ortam = 0.16f
        };

        public string ad;
        public Color sis;
        public float sisYog;
        public Color gokUst;
        public bool yildiz, yagmur;
        public string ufuk;
        public float ufukParlak, ufukDon;
        public Vector3 ufukTon;                 // gokcizgisi parlaklik tonu
        public Color yolRenk;
        public float yolPuruz;
        public Color lamba, anaIsik;
        public float anaGuc;
        public Color ay;
        public float ayGuc, yansima, ortam;

        /// <summary>
        /// Any name other than "acik", null included, gives Yagmur.
        /// </summary>
        public static Tarz Bul(string ad) { return ad == "acik" ? Acik : Yagmur; }
    }
}
