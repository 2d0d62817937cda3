// Unity'nin yerine sahne: "Oyun_Kamerasi" ve Varliklar'ı taşıyan nesne, ilkellerden boş yer tutucu modellerle.
using System.Collections.Generic;
using System.Linq;
using Cevirme;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;

namespace Ornek
{
    /// <summary>
    /// Builds one Varliklar template out of primitive meshes the first time Kur runs and keeps it
    /// in static fields, so every later Kur only adds a camera and a fresh copy of that template.
    /// </summary>
    public static class OrnekSahne
    {
        /// <summary>
        /// Each name is both an entry of aracAd and the argument to Arac, so aracModel[i] always
        /// belongs to aracAd[i]; Arac reads the name itself, and a "motor" prefix gives two wheels
        /// while any name containing "pikap" gives a rear bed.
        /// </summary>
        static readonly string[] ARACLAR = { "golf", "motor1", "motor2", "motor3", "motor4", "sportback", "genis", "kupe3", "pikap3", "buyukpikap", "pikap2", "klasik", "luks", "basik2", "lukskupe", "arazi", "basik", "roadster", "tofas" };
        static readonly string[] MALZEMELER = { "Duman", "Parlama", "Yansima", "Spanzet", "Karpuz", "Plaka", "Yazi", "Asfalt", "AsfaltIslak", "Beton", "LambaCam", "Gok", "Toprak", "Cizgi", "Golge", "LambaBeton", "Galvaniz", "LambaBoya", "Yagmur", "Xray" };
        /// <summary>
        /// Material cache keyed by name; every VarlikKur starts it empty and M fills it, so all
        /// parts that ask for the same name share one Material.
        /// </summary>
        static Dictionary<string, Material> malz;
        /// <summary>
        /// Parent for every object Bos creates; VarlikKur sets it before the first Bos call, and it
        /// keeps pointing at the inactive holder afterwards.
        /// </summary>
        static Transform kutu;

        /// <summary>
        /// Kept between Kur calls; Unity's bool test on it is false once the object is destroyed,
        /// so a destroyed template is rebuilt on the next Kur.
        /// </summary>
        static Varliklar sablon;

        /// <summary>Sahneyi yükler: kamera ve dinleyici, Varliklar'ı taşıyan nesne. Modeller bir kez kurulur ve varlık olarak kalır.</summary>
        public static void Kur()
        {
            // Only the first call, or one made after the template was destroyed, builds the
            // models; later calls reuse them.
            if (!sablon) sablon = VarlikKur();
            var kam = new GameObject("Oyun_Kamerasi", typeof(Camera), typeof(AudioListener));
            kam.transform.position = new Vector3(0f, 3f, -14f);
            // The copy is a new root object, so it is active even though the template sits under
            // an inactive parent; the model fields point outside the copied hierarchy, so Unity
            // keeps them pointing at the shared models instead of cloning those.
            Object.Instantiate(sablon).name = "Varliklar";
        }

