/*
 * Builds the cargo shown in a vehicle's bed, either as scattered prop crates, boxes and suitcases
 * or as one merged pile of watermelons. Kur looks up the bed dimensions for the vehicle type and
 * stores them in the static aktif, which KZ, KX and Spanzet read. It lazily builds a cache of prop
 * prefabs, each scaled to a target size. It then chooses a light load, a layered stack, or the
 * watermelon pile, and may finish by adding strap bars over the stack. Placement coordinates are
 * authored for a reference bed and remapped onto the active bed.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Cevirme
{
    public static class Yuk
    {
        /// <summary>
        /// Cache entry holding the prefab, a uniform scale that makes its largest side equal the
        /// requested size, an offset that centres it in x and z with its bottom at the parent
        /// origin, and its scaled size.
        /// </summary>
        private class E { public GameObject m; public float s; public Vector3 o, boy; }

        /// <summary>
        /// Bed floor height, front and back z of the bed, and bed half-width.
        /// </summary>
        private class Kasa { public float taban, z0, z1, x; }

        /// <summary>
        /// Stays null until the first Hazirla call fills it.
        /// </summary>
        private static Dictionary<string, E> esya;
        /// <summary>
        /// Keyed by vehicle type; a type missing here gets no cargo at all.
        /// </summary>
        private static readonly Dictionary<string, Kasa> KASALAR = new Dictionary<string, Kasa>
        {
            { "pikap",      new Kasa { taban = 0.63f,  z0 = 0.75f, z1 = 2.30f, x = 0.56f } },
            { "kamyonet",   new Kasa { taban = 0.63f,  z0 = 0.75f, z1 = 2.30f, x = 0.56f } },
            { "pikap3",     new Kasa { taban = 0.87f,  z0 = 0.96f, z1 = 2.46f, x = 0.55f } },
            { "buyukpikap", new Kasa { taban = 0.92f,  z0 = 1.01f, z1 = 2.80f, x = 0.63f } },
            { "pikap2",     new Kasa { taban = 0.806f, z0 = 1.034f, z1 = 2.518f, x = 0.602f } }
        };
        private static Mesh karpuzMesh;
        private static Kasa aktif;

        /// <summary>
        /// Linearly maps z from the reference range 0.75..2.30 onto the active bed's z0..z1; for
        /// pikap3, z=1.525 gives 0.96 + 0.5 × 1.5 = 1.71.
        /// </summary>
        private static float KZ(float z) { return aktif.z0 + (z - 0.75f) / 1.55f * (aktif.z1 - aktif.z0); }
        /// <summary>
        /// Only narrows: for pikap3 x is scaled by 0.55/0.56, while buyukpikap's 0.63 caps the
        /// factor at 1.
        /// </summary>
        private static float KX(float x) { return x * Mathf.Min(1f, aktif.x / 0.56f); }

        private static void Hazirla()
        {
            // Runs once, and every later vehicle reuses the same cache.
            if (esya != null) return;
            esya = new Dictionary<string, E>();
            Varliklar v = Varliklar.O;
            Ekle("koli", v.koli, 0.58f);   Ekle("sandik", v.sandik, 0.52f);
            Ekle("kasa", v.kasa, 0.50f);   Ekle("bavul", v.bavul, 0.60f);
        }
        private static void Ekle(string ad, GameObject m, float boy)
        {
            // A missing prefab leaves no entry, so Koy returns 0 for that type.
            if (!m) return;
            // A temporary instance is placed far below the scene only to measure its bounds.
            GameObject gecici = Object.Instantiate(m, new Vector3(0f, -600f, 0f), Quaternion.identity);
            Bounds b = Sahne.Sinir(gecici);
            Vector3 p = gecici.transform.position;
            // For example, bounds whose largest side is 1.16 give koli a scale of 0.58 / 1.16 =
            // 0.5.
            float k = boy / Mathf.Max(b.size.x, Mathf.Max(b.size.y, b.size.z));
            esya[ad] = new E {
                m = m, s = k,
                o = new Vector3(-(b.center.x - p.x) * k, -(b.min.y - p.y) * k, -(b.center.z - p.z) * k),
                boy = b.size * k
            };
            Object.Destroy(gecici);
        }
        /// <summary>
        /// Returns the placed item's scaled height so the caller can stack the next layer, or 0 for
        /// an uncached type; ry and rz are in radians.
        /// </summary>
        private static float Koy(Transform kok, string tur, float x, float y, float z, float ry = 0f, float rz = 0f)
        {
            if (!esya.TryGetValue(tur, out E e)) return 0f;
            Transform kok2 = new GameObject(tur).transform;
            kok2.SetParent(kok, false);
            // z is negated, so the bed runs along local -z.
            kok2.localPosition = new Vector3(KX(x), y, -KZ(z));
            kok2.localRotation = Quaternion.AngleAxis(-ry * Mathf.Rad2Deg, Vector3.up)
                               * Quaternion.AngleAxis(rz * Mathf.Rad2Deg, Vector3.forward);
            GameObject kendi = Object.Instantiate(e.m, kok2, false);
            kendi.transform.localPosition = e.o;
            kendi.transform.localRotation = Quaternion.identity;
            kendi.transform.localScale = Vector3.one * e.s;
            K.ColliderSil(kendi); K.Golge(kendi, true, true);
            return e.boy.y;
        }

        private static float R() { return UnityEngine.Random.value; }
        private static T Sec<T>(T[] l) { return l[UnityEngine.Random.Range(0, l.Length)]; }
        public static void Kur(Arac a)
        {
            // Random jitter in the range -0.25..0.25.
            float oynak() { return (R() - 0.5f) * 0.5f; }
            if (!KASALAR.TryGetValue(a.tip, out Kasa k)) return;
            aktif = k; Hazirla();
            Transform kok = a.fbx;
            // The watermelon load replaces every other kind of cargo.
            if (a.ozel != null && a.ozel.ad == "karpuz") { Karpuz(a, kok, k); return; }

            // A stack is used when the overload flag is true, the unsecured flag has any value, or
            // the special variant is tasinma.
            bool yigin = a.yukFazla == true || a.yukBagsiz.HasValue || a.ozel?.ad == "tasinma";
            if (!yigin)
            {
                // Light load: empty 35% of the time, otherwise a sandik and a kasa, plus a koli
                // half of the time.
                if (R() < 0.35f) return;
                Koy(kok, "sandik", -0.25f, k.taban, 1.0f, 0.1f, 0f);
                Koy(kok, "kasa", 0.28f, k.taban, 1.9f, -0.2f, 0f);
                if (R() < 0.5f) Koy(kok, "koli", 0.25f, k.taban, 1.05f, 0.3f, 0f);
                return;
            }
            bool bagsiz = a.yukBagsiz == true;
            // Three layers only when yukBagsiz is false and there is neither an overload nor
            // tasinma.
            int sira = a.yukFazla == true || a.ozel?.ad == "tasinma" || bagsiz ? 5 : 3;
            string[] turler = a.ozel?.ad == "tasinma"
                ? new string[] { "koli", "koli", "koli", "bavul" }
                : new string[] { "sandik", "kasa", "koli" };
            float yData = k.taban;
            for (int i = 0; i < sira; i++)
            {   float l = 0f;
                // The top layer has two slots, and lower layers have six in three rows.
                float[,] yerler = i == sira - 1
                    ? new float[,] { { -0.24f, 1.0f }, { 0.26f, 1.65f } }
                    : new float[,] { { -0.26f, 0.80f }, { 0.26f, 0.80f }, { -0.26f, 1.40f }, { 0.26f, 1.40f }, { -0.26f, 2.05f }, { 0.26f, 2.05f } };
                for (int j = 0; j < yerler.GetLength(0); j++)
                {
                    // On tasinma loads, the right-hand top slot is always a bavul.
                    string t = i == sira - 1 && a.ozel?.ad == "tasinma" && yerler[j, 0] > 0f ? "bavul" : Sec(turler);
                    // Unsecured loads get larger position and yaw jitter, and only their top layer
                    // is tilted.
                    float ey = Koy(kok, t,
                        yerler[j, 0] + (bagsiz ? oynak() * 0.25f : 0f), yData,
                        yerler[j, 1] + (bagsiz ? oynak() * 0.30f : 0f),
                        bagsiz ? oynak() * 2f : oynak() * 0.15f,
                        bagsiz && i == sira - 1 ? oynak() * 0.70f : 0f);
                    l = Mathf.Max(l, ey);
                }
                // The next layer starts at 0.96 of the tallest item, so layers overlap slightly; a
                // 0.5 item raises the next layer by 0.48.
                yData += l * 0.96f;
            }

            // Nullable comparisons are used here, so a null flag never equals false.
            if (a.yukBagsiz == false || (a.ozel?.ad == "tasinma" && !bagsiz) || a.yukFazla == false)
                Spanzet(kok, yData, k.taban);
        }

        private static void Spanzet(Transform kok, float ust, float taban)
        {
            Material m = Varliklar.O.M("Spanzet");
            // Scales strap width to the bed, capped at 1; pikap gives (0.56 + 0.04) / 0.6 = 1.
            float g = Mathf.Min(1, (aktif.x + 0.04f) / 0.6f);
            foreach (float z in new float[] { 1.0f, 1.65f })
            {
                // A top bar just above the stack, with side bars spanning from floor to top.
                Kutu(kok, m, new Vector3(0f, ust + 0.010f, -KZ(z)), new Vector3(1.20f * g, 0.012f, 0.05f));
                Kutu(kok, m, new Vector3(-0.6f * g, (ust + taban) / 2f, -KZ(z)), new Vector3(0.012f, ust - taban + 0.02f, 0.05f));
                Kutu(kok, m, new Vector3(0.6f * g, (ust + taban) / 2f, -KZ(z)), new Vector3(0.012f, ust - taban + 0.02f, 0.05f));
            }
        }
        private static void Kutu(Transform kok, Material m, Vector3 yer, Vector3 olcek)
        {
            // The primitive's collider is removed so straps have no physics.
            GameObject g = GameObject.CreatePrimitive(PrimitiveType.Cube); g.name = "Spanzet";
            K.ColliderSil(g);
            g.transform.SetParent(kok, false);
            g.transform.localPosition = yer;
            g.transform.localScale = olcek;
            g.GetComponent<MeshRenderer>().sharedMaterial = m;
        }

        private static void Karpuz(Arac a, Transform kok, Kasa k)
        {
            bool fazla = a.yukFazla == true;
            // The sphere mesh is taken once from a throwaway primitive and cached.
            if (!karpuzMesh)
            {
                GameObject p = GameObject.CreatePrimitive(PrimitiveType.Sphere);
                karpuzMesh = p.GetComponent<MeshFilter>().sharedMesh; Object.Destroy(p);
            }
            List<CombineInstance> parca = new List<CombineInstance>();
            // zYari is 16% longer than half the bed, so end rows keep a nonzero height.
            float enYari = Mathf.Min(0.45f, k.x - 0.11f), zOrta = (k.z0 + k.z1) / 2f, zYari = (k.z1 - k.z0) / 2f * 1.16f;
            // Columns step by enYari/1.5, which gives four (-e, -e/3, e/3, e); the +0.01 absorbs
            // float error.
            for (float x = -enYari; x <= enYari + 0.01f; x += enYari / 1.5f)
                for (float z = k.z0 + 0.15f; z <= k.z1 - 0.1f; z += 0.30f)
                {
                    // Equals 1 at the bed centre and falls to 0 along an ellipse with x radius 0.6
                    // and z radius zYari.
                    float p = 1f - Mathf.Min(1f, Mathf.Sqrt(x / 0.6f * (x / 0.6f) + (z - zOrta) / zYari * ((z - zOrta) / zYari)));
                    // The stack count per spot; p=0.5 on a normal load gives 1 + round(1.75) = 3.
                    int kat = 1 + Mathf.RoundToInt(p * (fazla ? 6.5f : 3.5f));
                    for (int j = 0; j < kat; j++)
                    {
                        // Odd layers are offset by 0.10 in x and z so melons nest.
                        Vector3 yer = new Vector3(
                            x + (R() - 0.5f) * 0.08f + (j % 2) * 0.10f, k.taban + 0.15f + j * 0.27f,
                            -(z + (R() - 0.5f) * 0.08f + (j % 2) * 0.10f));
                        Quaternion don = Quaternion.Euler(R() * 23f, R() * 180f, R() * 23f);
                        parca.Add(new CombineInstance { mesh = karpuzMesh, transform = Matrix4x4.TRS(yer, don, new Vector3(0.41f, 0.32f, 0.32f)) });
                    }
                }
            // 32-bit indices let the merged pile exceed 65,535 vertices.
            Mesh m = new Mesh { name = "KarpuzYigini", indexFormat = UnityEngine.Rendering.IndexFormat.UInt32 };
            m.CombineMeshes(parca.ToArray(), true, true);
            GameObject y = new GameObject("Karpuzlar"); y.transform.SetParent(kok, false);
            y.AddComponent<MeshFilter>().sharedMesh = m;
            y.AddComponent<MeshRenderer>().sharedMaterial = Varliklar.O.M("Karpuz");
            a.kendiMesh = m;
        }
    }
}
