/*
 * Builds a road checkpoint scene at runtime and then animates its lights. Kur must run first: it
 * publishes the instance in O, instantiates prefabs and materials from Varliklar.O, lays flat
 * quads for the roads, builds procedural street lamps, lights, a rain particle system and a
 * reflection probe, and keeps the pieces in fields and lists. Kare is then called every frame with
 * the clock, delta time and camera. It eases the barrier arm, pulses the police, tow truck, duba
 * and arm lights, and moves the rain with the camera. TarzUygula applies a Tarz style to fog, sky,
 * road material, light colours and intensities, ambient light and the probe, reading the lists Kur
 * filled.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

namespace Cevirme
{
    // === Ortam ===
    // Tüm sahne + ışık + yağmur + polis + çekici + ortam + tarz uygular.

    public class Sahne : MonoBehaviour
    {
        /// <summary>
        /// Set by Kur, so it holds whichever instance ran Kur last.
        /// </summary>
        public static Sahne O;
        /// <summary>
        /// Replaced by TarzUygula; Kare reads its yansima strength and yagmur flag every frame.
        /// </summary>
        public Tarz tarz = Tarz.Yagmur;
        /// <summary>
        /// Sign applied to the barrier angle in Kare. It stays -1 unless Kur finds a "Kol" child,
        /// and is then set to +1 or -1 by the side of the hinge the arm extends toward.
        /// </summary>
        float kolYon = -1f;

        /// <summary>
        /// Light slots named "KolLamba" found under the barrier; Kare blinks them on a 0.8 s cycle.
        /// </summary>
        public readonly List<IsikYuva> kolLamba = new List<IsikYuva>();
        /// <summary>
        /// One entry per warning duba: its light slots, its glow sprite and a phase offset f (i *
        /// 0.37 s) so the four dubas do not blink in step.
        /// </summary>
        public readonly List<(List<IsikYuva> yuva, Parlama benek, float f)> dubalar =
            new List<(List<IsikYuva>, Parlama, float)>();

        /// <summary>
        /// Parallel with yansimaGuc: Yansima appends to both, and TarzUygula reads them with the
        /// same index, so an entry must never be added to only one of them.
        /// </summary>
        public readonly List<YerIzi> yansimalar = new List<YerIzi>();   // kaldırım isik yansıması
        readonly List<float> yansimaGuc = new List<float>();
        public readonly List<Parlama> lambaParlama = new List<Parlama>(); // lamba parlamaları
        public readonly List<YerIzi> lambaHavuz = new List<YerIzi>();     // lamba altı toprak havuzu
        /// <summary>
        /// References to entries that also sit in yansimalar, so TarzUygula can recolour the lamp
        /// reflections without touching duba or hut reflections.
        /// </summary>
        public readonly List<YerIzi> lambaYansima = new List<YerIzi>();   // lamba yansıması
        /// <summary>
        /// Only quads built with the dry asfalt material are recorded here (Yol and KarsiYol);
        /// TarzUygula swaps these between dry and wet asphalt.
        /// </summary>
        readonly List<MeshRenderer> yollar = new List<MeshRenderer>();

        public Light ana, dolgu, ay, polisK, polisM;
        /// <summary>
        /// Layer number left out of the reflection probe's culling mask.
        /// </summary>
        public const int ARAC_KATMANI = 8;
        public Transform bariyerKol;                        // kavşaktaki bariyer döner
        /// <summary>
        /// Pivot rotation captured at setup; Kare applies the barrier angle relative to this.
        /// </summary>
        Quaternion kolTaban;

        public List<IsikYuva> polisIsikK, polisIsikM, cekiciIsik;
        public Parlama polisParK, polisParM, cekiciPar;
        public YerIzi polisYanK, polisYanM;
        public GameObject polisArac, cekici;
        /// <summary>
        /// Ground position of the police car. It drives the car placement, both siren point lights,
        /// the fallback glow positions and the ground reflections.
        /// </summary>
        public Vector3 polisAracWeb;
        ParticleSystem yagmur;
        ReflectionProbe prob;
        Material asfalt, asfaltIslak, beton, lambaCam, gok;

        /// <summary>
        /// Angles in radians (Kare converts with Rad2Deg); Kare eases bariyerAci toward
        /// bariyerHedef.
        /// </summary>
        public float bariyerAci = 0f, bariyerHedef = 0f;

        /// <summary>
        /// Static, so one signature material and font are shared by every Sahne and created only
        /// once.
        /// </summary>
        static Material imzaMalz;
        static Font imzaFont;

        /// <summary>
        /// LAMBA_BOY sets the glow height above lamp roots; LAMBA_KOL is the horizontal distance
        /// from pole to lamp head, used both for the housing position and the glow position.
        /// </summary>
        const float LAMBA_BOY = 9f;
        const float LAMBA_KOL = 2.35f;
        /// <summary>
        /// Lazily built in YolLambasi and reused by every lamp after the first.
        /// </summary>
        static Mesh koni, boru;

        /// <summary>
        /// Turns a base value into a light intensity as i3 * d^0.4 / PI. Example: i3 = 260, d = 9.5
        /// gives 260 * 2.46 / 3.14 ≈ 204; i3 = 60, d = 3 gives about 29.6.
        /// </summary>
        public static float IsikCevir(float i3, float d)
        {
            return i3 * Mathf.Pow(d, 0.4f) / Mathf.PI;
        }

        public float SisTaban => tarz.sisYog;

        // --- kurulum ---

        public void Kur()
        {
            O = this;
            // Varliklar.O must exist before Kur. M returns shared materials, so later SetColor
            // calls in TarzUygula change every renderer that uses them.
            Varliklar v = Varliklar.O;
            asfalt = v.M("Asfalt");
            asfaltIslak = v.M("AsfaltIslak");
            beton = v.M("Beton");
            lambaCam = v.M("LambaCam");
            gok = v.M("Gok");

            // Yol
            const float MY = -1.85f;
            // Arguments are centre x, height, centre z, width along x and length along z. The
            // small height offsets stack decals over the ground (ground -0.02, road 0, markings
            // 0.012 to 0.013) to keep coplanar quads from fighting.
            Duzlem("Yol", asfalt, -1.825f, 0f, -130f, 9.15f, 300f);
            Duzlem("Apron", beton, 8.75f, 0.01f, -6f, 12f, 30f);
            Duzlem("Zemin", v.M("Toprak"), 0f, -0.02f, 0f, 800f, 800f);
            Duzlem("KarsiYol", asfalt, -13.2f, 0.003f, -130f, 9f, 300f);

            // Yol çizgileri
            Material cizgi = v.M("Cizgi");
            // 40 dashes 3 m long, one every 7.5 m from z = 6 down to z = -286.5.
            for (int i = 0; i < 40; i++)                    // ortadaki kesikli çizgi
                Duzlem("Kesik", cizgi, MY, 0.012f, 6f - i * 7.5f, 0.14f, 3f);
            Duzlem("Kenar", cizgi, 1.85f, 0.012f, -130f, 0.16f, 300f);
            // Outer edge line at MY - 3.65 = -5.5, mirroring the line at 1.85 about the centre
            // line.
            Duzlem("Kenar", cizgi, MY - 3.65f, 0.012f, -130f, 0.16f, 300f);
            Duzlem("DurCizgisi", cizgi, 0f, 0.013f, -1.4f, 3.4f, 0.45f);

            // Bariyer — kol menteşesinin çevresinde döner
            GameObject bar = Koy(v.bariyer, 2.4f, YOL.bariyerZ, Mathf.PI);
            // If the barrier model has no "Kol" child, bariyerKol stays null and Kare never
            // rotates anything.
            Transform kol = Bul(bar.transform, "Kol");
            if (kol)
            {
                Bounds koz = kol.GetComponentInChildren<Renderer>().bounds;
                Vector3 roloc = kol.parent.position;
                // The hinge is whichever x edge of the arm's bounds lies closer to the arm's
                // parent. Example: parent at x 2.4, arm bounds 2.5 to 6.0, so the hinge is 2.5;
                // the centre 4.25 lies beyond it, so kolYon = +1.
                float menteYerel = Mathf.Abs(koz.min.x - roloc.x)
                                 < Mathf.Abs(koz.max.x - roloc.x) ? koz.min.x : koz.max.x;
                kolYon = Mathf.Sign(koz.center.x - menteYerel);      // kolun uzandığı yön
                // A new pivot is placed at the hinge and the arm is reparented with world pose
                // kept, so rotating the pivot swings the arm about its hinge instead of its
                // centre.
                GameObject eksen = new GameObject("KolEkseni");
                Transform et = eksen.transform;
                et.SetParent(kol.parent, false);
                et.position = new Vector3(menteYerel, koz.center.y, koz.center.z);
                kol.SetParent(et, true);
                // Dolap tepesi: kol dışındaki parçaların en yüksek noktası
                float doTepe = 0f;
                // Top of the cabinet is the highest renderer bound among the barrier parts that
                // are not under the new pivot.
                foreach (Renderer rr in et.parent.GetComponentsInChildren<Renderer>())
                    if (!rr.transform.IsChildOf(et)) doTepe = Mathf.Max(doTepe, rr.bounds.max.y);
                // Falls back to 1 m when no other part was found or none rises above zero.
                if (doTepe <= 0f) doTepe = 1f;
                float kY = koz.center.y;
                // An arm sitting low on the cabinet is lifted to 92% of the cabinet top. Example:
                // top 1.2 m, arm centre 0.5 m (< 0.72), so the pivot moves up 0.604 m and the arm
                // centre ends at 1.104 m.
                if (kY < doTepe * 0.6f)                          // dolap dibindeyse havaya al
                    et.position += Vector3.up * (doTepe * 0.92f - kY);
                Debug.Log($"DRAVOLIN bariyer: dolap üstü {doTepe:0.00} m, kol {kY:0.00} m → {et.position.y:0.00} m");
                bariyerKol = et;
                // Captured after the lift, so Kare's rotations start from the raised pose.
                kolTaban = et.rotation;
            }
            kolLamba.AddRange(IsikYuva.Bul(bar, "KolLamba"));

            // Koniler
            float X = MY;
            // Eight cones on the centre line, one every 3.2 m from z = -11.4 to -33.8.
            for (int i = 0; i < 8; i++)
                Koy(v.koni, X, -11.4f - i * 3.2f, 0f);
            // Four cones at x 2.35 from z 2.2 to 10.0.
            for (int i = 0; i < 4; i++)
                Koy(v.koni, 2.35f, 2.2f + i * 2.6f, 0f);

            // Uyarı dubaları
            float[,] dizi = {{X, -10.1f}, {X, -16f}, {X, -26f}, {2.45f, -6f}};
            // Each duba gets its "Uyari" light slots, an amber glow 1.12 m up and a ground
            // reflection; the phase offsets come out as 0, 0.37, 0.74 and 1.11 s.
            for (int i = 0; i < 4; i++)
            {
                float dx = dizi[i, 0], dz = dizi[i, 1];
                List<IsikYuva> y = IsikYuva.Bul(Koy(v.duba, dx, dz, 0f), "Uyari");
                Parlama b = new Parlama(transform, K.W(dx, 1.12f, dz),
                    K.Hex(0xFFA020), 1.1f, 1f, true);
                dubalar.Add((y, b, i * 0.37f));
                Yansima(dx, dz, K.Hex(0xFFA020), 0.9f, 5f);   // dubaların ışığı kaldırıma
            }

            // Kulube
            GameObject kulube = Koy(v.kulube, 3.85f, -10.5f, -0.45f);
            K.Golge(kulube, true, true);

            // Runs after the hut is placed and rotated, because it measures in the hut's local
            // space and aims the text toward a world point on the road.
            KKImza(kulube);

            // Kulube'nin içi ışığı
            new Parlama(transform, K.W(3.3f, 3.25f, -11.6f), K.Hex(0x3A6BFF), 3.2f, 0.45f, true);
            Yansima(2.65f, -10f, K.Hex(0xFFB070), 1.2f, 4f);

            // Direkler ve spot'lar
            for (int i = 0; i < 2; i++)
            {
                // Two poles, each taking its position and yaw (radians) from the same index.
                float dx = new[] { 2.85f, -6.30f }[i], dz = new[] { -5.6f, 2.5f }[i];
                float dry = new[] { -2f, 2.6f }[i];
                Koy(v.direk, dx, dz, dry);
                // The spot glow sits 0.22 m from the pole along its yaw at 6.75 m. Example: yaw -2
                // gives an offset of about (-0.20, -0.09).
                Vector3 ucU = new Vector3(0.22f * Mathf.Sin(dry) + dx, 6.75f, 0.22f * Mathf.Cos(dry) + dz);
                new Parlama(transform, K.W(ucU), Color.white, 2.6f, 0.9f, true);
            }

            // Polis
            polisAracWeb = new Vector3(4.15f, 0f, -17.5f);
            polisArac = Koy(v.polisArac, polisAracWeb.x, polisAracWeb.z, Mathf.PI - 0.3f);
            K.Golge(polisArac, true, true);
            // Blob shadow 2.0 m wide and 4.7 m long under the police car.
            BlobGolge(polisArac.transform, 2.0f, 4.7f);
            polisIsikK = IsikYuva.Bul(polisArac, "Isik_K");
            polisIsikM = IsikYuva.Bul(polisArac, "Isik_M");
            // Siren point lights 0.3 m either side of the car at 2.2 m; Nokta starts them at zero
            // intensity and Kare drives them.
            polisK = Nokta("PolisK", K.Hex(0xFF1020), K.W(polisAracWeb.x - 0.3f, 2.2f, polisAracWeb.z));
            polisM = Nokta("PolisM", K.Hex(0x1040FF), K.W(polisAracWeb.x + 0.3f, 2.2f, polisAracWeb.z));
            // Polis parlamasının dünya konumu, önce asıl araçtan okunur
            Vector3 P(string ad, float dx, float dz)
            {
                // Asıl araçtan aranır; bulunamazsa sabit yerden yedek
                Transform isik = Bul(polisArac.transform, ad);
                Renderer rn = isik ? isik.GetComponentInChildren<Renderer>() : null;
                if (!rn) return K.W(polisAracWeb.x + dx, 1.62f, polisAracWeb.z + dz);
                return rn.bounds.center + Vector3.up * 0.06f;
            }
            polisParK = new Parlama(transform, P("Isik_K", -0.25f, 0.1f),
                K.Hex(0xFF2020), 1.6f, 0.15f, true);
            polisParM = new Parlama(transform, P("Isik_M", 0.25f, -0.1f),
                K.Hex(0x2050FF), 1.6f, 0.15f, true);
            // Red and blue ground reflections, 1.6 by 9 m, centred 4.65 m along z from the car.
            polisYanK = new YerIzi(transform,
                new Vector3(polisAracWeb.x - 0.5f, 0.02f, polisAracWeb.z + 1.5f + 3.15f),
                1.6f, 9f, K.Hex(0xFF2020), "Yansima", false);
            polisYanM = new YerIzi(transform,
                new Vector3(polisAracWeb.x + 0.4f, 0.02f, polisAracWeb.z + 1.5f + 3.15f),
                1.6f, 9f, K.Hex(0x2050FF), "Yansima", false);

            // Çekici
            cekici = Koy(v.cekici, -6.9f, -21f, Mathf.PI + 0.06f);
            K.Golge(cekici, true, true);
            // World-aligned bounds of the placed tow truck: the shorter horizontal side plus 0.3 m
            // sets the shadow width, the longer side plus 0.4 m its length.
            Bounds cb = Sinir(cekici);
            BlobGolge(cekici.transform, Mathf.Min(cb.size.x, cb.size.z) + 0.3f,
                Mathf.Max(cb.size.x, cb.size.z) + 0.4f);
            cekiciIsik = IsikYuva.Bul(cekici, "Isik_S");
            {
                // Uses the beacon part's bounds centre 0.1 m up, or a fixed point above the truck
                // when no "Isik_S" part exists.
                Transform k = Bul(cekici.transform, "Isik_S");
                Vector3 dunyaS = k ? k.GetComponentInChildren<Renderer>().bounds.center
                                     + Vector3.up * 0.1f : K.W(-6.9f, 2.1f, -21f);
                cekiciPar = new Parlama(transform, dunyaS, K.Hex(0xFF9A10), 1.5f, 0.2f, true);
            }

            // --- Refüj: beton bariyer dizisi ---
            GameObject beton_bar = UnityEngine.Object.Instantiate(v.betonBariyer);
            Bounds bab = Sinir(beton_bar);
            UnityEngine.Object.Destroy(beton_bar);
            bool uzunX = bab.size.x > bab.size.z;
            // Segments are spaced at 99.5% of their long side so neighbours overlap slightly. A
            // prefab that is long along x is turned 90° so its long side runs along the road, and
            // the row runs from z = 14 down past -150.
            float bpitch = Mathf.Max(bab.size.x, bab.size.z) * 0.995f;
            Transform refuj = new GameObject("Refuj").transform;
            refuj.SetParent(transform);
            for (float z = 14f; z > -150f; z -= bpitch)
                K.Golge(UnityEngine.Object.Instantiate(v.betonBariyer,
                    K.W(-8.2f, 0f, z), Quaternion.Euler(0f, uzunX ? 90f : 0f, 0f), refuj),
                    true, true);

            // Yol lambaları
            for (int i = 0; i < 7; i++)
            {
                // Seven lamps on the near side at x 4.15, from z = -24 to -180 every 26 m. Each
                // glow sits at x 1.8 (4.15 - LAMBA_KOL) and 9.32 m up.
                float z = -24 - i * 26;
                YolLambasi(4.15f, z);
                Vector3 u = new Vector3(1.8f, LAMBA_BOY + 0.32f, z);
                lambaParlama.Add(new Parlama(transform, K.W(u), K.Hex(0xFFA040), 2.6f, 0.35f, true));
                // Lamba altı toprak havuzu
                YerIzi h = new YerIzi(transform, new Vector3(u.x, 0.015f, z), 11f, 11f,
                    K.Hex(0xFFA040), "Parlama", false);
                // 0.55 is the same strength TarzUygula later reapplies to every pool.
                h.Ayarla(0.55f);
                lambaHavuz.Add(h);
                Yansima(u.x, z + 4f, K.Hex(0xFFA040), 1.8f, 14f);
                // Yansima has just appended the lamp's reflection, so the last element of
                // yansimalar is that reflection.
                lambaYansima.Add(yansimalar[yansimalar.Count - 1]);
            }

            // Trafo
            Koy(v.trafo, 7.55f, -3.5f, -Mathf.PI / 2);

            // Harita — kavşağın etrafını saran arazi
            if (v.harita) {
                // The surrounding map is optional; without it only the built quads and props
                // remain.
                GameObject har = UnityEngine.Object.Instantiate(v.harita, Vector3.zero, Quaternion.identity, gameObject.transform);
                har.name = "Harita";
                K.Golge(har, false, true);
                foreach (Renderer rh in har.GetComponentsInChildren<Renderer>()) {
                    // Ağaçlar ve otlar gölge almaz
                    if (rh.name.StartsWith("Orman") || rh.name.StartsWith("Ot_")) rh.receiveShadows = false;
                }
            }

            // Karşı taraftaki lambalar (ters yönde)
            for (int i = 0; i < 7; i++)
            {
                // Opposite-side lamps stand at x -20.3 from z = -11 to -167, on roots raised 0.1 m
                // and turned 180° so their arms reach toward +x. Their glows therefore sit at
                // -20.3 + 2.35 = -17.95.
                float z = -11 - i * 26;
                YolLambasi(-20.3f, z, 0.1f, true);
                Vector3 u = new Vector3(-20.3f + LAMBA_KOL, LAMBA_BOY + 0.42f, z);
                lambaParlama.Add(new Parlama(transform, K.W(u), K.Hex(0xFFA040), 2.6f, 0.35f, true));
                YerIzi h = new YerIzi(transform, new Vector3(u.x - 0.5f, 0.14f, z), 13f, 13f,
                    K.Hex(0xFFA040), "Parlama", false);
                // TarzUygula sets every pool to 0.55, so this 0.5 lasts only until a style is
                // applied.
                h.Ayarla(0.5f);
                lambaHavuz.Add(h);
                Yansima(u.x, z + 4f, K.Hex(0xFFA040), 1.8f, 14f);
                lambaYansima.Add(yansimalar[yansimalar.Count - 1]);
            }

            // Işıklar
            ay = new GameObject("Ay").AddComponent<Light>();
            ay.transform.SetParent(transform);
            ay.type = LightType.Directional;
            ay.shadows = LightShadows.None;
            // The moon's forward is the normalised opposite of K.W(-30, 40, -20), and it casts no
            // shadows.
            ay.transform.rotation = Quaternion.LookRotation(-(K.W(-30f, 40f, -20f)).normalized);

            // Half-angle 0.62 rad gives a 71° cone; a softness of 0.55 leaves an inner cone of
            // about 32°. This is the only light here with shadows enabled.
            ana = Spot("Ana", K.W(2.55f, 6.8f, -5.3f), K.W(-0.6f, 0f, -3f),
                0.62f, 0.55f, 40f);
            ana.shadows = LightShadows.Soft;
            ana.shadowResolution = LightShadowResolution.VeryHigh;
            ana.shadowBias = 0.02f;
            ana.shadowNormalBias = 0.3f;
            ana.shadowNearPlane = 2f;
            ana.shadowStrength = 1f;
            dolgu = Spot("Dolgu", K.W(-6.1f, 6.7f, 2.2f), K.W(-1.2f, 0f, -6f), 0.7f, 0.7f, 34f);
            // Set again in TarzUygula, with the OtoTest multiplier applied there.
            dolgu.intensity = IsikCevir(260f, 9.5f);

            yagmur = YagmurKur();

            // A realtime probe that updates only when RenderProbe is called, which TarzUygula does
            // after each style change. NoTimeSlicing renders all faces in that one call.
            prob = new GameObject("YansimaSondasi").AddComponent<ReflectionProbe>();
            prob.transform.SetParent(transform);
            prob.transform.position = K.W(-0.5f, 1.2f, -5f);
            prob.mode = ReflectionProbeMode.Realtime;
            prob.refreshMode = ReflectionProbeRefreshMode.ViaScripting;
            prob.timeSlicingMode = ReflectionProbeTimeSlicingMode.NoTimeSlicing;
            prob.size = new Vector3(40f, 30f, 70f);
            prob.boxProjection = false;
            prob.resolution = 512;
            prob.hdr = true;
            prob.importance = 1;
            // Excludes the vehicle layer and layer 5, Unity's UI layer.
            prob.cullingMask = ~((1 << ARAC_KATMANI) | (1 << 5));  // araçlar ve UI probe'a girmez
            prob.farClipPlane = 600f;
            prob.intensity = 1f;
        }

        // Kulubenin tabelasına imza yazısı
        void KKImza(GameObject kulube)
        {
            Transform kt = kulube.transform;
            Matrix4x4 yerel = kt.worldToLocalMatrix;
            Dictionary<string, Bounds> parcalar = new Dictionary<string, Bounds>();
            // Inactive children are included in the search.
            foreach (MeshRenderer mr in kulube.GetComponentsInChildren<MeshRenderer>(true))
            {
                MeshFilter mf = mr.GetComponent<MeshFilter>();
                Mesh mesh = mf ? mf.sharedMesh : null;
                if (!mesh) continue;
                Material[] malz = mr.sharedMaterials;
                // Maps mesh space into the hut's local space, so every part is measured in one
                // frame.
                Matrix4x4 mat = yerel * mr.transform.localToWorldMatrix;
                for (int s = 0; s < malz.Length && s < mesh.subMeshCount; s++)
                {
                    if (!malz[s]) continue;
                    // The " (Instance)" suffix is removed, so instanced and shared materials are
                    // keyed under the same name.
                    string ad = malz[s].name.Replace(" (Instance)", "");
                    Bounds sb = mesh.GetSubMesh(s).bounds;
                    // The three low bits of c pick the sign on x, y and z. Example: c = 5 (binary
                    // 101) gives the corner (+x, -y, +z).
                    for (int c = 0; c < 8; c++)
                    {
                        Vector3 kose = mat.MultiplyPoint3x4(sb.center + Vector3.Scale(sb.extents,
                            new Vector3((c & 1) == 0 ? -1 : 1, (c & 2) == 0 ? -1 : 1, (c & 4) == 0 ? -1 : 1)));
                        // Bounds is a struct, so the enlarged copy must be written back into the
                        // dictionary.
                        if (parcalar.TryGetValue(ad, out Bounds b))
                        {
                            b.Encapsulate(kose);
                            parcalar[ad] = b;
                        }
                        else parcalar[ad] = new Bounds(kose, Vector3.zero);
                    }
                }
            }
            foreach (KeyValuePair<string, Bounds> p in parcalar)
                Debug.Log($"DRAVOLIN imza parça {p.Key}: merkez {p.Value.center} boyut {p.Value.size}");

            // Both the sign and the wall parts are required; without either, a warning is logged
            // and no text is placed.
            if (!parcalar.TryGetValue("kulube__Tabela", out Bounds tabela) ||
                !parcalar.TryGetValue("kulube__KulubeDuvar", out Bounds duvar))
            {
                Debug.LogWarning("DRAVOLIN imza: tabela / duvar bulunamadı");
                return;
            }
            // The sign's thinnest horizontal axis is taken as its facing. It is flipped if needed
            // so it points toward the road point at z = -10.5.
            bool xInce = tabela.size.x < tabela.size.z;
            Vector3 yuz = xInce ? Vector3.right : Vector3.forward;
            Vector3 yola = kt.InverseTransformPoint(K.W(0f, tabela.center.y, -10.5f)) - tabela.center;
            if (Vector3.Dot(yuz, yola) < 0f) yuz = -yuz;
            // The band runs from the roof underside down to the top of the inner light. When a
            // part is missing, or the band is under 8 cm, a 0.3 m band is used instead.
            float ust = parcalar.TryGetValue("kulube__Cati", out Bounds cati) ? cati.min.y : tabela.min.y;
            float alt = parcalar.TryGetValue("kulube__IcIsik", out Bounds icIsik) ? icIsik.max.y : ust - 0.3f;
            if (ust - alt < 0.08f) alt = ust - 0.3f;
            // Coordinate of the wall face along yuz. Example: yuz = -x, wall centre x 1.0 with
            // extent 0.6 gives -0.4, which is the face at x = 0.4.
            float yuzey = Vector3.Dot(yuz, duvar.center)
                        + Vector3.Dot(new Vector3(Mathf.Abs(yuz.x), Mathf.Abs(yuz.y), Mathf.Abs(yuz.z)), duvar.extents);
            float en = xInce ? duvar.size.z : duvar.size.x;
            Vector3 yer = new Vector3(duvar.center.x, (ust + alt) * 0.5f, duvar.center.z);
            // Slides the position along yuz onto the wall face plus 1.2 cm, so the text sits just
            // in front of the surface.
            yer += yuz * (yuzey - Vector3.Dot(yuz, yer) + 0.012f);
            // Text height is 62% of the band, capped at 0.2 m.
            float boy = Mathf.Min((ust - alt) * 0.62f, 0.2f);
            Debug.Log($"DRAVOLIN imza: yer {yer} şerit {alt:F2}–{ust:F2} yüz {yuz} en {en:F2}");

            if (!imzaFont) imzaFont = Resources.GetBuiltinResource<Font>("LegacyRuntime.ttf");
            // Requests the glyphs at this size and style so they exist in the font atlas before
            // the TextMesh builds its mesh.
            imzaFont.RequestCharactersInTexture("studyo.example", 96, FontStyle.Bold);
            if (!imzaMalz)
            {
                imzaMalz = new Material(Varliklar.O.M("Yazi")) { name = "KKImza" };
                imzaMalz.mainTexture = imzaFont.material.mainTexture;
                imzaMalz.SetFloat("_Parlak", 1.7f);
                // Requesting characters can rebuild the font atlas into a new texture; this
                // handler points the material at it. It sits inside the material guard, so it is
                // registered only once.
                Font.textureRebuilt += f =>
                {
                    if (f == imzaFont && imzaMalz) imzaMalz.mainTexture = f.material.mainTexture;
                };
            }

            GameObject iz = new GameObject("KKImza");
            iz.transform.SetParent(kt, false);
            iz.transform.localPosition = yer;
            // Forward points into the wall, so the readable side of the text faces outward along
            // yuz.
            iz.transform.localRotation = Quaternion.LookRotation(-yuz, Vector3.up);
            TextMesh tm = iz.AddComponent<TextMesh>();
            tm.font = imzaFont;
            tm.fontSize = 96;
            tm.fontStyle = FontStyle.Bold;
            tm.characterSize = 0.01f;
            tm.anchor = TextAnchor.MiddleCenter;
            tm.alignment = TextAlignment.Center;
            tm.color = new Color(1f, 0.93f, 0.8f, 1f);
            tm.text = "studyo.example";
            MeshRenderer rn = iz.GetComponent<MeshRenderer>();
            rn.sharedMaterial = imzaMalz;
            rn.shadowCastingMode = ShadowCastingMode.Off;
            rn.receiveShadows = false;
            Bounds lb = rn.localBounds;
            // The scale is the smaller of two fits: 80% of the wall width, or the target height
            // against 72% of the glyph box. Example: en 2, box 0.8 × 0.5, boy 0.2 gives min(2.0,
            // 0.556) = 0.556. The 0.0001 floor avoids dividing by zero.
            float olcek = Mathf.Min(en * 0.8f / Mathf.Max(lb.size.x, 0.0001f),
                boy / Mathf.Max(lb.size.y * 0.72f, 0.0001f));
            iz.transform.localScale = new Vector3(olcek, olcek, 1f);
        }

        // --- yardımcılar ---

        GameObject Koy(GameObject m, float x, float z, float ry)
        {
            // The yaw is given in radians and converted by K.ModelYaw; instances are parented
            // under this object.
            GameObject g = UnityEngine.Object.Instantiate(m, K.W(x, 0f, z), K.ModelYaw(ry), transform);
            K.Golge(g, true, true);
            return g;
        }

        /// <summary>
        /// Depth-first search that includes inactive objects and the root itself; returns the first
        /// name match, or null.
        /// </summary>
        static Transform Bul(Transform k, string ad)
        {
            foreach (Transform c in k.GetComponentsInChildren<Transform>(true))
                if (c.name == ad) return c;
            return null;
        }

        /// <summary>
        /// Union of all renderer world bounds; an object without renderers yields zero-size bounds
        /// at its position.
        /// </summary>
        public static Bounds Sinir(GameObject g)
        {
            Bounds b = new Bounds(g.transform.position, Vector3.zero);
            bool ilk = true;
            foreach (Renderer r in g.GetComponentsInChildren<Renderer>())
            {
                if (ilk) { b = r.bounds; ilk = false; }
                else b.Encapsulate(r.bounds);
            }
            return b;
        }

        /// <summary>
        /// A quad turned 90° about x lies flat facing up, so scale x is the width and scale y
        /// becomes the length along z; its collider is removed.
        /// </summary>
        void Duzlem(string ad, Material m, float x, float y, float z, float en, float boy)
        {
            GameObject g = GameObject.CreatePrimitive(PrimitiveType.Quad);
            g.name = ad;
            K.ColliderSil(g);
            g.transform.SetParent(transform);
            g.transform.SetPositionAndRotation(K.W(x, y, z), Quaternion.Euler(90f, 0f, 0f));
            g.transform.localScale = new Vector3(en, boy, 1f);
            MeshRenderer r = g.GetComponent<MeshRenderer>();
            r.sharedMaterial = m;
            r.shadowCastingMode = ShadowCastingMode.Off;
            r.receiveShadows = true;
            // Compared by reference, so only quads built with the dry asphalt material are
            // recorded.
            if (m == asfalt) yollar.Add(r);
        }

        public void BlobGolge(Transform ust, float gen, float boy)
        {
            GameObject g = GameObject.CreatePrimitive(PrimitiveType.Quad);
            g.name = "Golge";
            K.ColliderSil(g);
            g.transform.SetParent(ust, false);
            g.transform.localPosition = new Vector3(0f, 0.025f, 0f);
            g.transform.localRotation = Quaternion.Euler(90f, 0f, 0f);
            Vector3 s = ust.lossyScale;
            // Dividing by the parent's lossy scale keeps the world size fixed whatever the model's
            // scale. The 1.25 and 1.15 factors spread the blob past the footprint; example: gen 2
            // at scale 1 gives 2.5 m.
            g.transform.localScale = new Vector3(gen * 1.25f / s.x, boy * 1.15f / s.z, 1f);
            MeshRenderer r = g.GetComponent<MeshRenderer>();
            r.sharedMaterial = Varliklar.O.M("Golge");
            r.shadowCastingMode = ShadowCastingMode.Off;
            r.receiveShadows = false;
        }

        void Yansima(float x, float z, Color renk, float gen, float boy)
        {
            // The centre is pushed 35% of the length along +z so the streak trails away from its
            // source. Example: a lamp reflection with boy 14 called at z + 4 ends up centred 8.9 m
            // from the lamp.
            YerIzi y = new YerIzi(transform, new Vector3(x, 0.02f, z + boy * 0.35f), gen, boy, renk, "Yansima", false);
            yansimalar.Add(y);
            // Base weight 1; TarzUygula multiplies it by the style's reflection strength.
            yansimaGuc.Add(1f);
        }

        Light Nokta(string ad, Color c, Vector3 yer)
        {
            // Range 16 m, no shadows, and zero intensity until Kare lights it.
            Light l = new GameObject(ad).AddComponent<Light>();
            l.transform.SetParent(transform);
            l.type = LightType.Point;
            l.color = c;
            l.range = 16f;
            l.intensity = 0f;
            l.shadows = LightShadows.None;
            l.transform.position = yer;
            return l;
        }

        /// <summary>
        /// aciRad is the half-angle in radians; yumusak is the fraction of the cone left soft
        /// outside the inner angle.
        /// </summary>
        Light Spot(string ad, Vector3 yer, Vector3 hedef, float aciRad, float yumusak, float menzil)
        {
            Light l = new GameObject(ad).AddComponent<Light>();
            l.transform.SetParent(transform);
            l.type = LightType.Spot;
            l.range = menzil;
            l.spotAngle = aciRad * 2f * Mathf.Rad2Deg;
            l.innerSpotAngle = l.spotAngle * (1f - yumusak);
            l.transform.position = yer;
            l.transform.rotation = Quaternion.LookRotation(hedef - yer);
            l.shadows = LightShadows.None;
            return l;
        }

        void YolLambasi(float x, float z, float y = 0f, bool ters = false)
        {
            Varliklar v = Varliklar.O;
            Transform kok = new GameObject("YolLambasi").transform;
            kok.SetParent(transform);
            kok.position = K.W(x, y, z);
            // ters turns the whole lamp 180° so its arm reaches the other way.
            if (ters) kok.rotation = Quaternion.Euler(0f, 180f, 0f);

            if (!koni) koni = KoniMesh(20, 0.92f);
            Parca(kok, koni, v.M("LambaBeton"), new Vector3(0f, 0f, 0f), new Vector3(0.54f, 0.3f, 0.54f));
            Parca(kok, koni, v.M("Galvaniz"), new Vector3(0f, 0.3f, 0f), new Vector3(0.34f, 0.04f, 0.34f));
            Parca(kok, koni, v.M("Galvaniz"), new Vector3(0f, 0.34f, 0f), new Vector3(0.23f, 0.55f, 0.23f));
            // The pole starts at 0.85 m and is 8.15 m tall, so it ends at 9.0 m; the curved arm
            // mesh starts at 8.4 m inside it.
            Parca(kok, KoniMesh(20, 0.6f), v.M("Galvaniz"), new Vector3(0f, 0.85f, 0f), new Vector3(0.2f, 8.15f, 0.2f));
            if (!boru) boru = BoruMesh();
            Parca(kok, boru, v.M("Galvaniz"), Vector3.zero, Vector3.one);

            GameObject armatur = GameObject.CreatePrimitive(PrimitiveType.Cube);
            armatur.name = "Armatur";
            K.ColliderSil(armatur);
            armatur.transform.SetParent(kok, false);
            armatur.transform.localPosition = new Vector3(-LAMBA_KOL, 9.43f, 0f);
            // Housing and glass share the same 4.6° tilt so the glass stays under the housing.
            armatur.transform.localRotation = Quaternion.Euler(0f, 0f, 4.6f);
            armatur.transform.localScale = new Vector3(0.74f, 0.09f, 0.32f);
            armatur.GetComponent<MeshRenderer>().sharedMaterial = v.M("LambaBoya");

            GameObject cam = GameObject.CreatePrimitive(PrimitiveType.Quad);
            cam.name = "LambaCam";
            K.ColliderSil(cam);
            cam.transform.SetParent(kok, false);
            cam.transform.localPosition = new Vector3(-LAMBA_KOL, 9.38f, 0f);
            cam.transform.localRotation = Quaternion.Euler(-90f, 0f, 4.6f);
            cam.transform.localScale = new Vector3(0.62f, 0.24f, 1f);
            MeshRenderer camR = cam.GetComponent<MeshRenderer>();
            camR.sharedMaterial = lambaCam;
            camR.shadowCastingMode = ShadowCastingMode.Off;

            // Every lamp part casts shadows except the glass.
            foreach (MeshRenderer r in kok.GetComponentsInChildren<MeshRenderer>())
                if (r != camR) r.shadowCastingMode = ShadowCastingMode.On;
        }

        static GameObject Parca(Transform k, Mesh m, Material mat, Vector3 yer, Vector3 olcek)
        {
            GameObject g = new GameObject("Parca");
            g.transform.SetParent(k, false);
            g.transform.localPosition = yer;
            g.transform.localScale = olcek;
            g.AddComponent<MeshFilter>().sharedMesh = m;
            g.AddComponent<MeshRenderer>().sharedMaterial = mat;
            return g;
        }

        // Birim yükseklikte, tabanı 1 çaplı, üstü oran ile daralan kesik koni
        static Mesh KoniMesh(int n, float oran = 0.92f)
        {
            List<Vector3> noktalar = new List<Vector3>();
            List<Vector3> normaller = new List<Vector3>();
            List<int> ucgenler = new List<int>();
            for (int i = 0; i <= n; i++)
            {
                float a = i * Mathf.PI * 2f / n;
                Vector3 yon = new Vector3(Mathf.Cos(a), 0f, Mathf.Sin(a));
                float egim = 0.5f - 0.5f * oran;
                Vector3 nr = new Vector3(yon.x, egim, yon.z).normalized;
                noktalar.Add(yon * 0.5f);
                normaller.Add(nr);
                noktalar.Add(yon * 0.5f * oran + Vector3.up);
                normaller.Add(nr);
            }
            for (int i = 0; i < n; i++)
            {
                int s = i * 2;
                ucgenler.AddRange(new[] { s, s + 1, s + 2, s + 1, s + 3, s + 2 });
            }
            // Üst kapak
            int merkez = noktalar.Count;
            noktalar.Add(Vector3.up);
            normaller.Add(Vector3.up);
            for (int i = 0; i <= n; i++)
            {
                float a = i * Mathf.PI * 2f / n;
                noktalar.Add(new Vector3(Mathf.Cos(a), 0f, Mathf.Sin(a)) * 0.5f * oran + Vector3.up);
                normaller.Add(Vector3.up);
            }
            for (int i = 0; i < n; i++)
                ucgenler.AddRange(new[] { merkez, merkez + 2 + i, merkez + 1 + i });

            Mesh m = new Mesh();
            m.name = "Koni";
            m.SetVertices(noktalar);
            m.SetNormals(normaller);
            m.SetTriangles(ucgenler, 0);
            m.RecalculateBounds();
            return m;
        }

        // Direk tepesinden armatüre kıvrılan lamba kolu (Bezier boru)
        static Mesh BoruMesh()
        {
            Vector3 p0 = new Vector3(0f, 8.4f, 0f);
            Vector3 p1 = new Vector3(0f, 9.25f, 0f);
            Vector3 p2 = new Vector3(-0.7f, 9.45f, 0f);
            Vector3 p3 = new Vector3(-2.05f, 9.45f, 0f);
            Vector3 B(float w)
            {
                float q = 1f - w;
                return q * q * q * p0 + 3f * q * q * w * p1 + 3f * q * w * w * p2 + w * w * w * p3;
            }
            int bolum = 24;
            int cevre = 10;
            float yaricap = 0.045f;
            List<Vector3> noktalar = new List<Vector3>();
            List<Vector3> normaller = new List<Vector3>();
            List<int> ucgenler = new List<int>();
            for (int i = 0; i <= bolum; i++)
            {
                float t = (float)i / bolum;
                Vector3 merkez = B(t);
                // Central difference, clamped at both ends, gives the tangent.
                Vector3 teget = (B(Mathf.Min(1f, t + 0.01f)) - B(Mathf.Max(0f, t - 0.01f))).normalized;
                // The curve lies in the XY plane, so its tangent is never parallel to z and the
                // cross product with forward always gives a usable ring frame.
                Vector3 e1 = Vector3.Cross(teget, Vector3.forward).normalized;
                Vector3 e2 = Vector3.Cross(teget, e1).normalized;
                for (int j = 0; j <= cevre; j++)
                {
                    float a = j * Mathf.PI * 2f / cevre;
                    Vector3 nr = e1 * Mathf.Cos(a) + e2 * Mathf.Sin(a);
                    noktalar.Add(merkez + nr * yaricap);
                    normaller.Add(nr);
                }
            }
            for (int i = 0; i < bolum; i++)
            {
                for (int j = 0; j < cevre; j++)
                {
                    // Each ring has cevre + 1 vertices because of the duplicated seam, so u is the
                    // same position on the next ring.
                    int s = i * (cevre + 1) + j;
                    int u = s + cevre + 1;
                    ucgenler.AddRange(new[] { s, u, s + 1, s + 1, u, u + 1 });
                }
            }
            Mesh m = new Mesh();
            m.name = "LambaKolu";
            m.SetVertices(noktalar);
            m.SetNormals(normaller);
            m.SetTriangles(ucgenler, 0);
            m.RecalculateBounds();
            return m;
        }

        /// <summary>
        /// Drops spawn in a 26 × 40 m box 16 m up with no start speed. Velocity over lifetime moves
        /// them down at 16 to 24 m/s, so in their 1.1 s life they fall 17.6 to 26.4 m, enough to
        /// reach the ground. About 3250 × 1.1 ≈ 3575 are alive at once, under the 9000 cap.
        /// </summary>
        ParticleSystem YagmurKur()
        {
            GameObject g = new GameObject("Yagmur");
            g.transform.SetParent(transform);
            ParticleSystem ps = g.AddComponent<ParticleSystem>();
            // Stopped and cleared before the modules are configured; it is started again with Play
            // at the end.
            ps.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);

            ParticleSystem.MainModule ana = ps.main;
            ana.loop = true;
            ana.startLifetime = 1.1f;
            ana.startSpeed = 0f;
            ana.startSize3D = false;
            ana.startSize = new ParticleSystem.MinMaxCurve(0.016f, 0.026f);
            ana.maxParticles = 9000;
            ana.simulationSpace = ParticleSystemSimulationSpace.World;
            ana.gravityModifier = 0f;
            ana.playOnAwake = true;
            ana.startColor = new ParticleSystem.MinMaxGradient(new Color(0.62f, 0.7f, 0.85f, 0.25f),
                new Color(0.75f, 0.82f, 0.95f, 0.55f));

            ParticleSystem.EmissionModule em = ps.emission;
            em.rateOverTime = 3250f;

            ParticleSystem.ShapeModule sekil = ps.shape;
            sekil.shapeType = ParticleSystemShapeType.Box;
            sekil.scale = new Vector3(26f, 1f, 40f);
            sekil.position = new Vector3(0f, 16f, 0f);

            ParticleSystem.VelocityOverLifetimeModule hiz = ps.velocityOverLifetime;
            hiz.enabled = true;
            hiz.space = ParticleSystemSimulationSpace.World;
            hiz.x = new ParticleSystem.MinMaxCurve(-0.6f, -0.3f);
            hiz.y = new ParticleSystem.MinMaxCurve(-24f, -16f);
            hiz.z = new ParticleSystem.MinMaxCurve(0f, 0f);

            ParticleSystemRenderer r = g.GetComponent<ParticleSystemRenderer>();
            // Stretch mode draws each drop as a streak; at 20 m/s the velocity scale of 0.035 adds
            // about 0.7 units of length.
            r.renderMode = ParticleSystemRenderMode.Stretch;
            r.velocityScale = 0.035f;
            r.lengthScale = 1f;
            r.sharedMaterial = Varliklar.O.M("Yagmur");
            r.shadowCastingMode = ShadowCastingMode.Off;
            r.receiveShadows = false;
            // A negative fudge makes the rain more likely to draw over other transparent objects.
            r.sortingFudge = -10f;

            ParticleSystem.CollisionModule carpisma = ps.collision;
            carpisma.enabled = false;

            ps.Play();
            return ps;
        }

        /// <summary>
        /// zaman is absolute seconds and dt the frame delta; sirenBitis is the time after which the
        /// siren cycle slows; kam is the camera the rain follows.
        /// </summary>
        public void Kare(float zaman, float dt, float sirenBitis, Camera kam)
        {
            // Bariyer kolu
            bariyerAci += (bariyerHedef - bariyerAci) * Mathf.Min(1f, dt * 3.5f);
            if (bariyerKol)
                bariyerKol.rotation = Quaternion.AngleAxis(
                    bariyerAci * Mathf.Rad2Deg * kolYon, Vector3.forward) * kolTaban;

            // Polis ışıkları — kırmızı ve mavi çift çakar
            // Before sirenBitis the cycle runs 2.2 times per second (about 0.45 s); after that it
            // slows to 1 s. Red flashes twice early in each cycle and blue twice half a cycle
            // later, so the two never light at once.
            float k = zaman < sirenBitis ? zaman * 2.2f % 1f : zaman % 1f;
            float kirmizi = (k < 0.07f || (k > 0.14f && k < 0.21f)) ? 1f : 0f;
            float mavi = (k > 0.5f && k < 0.57f || k > 0.64f && k < 0.71f) ? 1f : 0f;

            // Slots idle at 1 and rise to 15 while their colour is on.
            foreach (IsikYuva y in polisIsikK) y.Guc(1 + kirmizi * 14f);
            foreach (IsikYuva y in polisIsikM) y.Guc(1 + mavi * 14f);
            // Point light intensity is about 29.6 for red and 34.6 for blue while lit, and zero
            // otherwise.
            polisK.intensity = IsikCevir(60f, 3f) * kirmizi;
            polisM.intensity = IsikCevir(70f, 3f) * mavi;

            // Glows keep a 0.15 floor; the second argument is 2 while lit and 0.875 otherwise.
            polisParK.Ayarla(0.15f + kirmizi, kirmizi > 0 ? 2f : 0.875f);
            polisParM.Ayarla(0.15f + mavi, mavi > 0 ? 2f : 0.875f);
            // Polis yansımaları
            float pg = tarz.yansima;
            // Police ground reflections scale with the style's reflection strength and keep a 0.1
            // floor when their colour is off.
            polisYanK.Ayarla(pg * (0.1f + kirmizi));
            polisYanM.Ayarla(pg * (0.1f + mavi));

            // Dubaların yanıp sönmesi
            foreach (var d in dubalar)
            {
                // Each duba repeats every 1.2 s: full for the first 0.5 s, then 0.08; the per-duba
                // offset staggers the phases.
                float f = (zaman + d.f) % 1.2f < 0.5f ? 1f : 0.08f;
                foreach (IsikYuva y in d.yuva) y.Guc(6f * f);
                d.benek.Ayarla(f, 1f);
            }

            // Only the positive half of the sine lights the beacon. With ω = 7 the period is about
            // 0.9 s, dark for half of it; the slots idle at 2.
            float el = Mathf.Max(0f, Mathf.Sin(zaman * 7f));
            foreach (IsikYuva y in cekiciIsik) y.Guc(2 + el * 8f);
            cekiciPar.Ayarla(0.2f + el * 0.8f, 1f);
            // Arm lamps alternate 0.4 s at 8 and 0.4 s at 1.
            foreach (IsikYuva y in kolLamba) y.Guc(zaman % 0.8f < 0.4f ? 8f : 1f);

            // Yağmur kamerayı izler
            if (yagmur && tarz.yagmur)
            {
                Vector3 camPX = kam.transform.position;
                float ileri = kam.transform.forward.z <= 0f ? -1 : 1;
                yagmur.transform.position = new Vector3(camPX.x * 0.5f, 0f,
                    camPX.z + ileri * 26f);
            }
        }

        /// <summary>
        /// Must run after Kur, since it uses the materials, lights, lists, rain and probe that Kur
        /// created.
        /// </summary>
        public void TarzUygula(string ad, Camera kam)
        {
            tarz = Tarz.Bul(ad);

            RenderSettings.fogColor = tarz.sis;
            RenderSettings.fogDensity = tarz.sisYog;

            gok.SetColor("_Ust", tarz.gokUst);
            gok.SetColor("_Sis", tarz.sis);
            gok.SetTexture("_Ufuk", Varliklar.O.D(tarz.ufuk));
            gok.SetFloat("_Parlak", tarz.ufukParlak);
            gok.SetFloat("_Don", tarz.ufukDon);
            gok.SetVector("_Ton", new Vector4(tarz.ufukTon.x, tarz.ufukTon.y, tarz.ufukTon.z, 1f));
            gok.SetFloat("_Yildiz", tarz.yildiz ? 1f : 0f);

            // The chosen dry or wet asphalt gets the style's road colour and is assigned to every
            // recorded road quad.
            Material m = tarz.yagmur ? asfaltIslak : asfalt;
            m.SetColor("_BaseColor", tarz.yolRenk);
            foreach (MeshRenderer r in yollar)
                r.sharedMaterial = m;
            beton.SetFloat("_Smoothness", tarz.yagmur ? 1f : 0.55f);

            ana.color = tarz.anaIsik;
            // Each intensity is multiplied by OtoTest.F for its key, which here defaults to 1.
            ana.intensity = IsikCevir(tarz.anaGuc, 9.5f) * OtoTest.F("-ana", 1f);
            dolgu.color = tarz.anaIsik;
            dolgu.intensity = IsikCevir(260f, 9.5f) * OtoTest.F("-dolgu", 1f);
            ay.color = tarz.ay;
            ay.intensity = tarz.ayGuc / Mathf.PI * 1.4f * OtoTest.F("-ay", 1f);
            RenderSettings.reflectionIntensity = tarz.ortam * 1.15f * OtoTest.F("-yansima", 1f);

            // Ortam ışığı
            float ortam = 0.56f / Mathf.PI * OtoTest.F("-ortamisik", 1f);
            RenderSettings.ambientSkyColor = K.Carp(K.Hex(0x23304F), ortam * (tarz.yagmur ? 1f : 0.85f));
            RenderSettings.ambientEquatorColor = K.Carp(tarz.sis, ortam * 1.4f);
            RenderSettings.ambientGroundColor = K.Carp(K.Hex(0x0A0A0C), ortam);

            foreach (Parlama p in lambaParlama) p.renk = tarz.lamba;
            // Each glow is re-applied at its own strength so the new colour takes effect.
            foreach (Parlama p in lambaParlama) p.Ayarla(p.guc, 1f);

            // Every pool is reset to 0.55, including the opposite-side pools Kur set to 0.5.
            foreach (YerIzi h in lambaHavuz) { h.renk = tarz.lamba; h.Ayarla(0.55f); }
            foreach (YerIzi h in lambaYansima) h.renk = tarz.lamba;

            lambaCam.SetColor("_BaseColor", tarz.lamba);
            lambaCam.SetColor("_EmissionColor", tarz.lamba * 6f);

            // Each reflection's strength is the style strength times its own weight from the
            // parallel yansimaGuc list.
            for (int i = 0; i < yansimalar.Count; i++)
                yansimalar[i].Ayarla(tarz.yansima * yansimaGuc[i]);

            var em = yagmur.emission;
            em.enabled = tarz.yagmur;
            // Turning emission off stops new drops; Clear removes those already falling.
            if (!tarz.yagmur) yagmur.Clear();

            // Refreshes ambient lighting after the RenderSettings changes, then re-renders the
            // script-driven probe once.
            DynamicGI.UpdateEnvironment();
            if (prob) prob.RenderProbe();
        }
    }
}