        /// <summary>Modeller etkin olmayan bir tutucunun altında durur: sahnede değil, varlık gibi.</summary>
        static Varliklar VarlikKur()
        {
            malz = new Dictionary<string, Material>();
            var tutucu = new GameObject("Varliklar_Modeller");
            // The holder is deactivated before any child is added, so every model under it is
            // inactive in the hierarchy and neither renders nor runs while it waits to be copied.
            tutucu.SetActive(false);
            EngineLoop.VarlikKoku = tutucu;
            kutu = tutucu.transform;

            // The Varliklar object also sits under the holder, so the template component itself
            // stays inactive until Kur instantiates it.
            var v = Bos("Varliklar").AddComponent<Varliklar>();
            v.aracAd = ARACLAR;
            v.aracModel = ARACLAR.Select(Arac).ToArray();
            // Sized like aracAd, with every slot left null.
            v.aracBilgi = new TextAsset[ARACLAR.Length];
            v.bariyer = Bariyer();
            // Kutu takes the x, y and z size of a body cube whose base stands on the root; the
            // cone gets a 0.35×0.7×0.35 box.
            v.koni = Kutu("koni", "Koni", 0.35f, 0.7f, 0.35f);
            v.duba = Kutu("duba", "Duba", 0.5f, 1f, 0.3f);
            // The warning cube is a child of the unscaled root, not of the body, so its 0.2 size
            // and 1.1 height are plain units and it sits just above the 1-unit-tall body.
            Parca(v.duba.transform, "Uyari", PrimitiveType.Cube, new Vector3(0f, 1.1f, 0f), Vector3.one * 0.2f, Isik("Uyari", new Color(1f, 0.6f, 0.1f)));
            v.kulube = Kulube();
            v.direk = Kutu("direk", "Galvaniz", 0.2f, 7f, 0.2f);
            // "polisArac" matches none of Arac's special cases, so it gets the default body, 4.4
            // long and 1.45 high, and the roof lights at 1.55 sit 0.1 above the cabin top.
            v.polisArac = Arac("polisArac");
            Parca(v.polisArac.transform, "Isik_K", PrimitiveType.Cube, new Vector3(-0.3f, 1.55f, 0f), new Vector3(0.4f, 0.12f, 0.2f), Isik("Isik_K", Color.red));
            Parca(v.polisArac.transform, "Isik_M", PrimitiveType.Cube, new Vector3(0.3f, 1.55f, 0f), new Vector3(0.4f, 0.12f, 0.2f), Isik("Isik_M", Color.blue));
            // Arac treats "cekici" like a pickup, so it is 1.8 high and the amber light at 2.1
            // sits above it.
            v.cekici = Arac("cekici");
            Parca(v.cekici.transform, "Isik_S", PrimitiveType.Cube, new Vector3(0f, 2.1f, 0.5f), new Vector3(0.5f, 0.12f, 0.2f), Isik("Isik_S", new Color(1f, 0.7f, 0f)));
            v.betonBariyer = Kutu("betonBariyer", "Beton", 0.6f, 0.8f, 2f);
            v.trafo = Kutu("trafo", "Beton", 1.5f, 2f, 1.2f);
            v.koli = Kutu("koli", "Koli", 0.5f, 0.4f, 0.4f);
            v.sandik = Kutu("sandik", "Sandik", 0.8f, 0.6f, 0.6f);
            v.kasa = Kutu("kasa", "Kasa", 0.5f, 0.3f, 0.35f);
            v.bavul = Kutu("bavul", "Bavul", 0.45f, 0.7f, 0.25f);
            v.polis = Polis();
            // M returns the cached instance for names already used, such as "Beton", so those
            // entries are the very materials on the models.
            v.malzemeler = MALZEMELER.Select(M).ToArray();
            v.dokular = new Texture2D[0];
            v.sonIslem = new VolumeProfile();
            // Each override is added with its default settings; nothing here changes their values.
            v.sonIslem.Add<ColorAdjustments>(); v.sonIslem.Add<Bloom>(); v.sonIslem.Add<Vignette>(); v.sonIslem.Add<FilmGrain>();
            return v;
        }

        static Material M(string ad)
        {
            // The first request for a name creates a URP Lit material named after it, and every
            // later request returns that same object.
            if (!malz.TryGetValue(ad, out var m)) malz[ad] = m = new Material(Shader.Find("Universal Render Pipeline/Lit")) { name = ad };
            return m;
        }
        /// <summary>
        /// Because materials are shared by name, the colour from the latest Isik call for a name is
        /// the one every user of that name shows.
        /// </summary>
        static Material Isik(string ad, Color c) { var m = M(ad); m.SetColor("_EmissionColor", c); return m; }

        static GameObject Parca(Transform ust, string ad, PrimitiveType tur, Vector3 yer, Vector3 boy, Material m, Quaternion? don = null)
        {
            var g = GameObject.CreatePrimitive(tur);
            g.name = ad;
            // With worldPositionStays false, the local position and scale set below apply as given
            // under the parent; without don, the part has no rotation.
            g.transform.SetParent(ust, false);
            g.transform.localPosition = yer; g.transform.localScale = boy;
            g.transform.localRotation = don ?? Quaternion.identity;
            g.GetComponent<MeshRenderer>().sharedMaterial = m;
            return g;
        }
        /// <summary>
        /// Every object made here is parented under kutu and so belongs to the inactive holder.
        /// </summary>
        static GameObject Bos(string ad) { var g = new GameObject(ad); g.transform.SetParent(kutu, false); return g; }
        static GameObject Kutu(string ad, string m, float x, float y, float z)
        {
            var g = Bos(ad);
            // The body cube is raised by half its height so its base sits on the root's origin:
            // Kutu("trafo", "Beton", 1.5, 2, 1.2) gives a cube 2 high centred at 1.
            Parca(g.transform, ad + "_govde", PrimitiveType.Cube, new Vector3(0f, y / 2f, 0f), new Vector3(x, y, z), M(m));
            return g;
        }

        /// <summary>Bir araç: gövde (Boya), cam, dört teker (motosiklette iki), önde iki far, arkada iki stop ve plaka.</summary>
        static GameObject Arac(string tip)
        {
            // The "motor" prefix and the "pikap" substring are checked separately, and "cekici"
            // also counts as a pickup.
            bool motor = tip.StartsWith("motor"), pikap = tip.Contains("pikap") || tip == "cekici";
            // u is the length along z, g the width along x, y the total height and r the wheel
            // radius; "pikap3" gives 5.3, 1.9, 1.8 and 0.34, and "roadster" gives 4, 1.8, 1.25 and
            // 0.34.
            float u = motor ? 2.1f : pikap ? 5.3f : tip == "arazi" ? 4.7f : tip == "roadster" ? 4f : 4.4f;
            float g = motor ? 0.8f : pikap || tip == "arazi" ? 1.9f : 1.8f;
            float y = motor ? 1.2f : pikap || tip == "arazi" ? 1.8f : tip == "roadster" ? 1.25f : 1.45f;
            float r = motor ? 0.32f : 0.34f;
            var k = Bos(tip).transform;
            // The body fills the band above the wheel axle: with the default y of 1.45 and r of
            // 0.34, y-r is 1.11, so the body is 0.61 high, centred at 0.67, and spans about 0.37
            // to 0.98.
            Parca(k, "Govde", PrimitiveType.Cube, new Vector3(0f, r + (y - r) * 0.3f, 0f), new Vector3(g, (y - r) * 0.55f, u), M("Boya"));
            if (!motor)
            {
                float kabin = pikap ? u * 0.35f : u * 0.5f, kz = pikap ? u * 0.2f : 0f;
                // A centre of y-0.2(y-r) and a height of 0.4(y-r) put the cabin's top exactly at
                // y, so the default cabin spans about 1.01 to 1.45; a pickup cabin is 0.35u long
                // and moved forward by 0.2u, which is 1.86 long at z 1.06 when u is 5.3.
                Parca(k, "Kabin", PrimitiveType.Cube, new Vector3(0f, y - (y - r) * 0.2f, kz), new Vector3(g * 0.9f, (y - r) * 0.4f, kabin), M("Cam"));
                // The bed is 0.4u long and centred at -0.28u; for u of 5.3 it runs from about
                // -2.54 to -0.42.
                if (pikap) Parca(k, "Kasa", PrimitiveType.Cube, new Vector3(0f, r + (y - r) * 0.6f, -u * 0.28f), new Vector3(g, 0.1f, u * 0.4f), M("Boya"));
                // The plate sits 0.01 behind the rear face at -u/2, so it does not share a plane
                // with the body; motorcycles get no cabin or plate.
                Parca(k, "Plaka", PrimitiveType.Quad, new Vector3(0f, r + 0.25f, -u / 2f - 0.01f), new Vector3(0.52f, 0.11f, 1f), M("Plaka"));
            }
            // Unity's cylinder stands along Y; turning it 90° about Z lays its axis along X,
            // across the vehicle.
            var ekseneDon = Quaternion.Euler(0f, 0f, 90f);
            // The cylinder is 2 units tall at scale 1, so a Y scale of 0.11 gives a tyre 0.22
            // wide, while 2r on X and Z gives a diameter of 2r.
            var tekerBoy = new Vector3(r * 2f, motor ? 0.06f : 0.11f, r * 2f);
            // Wheels are centred at height r so they touch y = 0; for the default car oz is
            // 2.2-0.34-0.45 = 1.41 and ox is 0.75.
            float ox = motor ? 0f : g / 2f - 0.15f, oz = u / 2f - r - 0.45f;
            foreach (var (ad, x, z) in motor
                ? new[] { ("Teker_O", 0f, oz), ("Teker_A", 0f, -oz) }
                : new[] { ("Teker_OL", -ox, oz), ("Teker_OR", ox, oz), ("Teker_AL", -ox, -oz), ("Teker_AR", ox, -oz) })
                Parca(k, ad, PrimitiveType.Cylinder, new Vector3(x, r, z), tekerBoy, M("Lastik"), ekseneDon);
            // Lambalar küre: sık noktaları AracSablon'un ızgarasında tek bölge olur.
            float lx = motor ? 0.28f : g / 2f - 0.3f;
            // s mirrors each lamp to both sides at ±lx, with headlights at +u/2 and stop lamps at
            // -u/2.
            foreach (float s in new[] { -1f, 1f })
            {
                Parca(k, "Far", PrimitiveType.Sphere, new Vector3(s * lx, r + 0.4f, u / 2f), new Vector3(0.22f, 0.12f, 0.06f), Isik("Far", new Color(1f, 0.95f, 0.8f)));
                Parca(k, "Stop", PrimitiveType.Sphere, new Vector3(s * lx, r + 0.5f, -u / 2f), new Vector3(0.22f, 0.12f, 0.06f), Isik("Stop", new Color(1f, 0f, 0f)));
            }
            return k.gameObject;
        }

        static GameObject Bariyer()
        {
            var g = Kutu("bariyer", "Bariyer", 0.4f, 1.1f, 0.4f);
            // The arm is offset so it reaches from -3.65 to -0.15 on x, beside the 0.4-wide post.
            var kol = Parca(g.transform, "Kol", PrimitiveType.Cube, new Vector3(-1.9f, 0.9f, 0f), new Vector3(3.5f, 0.1f, 0.1f), M("BariyerKol")).transform;
            // Parented to the scaled arm, so its local values are multiplied by the arm's
            // 3.5×0.1×0.1: the lamp ends up about 0.1×0.12×0.12 at x -1.58 from the arm's centre.
            Parca(kol, "KolLamba", PrimitiveType.Cube, new Vector3(-0.45f, 0.6f, 0f), new Vector3(0.03f, 1.2f, 1.2f), Isik("KolLamba", Color.red));
            return g;
        }

        static GameObject Kulube()
        {
            var g = Bos("kulube").transform;
            // These material names carry the "kulube__" prefix, so the cache keeps them apart from
            // other names.
            Parca(g, "Duvar", PrimitiveType.Cube, new Vector3(0f, 1.3f, 0f), new Vector3(2.4f, 2.6f, 2.4f), M("kulube__KulubeDuvar"));
            Parca(g, "Tabela", PrimitiveType.Cube, new Vector3(0f, 2.9f, -1.25f), new Vector3(1.8f, 0.4f, 0.05f), M("kulube__Tabela"));
            Parca(g, "Cati", PrimitiveType.Cube, new Vector3(0f, 2.7f, 0f), new Vector3(2.8f, 0.15f, 2.8f), M("kulube__Cati"));
            Parca(g, "IcIsik", PrimitiveType.Cube, new Vector3(0f, 2.5f, 0f), new Vector3(0.5f, 0.05f, 0.5f), Isik("kulube__IcIsik", Color.white));
            return g.gameObject;
        }

        static GameObject Polis()
        {
            var g = Bos("polis").transform;
            Parca(g, "Ayakkabi", PrimitiveType.Cube, new Vector3(0f, 0.05f, 0f), new Vector3(0.35f, 0.1f, 0.3f), M("Shoes"));
            Parca(g, "Govde", PrimitiveType.Cylinder, new Vector3(0f, 0.9f, 0f), new Vector3(0.45f, 0.8f, 0.3f), M("Yelek"));
            Parca(g, "Serit", PrimitiveType.Cube, new Vector3(0f, 1.1f, 0.16f), new Vector3(0.46f, 0.05f, 0.02f), M("Reflektor"));
            Parca(g, "Bas", PrimitiveType.Sphere, new Vector3(0f, 1.85f, 0f), Vector3.one * 0.25f, M("Ten"));
            var an = g.gameObject.AddComponent<Animation>();
            // Each clip is empty and stored under its own name, so playing one of these names
            // finds a clip but animates nothing.
            foreach (var k in new[] { "bekle", "dur", "gec", "sevinc" }) an.AddClip(new AnimationClip { name = k }, k);
            return g.gameObject;
        }
    }
}
