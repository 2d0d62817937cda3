/*
 * Runs a roadside checkpoint scene in Unity. Generated vehicles queue toward a stop point, and the
 * front vehicle gets a random list of check items, some of which may be bad. The scene then waits
 * for a pass or fine verdict from keys, mouse swipes or an automatic helper. Update drives
 * everything each frame: it refills the queue, recomputes stop targets and moves each vehicle by
 * its durum string, then runs lights, gift effects, smoke, the chase car and camera choices.
 * Participants with an Id join through Katil and get a queue slot or wait in arrival order, while
 * gift actions add timed effects, special vehicles and escaping vehicles. Kur must run once before
 * any frame, because Update relies on the scene, camera, lights and chase car it creates.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using ObneRex;
using Random = UnityEngine.Random;

namespace Cevirme
{
    /// <summary>Çevirme sahası: araç kuyruğu, şerit, kamera, ışık ve hediye eylemleri.</summary>
    public class Oyun : MonoBehaviour
    {
        /// <summary>
        /// Set in Kur; Baslat returns early while it is set, so a scene load does not build a
        /// second instance.
        /// </summary>
        public static Oyun Ornek;

        public Camera Kamera;
        /// <summary>
        /// Holds every live vehicle whatever its durum. Order matters: Kuyruk filters this list in
        /// place, so the first kuyruk or kontrol entry is the front car, and HediyeAraci puts a
        /// replacement at the index of the vehicle it removes.
        /// </summary>
        public readonly List<Arac> araclar = new List<Arac>();

        /// <summary>
        /// Count of decided vehicles. KontrolUret reads it for difficulty: only three items below
        /// 6, and zorluk rising from 0 at 4 to 1 at 30. Update shows marked cards while it is under
        /// 4.
        /// </summary>
        public int sayac;
        /// <summary>
        /// Seconds of lockout after a wrong verdict. While it is positive, Karar ignores input, no
        /// vehicle can enter kontrol and the helper waits. Update counts it down with the clamped
        /// step.
        /// </summary>
        private float cezaBekleme;
        /// <summary>
        /// Time after which the card may hide; Update passes this test to KartGizle once no vehicle
        /// is under check.
        /// </summary>
        private float kartKapanis;
        /// <summary>
        /// Time of the last manual press or verdict. Starting at -99 lets the helper timer count
        /// from kontrolBas until the player touches something.
        /// </summary>
        private float sonDokunus = -99;
        /// <summary>Kuyruk doluyken katılanlar, geliş sırasıyla bekler.</summary>
        private readonly List<KKKisi> BEKLEME = new List<KKKisi>();
        /// <summary>
        /// Accumulates the raw, unclamped frame time and is the clock for every timer here; only
        /// movement uses the capped step.
        /// </summary>
        public float zaman;

        /// <summary>
        /// A verdict held back after a mistake: the vehicle, the verdict the player chose, and the
        /// time at which Update passes them to Sonuc, 1.2 s later.
        /// </summary>
        private (Arac a, string tur, float son)? bekleyen;
        /// <summary>
        /// Vehicle whose card is open. It is set when the front car settles at its stop target and
        /// cleared by Sonuc or AracSil.
        /// </summary>
        public Arac onArac;
        /// <summary>
        /// Time the current vehicle entered kontrol; the helper and the second officer measure
        /// their delays from here.
        /// </summary>
        private float kontrolBas;

        // Seçenekler
        public string Tarz = "yagmur";
        /// <summary>
        /// With "isaretli" every card is shown marked, otherwise only the first four; the value is
        /// stored under cn_kart.
        /// </summary>
        public string KartAyar = "oku";
        /// <summary>
        /// "hep" decides 1.2 s after the check starts, and "birakinca" decides 8 s after the later
        /// of that start and the last touch. Any other value never decides automatically.
        /// </summary>
        public string Yardimci = "kapali";

        // Kamera planları ve yönetmen
        public string plan = "ana";
        /// <summary>
        /// Filters cut requests by priority and frequency and says when an idle cut is due.
        /// </summary>
        private readonly Yonetmen yon = new Yonetmen();
        /// <summary>
        /// Last state seen, "kontrol" or "gelis", so DurumKamerasi reacts only to a change.
        /// </summary>
        private string sonDurum = "";

        private Sahne S;
        /// <summary>
        /// Candidate body types; Kur copies into hazirTipler only those whose template loads.
        /// </summary>
        private static readonly string[] ARAC_TIPLERI = { "golf", "motor1", "motor2", "motor3", "motor4", "sportback", "genis", "kupe3", "pikap3", "buyukpikap", "pikap2", "klasik", "luks", "basik2", "lukskupe", "arazi", "basik", "roadster" };
        private static readonly string[] MOTOR = { "motor1", "motor2", "motor3", "motor4" };
        private static readonly string[] YANLAYAN = { "roadster" };
        private static readonly string[] SIYAH_TIPLER = { "eski", "sedan3" };
        private static readonly string[] SPOR_EGZOZ = { "sedan2", "sedan3", "sedan4", "eski", "kupe", "kupe2", "spor", "roadster", "muscle", "tofas", "golf", "pikap3", "buyukpikap", "pikap2", "sportback", "genis", "kupe3", "luks", "lukskupe", "klasik", "arazi", "basik" };
        private static readonly string[] SES_SISTEMLI = { "tofas", "sedan2", "sedan3", "sedan4", "eski", "kupe", "kupe2", "spor", "roadster", "golf", "sportback", "genis", "kupe3", "luks", "lukskupe", "klasik", "arazi", "basik" };
        /// <summary>
        /// Body colours as packed RGB values, drawn at random per vehicle and cycled through in
        /// Isit.
        /// </summary>
        private static readonly uint[] RENKLER = { 0xD9DADCU, 0xB8BCC2U, 0x15171AU, 0x3A3D42U, 0x0D1D3AU, 0x6E0B0EU, 0x1F3524U, 0x8A7B62U, 0xE8E6DFU, 0x24282FU, 0x5B1A1AU, 0x2C4A6EU };
        /// <summary>
        /// Ordinary vehicles left before AracYap makes a special one; Kur sets it to 6..10 and
        /// AracYap resets it to 6..11.
        /// </summary>
        private int ozelGeri;
        /// <summary>
        /// Item ids of the previous card. KontrolUret weights them by 0.3 and retries until at
        /// least one new id appears.
        /// </summary>
        private List<string> sonKalemler = new List<string>();

        /// <summary>Bu tipler her zaman modifiyeli çıkar.</summary>
        public static readonly string[] MODIFIYELI = { "genis", "basik", "lukskupe", "basik2", "roadster" };
        /// <summary>Şablonu yüklü araç tipleri.</summary>
        private List<string> hazirTipler;

        /// <summary>
        /// A fixed camera shot with position, look-at point and vertical field of view; PlanSec
        /// passes both points through K.W before placing the camera.
        /// </summary>
        private class Plan { public Vector3 poz, bak; public float fov; public Plan(float px, float py, float pz, float bx, float by, float bz, float f) { poz = new Vector3(px, py, pz); bak = new Vector3(bx, by, bz); fov = f; } }
        /// <summary>
        /// Default post exposure; the "-pozlama" value read through OtoTest.F replaces it when
        /// given.
        /// </summary>
        public const float POZLAMA = .74f;
        /// <summary>
        /// Named shots for PlanSec. The takip entry only starts the cut, since TakipKamera moves
        /// the camera every frame while that plan is active. The serit position is also read for
        /// siren distance, siren pan and the follow-shot hand-off time.
        /// </summary>
        private static readonly Dictionary<string, Plan> PLANLAR = new Dictionary<string, Plan> {
            { "ana",  new Plan( 3.1f, 7.0f, 12f,  -0.7f, 0f, -4.4f, 52) },
            { "ana2", new Plan(-3.8f, 6.6f, 12f,   0.3f, 0f, -4.8f, 52) },
            { "genis",new Plan( 4.2f,11f,19f,  -1.2f,0f,-6.5f,52)},
            { "yakin",new Plan( 3.6f,3.7f, 0.3f,  -0.4f,0.2f,-4.6f,54) },
            { "ust",  new Plan( 3f,14.5f,9f,   -0.7f,0f,-5f,50) },
            { "serit",new Plan(-1.9f,1.7f,9f,   -4f,0.9f,-45f,38)},
            { "takip",new Plan(-2.3f, 1.5f, -200f, -3.7f, .8f, -180f, 50)},
        };
        /// <summary>
        /// Default shots, used when an event hold ends, when the state changes and for idle cuts.
        /// </summary>
        private static readonly string[] DURUM_PLANLARI = { "ana", "ana2" };
        public string PlanAd => plan;
        /// <summary>
        /// Screen point where the left button went down. basildi ensures a release only counts
        /// after a press that happened outside the UI.
        /// </summary>
        private Vector2 basX;
        private bool basildi;

        /// <summary>
        /// coskuDeger is the level set by Cosku; coskuSonraki is when CoskuKare may next flash
        /// headlights.
        /// </summary>
        private float coskuDeger, coskuSonraki;
        /// <summary>
        /// While true, no automatic or event cut happens: DurumKamerasi, OlayPlan, TakipBaslat and
        /// the idle cut all return early.
        /// </summary>
        public bool planSabit;

        /// <summary>
        /// Letters drawn for plates; PlakaUret and BenzerPlaka both index it by a value scaled to
        /// its length.
        /// </summary>
        private const string PLAKA_HARF = "ABCDEFGHJKLMNPRSTUVYZ";
        /// <summary>
        /// Last special picked; it is excluded from the next draw, so the same special does not
        /// come twice in a row while another candidate exists.
        /// </summary>
        private OzelArac sonOzel;

        /// <summary>
        /// Special vehicles. tipler limits their body types, kalemler are items always put on the
        /// card, and kotu is the chance of a bad item in place of the default 0.5.
        /// </summary>
        private static readonly OzelArac[] OZEL = {
            new OzelArac { ad = "karpuz", etiket = "KARPUZCU", tipler = new[]{ "pikap", "kamyonet", "pikap3", "buyukpikap", "pikap2" }, kalemler = new[]{ "yuk" }, kotu = 0.6f },
            new OzelArac { ad = "tasinma", etiket = "TAŞINMA", tipler = new[]{ "pikap", "kamyonet", "pikap3", "buyukpikap", "pikap2" }, kalemler = new[]{ "yuk" }, kotu = 0.6f }
        };
        /// <summary>
        /// Applied to tofas gift vehicles and to every MODIFIYELI type that has no other special;
        /// its three items always appear on the card.
        /// </summary>
        private static readonly OzelArac MODIFIYE = new OzelArac { ad = "modifiye", etiket = "MODİFİYELİ", tipler = new[]{ "tofas" }, kalemler = new[]{ "bagaj", "egzoz", "lastik" }, kotu = 0.75f };
        /// <summary>
        /// Types outside ARAC_TIPLERI that Yuklu still accepts when their template loads.
        /// </summary>
        private static readonly string[] OZEL_TIPLER = { "tofas" };
        /// <summary>
        /// When set and present in the gift's type list, forces the body type of gift vehicles.
        /// </summary>
        public static string TestHediyeTip;

        /// <summary>
        /// DUR_GERI only moves the front car back in the starting line-up. DUMEN_EN caps the
        /// steering angle in radians, and DUMEN_HIZ caps how fast CezaSur may change it per second.
        /// </summary>
        private const float DUR_GERI = 1f;
        private const float DUMEN_EN = 0.6f;
        private const float DUMEN_HIZ = 1.2f;

        // Polis memurları
        private GameObject polis;
        /// <summary>
        /// Second officer, built on first use by IkinciMemur and hidden again by PlanSec once
        /// EYLEM.memurBitis has passed.
        /// </summary>
        private GameObject memur2;
        private PolisAnim polisAnim;
        private PolisAnim memur2Anim;

        // Kontrol kalemleri
        private static readonly string[] KASALI = { "pikap", "kamyonet", "kamyon", "pikap3", "buyukpikap", "pikap2" };
        /// <summary>
        /// Load limits in tonnes; every KASALI type has an entry, so the yuk item, limited to
        /// KASALI, always finds its limit.
        /// </summary>
        private static readonly Dictionary<string, float> YUK_SINIR = new Dictionary<string, float> {
            { "pikap", 1f }, { "kamyonet", 1.5f }, { "kamyon", 7.5f }, { "pikap3", 1f }, { "buyukpikap", 1f }, { "pikap2", 1f }
        };
        /// <summary>
        /// Harmless and contraband cargo texts for the bagaj item on vehicles without a sound
        /// system.
        /// </summary>
        private static readonly string[] BAGAJ_NORMAL = { "Valiz", "Pazar poşeti", "Stepne", "Koli", "Bebek arabası", "Kamp çantası", "Fileli top" };
        private static readonly string[] BAGAJ_KACAK = { "Kaçak çay", "Havai fişek", "Etiketsiz bidon", "Kaçak telefon" };
        /// <summary>
        /// Decibel limit printed on sound-system cards and compared against in MuzikGuncelle.
        /// </summary>
        private const int SES_SINIR = 85;

        /// <summary>
        /// Check item catalogue. Each deger lambda receives the vehicle, k (the item is bad) and i
        /// (the subtle form), and returns the card text; some also set flags on the vehicle. w is
        /// the base draw weight, agir a per-type multiplier, tipler restricts and haric excludes
        /// body types.
        /// </summary>
        private static readonly Kalem[] KALEMLER = {
            new Kalem { id = "ruhsat", ad = "Ruhsat", deger = (a, k, i) => Tarihli(k, i) },
            new Kalem { id = "ehliyet", ad = "Ehliyet",
                agir = new Dictionary<string, float> { { "kamyon", 2.5f }, { "motor1", 2.2f }, { "motor2", 2.2f }, { "motor3", 2.2f }, { "motor4", 2.2f } },
                deger = (a, k, i) => a.tip == "kamyon" ? (k ? (i ? "B var, C gerekli" : "Süresi geçmiş") : "C sınıfı")
                    : Motosiklet(a.tip) ? (k ? (i ? "B var, A gerekli" : "Süresi geçmiş") : "A sınıfı")
                    : k ? (i ? "Dün bitti" : "Süresi geçmiş") : (i ? "Yarın bitiyor" : "B sınıfı") },
            new Kalem { id = "plaka", ad = "Plaka", w = 0.9f, deger = (a, k, i) => k ? BenzerPlaka(a.plaka, i) : a.plaka },
            new Kalem { id = "muayene", ad = "Muayene", agir = new Dictionary<string, float> { { "eski", 2.2f } }, deger = (a, k, i) => Tarihli(k, i) },
            new Kalem { id = "sigorta", ad = "Sigorta", w = 0.9f, deger = (a, k, i) => k ? (i ? "Dün bitti" : Sec("Yok", "Bitmiş")) : (i ? "Yarın bitiyor" : "Geçerli") },
            new Kalem { id = "far", ad = "Farlar", haric = MOTOR, deger = (a, k, i) => i ? "Araca bak" : k ? "Biri yanmıyor" : "Çalışıyor" },
            new Kalem { id = "lastik", ad = "Lastik", w = 0.9f, deger = (a, k, i) => k ? (i ? "1,4 mm (min 1,6)" : "Diş bitmiş") : (i ? "1,9 mm (min 1,6)" : "5 mm (min 1,6)") },
            new Kalem { id = "cam", ad = "Cam filmi", w = 0.9f, haric = MOTOR, deger = (a, k, i) => i ? "Araca bak" : k ? "Koyu film" : "Yok" },
            new Kalem { id = "kemer", ad = "Kemer", w = 0.8f, haric = MOTOR, deger = (a, k, i) => k ? "Takılı değil" : "Takılı" },
            new Kalem { id = "yuk", ad = "Yük", w = 1.3f, tipler = KASALI,
                agir = new Dictionary<string, float> { { "kamyon", 2.2f }, { "kamyonet", 2.5f }, { "pikap", 2f }, { "pikap3", 2f }, { "buyukpikap", 2f }, { "pikap2", 2f } },
                deger = (a, k, i) =>
                {
                    float sinir = YUK_SINIR[a.tip];
                    // Moving vans always, and other non-kamyon vehicles with a 40% chance, get a
                    // strapping line instead of a weight line.
                    if (a.tip != "kamyon" && (a.ozel?.ad == "tasinma" || Random.value < 0.4f))
                    {
                        a.yukBagsiz = k;
                        return k ? "Bağlı değil" : "Bağlı";
                    }
                    // Bad loads sit above the limit (only slightly when subtle); good loads sit
                    // below it (close to it when subtle). Example: pikap limit 1, bad and subtle,
                    // Random.value 0.5 gives 1.09 t, printed "1,1 / 1,0 t".
                    float ton = k
                        ? sinir * (i ? 1.06f + Random.value * 0.06f : 1.4f + Random.value * 0.3f)
                        : sinir * (i ? 0.9f + Random.value * 0.07f : 0.5f + Random.value * 0.25f);
                    // Recorded on the vehicle before AracYap calls Yuk.Kur; only this branch sets
                    // yukFazla.
                    a.yukFazla = k;
                    return Ton(ton) + " / " + Ton(sinir) + " t";
                } },
            new Kalem { id = "takograf", ad = "Takograf", tipler = new[] { "kamyon" },
                agir = new Dictionary<string, float> { { "kamyon", 1.8f } },
                deger = (a, k, i) => k ? (i ? "Molasız 5 sa (sınır 4,5)" : Sec("Kayıt yok", "Mühür kırık")) : (i ? "Molasız 4 sa (sınır 4,5)" : "Çalışıyor") },
            new Kalem { id = "donanim", ad = "Donanım", w = 0.8f, haric = MOTOR, deger = (a, k, i) => k ? Sec("Yangın tüpü yok", "Reflektör yok", "İlk yardım yok") : "Tam" },
            new Kalem { id = "radar", ad = "Radar", w = 0.9f,
                deger = (a, k, i) => string.Format("{0} / 90 km/s", k
                    ? (i ? 94 + Random.Range(0, 6) : 118 + Random.Range(0, 25))
                    : (i ? 84 + Random.Range(0, 5) : 62 + Random.Range(0, 15))) },
            new Kalem { id = "bagaj", ad = "Bagaj", haric = MOTOR, deger = (a, k, i) => a.sesSistemi ? SesDesibel(a, k, i) : k ? Sec(BAGAJ_KACAK) : Sec(BAGAJ_NORMAL) },
            new Kalem { id = "egzoz", ad = "Egzoz", w = 0.9f,
                agir = new Dictionary<string, float> {
                    { "muscle", 2.2f }, { "eski", 2.6f }, { "kamyon", 1.4f }, { "sedan2", 2.6f }, { "sedan3", 2.6f }, { "sedan4", 2.6f },
                    { "kupe", 2.6f }, { "kupe2", 2.6f }, { "spor", 2.6f }, { "roadster", 2.6f }, { "tofas", 2.6f }, { "golf", 2.6f },
                    { "pikap3", 2.6f }, { "buyukpikap", 2.6f }, { "pikap2", 2.6f }, { "sportback", 2.6f }, { "genis", 2.6f }, { "kupe3", 2.6f },
                    { "luks", 2.6f }, { "lukskupe", 2.6f }, { "klasik", 2.6f }, { "arazi", 2.6f }, { "basik", 2.6f }
                },
                deger = (a, k, i) => k ? (a.hediye == "egzoz" ? "Abartı" : "Kara duman") : "Normal" },
        };
        /// <summary>
        /// Fine per item id. Radar is missing because CezaTutari prices it through HIZ_CEZA, and
        /// ids not listed fall back to 2719.
        /// </summary>
        private static readonly Dictionary<string, int> CEZA_TL = new Dictionary<string, int> {
            { "kemer", 2500 }, { "ehliyet", 40000 }, { "muayene", 2719 }, { "sigorta", 1246 }, { "plaka", 140000 }, { "ruhsat", 2719 },
            { "far", 2719 }, { "lastik", 2719 }, { "cam", 2719 }, { "yuk", 2719 }, { "takograf", 2719 }, { "donanim", 2719 },
            { "egzoz", 2719 }, { "bagaj", 2719 }
        };
        /// <summary>
        /// Speed bands checked in order; the first band whose limit is at or above the excess wins.
        /// Example: 118 on a 90 limit is 28 over, passes 25 and lands on 35, so 12000; the infinite
        /// band catches anything larger.
        /// </summary>
        private static readonly (float fazla, int tl)[] HIZ_CEZA = {
            (10f, 2000), (15f, 4000), (20f, 6000), (25f, 8000), (35f, 12000), (45f, 15000), (55f, 20000), (65f, 25000), (float.PositiveInfinity, 30000)
        };

        // Hediye eylemleri
        private static readonly Dictionary<string, float> ONCELIK = new Dictionary<string, float> { { "hediye", 2f }, { "buyuk", 3f } };
        /// <summary>
        /// Display names of gift actions, looked up by EylemAdi; unknown or null actions give null.
        /// </summary>
        public static readonly Dictionary<string, string> EYLEM_AD = new Dictionary<string, string> {
            { "Selektor", "Selektör" }, { "Xray", "X-ışını" }, { "Sis", "Sis" }, { "IkinciMemur", "İkinci memur" },
            { "Kacak", "Kaçak araç" }, { "SesSistemi", "Müzikli araç" }, { "Egzoz", "Abartı egzoz" }
        };
        /// <summary>
        /// Shared timers and the pending event shot for gift effects, read by Update, HediyeKare,
        /// the camera code and the chase.
        /// </summary>
        private readonly Eylem EYLEM = new Eylem();
        /// <summary>
        /// Running timed effects, advanced and finished in HediyeKare.
        /// </summary>
        private readonly List<EfektK> efektler = new List<EfektK>();
        /// <summary>
        /// Duration multiplier of the latest gift, set from KKAyar.Sure in HediyeEylemi and applied
        /// by Selektor, Sis and IkinciMemur.
        /// </summary>
        private float sureK = 1f;
        /// <summary>
        /// One property block reused for every X-ray shell; its values are set and pushed to all
        /// shells in the same frame.
        /// </summary>
        private static readonly MaterialPropertyBlock xmpb = new MaterialPropertyBlock();
        /// <summary>
        /// Fog clouds, created on the first Sis gift and faded with SisK.
        /// </summary>
        private readonly List<Bulut> sisBulut = new List<Bulut>();
        /// <summary>
        /// Current fog density, eased toward its target in HediyeKare; zero means it has not been
        /// initialised yet.
        /// </summary>
        private float sisYog;
        /// <summary>
        /// Maximum number of gift vehicles in the queue at once; beyond this, a gift only flashes
        /// one car.
        /// </summary>
        private const int HEDIYE_ARAC_EN = 4;
        /// <summary>
        /// Passenger types usable as an escaping vehicle.
        /// </summary>
        private static readonly string[] BINEK = { "muscle", "kupe", "kupe2", "spor", "roadster", "sedan2", "sedan", "sedan4", "suv", "sedan3", "golf", "sportback", "genis", "kupe3", "luks", "lukskupe", "klasik", "arazi", "basik" };

        // Kovalama ve takip
        private Kovalayan kovalayan;
        /// <summary>
        /// Start distance behind the escaping vehicle and top speed of the chase car.
        /// </summary>
        private const float KOVALA_GERIDE = 55f;
        private const float KOVALA_HIZ = 33f;
        /// <summary>
        /// Seconds of follow shot before the hand-over to the lane shot.
        /// </summary>
        private const float TAKIP_SURE = 4f;
        /// <summary>
        /// Vehicle followed by the takip shot; takipX holds the smoothed sideways camera position.
        /// </summary>
        private Arac takipArac;
        private float takipX;
        private Light takipIsik;
        /// <summary>
        /// Four spot lights shared each frame among the vehicles picked by FarIsiklariKare.
        /// </summary>
        private readonly List<Light> farIsiklari = new List<Light>();
        /// <summary>
        /// One exhaust light, owned by whichever vehicle last reported a visible flame.
        /// </summary>
        private Light egzozIsik;
        private Arac egzozIsikArac;
        /// <summary>
        /// Pool of tyre smoke puffs, grown to at most 40 and then reused.
        /// </summary>
        private readonly List<Bulut> lastikDuman = new List<Bulut>();

        // Motor sesleri
        private static readonly Dictionary<string, string> KACIS_SET = new Dictionary<string, string> {
            { "sedan", "sivil" }, { "suv", "sivil" }, { "sedan2", "turbo" }, { "sedan3", "turbo" }, { "sedan4", "turbo" }, { "kupe", "turbo" },
            { "muscle", "v8" }, { "kupe2", "r6" }, { "spor", "v6" }, { "roadster", "drift" }, { "motor1", "mt_tek" }, { "motor2", "mt_ikiz" },
            { "motor3", "mt_r4" }, { "motor4", "mt_v4" }, { "golf", "turbo" }, { "pikap3", "v6" }, { "buyukpikap", "v8" }, { "pikap2", "turbo" },
            { "sportback", "turbo" }, { "genis", "r6" }, { "kupe3", "r6" }, { "klasik", "r6" }, { "luks", "v8" }, { "lukskupe", "v8" },
            { "arazi", "v8" }, { "basik", "v8" }
        };
        /// <summary>
        /// Vehicle whose music is playing; cleared as soon as the music stops.
        /// </summary>
        private Arac muzikArac;

        // Plaka kamerası
        private Camera plakaKam;
        /// <summary>
        /// Target texture of the plate camera, exposed through PlakaGoruntu.
        /// </summary>
        private RenderTexture plakaRT;
        /// <summary>
        /// Time the plate view last opened or closed; the camera only renders from 0.25 s after
        /// opening.
        /// </summary>
        private float pkamT;
        private bool pkamAcik;

        public int AracSayisi => araclar.Count;
        public int IsikSayisi
        {
            get
            {
                // Scans every Light in the scene on each read, counting enabled ones with positive
                // intensity.
                int n = 0;
                foreach (var l in FindObjectsByType<Light>(FindObjectsSortMode.None))
                    if (l.isActiveAndEnabled && l.intensity > 0f) n++;
                return n;
            }
        }

        public static bool Motosiklet(string t) => Array.IndexOf(MOTOR, t) >= 0;
        public static bool Direksiyonsuz(string t) => t == "tofas" || Motosiklet(t);

        /// <summary>Listeden yalnız şablonu yüklü tipleri döndürür.</summary>
        private List<string> Yuklu(IEnumerable<string> l) => l.Where(t => hazirTipler.Contains(t) || OZEL_TIPLER.Contains(t) && AracSablon.Al(t) != null).ToList();

        /// <summary>Sahnede oyun kamerası varsa oyunu kendiliğinden kurar.</summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.AfterSceneLoad)]
        private static void Baslat() { if (Ornek || !GameObject.Find("Oyun_Kamerasi")) return; Application.runInBackground = true; new GameObject("Oyun").AddComponent<Oyun>().Kur(); }
        /// <summary>
        /// One-time setup, in an order later steps depend on. It sets the instance and special
        /// counter, frame pacing, camera and listener, stored options and post-processing. Then
        /// come the scene, loaded types, officer, plate camera, effect lights and look, the first
        /// shot and warm-up, the UI, and finally the first four queue vehicles.
        /// </summary>
        private void Kur()
        {
            Ornek = this;
            // Unity bileşen kurucusunda Random'a izin vermez; ilk özel araç sayacı burada kurulur.
            ozelGeri = 6 + Random.Range(0, 5);
            // Vsync on; a target frame rate of -1 leaves the rate to the platform and vsync.
            QualitySettings.vSyncCount = 1; Application.targetFrameRate = -1;
            Kamera = GameObject.Find("Oyun_Kamerasi").GetComponent<Camera>();
            // Sahnede tek AudioListener olmalı; yoksa kameraya eklenir.
            var aud = FindFirstObjectByType<AudioListener>();
            if (!aud) aud = Kamera.gameObject.AddComponent<AudioListener>();
            if (!aud.GetComponent<Karistirici>()) aud.gameObject.AddComponent<Karistirici>();
            if (!Varliklar.O) Varliklar.O = FindFirstObjectByType<Varliklar>();
            // Options persist in PlayerPrefs, and missing keys fall back to the defaults.
            Tarz = PlayerPrefs.GetString("cn_tarz", "yagmur");
            KartAyar = PlayerPrefs.GetString("cn_kart", "oku");
            Yardimci = PlayerPrefs.GetString("cn_yardimci", "kapali");
            SonIslemAyarla();
            S = new GameObject("Sahne").AddComponent<Sahne>();
            S.Kur();
            hazirTipler = new List<string>();
            // Only types whose template loads go here, so the plain random draws from hazirTipler
            // only get buildable types.
            foreach (var t in ARAC_TIPLERI) if (AracSablon.Al(t) != null) hazirTipler.Add(t);
            PolisKur();
            PlakaKamerasiKur();
            EylemKur();
            S.TarzUygula(Tarz, Kamera);
            PlanSec("ana", "acilis");

            // Isınma: her araç tipi bir kez çizilir, şader derlemesi oyunun ortasında takılma yapmasın.
            Isit();

            gameObject.AddComponent<Olcum>();
            gameObject.AddComponent<Arayuz>().Kur(this);
            if (OtoTest.Istendi) gameObject.AddComponent<OtoTest>();
            // Sıra baştan dolu: ekranda boş şerit olmasın.
            for (int i = 0; i < 4; i++) KuyrugaEkle(null);
            // Packs the starting line from the front. The first car stops at the lower of -5.9 and
            // its own stop target; each later car sits at least 7 m behind the one ahead, or
            // further if lengths and YOL.aramesafe need it. Example: a 4.5 m car without axle data
            // has DurHedef -4.9, so it starts at -5.9.
            for (int i = 0; i < araclar.Count; i++) { var a = araclar[i]; if (i == 0) a.z = Mathf.Min(-4.9f - DUR_GERI, DurHedef(a)); else { var on = araclar[i - 1]; a.z = Mathf.Min(on.z - 7f, on.z - on.uzunluk / 2 - YOL.aramesafe - a.uzunluk / 2); } a.Uygula(); }
        }

        // ---------------- son işlem ----------------
        /// <summary>Son işlem profilini ayarlar: pozlama, bloom; vinyet ve film greni kapalı.</summary>
        private static void SonIslemAyarla()
        {
            // Without a profile from Varliklar nothing changes. Contrast and saturation are forced
            // to 0, and bloom only stays active when the "-bloom" value is above 0.
            var profil = Varliklar.O ? Varliklar.O.sonIslem : null;
            if (!profil) return;
            if (profil.TryGet<ColorAdjustments>(out var renk))
            { renk.postExposure.Override(OtoTest.F("-pozlama", POZLAMA)); renk.contrast.Override(0); renk.saturation.Override(0); }
            if (profil.TryGet<Bloom>(out var bloom))
            { var b = OtoTest.F("-bloom", 0); bloom.active = b > 0; bloom.intensity.Override(b); }
            if (profil.TryGet<Vignette>(out var vig)) vig.active = false;
            if (profil.TryGet<FilmGrain>(out var grain)) grain.active = false;
        }
        /// <summary>Her araç tipini bir kez sahneye koyar, birkaç kare sonra siler.</summary>
        private void Isit()
        {
            // i only grows for vehicles that were created, so the colours and the grid (five
            // columns 2.6 m apart, rows 6 m apart) stay gap-free.
            var liste = new List<Arac>(); int i = 0;
            foreach (var tip in hazirTipler.Concat(Yuklu(OZEL_TIPLER)))
            {
                var a = Arac.Yap(tip, null, "34 ABCD 12", K.Hex(RENKLER[i % RENKLER.Length], 1f), null, null); if (!a) continue;
                // Alternating single-headlight and dark-glass flags puts both looks into the
                // warm-up.
                a.tekFar = i % 3 == 0; a.koyuCam = i % 2 == 0;
                a.Kur(SIYAH_TIPLER.Contains(tip)); a.x = YOL.kontrolX + (i % 5 - 2) * 2.6f; a.z = -4 - (i / 5) * 6; a.Uygula(); liste.Add(a); i++;
            }
            StartCoroutine(IsitSil(liste));
        }
        private IEnumerator IsitSil(List<Arac> l)
        {
            // Waits three frames so each warm-up vehicle gets drawn, then destroys those still
            // alive.
            for (int i = 0; i < 3; i++) yield return null;
            foreach (var a in l) if (a) Destroy(a.gameObject);
        }

        // ---------------- kamera ----------------
        private string[] DurumPlanlari() => DURUM_PLANLARI;
        private void DurumKamerasi()
        {
            // Reacts only to a change between gelis and kontrol. The state is stored before the
            // planDon check, so a change during an event hold never causes a late cut, and no cut
            // happens if a default shot is already active.
            if (planSabit) return;
            string durum = onArac ? "kontrol" : "gelis";
            if (durum == sonDurum) return;
            sonDurum = durum;
            if (zaman < EYLEM.planDon) return;
            if (Array.IndexOf(DurumPlanlari(), plan) >= 0) return;
            PlanSec(DurumPlanlari()[0], "durum");
        }
        public void PlanSec(string ad, string neden = "")
        {
            // Unknown names are ignored. Every cut is reported to the director, and this is also
            // where the second officer is hidden once his time is over.
            if (!PLANLAR.TryGetValue(ad, out var p)) return;
            plan = ad;
            yon.Kesildi(ad, neden, zaman);
            if (memur2 && zaman > EYLEM.memurBitis) memur2.SetActive(false);
            Kamera.transform.position = K.W(p.poz);
            Kamera.fieldOfView = p.fov;
            Kamera.transform.rotation = Quaternion.LookRotation(K.W(p.bak) - K.W(p.poz), Vector3.up);
        }
        public void TarzDegis(string t)
        {
            // Any value other than "acik" becomes "yagmur", so the stored option is always one of
            // the two.
            Tarz = t == "acik" ? "acik" : "yagmur";
            PlayerPrefs.SetString("cn_tarz", Tarz);
            S.TarzUygula(Tarz, Kamera);
        }
        public string KameraSirasi()
        {
            string[] sira = { "ust", "ana", "ana2", "genis", "yakin" };
            // A plan outside this list has index -1, so it moves on to "ust".
            PlanSec(sira[(Array.IndexOf(sira, plan) + 1) % sira.Length], "yayinci");
            return plan;
        }
        public void PlanZorla(string ad) => PlanSec(ad, "deneme");

        // ---------------- araçlar ----------------
        private static Func<float> Mulberry(uint s)
        {
            // Returns a closure over its own copy of the seed. Each call advances the seed by a
            // constant, mixes the bits and divides by 2^32, giving values from 0 up to 1.
            return () =>
            {
                s += 1831565813u;
                uint t = s;
                t = (t ^ t >> 15) * (t | 1u);
                t ^= t + (t ^ t >> 7) * (t | 61u);
                return (t ^ t >> 14) / 4294967296f;
            };
        }
        /// <summary>Katılanın kimliğinden hep aynı plakayı üretir; kimlik yoksa rastgele.</summary>
        private static string PlakaUret(KKKisi kisi)
        {
            Func<float> rnd = () => Random.value;
            // The same Id gives the same draw sequence, so a participant gets the same plate every
            // time.
            if (kisi != null && !string.IsNullOrEmpty(kisi.Id))
            {
                uint h = 2166136261u;
                for (int i = 0; i < kisi.Id.Length; i++)
                {
                    // Walks code points: a surrogate pair is read as one value and its low half is
                    // skipped.
                    int c = char.ConvertToUtf32(kisi.Id, i);
                    if (char.IsHighSurrogate(kisi.Id[i])) i++;
                    // Each code point is xored into the hash, which is then multiplied by a fixed
                    // constant; the result seeds the generator.
                    h = (h ^ (uint)c) * 16777619u;
                }
                rnd = Mulberry(h);
            }
            // Both sources can give exactly 1, which would index past the last letter.
            var r0 = rnd; rnd = () => Mathf.Min(r0(), 0.99999994f);
            // Province 01..81, four letters, then 01..99. Example: a draw of 0.4 gives 1 +
            // floor(32.4) = 33.
            string il = (1 + Mathf.FloorToInt(rnd() * 81f)).ToString("00");
            var harf = new char[4];
            for (int i = 0; i < 4; i++) harf[i] = PLAKA_HARF[Mathf.FloorToInt(rnd() * PLAKA_HARF.Length)];
            string no = (1 + Mathf.FloorToInt(rnd() * 99f)).ToString("00");
            return il + " " + new string(harf) + " " + no;
        }
        /// <summary>
        /// Builds one vehicle and its card. A forced type gets an empty clean card, gift vehicles
        /// draw from the sound or exhaust type list, and ordinary ones count down to the next
        /// special. The vehicle starts on the check lane at z -60, so callers must position it.
        /// </summary>
        public Arac AracYap(KKKisi kisi, string zorlaTip = null, string hediye = null)
        {
            OzelArac ozel = null;
            if (zorlaTip == null && hediye == null)
            {
                // The countdown only runs for ordinary vehicles.
                if (--ozelGeri <= 0)
                {
                    // Drops the previous special and any special with no loaded type; if none
                    // remain, this vehicle is ordinary and the counter still resets.
                    var adaylar = OZEL.Where(o => o != sonOzel && Yuklu(o.tipler).Count > 0).ToList();
                    ozel = adaylar.Count > 0 ? K.Sec(adaylar) : null;
                    sonOzel = ozel;
                    ozelGeri = 6 + Random.Range(0, 6);
                }
            }
            string tip;
            if (zorlaTip != null) tip = zorlaTip;
            else if (hediye != null)
            {
                var uygun = Yuklu(hediye == "ses" ? SES_SISTEMLI : SPOR_EGZOZ);
                tip = uygun.Count > 0 ? K.Sec(uygun) : K.Sec(hazirTipler);
                // The test override applies only when that type fits the gift's list.
                if (TestHediyeTip != null && uygun.Contains(TestHediyeTip)) tip = TestHediyeTip;
                if (tip == "tofas") ozel = MODIFIYE;
            }
            else if (ozel != null) tip = K.Sec(Yuklu(ozel.tipler));
            else tip = K.Sec(hazirTipler);
            // These body types are always modified unless another special already applies.
            if (ozel == null && MODIFIYELI.Contains(tip)) ozel = MODIFIYE;
            var renk = K.Hex(K.Sec(RENKLER), 1f);
            var a = Arac.Yap(tip, kisi, PlakaUret(kisi), renk, ozel, hediye);
            if (!a) return null;
            a.x = YOL.kontrolX;
            a.z = -60f;
            // Forced types (the escape path) get no items and count as clean.
            if (zorlaTip != null) { a.kontrol.Clear(); a.temiz = true; }
            else KontrolUret(a);
            a.Kur(SIYAH_TIPLER.Contains(tip));
            Yuk.Kur(a);
            if (kisi != null && Arayuz.Ornek) Arayuz.Ornek.AracEtiketi(a);
            return a;
        }
        private void AracSil(Arac a)
        {
            // Releases everything tied to the vehicle before destroying it (engine sound, shared
            // exhaust light, music, onArac), so later frames never reach the destroyed object
            // through them.
            if (!a) return;
            if (a.motor != null) { a.motor.Kapat(!a.motor.kalkis); a.motor = null; }
            if (egzozIsikArac == a && egzozIsik) { egzozIsik.intensity = 0f; egzozIsikArac = null; }
            if (Sesler.MuzikCaliyor(a)) Sesler.MuzikDurdur();
            if (onArac == a) onArac = null;
            araclar.Remove(a);
            Destroy(a.gameObject);
        }
        /// <summary>
        /// Vehicles still in the lane, in list order; the first is the front car.
        /// </summary>
        private IEnumerable<Arac> Kuyruk() => araclar.Where(a => a.durum == "kuyruk" || a.durum == "kontrol");
        private const int KUYRUK_EN = 12;
        private Arac KuyrugaEkle(KKKisi kisi)
        {
            var a = AracYap(kisi);
            if (!a) return null;
            var son = Kuyruk().LastOrDefault();
            // New vehicles go 6 m behind the last lane vehicle, and never nearer the stop than z
            // -45, so they always enter from behind.
            a.z = Mathf.Min(-45f, son ? son.z - son.uzunluk / 2f - a.uzunluk / 2f - 6f : -45f);
            a.Uygula();
            araclar.Add(a);
            return a;
        }
        /// <summary>
        /// Stop point for the front of the lane; longer bodies and long wheelbases stop further
        /// back. Example: length 5.5 with dingilL 4 gives -4.9 - 0.5 - 0.8 × 3.2 = -7.96.
        /// </summary>
        private static float DurHedef(Arac a) => -4.9f - (a.uzunluk - 4.5f) / 2f - (a.dingilVar ? Mathf.Max(0f, a.dingilL - 3.2f) * 3.2f : 0f);

        /// <summary>Cezalı aracı dingil modeliyle ceza şeridine sürer.</summary>
        private static void CezaSur(Arac a, float dt, bool yol)
        {
            // Kinematic single-track steering around the rear axle. The rear axle point is found,
            // steering and speed are eased, and the body is placed back in front of the moved
            // axle.
            float yon = a.rotY;
            float s = Mathf.Sin(yon), c = Mathf.Cos(yon);
            float arkaX = a.x + s * a.dingilZr;
            float arkaZ = a.z + c * a.dingilZr;
            // Sideways offset of the front axle from the fine lane.
            float sapma = a.x + s * (a.dingilZr + a.dingilL) - YOL.acikX;
            // Wanted heading points back toward the lane, at most 1 rad either way.
            float hedefYon = -Mathf.Clamp(0.7f * sapma, -1f, 1f);
            // Steering follows the heading error with gain 2.2, capped at DUMEN_EN, and moves
            // toward that value by at most DUMEN_HIZ per second.
            float hedefDumen = Mathf.Clamp(2.2f * (hedefYon - yon), -DUMEN_EN, DUMEN_EN);
            a.dumen += Mathf.Clamp(hedefDumen - a.dumen, -DUMEN_HIZ * dt, DUMEN_HIZ * dt);
            a.dumenT += dt;
            // Speed stays put until steering is within 0.1 of its target after 0.35 s, or 1 s has
            // passed, so the vehicle does not roll off with straight wheels.
            bool hazir = a.dumenT > 0.35f && Mathf.Abs(a.dumen - hedefDumen) < 0.1f || a.dumenT > 1f;
            // Crawls at 2.2 m/s while turning or more than 0.4 m off the lane, goes 5 m/s once
            // aligned, and stops when yielding.
            float hedefHiz = yol ? 0f : Mathf.Abs(yon) > 0.12f || Mathf.Abs(a.x - YOL.acikX) > 0.4f ? 2.2f : 5f;
            if (hazir || yol)
                a.hiz = a.hiz > hedefHiz ? Mathf.Max(hedefHiz, a.hiz - dt * (yol ? 8 : 3)) : Mathf.Min(hedefHiz, a.hiz + dt * 1.6f);
            // Yaw rate is speed divided by wheelbase times the tangent of the steering angle.
            float yeniYon = yon + a.hiz / a.dingilL * Mathf.Tan(a.dumen) * dt;
            a.rotY = yeniYon;
            a.x = arkaX + s * a.hiz * dt - Mathf.Sin(yeniYon) * a.dingilZr;
            a.z = arkaZ + c * a.hiz * dt - Mathf.Cos(yeniYon) * a.dingilZr;
        }
        private float OnundekiSinir(Arac a)
        {
            // Furthest z the vehicle may reach given any vehicle ahead within 2 m sideways,
            // keeping 1.2 m between bodies; infinity when none is ahead.
            float sinir = float.PositiveInfinity;
            foreach (var d in araclar)
                if (d != a && d.z > a.z && Mathf.Abs(d.x - a.x) <= 2f)
                    sinir = Mathf.Min(sinir, d.z - d.uzunluk / 2f - 1.2f - a.uzunluk / 2f);
            return sinir;
        }
        private void KuyrukHedefleri()
        {
            // Sets hedefZ front to back. The front car stops at DurHedef, but short of any fining
            // or passing vehicle still near the lane centre. The first two gaps use siraMesafe and
            // the rest aramesafe, and no car targets beyond the current rear of the car ahead.
            float engel = float.PositiveInfinity;
            foreach (var a in araclar)
                if ((a.durum == "ceza" || a.durum == "gecis") && Mathf.Abs(a.x) < 2.3f)
                    engel = Mathf.Min(engel, a.z - a.uzunluk / 2f);
            float arka = YOL.durZ;
            Arac onceki = null;
            int sira = 0;
            foreach (var a in Kuyruk())
            {
                float bosluk = sira <= 1 ? YOL.siraMesafe : YOL.aramesafe;
                if (sira == 0) a.hedefZ = Mathf.Min(DurHedef(a), engel - bosluk - a.uzunluk / 2f);
                else a.hedefZ = arka - bosluk - a.uzunluk / 2f;
                if (onceki) a.hedefZ = Mathf.Min(a.hedefZ, onceki.z - onceki.uzunluk / 2f - bosluk - a.uzunluk / 2f);
                arka = a.hedefZ - a.uzunluk / 2f;
                onceki = a;
                sira++;
            }
        }

        // ---------------- karar ----------------
        public void Karar(string tur, string kaynak = "yayinci")
        {
            // Ignored with no vehicle under check, during lockout, or while a verdict is pending.
            if (!onArac || onArac.durum != "kontrol" || cezaBekleme > 0f || bekleyen.HasValue) return;
            // Automatic verdicts do not count as a touch, so they do not restart the helper timer.
            if (kaynak != "oto") sonDokunus = zaman;
            var a = onArac;
            // A mistake is passing a dirty vehicle or fining a clean one. The chosen verdict is
            // still carried out through bekleyen after 1.2 s, behind a 3 s lockout.
            if ((tur == "gec") != a.temiz)
            {
                Arayuz.Ornek?.Damga("hata", "HATA");
                cezaBekleme = 3f;
                Sesler.Cal(Sesler.Bip(), 0.36f, Random.Range(0.97f, 1.03f), 0.9f);
                KlipOynat("dur");
                bekleyen = (a, tur, zaman + 1.2f);
                return;
            }
            Sonuc(a, tur);
        }
        private void Sonuc(Arac a, string tur)
        {
            // Applies a verdict once. The stamp is skipped while a mistake lockout runs, and the
            // fine sum is shown only for dirty vehicles. The vehicle leaves the queue at speed 0,
            // so its next state accelerates it from rest.
            if (!a || a.durum != "kontrol") return;
            if (Sesler.MuzikCaliyor(a)) Sesler.MuzikDurdur();
            sayac++;
            Arayuz.Ornek?.Sayac(sayac);
            if (tur == "gec")
            {
                if (cezaBekleme <= 0f) Arayuz.Ornek?.Damga("gec", "GEÇ");
                a.durum = "gecis";
                KlipOynat("gec", 1.6f);
                MotorKalkis(a);
            }
            else
            {
                if (cezaBekleme <= 0f) Arayuz.Ornek?.Damga("ceza", "CEZA");
                if (!a.temiz)
                {
                    int tl = CezaTutari(a);
                    if (tl > 0) Arayuz.Ornek?.CezaTL(a, tl);
                }
                a.durum = "ceza";
                KlipOynat("dur", 1.6f);
            }
            a.hiz = 0f;
            // The card stays up 1.1 s after the verdict.
            kartKapanis = zaman + 1.1f;
            onArac = null;
        }

        // ---------------- kare ----------------
        private void Update()
        {
            float ham = Time.deltaTime;
            zaman += ham;
            // The clock gets the raw frame time, but movement steps are capped at 0.05 s so a
            // stalled frame does not jump vehicles forward.
            float dt = Mathf.Min(ham, 0.05f);
            Girdi();
            // At most one waiting participant enters per frame. It replaces an anonymous vehicle
            // further back than z -20 (never the front one), or lengthens the lane if there is
            // none.
            if (BEKLEME.Count > 0 && Kuyruk().Count() < KUYRUK_EN)
            {
                var bos = Kuyruk().Skip(1).Reverse().FirstOrDefault(a => a.kisi == null && a.z < -20f);
                if (bos) AracSil(bos);
                var kisi = BEKLEME[0];
                BEKLEME.RemoveAt(0);
                KuyrugaEkle(kisi);
            }
            else if (Kuyruk().Count() < 5) KuyrugaEkle(null);
            KuyrukHedefleri();
            var on = Kuyruk().FirstOrDefault();
            MuzikGuncelle(on);
            MotorGuncelle(on);
            KovalamaGuncelle(dt);
            foreach (var a in araclar.ToArray())
            {
                if (!a) continue;
                a.yas += dt;
                if (a.durum == "kuyruk" || a.durum == "kontrol")
                {
                    float fark = a.hedefZ - a.z;
                    // Target speed is proportional to the distance to hedefZ. The front car uses
                    // gain 1.1 and is capped at YOL.yaklasmaHiz; the rest use 1.6, up to 9 m/s.
                    // Example: 2 m short, a rear car aims for 3.2 m/s.
                    float hedefHiz = a == on ? Mathf.Max(0f, Mathf.Min(YOL.yaklasmaHiz, fark * 1.1f)) : Mathf.Max(0f, Mathf.Min(9f, fark * 1.6f));
                    a.hiz += (hedefHiz - a.hiz) * Mathf.Min(1f, dt * (a == on ? 1.4f : 2.2f));
                    // Near or past the target, speed is limited to three times the remaining
                    // distance, so a car that overshot stops.
                    if (fark < 0.02f) a.hiz = Mathf.Min(a.hiz, Mathf.Max(0f, fark * 3f));
                    a.z += a.hiz * dt;
                    // The front car enters kontrol only once settled at its own stop target while
                    // nothing else is open, locked or pending.
                    if (a == on && a.durum == "kuyruk" && fark < 0.08f && a.hiz < 0.15f && !onArac && cezaBekleme <= 0f && !bekleyen.HasValue && Mathf.Abs(a.hedefZ - DurHedef(a)) < 0.05f)
                    {
                        a.durum = "kontrol";
                        onArac = a;
                        kontrolBas = zaman;
                        // The card is marked when the option asks for it or during the first four
                        // decisions.
                        Arayuz.Ornek?.KartGoster(a, KartAyar == "isaretli" || sayac < 4);
                        // A stored X-ray charge is spent on the next vehicle that enters kontrol.
                        if (EYLEM.xray > 0f) XrayUygula(a);
                        KlipOynat("dur", 2.2f);
                    }
                }
                else if (a.durum == "gecis")
                {
                    // Passing vehicles only pull away once the barrier angle is past 1.
                    if (S.bariyerAci > 1f) a.hiz = Mathf.Min(12f, a.hiz + dt * 5f);
                    a.z += a.hiz * dt;
                    float sinir = OnundekiSinir(a);
                    // On overlap with the vehicle ahead, the step is undone down to the limit and
                    // speed halves; the other moving states use the same rule.
                    if (a.z > sinir) { a.z = Mathf.Max(a.z - a.hiz * dt, sinir); a.hiz *= 0.5f; }
                    if (a.z > 30f) { AracSil(a); continue; }
                }
                else if (a.durum == "kacak")
                {
                    // Drifting types cap at 23 m/s and slow by 6 per second if faster; others
                    // accelerate by 9 per second up to 32.
                    a.hiz = Mathf.Min(a.yanla != null ? 23 : 32, a.yanla != null && a.hiz > 23f ? a.hiz - dt * 6f : a.hiz + dt * 9f);
                    a.z += a.hiz * dt;
                    if (a.yanla != null) YanlaKare(a, dt);
                    if (a.modifiye && Arac.EGZOZ_UC.ContainsKey(a.tip)) EgzozIsikKare(a, a.EgzozKare(dt));
                    // One siren per escaping vehicle once it is 2 m past the stop line, unless the
                    // chase car started with it, which has its own siren.
                    if (!a.sirenCaldi && !a.kovalanan && a.z > YOL.durZ + 2f)
                    {
                        a.sirenCaldi = true;
                        EYLEM.sirenBitis = zaman + 4.5f;
                        Sesler.Siren(3.6f);
                    }
                    float sinir = OnundekiSinir(a);
                    if (a.z > sinir) { a.z = Mathf.Max(a.z - a.hiz * dt, sinir); a.hiz *= 0.5f; }
                    if (a.z > 40f) { AracSil(a); continue; }
                }
                else if (a.durum == "ceza")
                {
                    // A fining vehicle already more than 2.05 m past acikX stops to let through an
                    // escaping vehicle, or the active chase car, that is behind it within their
                    // half-lengths plus 2 m.
                    bool yolVer = a.x > YOL.acikX + 2.05f && (araclar.Any(b => b.durum == "kacak" && b.z < a.z + a.uzunluk / 2f + b.uzunluk / 2f + 2f)
                        || kovalayan != null && kovalayan.aktif && kovalayan.z < a.z + a.uzunluk / 2f + kovalayan.uzunluk / 2f + 2f);
                    a.yolVeriyor = yolVer;
                    if (a.dingilVar) CezaSur(a, dt, yolVer);
                    else
                    {
                        // Without axle data: speed up by 2 per second to 5 m/s, or brake by 8 when
                        // yielding. Sideways speed is proportional to the distance to the lane,
                        // and the body turns toward its direction of travel.
                        a.hiz = yolVer ? Mathf.Max(0f, a.hiz - dt * 8f) : Mathf.Min(5f, a.hiz + dt * 2f);
                        float vx = yolVer ? 0f : (YOL.acikX - a.x) * Mathf.Min(1.6f, a.hiz * 0.55f);
                        a.x += vx * dt;
                        a.z += a.hiz * dt;
                        float hedefRot = a.hiz > 0.05f ? Mathf.Atan2(vx, a.hiz) : 0f;
                        a.rotY += (hedefRot - a.rotY) * Mathf.Min(1f, dt * 6f);
                    }
                    float sinir = OnundekiSinir(a);
                    if (a.z > sinir) { a.z = Mathf.Max(a.z - a.hiz * dt, sinir); a.hiz *= 0.5f; }
                    if (a.z > 30f) { AracSil(a); continue; }
                }
                if (a.durum == "gecis" || a.durum == "ceza" || a.durum == "kacak")
                {
                    // A vehicle in a moving state below 0.5 m/s for 10 s, not counting time spent
                    // yielding, is removed with a warning.
                    a.durma = a.hiz < 0.5f && !a.yolVeriyor ? a.durma + dt : 0f;
                    if (a.durma > 10f)
                    {
                        Debug.LogWarning(string.Format("[cevirme] takılan araç çekildi {0} {1} {2:0.00} {3:0.00}", a.tip, a.durum, a.x, a.z));
                        AracSil(a);
                        continue;
                    }
                }
                // Wheelie lift for motorbikes; sonum fades light trails and pools as it rises,
                // fully off at a lift of one third.
                float saha = SahaKare(a, dt);
                a.Tekerler(dt);
                float fren = a.hiz < 0.5f || a.durum == "kontrol" ? 1f : 0.32f;
                // Brake lamp eases toward 1 when stopped or under check and 0.32 when moving; a
                // negative value takes the target at once.
                a.frenK = a.frenK < 0f ? fren : a.frenK + (fren - a.frenK) * Mathf.Min(1f, dt * 10f);
                a.Stop(a.frenK, S.tarz.yansima, S.tarz.yagmur);
                bool cak = false;
                // Two pulses per cycle, at 0–0.13 s and 0.27–0.4 s: a 1.1 s cycle during a timed
                // flash, 3 s when selektorSurekli is set. faz offsets each vehicle, and only lane
                // and escaping vehicles show it.
                bool selektor = zaman < a.selektorBitis;
                if (selektor || a.selektorSurekli)
                {
                    if (a.faz < 0f) a.faz = Random.value * 3f;
                    float p = (zaman + a.faz) % (selektor ? 1.1f : 3f);
                    cak = (a.durum == "kuyruk" || a.durum == "kontrol" || a.durum == "kacak") && (p < 0.13f || p > 0.27f && p < 0.4f);
                    a.cakti = true;
                }
                else if (a.cakti) a.cakti = false;
                a.Far(cak ? 6 : 1);
                a.cakNow = cak;
                float sonum = 1f - Mathf.Min(1f, saha * 3f);
                foreach (var p in a.farParlama) p.Ayarla(p.guc > 0f ? 1 : 0, cak ? 2f : 1f);
                float iz = S.tarz.yansima * 0.85f * (cak ? 1.7f : 1f) * sonum;
                foreach (var y in a.izler) y.Ayarla(iz);
                float havuz = (S.tarz.yagmur ? 0.34f : 0.26f) * (cak ? 1.8f : 1f);
                foreach (var y in a.havuzlar)
                {
                    y.Ayarla(havuz * sonum);
                    var olcek = y.r.transform.localScale;
                    olcek.y = Arac.FAR_HUZME_BOY * (cak ? 1.2f : 1f);
                    y.r.transform.localScale = olcek;
                }
                a.Uygula();
            }
            FarIsiklariKare();
            if (onArac && onArac.durum == "kontrol" && cezaBekleme <= 0f)
            {
                // The helper uses the card's truth, so its verdicts never trigger the mistake
                // branch.
                float bekle = Yardimci == "hep" ? 1.2f : Yardimci == "birakinca" ? 8f : float.PositiveInfinity;
                if (zaman - Mathf.Max(kontrolBas, sonDokunus) > bekle) Karar(onArac.temiz ? "gec" : "ceza", "oto");
            }
            cezaBekleme = Mathf.Max(0f, cezaBekleme - dt);
            // The pending verdict is applied once its time arrives.
            if (bekleyen.HasValue && zaman >= bekleyen.Value.son)
            {
                var b = bekleyen.Value;
                bekleyen = null;
                Sonuc(b.a, b.tur);
            }
            Arayuz.Ornek?.KartGizle(!onArac && zaman >= kartKapanis);
            // The barrier stays open while any passing vehicle has not cleared it by its
            // half-length plus 1.5 m.
            S.bariyerHedef = araclar.Any(a => a.durum == "gecis" && a.z < YOL.bariyerZ + a.uzunluk / 2f + 1.5f) ? 1.35f : 0f;
            S.Kare(zaman, dt, EYLEM.sirenBitis, Kamera);
            polisAnim?.Kare();
            HediyeKare(dt);
            DumanKare(dt);
            // The follow camera runs after this frame's movement, so it frames the vehicle where
            // it now is.
            if (plan == "takip") TakipKamera(dt);
            DurumKamerasi();
            CoskuKare();
            // Idle cut among the default shots once the director says the current shot has lasted
            // long enough.
            if (!planSabit && zaman >= EYLEM.planDon && yon.BostaGerekli(zaman)) PlanSec(yon.BostaSec(DurumPlanlari(), plan), "bosta");
        }
        /// <summary>
        /// Runs after all movement, so billboards face the camera's final pose and the plate camera
        /// frames the vehicle where it ended up.
        /// </summary>
        private void LateUpdate()
        {
            Parlama.Dondur(Kamera);
            Bulut.Dondur(Kamera);
            PlakaKamerasi();
        }
        /// <summary>
        /// Right arrow or D passes, left arrow or A fines. A drag is a swipe when its horizontal
        /// part exceeds 50 px and 1.3 times the vertical part; a release within 12 px of the press
        /// is a tap, judged by screen half. Example: (80, 40) is a swipe right, so pass, while (30,
        /// 5) is neither. An open menu blocks all input, and a pointer over the UI blocks the
        /// mouse.
        /// </summary>
        private void Girdi()
        {
            var ui = Arayuz.Ornek;
            if (ui && ui.MenuAcik) return;
            var kb = Keyboard.current;
            if (kb != null)
            {
                if (kb.rightArrowKey.wasPressedThisFrame || kb.dKey.wasPressedThisFrame) Karar("gec");
                else if (kb.leftArrowKey.wasPressedThisFrame || kb.aKey.wasPressedThisFrame) Karar("ceza");
            }
            var fare = Mouse.current;
            if (fare == null || ui && ui.FareArayuzde) return;
            if (fare.leftButton.wasPressedThisFrame)
            {
                basX = fare.position.ReadValue();
                sonDokunus = zaman;
                basildi = true;
            }
            if (fare.leftButton.wasReleasedThisFrame && basildi)
            {
                basildi = false;
                var d = fare.position.ReadValue() - basX;
                if (Mathf.Abs(d.x) > 50f && Mathf.Abs(d.x) > Mathf.Abs(d.y) * 1.3f) { Karar(d.x > 0f ? "gec" : "ceza"); return; }
                if (d.magnitude < 12f) Karar(fare.position.ReadValue().x > Screen.width / 2f ? "gec" : "ceza");
            }
        }
        /// <summary>
        /// Sets the level read by CoskuKare.
        /// </summary>
        public void Cosku(float d) => coskuDeger = d;
        private void CoskuKare()
        {
            // Below 0.08 nothing happens. Otherwise 1 + round(2 × level) cars flash, repeating
            // every 5.5 − 3.5 × level s plus up to 1.5 s. Example: level 1 flashes three cars
            // every 2 to 3.5 s.
            if (coskuDeger < 0.08f || zaman < coskuSonraki) return;
            SelektorKisa(1 + Mathf.RoundToInt(coskuDeger * 2f));
            coskuSonraki = zaman + 5.5f - coskuDeger * 3.5f + Random.value * 1.5f;
        }
        public void HediyeIsik(string id)
        {
            // Finds the participant's vehicle by Id; the glow above the name rises and falls over
            // 1.4 s and is destroyed at the end.
            var a = araclar.FirstOrDefault(x => x.kisi != null && x.kisi.Id == id);
            if (!a) return;
            var p = new Parlama(a.transform, new Vector3(0f, a.isimY - 0.2f, 0f), K.Hex(0xFFD166, 1f), 2f, 0f, false);
            Efekt(1.4f, k => p.Ayarla(Mathf.Sin(k * Mathf.PI), 1f + k), () => { if (p.t) Destroy(p.t.gameObject); });
        }

        // ---------------- katılım ----------------
        public bool Katil(KKKisi k)
        {
            // Returns false for a missing Id, or one already in the lane or waiting. When twelve
            // named vehicles are in the lane the participant waits, and only the newest 400 are
            // kept. Otherwise a far-back anonymous vehicle is replaced if there is one, and the
            // new vehicle joins; true means queued or added.
            if (k == null || string.IsNullOrEmpty(k.Id)) return false;
            if (araclar.Any(a => a.kisi != null && a.kisi.Id == k.Id) || BEKLEME.Any(x => x.Id == k.Id)) return false;
            if (Kuyruk().Count(a => a.kisi != null) >= KUYRUK_EN)
            {
                BEKLEME.Add(k);
                if (BEKLEME.Count > 400) BEKLEME.RemoveAt(0);
                return true;
            }
            var bos = Kuyruk().Skip(1).Reverse().FirstOrDefault(a => a.kisi == null && a.z < -20f);
            if (bos) AracSil(bos);
            KuyrugaEkle(k);
            return true;
        }
        public bool Katildi(string id) => araclar.Any(a => a.kisi != null && a.kisi.Id == id) || BEKLEME.Any(x => x.Id == id);

        // ---------------- polis ----------------
        private void PolisKur()
        {
            // Without an officer model there is no officer and no animator, so KlipOynat does
            // nothing.
            if (!Varliklar.O.polis) return;
            polis = PolisYap(new Vector3(1.75f, 0f, -2.75f), -Mathf.PI / 2 - 0.25f);
            polisAnim = new PolisAnim(polis);
        }
        /// <summary>
        /// Places an officer without colliders but with shadows, and keeps skinned meshes updating
        /// off screen. Materials are adjusted by name: shoes darkened, yelek and reflektor made
        /// emissive without feeding global illumination.
        /// </summary>
        private GameObject PolisYap(Vector3 web, float ry)
        {
            var g = Instantiate(Varliklar.O.polis, K.W(web), K.ModelYaw(ry));
            g.name = "Polis";
            K.ColliderSil(g);
            K.Golge(g, true, true);
            foreach (var r in g.GetComponentsInChildren<Renderer>())
            {
                if (r is SkinnedMeshRenderer sk) sk.updateWhenOffscreen = true;
                foreach (var m in r.materials)
                {
                    string ad = m.name.ToLowerInvariant();
                    if (ad.Contains("shoes")) m.SetColor("_BaseColor", m.GetColor("_BaseColor") * 0.12f);
                    if (ad.Contains("yelek"))
                    {
                        m.EnableKeyword("_EMISSION");
                        m.SetColor("_EmissionColor", new Color(0.1f, 0.14f, 0f));
                        m.globalIlluminationFlags = MaterialGlobalIlluminationFlags.EmissiveIsBlack;
                    }
                    if (ad.Contains("reflektor"))
                    {
                        m.EnableKeyword("_EMISSION");
                        m.SetColor("_EmissionColor", new Color(0.35f, 0.35f, 0.35f));
                        m.globalIlluminationFlags = MaterialGlobalIlluminationFlags.EmissiveIsBlack;
                    }
                }
            }
            return g;
        }
        private void KlipOynat(string ad, float sonra = 0f) => polisAnim?.Oynat(ad, sonra);

        // ---------------- kontrol kartı ----------------
        private static string Sec(params string[] l) => l[Random.Range(0, l.Length)];
        private static string Tarihli(bool kotu, bool ince)
        {
            // Two texts per case: good or bad, each with a subtle form close to the deadline.
            if (!kotu) return ince ? Sec("Yarın bitiyor", "3 gün kaldı") : Sec("Geçerli", "8 ay kaldı");
            return ince ? Sec("Dün bitti", "3 gün geçmiş") : Sec("Süresi geçmiş", "2 ay geçmiş");
        }
        /// <summary>
        /// One decimal with a comma as separator; 1.09 becomes "1,1".
        /// </summary>
        private static string Ton(float x) => x.ToString("0.0", CultureInfo.InvariantCulture).Replace('.', ',');
        private static string SesDesibel(Arac a, bool k, bool ince)
        {
            // The level is stored on the vehicle for the music volume. Bad subtle is 86–89, bad
            // 92–105, good subtle 81–84 and good 66–77, so every bad level is above 85 and every
            // good one below it.
            a.sesDb = k ? (ince ? 86 + Random.Range(0, 4) : 92 + Random.Range(0, 14)) : (ince ? 81 + Random.Range(0, 4) : 66 + Random.Range(0, 12));
            return string.Format("{0} / {1} dB", a.sesDb, SES_SINIR);
        }
        /// <summary>Gerçek plakaya benzeyen yanlış bir plaka; ince olanda tek harf ya da sayı değişir.</summary>
        private static string BenzerPlaka(string p, bool ince)
        {
            // Expects three space-separated parts, as PlakaUret makes. The plain form gets a
            // different province number. The subtle form either moves the number by 1–8 (downward
            // when up would pass 99, so 95 with 6 gives 89) or swaps the first letter.
            var parca = p.Split(' ');
            string il = parca[0], harf = parca[1], no = parca[2];
            if (!ince)
            {
                string yeni;
                do yeni = (1 + Random.Range(0, 81)).ToString("00"); while (yeni == il);
                return yeni + " " + harf + " " + no;
            }
            if (Random.value < 0.5f)
            {
                int n = int.Parse(no);
                int fark = 1 + Random.Range(0, 8);
                return string.Format("{0} {1} {2:00}", il, harf, n + fark <= 99 ? n + fark : n - fark);
            }
            char h;
            do h = PLAKA_HARF[Random.Range(0, PLAKA_HARF.Length)]; while (h == harf[0]);
            return string.Format("{0} {1}{2} {3}", il, h, harf.Substring(1), no);
        }
        /// <summary>
        /// Builds the card and decides whether the vehicle is clean. zorluk rises from 0 at sayac 4
        /// to 1 at 30 (sayac 17 gives 0.5). It raises the chance of a fourth item, of a second bad
        /// item and of subtle texts.
        /// </summary>
        private void KontrolUret(Arac a)
        {
            float zorluk = Mathf.Clamp01((sayac - 4) / 26f);
            int adet = sayac < 6 ? 3 : Random.value < 0.35f + zorluk * 0.45f ? 4 : 3;
            var sb = a.sb;
            // Items allowed for this type; cam and far also need the glass or headlight parts on
            // the vehicle.
            var uygun = KALEMLER.Where(k => (k.tipler == null || k.tipler.Contains(a.tip))
                && (k.haric == null || !k.haric.Contains(a.tip))
                && (k.id != "cam" || sb.cam)
                && (k.id != "far" || sb.farlar.Count != 0)).ToList();
            var secilen = new List<string>();
            // Up to six tries to get a set with at least one item not on the previous card; the
            // last try is kept either way.
            for (int deneme = 0; deneme < 6; deneme++)
            {
                secilen = new List<string>();
                // Forced items go first: special items, bagaj for sound systems, egzoz for exhaust
                // gifts. These can take the count past adet.
                if (a.ozel?.kalemler != null) secilen.AddRange(a.ozel.kalemler);
                if (a.sesSistemi && !secilen.Contains("bagaj")) secilen.Add("bagaj");
                if (a.hediye == "egzoz" && !secilen.Contains("egzoz")) secilen.Add("egzoz");
                while (secilen.Count < adet)
                {
                    var kalan = uygun.Where(k => !secilen.Contains(k.id)).ToList();
                    if (kalan.Count == 0) break;
                    // Weight is base times type multiplier, times 0.3 for items on the previous
                    // card.
                    var agirlik = kalan.Select(k => k.w * (k.agir != null && k.agir.TryGetValue(a.tip, out var o) ? o : 1f) * (sonKalemler.Contains(k.id) ? 0.3f : 1f)).ToList();
                    float r = Random.value * agirlik.Sum();
                    int m = 0;
                    while (m < agirlik.Count - 1 && r > agirlik[m]) r -= agirlik[m++];
                    secilen.Add(kalan[m].id);
                }
                if (secilen.Any(id => !sonKalemler.Contains(id))) break;
            }
            // Shuffle, so forced items are not always listed first.
            for (int q = secilen.Count - 1; q > 0; q--)
            {
                int r = Random.Range(0, q + 1);
                (secilen[q], secilen[r]) = (secilen[r], secilen[q]);
            }
            float kotuOlasilik = a.ozel != null ? a.ozel.kotu : 0.5f;
            var kotu = new HashSet<string>();
            // A sound system's bagaj is decided separately below, so the main bad pick skips it.
            var adaylar = secilen.Where(id => !a.sesSistemi || id != "bagaj").ToList();
            if (Random.value < kotuOlasilik && adaylar.Count > 0)
            {
                var ozelKalemler = (a.ozel?.kalemler ?? new string[0]).Where(adaylar.Contains).ToList();
                // With a special, one of its own items is chosen as the bad one 80% of the time.
                kotu.Add(ozelKalemler.Count > 0 && Random.value < 0.8f ? K.Sec(ozelKalemler) : K.Sec(adaylar));
                // The second pick may equal the first; the set keeps one.
                if (Random.value < 0.15f + zorluk * 0.2f) kotu.Add(K.Sec(adaylar));
            }
            if (a.sesSistemi && !kotu.Contains("bagaj") && Random.value < 0.5f) kotu.Add("bagaj");
            if (a.hediye == "egzoz") kotu.Add("egzoz");
            a.kontrol.Clear();
            foreach (var id in secilen)
            {
                var kalem = KALEMLER.First(x => x.id == id);
                bool k = kotu.Contains(id);
                // The subtle form is drawn per item, so one card can mix both forms.
                bool ince = Random.value < zorluk * 0.6f;
                string ad = id == "bagaj" && KASALI.Contains(a.tip) ? "Kasa" : id == "bagaj" && a.sesSistemi ? "Ses sistemi" : kalem.ad;
                // Headlight and glass looks follow the card, so a bad item is also visible on the
                // model.
                if (id == "far") a.tekFar = k;
                if (id == "cam") a.koyuCam = k;
                a.kontrol.Add(new KontrolKalem { id = id, ad = ad, kotu = k, deger = kalem.deger(a, k, ince) });
            }
            // Clean means no bad item; Karar compares the verdict against this.
            a.temiz = kotu.Count == 0;
            sonKalemler = secilen;
        }
        /// <summary>
        /// Sums the fines of bad items. Radar reads "speed / limit" from the text: "118 / 90 km/s"
        /// is 28 over, so 12000, and unreadable text counts as 30 over. A loud sound system costs
        /// 3000.
        /// </summary>
        public static int CezaTutari(Arac a)
        {
            int toplam = 0;
            foreach (var k in a.kontrol)
            {
                if (!k.kotu) continue;
                if (k.id == "radar")
                {
                    var m = Regex.Match(k.deger, "(\\d+)\\s*/\\s*(\\d+)");
                    float fazla = m.Success ? int.Parse(m.Groups[1].Value) - int.Parse(m.Groups[2].Value) : 30;
                    toplam += HIZ_CEZA.First(h => fazla <= h.fazla).tl;
                }
                else if (k.id == "bagaj" && a.sesSistemi) toplam += 3000;
                else toplam += CEZA_TL.TryGetValue(k.id, out var tl) ? tl : 2719;
            }
            return toplam;
        }

        // ---------------- hediye eylemleri ----------------
        private void Efekt(float sure, Action<float> guncelle, Action bitir) => efektler.Add(new EfektK { t0 = zaman, sure = sure, guncelle = guncelle, bitir = bitir });
        /// <summary>
        /// Asks for an event shot held for sure seconds. It is refused while a hold of equal or
        /// higher priority runs, or when the director declines.
        /// </summary>
        private void OlayPlan(string ad, string tur = "hediye", float sure = 2.5f, float onc = -1f, bool tekrar = false)
        {
            void Bekle()
            {
                // Only refused "buyuk" requests are remembered, for 3 s; a newer one replaces a
                // pending one only if that expired or had no higher priority. HediyeKare retries
                // with tekrar set.
                if (tur == "buyuk" && !tekrar && (!EYLEM.planBekle.HasValue || zaman >= EYLEM.planBekle.Value.bitis || EYLEM.planBekle.Value.onc <= onc))
                    EYLEM.planBekle = (ad, tur, sure, onc, zaman + 3f);
            }
            if (planSabit) return;
            if (onc < 0f) onc = ONCELIK.TryGetValue(tur, out var o) ? o : 1f;
            if (zaman < EYLEM.planDon && onc <= EYLEM.planOnc) { Bekle(); return; }
            if (!yon.Istek(tur, zaman)) { Bekle(); return; }
            PlanSec(ad, tur);
            EYLEM.planDon = zaman + sure;
            EYLEM.planOnc = onc;
            // The pending shot is dropped once its retry, or a shot with the same name, succeeds.
            if (tekrar || EYLEM.planBekle.HasValue && EYLEM.planBekle.Value.ad == ad) EYLEM.planBekle = null;
        }
        public static string EylemAdi(string aksiyon) => aksiyon != null && EYLEM_AD.TryGetValue(aksiyon, out var ad) ? ad : null;
        /// <summary>
        /// n is clamped to 1..10, and the effective count is n times the KKAyar.Guc value rounded
        /// up, at least 1. The small margin keeps exact products from rounding up: n 3 at 0.5 gives
        /// ceil(1.499) = 2. Vehicle gifts are capped at 3 × ceil(value) per call, the escape queue
        /// keeps the newest six, and unknown actions flash one car.
        /// </summary>
        public void HediyeEylemi(string aksiyon, int adet, KKKisi kisi)
        {
            int n = Mathf.Clamp(adet, 1, 10);
            float guc = KKAyar.Guc(aksiyon);
            sureK = KKAyar.Sure(aksiyon);
            int etkili = Mathf.Max(1, Mathf.CeilToInt(n * guc - 0.001f));
            int ust = Mathf.CeilToInt(guc);
            switch (aksiyon)
            {
                case "Selektor": Selektor(n); return;
                case "Xray": Xray(etkili); return;
                case "Sis": Sis(n); return;
                case "IkinciMemur": IkinciMemur(n); return;
                case "Kacak":
                    for (int i = 0; i < Mathf.Min(etkili, 3 * ust); i++)
                    {
                        EYLEM.seritSira.Add(kisi);
                        if (EYLEM.seritSira.Count > 6) EYLEM.seritSira.RemoveAt(0);
                    }
                    return;
                case "SesSistemi":
                    for (int i = 0; i < Mathf.Min(etkili, 3 * ust); i++) HediyeAraci(kisi, "ses");
                    return;
                case "Egzoz":
                    for (int i = 0; i < Mathf.Min(etkili, 3 * ust); i++) HediyeAraci(kisi, "egzoz");
                    return;
                default: Selektor(1); return;
            }
        }
        private void SelektorKisa(int adet)
        {
            // Short 1.4–2.2 s flash on distinct random lane vehicles not already flashing; fewer
            // if there are not enough.
            var adaylar = araclar.Where(a => (a.durum == "kuyruk" || a.durum == "kontrol") && zaman >= a.selektorBitis).ToList();
            for (int i = 0; i < adet && adaylar.Count > 0; i++)
            {
                var a = adaylar[Random.Range(0, adaylar.Count)];
                adaylar.Remove(a);
                a.selektorBitis = zaman + 1.4f + Random.value * 0.8f;
                a.faz = Random.value * 1.1f;
            }
        }
        private void Selektor(int n)
        {
            // All lane vehicles flash for 4 + 1.2 n s (at most 12) times sureK, and an existing
            // longer flash is kept. Example: n 3 gives 7.6 s.
            float bitis = zaman + Mathf.Min(4f + n * 1.2f, 12f) * sureK;
            foreach (var a in araclar)
            {
                if (a.durum != "kuyruk" && a.durum != "kontrol") continue;
                a.selektorBitis = Mathf.Max(a.selektorBitis, bitis);
                a.faz = Random.value * 1.1f;
            }
            OlayPlan("genis", "hediye", 3f);
        }
        private void Xray(int n)
        {
            // Charges add up to at most 5; one is spent at once if the current vehicle has none
            // yet, otherwise it is kept for the next one.
            EYLEM.xray = Mathf.Min(EYLEM.xray + n, 5f);
            if (onArac && onArac.durum == "kontrol" && !onArac.xrayli) XrayUygula(onArac);
        }
        private void XrayUygula(Arac a)
        {
            // Spends one charge and overlays each mesh with an X-ray copy using one material per
            // submesh, skipping glow, footprint and shadow objects. A ground glow is added too;
            // the end action destroys them all.
            EYLEM.xray = Mathf.Max(0f, EYLEM.xray - 1f);
            a.xrayli = true;
            Arayuz.Ornek?.KartXray();
            var mat = Varliklar.O.M("Xray");
            var kabuklar = new List<Renderer>();
            foreach (var f in a.fbx.GetComponentsInChildren<MeshFilter>())
            {
                var mr = f.GetComponent<MeshRenderer>();
                if (!mr || !f.sharedMesh) continue;
                if (mr.sharedMaterial && mr.sharedMaterial.name.StartsWith("Parlama")) continue;
                string ad = f.gameObject.name;
                if (ad == "Parlama" || ad == "YerIzi" || ad == "Golge") continue;
                var g = new GameObject("Xray");
                g.transform.SetParent(f.transform, false);
                g.layer = Sahne.ARAC_KATMANI;
                g.AddComponent<MeshFilter>().sharedMesh = f.sharedMesh;
                var r = g.AddComponent<MeshRenderer>();
                var mats = new Material[f.sharedMesh.subMeshCount];
                for (int i = 0; i < mats.Length; i++) mats[i] = mat;
                r.sharedMaterials = mats;
                r.shadowCastingMode = ShadowCastingMode.Off;
                r.receiveShadows = false;
                kabuklar.Add(r);
            }
            var zemin = new YerIzi(a.transform, new Vector3(0f, 0.04f, 0f), a.sb.genislik * 1.5f, a.uzunluk * 1.2f, K.Hex(0x47D4FF, 1f), "Parlama", true);
            Sesler.Cal(Sesler.Cin(), 0.6f, 1f, 0.7f);
            Efekt(3f, k =>
            {
                if (!a) return;
                // The band sweeps the body 3 / 1.4 ≈ 2.1 times. At k 0.7 the band is 0.5, so bantZ
                // sits at the body's middle, -a.z.
                float bant = k * 3f / 1.4f % 1f;
                float bantZ = -(a.z + a.uzunluk * (0.6f - bant * 1.2f));
                // Opacity ramps in over the first seventh of the effect and out over the last
                // fifth.
                float op = Mathf.Min(1f, k * 7f) * Mathf.Min(1f, (1f - k) * 5f);
                xmpb.SetFloat("_BantZ", bantZ);
                xmpb.SetFloat("_Op", op);
                foreach (var r in kabuklar) if (r) r.SetPropertyBlock(xmpb);
                zemin.Ayarla(0.45f * op * (0.7f + 0.3f * Mathf.Sin(zaman * 18f)));
            }, () =>
            {
                foreach (var r in kabuklar) if (r) Destroy(r.gameObject);
                if (zemin.r) Destroy(zemin.r.gameObject);
            });
            // Short bodies get the close shot.
            OlayPlan(a.uzunluk < 5.3f ? "yakin" : "ana");
        }
        private void Sis(int n)
        {
            // Sixteen clouds are made once. Each gift extends the fog from the later of now and
            // its current end by 7 + 2(n − 1) s, at most 16, times sureK.
            if (sisBulut.Count == 0)
            {
                for (int i = 0; i < 16; i++)
                {
                    var b = new Bulut(transform, 5f + Random.value * 5f) { x = -5f + Random.value * 8f, z = -14f + Random.value * 14f, y = 0.6f + Random.value * 1.8f, faz = Random.value * 6f };
                    b.renk = K.Hex(0xB9C2D6, 1f);
                    sisBulut.Add(b);
                }
            }
            EYLEM.sisBitis = Mathf.Max(EYLEM.sisBitis, zaman) + Mathf.Min(7 + (n - 1) * 2, 16) * sureK;
            Sesler.Cal(Sesler.Hisirti(), 0.5f, 1f, 0.6f);
            OlayPlan("ana");
        }
        /// <summary>
        /// Fog strength 0..1 above the scene's base density, used for the clouds and the UI.
        /// </summary>
        public float SisK { get; private set; }
        private void IkinciMemur(int n)
        {
            // The second officer is built hidden on first use. Each gift adds 20 + 8(n − 1) s, at
            // most 60, times sureK.
            if (!memur2 && Varliklar.O.polis)
            {
                memur2 = PolisYap(new Vector3(2.55f, 0f, -5.4f), -Mathf.PI / 2 + 0.15f);
                memur2.name = "Memur2";
                memur2Anim = new PolisAnim(memur2);
                memur2.SetActive(false);
            }
            if (!memur2) return;
            bool yeni = !memur2.activeSelf;
            EYLEM.memurBitis = Mathf.Max(EYLEM.memurBitis, zaman) + Mathf.Min(20 + (n - 1) * 8, 60) * sureK;
            // On appearing he gets a fresh animator, and the camera cuts to whichever of ana and
            // ana2 is not current.
            if (yeni)
            {
                memur2.SetActive(true);
                memur2Anim = new PolisAnim(memur2);
                memur2Anim.Oynat("bekle");
                OlayPlan(plan == "ana2" ? "ana" : "ana2", "hediye", 3f);
            }
        }
        private void HediyeAraci(KKKisi k, string tur)
        {
            // Only waiting vehicles behind z -20 that carry no gift can be replaced.
            static bool Uygun(Arac a) => a.durum == "kuyruk" && a.z < -20f && a.hediye == null;
            var geridekiler = Kuyruk().Skip(1).ToList();
            // With the gift limit reached, one car flashes instead.
            if (Kuyruk().Count(a => a.hediye != null) >= HEDIYE_ARAC_EN) { SelektorKisa(1); return; }
            // The giver's own waiting vehicle is preferred, then an anonymous one.
            var yer = geridekiler.FirstOrDefault(a => a.kisi != null && k != null && a.kisi.Id == k.Id && Uygun(a))
                ?? geridekiler.FirstOrDefault(a => a.kisi == null && Uygun(a));
            // With no slot and a lane already over fourteen, one car flashes instead of adding.
            if (!yer && Kuyruk().Count() >= KUYRUK_EN + 2) { SelektorKisa(1); return; }
            var yeni = AracYap(k, null, tur);
            if (!yeni) return;
            // The new vehicle takes over position, speed, target and list index; the index is read
            // before removal, and the clamp keeps it in range.
            if (yer)
            {
                yeni.z = yer.z;
                yeni.hiz = yer.hiz;
                yeni.hedefZ = yer.hedefZ;
                yeni.Uygula();
                int sira = araclar.IndexOf(yer);
                AracSil(yer);
                araclar.Insert(Mathf.Clamp(sira, 0, araclar.Count), yeni);
                return;
            }
            var son = Kuyruk().LastOrDefault();
            yeni.z = Mathf.Min(-45f, son ? son.z - son.uzunluk / 2f - yeni.uzunluk / 2f - 6f : -45f);
            yeni.Uygula();
            araclar.Add(yeni);
        }
        /// <summary>
        /// The open lane holds one escape at a time, whether alone or with the chase car.
        /// </summary>
        private bool SeritDolu() => araclar.Any(a => a.durum == "kacak") || kovalayan != null && kovalayan.aktif;
        private void KacakBaslat(KKKisi k)
        {
            var binek = Yuklu(BINEK);
            var motor = Yuklu(MOTOR);
            if (binek.Count == 0) return;
            // A motorbike with 25% chance (always under OtoTest.Reklam); passenger types
            // otherwise.
            string tip = motor.Count > 0 && (OtoTest.Reklam || Random.value < 0.25f) ? K.Sec(motor) : K.Sec(binek);
            var a = AracYap(k, tip);
            if (!a) return;
            a.durum = "kacak";
            a.x = YOL.acikX;
            // Drifting types start closer; every escape starts on the open lane at 30 m/s.
            a.z = YANLAYAN.Contains(a.tip) ? -150 : -190;
            a.hiz = 30f;
            // Asks HediyeKare for a lane shot once past z -105; TakipBaslat clears it when the
            // follow shot wins.
            a.planIste = (-105f, 6f);
            a.selektorBitis = zaman + 12f;
            a.Uygula();
            // Motorbikes get a wheelie that starts somewhere between z -62 and -46.
            if (Motosiklet(a.tip))
                a.saha = new Arac.Saha { y = a.sb.arkaAks.y, z = a.sb.arkaAks.z, basZ = -62f + Random.value * 16f, sure = 1.9f + Random.value * 0.6f, aci = 0.36f + Random.value * 0.12f, t = -1f };
            if (YANLAYAN.Contains(a.tip))
            {
                // Drift smoke comes from wheels named Teker_A, or from the last two wheels when
                // none match.
                var arka = a.tekerler.Where(t => t.name.StartsWith("Teker_A")).ToList();
                a.yanla = new Arac.Yanla
                {
                    aci = 0.46f + Random.value * 0.08f,
                    per = 1.75f + Random.value * 0.3f,
                    faz = Random.value < 0.5f ? 0f : Mathf.PI,
                    arkalar = arka.Count > 0 ? arka : a.tekerler.Skip(Mathf.Max(0, a.tekerler.Count - 2)).ToList()
                };
                a.planIste = (-105f, 6.5f);
            }
            araclar.Add(a);
            // kovalanan records whether the chase car started, which keeps the vehicle from
            // playing its own siren.
            TakipBaslat(a);
            a.kovalanan = KovalamaBaslat(a);
            KlipOynat("dur", 2.5f);
        }
        /// <summary>Motosikletin şaha kalkışı; ne kadar kalktığını döndürür.</summary>
        private float SahaKare(Arac a, float dt)
        {
            var s = a.saha;
            if (s == null) return 0f;
            // Starts once the vehicle passes basZ; t stays negative until then.
            if (s.t < 0f && a.z > s.basZ) s.t = 0f;
            if (s.t < 0f) return 0f;
            s.t += dt;
            // Phases: a 0.42 s ease-out rise, a wobbling hold, a 0.38 s drop, then a damped bounce
            // for 0.8 s before the data is cleared. Example: sure 2.2 leaves a 1.4 s hold.
            float orta = s.sure - 0.42f - 0.38f;
            float k;
            if (s.t < 0.42f) { float u = s.t / 0.42f; k = 1f - (1f - u) * (1f - u); }
            else if (s.t < 0.42f + orta) k = 1f + 0.07f * Mathf.Sin((s.t - 0.42f) * 5.2f) - 0.04f * Mathf.Sin((s.t - 0.42f) * 2.1f);
            else if (s.t < s.sure) { float u = (s.t - 0.42f - orta) / 0.38f; k = 1f - u * u; }
            else
            {
                float u = s.t - s.sure;
                k = -0.06f * Mathf.Exp(-u * 7f) * Mathf.Sin(u * 22f);
                if (u > 0.8f) a.saha = null;
            }
            float aci = s.aci * k;
            float cos = Mathf.Cos(aci), sin = Mathf.Sin(aci);
            a.rotX = -aci;
            // The body turns about the rear axle point (s.y, s.z) and is shifted so that point
            // stays in place.
            a.y = s.y - (s.y * cos + s.z * sin);
            a.zEk = s.z - (-s.y * sin + s.z * cos);
            if (a.saha == null) { a.rotX = 0f; a.y = 0f; a.zEk = 0f; }
            return Mathf.Max(0f, k);
        }
        /// <summary>Kaçak aracın yanlayarak gidişi ve lastik dumanı.</summary>
        private void YanlaKare(Arac a, float dt)
        {
            var y = a.yanla;
            // Nothing happens before basZ.
            if (a.z < y.basZ) return;
            y.t += dt;
            // The drift ramps in over 0.5 s and fades over the last 22 m before bitZ.
            float son = Mathf.Clamp01((y.bitZ - a.z) / 22f);
            y.e = Mathf.Min(1f, y.t / 0.5f) * son;
            float faz = y.t / y.per * Mathf.PI * 2f + y.faz;
            float aci = y.aci * y.e * Mathf.Sin(faz);
            // The body swings sideways in step with the drift phase.
            a.x = YOL.acikX - 0.25f * y.e - 0.4f * y.e * Mathf.Cos(faz);
            a.rotY = aci;
            a.rotZ = -aci * 0.07f;
            float oran = Mathf.Abs(aci) / y.aci;
            // Smoke is released every 0.05 s from each rear wheel while the angle is over a
            // quarter of its maximum.
            if (y.e > 0.2f && oran > 0.25f)
            {
                y.dumanT -= dt;
                if (y.dumanT <= 0f)
                {
                    y.dumanT = 0.05f;
                    foreach (var t in y.arkalar)
                        if (t) LastikDumani(t.position, oran * y.e, -Mathf.Sign(aci) * (1f + Random.value), a.hiz * 0.35f);
                }
            }
            // Past bitZ the vehicle is straightened on the lane and the drift ends.
            if (a.z > y.bitZ)
            {
                a.x = YOL.acikX;
                a.rotY = 0f;
                a.rotZ = 0f;
                a.yanla = null;
            }
        }

        // ---------------- kovalama ----------------
        private void KovalayanKur()
        {
            // Builds the chase car once, hidden, without colliders. Its length comes from its
            // bounds, and red and blue light groups are found by name.
            var v = Varliklar.O;
            if (!v.polisArac) return;
            var c = new Kovalayan();
            c.g = Instantiate(v.polisArac, K.W(YOL.acikX, 0f, -8f), K.ModelYaw(Mathf.PI));
            c.g.name = "KovalayanPolis";
            K.ColliderSil(c.g);
            K.Golge(c.g, true, true);
            var sinir = Sahne.Sinir(c.g);
            c.uzunluk = sinir.size.z;
            c.k = IsikYuva.Bul(c.g, "Isik_K");
            c.m = IsikYuva.Bul(c.g, "Isik_M");
            var o = c.g.transform.position;
            // A glow sits on the first light renderer, or at a fixed offset from the car origin
            // when none is found.
            Vector3 PY(List<IsikYuva> l, float dx) =>
                l.Count > 0 && l[0].r ? l[0].r.bounds.center + Vector3.up * 0.06f : o + new Vector3(dx, 1.67f, 0f);
            c.pk = new Parlama(c.g.transform, PY(c.k, -0.25f), K.Hex(0xFF2020, 1f), 1.6f, 0.15f, true);
            c.pm = new Parlama(c.g.transform, PY(c.m, 0.25f), K.Hex(0x2050FF, 1f), 1.6f, 0.15f, true);
            float farZ = -(-8f + c.uzunluk / 2f + 0.05f);
            foreach (float dx in new[] { -0.62f, 0.62f })
                new Parlama(c.g.transform, new Vector3(YOL.acikX + dx, 0.72f, farZ), Arac.FAR_RENK, 1.6f, 1f, true);
            Sahne.O.BlobGolge(c.g.transform, 2f, 4.7f);
            K.Katman(c.g, Sahne.ARAC_KATMANI);
            c.g.SetActive(false);
            kovalayan = c;
        }
        private bool KovalamaBaslat(Arac hedef)
        {
            // Only one chase runs at a time; the result says whether this one started, 55 m behind
            // the target at full speed.
            var c = kovalayan;
            if (c == null || c.aktif) return false;
            c.aktif = true;
            c.x = YOL.acikX;
            c.z = hedef.z - KOVALA_GERIDE;
            c.hiz = KOVALA_HIZ;
            c.durma = 0f;
            c.siren = false;
            c.gecti = false;
            c.g.transform.position = K.W(c.x, 0f, c.z);
            c.g.SetActive(true);
            return true;
        }
        private void KovalamaGuncelle(float dt)
        {
            var c = kovalayan;
            if (c == null || !c.aktif) return;
            // Keeps 2.5 m behind any body ahead in its lane, slowing in proportion when the next
            // step would pass that limit.
            float sinir = float.PositiveInfinity;
            foreach (var a in araclar)
                if (Mathf.Abs(a.x - c.x) < 2f && a.z > c.z)
                    sinir = Mathf.Min(sinir, a.z - a.uzunluk / 2f - 2.5f - c.uzunluk / 2f);
            c.hiz = Mathf.Min(KOVALA_HIZ, c.hiz + dt * 9f);
            if (c.z + c.hiz * dt > sinir) c.hiz = Mathf.Max(0f, Mathf.Min(c.hiz, (sinir - c.z) * 3f));
            c.z += c.hiz * dt;
            c.g.transform.position = K.W(c.x, 0f, c.z);
            // Light cycle of 1/2.4 s: two red pulses in its first quarter and two blue pulses in
            // its second half.
            float p = zaman * 2.4f % 1f;
            bool kirmizi = p < 0.08f || p > 0.16f && p < 0.24f;
            bool mavi = p > 0.5f && p < 0.58f || p > 0.66f && p < 0.74f;
            foreach (var y in c.k) y.Guc(kirmizi ? 15 : 1);
            foreach (var y in c.m) y.Guc(mavi ? 15 : 1);
            c.pk.Ayarla(kirmizi ? 1f : 0.15f, kirmizi ? 2.1f : 0.875f);
            c.pm.Ayarla(mavi ? 1f : 0.15f, mavi ? 2.1f : 0.875f);
            // The siren starts once, past z -95, with callbacks for distance and sideways pan.
            if (!c.siren && c.z > -95f)
            {
                c.siren = true;
                Sesler.Kovalama(SirenUzaklik, () => kovalayan != null
                    ? Mathf.Clamp((kovalayan.x - (plan == "serit" ? PLANLAR["serit"].poz.x : 0f)) / 6f, -0.5f, 0.5f)
                    : 0f);
            }
            // As it passes the stop line, the scene siren is extended by 3 s.
            if (!c.gecti && c.z > YOL.durZ)
            {
                c.gecti = true;
                EYLEM.sirenBitis = zaman + 3f;
            }
            c.durma = c.hiz < 0.5f ? c.durma + dt : 0f;
            // Hidden and parked at -300 past z 60 or after 10 s stuck.
            if (c.z > 60f || c.durma > 10f)
            {
                c.aktif = false;
                c.g.SetActive(false);
                c.z = -300f;
            }
        }
        private float SirenUzaklik()
        {
            // -1 while no chase runs. Otherwise it is the distance from the lane camera during the
            // serit shot, else from the stop line at the road centre.
            var c = kovalayan;
            if (c == null || !c.aktif) return -1f;
            bool serit = plan == "serit";
            float x = serit ? PLANLAR["serit"].poz.x : 0f;
            float z = serit ? PLANLAR["serit"].poz.z : YOL.durZ;
            return Mathf.Sqrt((c.x - x) * (c.x - x) + (c.z - z) * (c.z - z));
        }
        private bool TakipBaslat(Arac a)
        {
            // Refused when the shot is fixed, a priority-3 hold runs, or the director declines. On
            // success the hold lasts 0.5 s past the follow time at priority 3.
            if (planSabit || zaman < EYLEM.planDon && EYLEM.planOnc >= 3f) return false;
            if (!yon.Istek("buyuk", zaman)) return false;
            takipArac = a;
            takipX = a.x;
            a.takip = true;
            a.takipBitis = zaman + TAKIP_SURE;
            a.planIste = null;
            PlanSec("takip", "buyuk");
            EYLEM.planDon = zaman + TAKIP_SURE + 0.5f;
            EYLEM.planOnc = 3f;
            TakipKamera(0f);
            return true;
        }
        private void TakipKamera(float dt)
        {
            var a = takipArac;
            // If the target is gone, the light turns off and the camera returns to the default
            // shot.
            if (!a || !araclar.Contains(a))
            {
                takipArac = null;
                if (takipIsik) takipIsik.intensity = 0f;
                if (plan == "takip") PlanSec(DurumPlanlari()[0], "durum");
                return;
            }
            bool moto = Motosiklet(a.tip);
            // Sideways follow eases at 2.5 per second; motorbikes are framed closer and lower.
            takipX += (a.x - takipX) * Mathf.Min(1f, dt * 2.5f);
            float geri = a.uzunluk / 2f + (moto ? 5.6f : 6.6f);
            float yan = moto ? 0.9f : 1.2f;
            float yuk = moto ? 2f : 2.3f;
            Kamera.transform.position = K.W(takipX + yan, yuk, a.z - geri);
            Kamera.transform.rotation = Quaternion.LookRotation(K.W(takipX + 0.2f, moto ? 0.7f : 0.5f, a.z + 1.2f) - Kamera.transform.position, Vector3.up);
            if (takipIsik)
            {
                takipIsik.transform.position = K.W(takipX + yan * 0.6f, yuk - 0.9f, a.z - geri - 1.5f);
                takipIsik.transform.rotation = Quaternion.LookRotation(K.W(a.x, 0.6f, a.z) - takipIsik.transform.position);
                // The spotlight fades to 0 over the last 0.15 s.
                float hedef = zaman < a.takipBitis - 0.15f ? (moto ? 30 : 60) : 0;
                takipIsik.intensity += (hedef - takipIsik.intensity) * Mathf.Min(1f, dt * 8f);
            }
            if (zaman >= a.takipBitis)
            {
                if (takipIsik) takipIsik.intensity = 0f;
                takipArac = null;
                a.takipBitti = true;
                // The lane shot lasts until the vehicle should reach the lane camera, plus 1.1 s,
                // kept within 2.6..5 s. Example: at z -100 and 32 m/s, (9 + 100) / 32 + 1.1 ≈ 4.5
                // s.
                float sure = Mathf.Clamp((PLANLAR["serit"].poz.z - a.z) / Mathf.Max(10f, a.hiz) + 1.1f, 2.6f, 5f);
                // Clears the follow hold so OlayPlan is not blocked by it.
                EYLEM.planDon = 0f;
                OlayPlan("serit", "buyuk", sure, 3f, true);
                if (plan != "serit") PlanSec("serit", "buyuk");
                // Engine sound switches from the follow recording to a pass-by one.
                if (a.motor != null && a.motor.kacis == "takip") MotorKacisGecis(a);
            }
        }

        // ---------------- ışıklar ----------------
        private void EylemKur()
        {
            // Creates the chase car and all effect lights once, every light starting at intensity
            // 0.
            KovalayanKur();
            takipIsik = new GameObject("TakipIsigi").AddComponent<Light>();
            takipIsik.transform.SetParent(transform);
            takipIsik.type = LightType.Spot;
            takipIsik.color = K.Hex(0xFFE9CF, 1f);
            takipIsik.range = 26f;
            takipIsik.spotAngle = 42f;
            takipIsik.innerSpotAngle = 12f;
            takipIsik.intensity = 0f;
            takipIsik.shadows = LightShadows.None;
            for (int i = 0; i < 4; i++)
            {
                var l = new GameObject("FarIsigi" + i).AddComponent<Light>();
                l.transform.SetParent(transform);
                l.type = LightType.Spot;
                l.color = Arac.FAR_RENK;
                l.range = 24f;
                // Full cone from a half-angle of 0.48 rad, about 55°.
                l.spotAngle = 0.48f * 2f * Mathf.Rad2Deg;
                l.innerSpotAngle = l.spotAngle * 0.3f;
                l.intensity = 0f;
                l.shadows = LightShadows.None;
                farIsiklari.Add(l);
            }
            egzozIsik = new GameObject("EgzozIsigi").AddComponent<Light>();
            egzozIsik.transform.SetParent(transform);
            egzozIsik.type = LightType.Point;
            egzozIsik.color = K.Hex(0xFF8A2A, 1f);
            egzozIsik.range = 5f;
            egzozIsik.intensity = 0f;
            egzozIsik.shadows = LightShadows.None;
        }
        /// <summary>Sınırlı far ışığını öndeki araçlara dağıtır; kaçak araç önce gelir.</summary>
        private void FarIsiklariKare()
        {
            // Escaping vehicles come first, then the ones furthest forward; passing vehicles count
            // only until z 2.1.
            if (farIsiklari.Count == 0) return;
            var secilen = araclar
                .Where(a => a && a.farParlama.Count > 0
                    && (a.durum == "kacak" || a.durum == "kontrol" || a.durum == "kuyruk" || a.durum == "gecis")
                    && (a.durum != "gecis" || a.z < 2.1f))
                .OrderByDescending(a => a.durum == "kacak")
                .ThenByDescending(a => a.z)
                .Take(farIsiklari.Count)
                .ToList();
            for (int i = 0; i < farIsiklari.Count; i++)
            {
                var l = farIsiklari[i];
                if (i >= secilen.Count) { l.intensity = 0f; continue; }
                var a = secilen[i];
                // The light sits at the average glow height just ahead of the frontmost glow and
                // aims 9 m ahead.
                float y = 0f, z = float.MinValue;
                foreach (var p in a.farParlama)
                {
                    var lp = p.t.localPosition;
                    y += lp.y;
                    z = Mathf.Max(z, lp.z);
                }
                y /= a.farParlama.Count;
                l.transform.position = a.model.TransformPoint(new Vector3(0f, y, z + 0.15f));
                l.transform.rotation = Quaternion.LookRotation(a.model.TransformPoint(new Vector3(0f, 0f, z + 9f)) - l.transform.position);
                l.color = a.modifiye ? Arac.MOD_RENK : Arac.FAR_RENK;
                // Brighter and longer while flashing; motorbikes and single-glow vehicles get 60%.
                l.intensity = (a.cakNow ? 76 : 28) * (a.sb.motor || a.farParlama.Count < 2 ? 0.6f : 1f);
                l.range = a.cakNow ? 34 : 24;
            }
        }
        private void EgzozIsikKare(Arac a, (float siddet, Vector3 degdigi) p)
        {
            // Any vehicle with a visible flame takes the light, and only the current owner turns
            // it off.
            if (!egzozIsik) return;
            if (p.siddet > 0.01f)
            {
                egzozIsikArac = a;
                egzozIsik.transform.position = p.degdigi;
                egzozIsik.intensity = p.siddet * 2.4f;
                return;
            }
            if (egzozIsikArac == a)
            {
                egzozIsik.intensity = 0f;
                egzozIsikArac = null;
            }
        }
        private void HediyeKare(float dt)
        {
            // At most one escape starts per frame, when the lane is free and no fining vehicle is
            // before z 26.
            if (EYLEM.seritSira.Count > 0 && !SeritDolu() && !araclar.Any(a => a.durum == "ceza" && a.z < 26f))
            {
                var k = EYLEM.seritSira[0];
                EYLEM.seritSira.RemoveAt(0);
                KacakBaslat(k);
            }
            if (EYLEM.planBekle.HasValue)
            {
                // A pending shot is retried while another shot is active and dropped when it
                // expires.
                var pb = EYLEM.planBekle.Value;
                if (zaman > pb.bitis) EYLEM.planBekle = null;
                else if (plan != pb.ad) OlayPlan(pb.ad, pb.tur, pb.sure, pb.onc, true);
            }
            foreach (var a in araclar)
            {
                // Each lane-shot request fires once, when its vehicle passes the requested z.
                if (a.planIste.HasValue && a.z > a.planIste.Value.z)
                {
                    var pi = a.planIste.Value;
                    a.planIste = null;
                    OlayPlan("serit", "buyuk", pi.sure, 3f);
                }
            }
            // Density eases toward the base, plus 0.04 during a fog gift, faster in (1.4) than out
            // (0.6). SisK is the share of that extra: 0.02 above base gives 0.5.
            bool sis = zaman < EYLEM.sisBitis;
            float taban = S.SisTaban;
            float hedef = taban + (sis ? 0.04f : 0f);
            if (sisYog <= 0f) sisYog = taban;
            sisYog += (hedef - sisYog) * Mathf.Min(1f, dt * (sis ? 1.4f : 0.6f));
            RenderSettings.fogDensity = sisYog;
            SisK = Mathf.Clamp01((sisYog - taban) / 0.04f);
            foreach (var b in sisBulut)
            {
                b.faz += dt * 0.25f;
                b.Yer(K.W(b.x + Mathf.Sin(b.faz) * 1.2f, b.y + Mathf.Sin(b.faz * 0.7f) * 0.3f, b.z + Mathf.Cos(b.faz * 0.8f) * 0.8f));
                b.Ayarla(SisK * 0.3f);
            }
            Arayuz.Ornek?.Sis(SisK);
            if (memur2 && memur2.activeSelf)
            {
                memur2Anim?.Kare();
                // The second officer decides 1.8 s into each check using the card's truth, with
                // matching animation.
                if (zaman < EYLEM.memurBitis && onArac && onArac.durum == "kontrol" && cezaBekleme <= 0f && !bekleyen.HasValue && zaman - kontrolBas > 1.8f)
                {
                    string tur = onArac.temiz ? "gec" : "ceza";
                    memur2Anim?.Oynat(tur == "gec" ? "gec" : "dur", 1.6f);
                    Karar(tur, "oto");
                }
            }
            // Walks backwards so removals skip nothing; exceptions are logged so one broken effect
            // does not stop the rest.
            for (int i = efektler.Count - 1; i >= 0; i--)
            {
                var e = efektler[i];
                float k = (zaman - e.t0) / e.sure;
                if (k >= 1f)
                {
                    efektler.RemoveAt(i);
                    try { e.bitir?.Invoke(); } catch (Exception ex) { Debug.LogException(ex); }
                }
                else
                {
                    try { e.guncelle?.Invoke(k); } catch (Exception ex) { Debug.LogException(ex); }
                }
            }
            // When an event hold ends, the camera goes back to the default shot.
            if (EYLEM.planDon > 0f && zaman > EYLEM.planDon)
            {
                EYLEM.planDon = 0f;
                PlanSec(DurumPlanlari()[0], "oyun");
            }
        }
        private void LastikDumani(Vector3 dunya, float guc, float vx, float vz)
        {
            // The pool grows to 40; after that, a finished puff is reused, or else the one
            // furthest through its life.
            if (lastikDuman.Count < 40)
            {
                var yeni = new Bulut(transform, 1f) { renk = K.Hex(0xA7ADB5, 1f) };
                yeni.yas = 99f;
                lastikDuman.Add(yeni);
            }
            var b = lastikDuman.FirstOrDefault(x => x.yas >= x.omur) ?? lastikDuman.OrderByDescending(x => x.yas / x.omur).First();
            b.yas = 0f;
            b.omur = 1.5f + Random.value * 0.7f;
            b.s0 = 0.7f + Random.value * 0.4f;
            b.s1 = 3.4f + Random.value * 1.6f;
            b.vy = 0.35f + Random.value * 0.4f;
            b.vx = vx;
            b.vz = vz;
            b.op = 0.42f * guc;
            // Converts the world point by flipping z, matching the coordinates DumanKare later
            // passes to K.W.
            var web = new Vector3(dunya.x, 0f, -dunya.z);
            b.wx = web.x + (Random.value - 0.5f) * 0.3f;
            b.wy = 0.35f;
            b.wz = web.z + (Random.value - 0.5f) * 0.3f;
            b.don = Random.value * 360f;
        }
        private void DumanKare(float dt)
        {
            // Puffs drift and slow, rise, grow with an ease-out, fade in over the first eighth of
            // their life and then out linearly.
            foreach (var b in lastikDuman)
            {
                if (b.yas >= b.omur) { b.Ayarla(0f); continue; }
                b.yas += dt;
                float k = b.yas / b.omur;
                if (k >= 1f) { b.Ayarla(0f); continue; }
                b.wx += b.vx * dt;
                b.wz += b.vz * dt;
                b.wy += b.vy * dt;
                b.vx *= 1f - dt * 1.5f;
                b.vz *= 1f - dt * 1.5f;
                b.boy = b.s0 + (b.s1 - b.s0) * (1f - (1f - k) * (1f - k));
                b.Yer(K.W(b.wx, b.wy, b.wz));
                b.Ayarla(b.op * Mathf.Min(1f, k * 8f) * (1f - k));
            }
        }

        // ---------------- motor ve müzik ----------------
        private string MotorAile(Arac a)
        {
            // Worked out once and cached on the vehicle; a card with an "Abartı" exhaust item
            // gives the abarti family.
            return a.motorAile ?? (a.motorAile = Motosiklet(a.tip) ? "motor"
                : a.kontrol.Any(k => k.id == "egzoz" && k.deger == "Abartı") ? "abarti"
                : KASALI.Contains(a.tip) ? "dizel" : "normal");
        }
        private Sesler.Motor MotorAc(Arac a)
        {
            // The first revving burst is allowed 1.5..3.5 s after the engine opens.
            var m = Sesler.MotorAc(MotorAile(a));
            m.gazSonra = zaman + 1.5f + Random.value * 2f;
            return a.motor = m;
        }
        private void MotorKalkis(Arac a)
        {
            // Reuses the running engine if any and plays the family's pull-away once, silencing
            // idle and cruise.
            var m = a.motor ?? MotorAc(a);
            m.kalkis = true;
            m.rolH = 0f;
            m.seyH = 0f;
            m.Tek(m.aile + "_kalkis", 1f, 0f, 0f);
        }
        private static string KacisKaydi(Arac a, string tur)
        {
            // Null unless the type has a set and the recording exists.
            if (!KACIS_SET.TryGetValue(a.tip, out var set)) return null;
            string ad = "kacis_" + set + "_" + tur;
            if (!Sesler.Kayit(ad)) return null;
            return ad;
        }
        private void MotorKacis(Arac a)
        {
            // During the follow shot the type's follow recording plays with the loops silenced;
            // without one, it goes straight to the pass-by sound.
            var m = a.motor;
            if (m == null) return;
            string kayit = a.takip && !a.takipBitti ? KacisKaydi(a, "takip") : null;
            if (kayit == null) { MotorKacisGecis(a); return; }
            m.takipSes = m.Tek(kayit, 1f, 0f, 0f);
            m.kacis = "takip";
            m.rolH = 0f;
            m.seyH = 0f;
            m.rolK = 0f;
            m.seyK = 0f;
        }
        private void MotorKacisGecis(Arac a)
        {
            var m = a.motor;
            if (m == null) return;
            string kayit = KacisKaydi(a, "gecis");
            // Candidates are the type's own gecis recording, else a generic one for motorbikes or
            // other vehicles, kept only if it exists.
            var adaylar = (kayit != null ? new[] { kayit } : m.aile == "motor" ? new[] { "motor_kacak" } : new[] { "kacak_gecis" })
                .Where(x => Sesler.Kayit(x)).ToArray();
            if (m.takipSes != null)
            {
                m.takipSes.sus = Time.time + 0.4f;
                m.takipSes = null;
            }
            m.kacis = "yok";
            if (adaylar.Length == 0) return;
            string ses = adaylar[Random.Range(0, adaylar.Length)];
            // Time to reach z 3.1 at current speed plus 1.8, at least 8 m/s. Example: at z -40 and
            // 30 m/s, 43.1 / 31.8 ≈ 1.36 s.
            float varis = Mathf.Max(0f, (3.1f - a.z) / Mathf.Max(8f, a.hiz + 1.8f));
            float gecik = Sesler.Tepe(ses, 2f) - varis;
            // When the time from Sesler.Tepe is later than the arrival, playback starts delayed by
            // the difference; otherwise it starts that far into the clip.
            if (gecik >= 0f)
            {
                m.Tek(ses, 1f, gecik, 0f);
                m.seyH = 0f;
            }
            else
            {
                m.Tek(ses, 1f, 0f, -gecik);
                m.seyPH = 1.4f;
                m.seyH = 0.8f;
                m.seySus = Time.time - gecik;
            }
            m.kacis = ses;
            m.rolH = 0f;
        }
        private void MotorGuncelle(Arac on)
        {
            // Up to three engines are audible: the front car once past z -40, the last passing or
            // fining vehicle with an engine, and the first escaping one. Every other engine is
            // closed.
            var duyulan = new List<Arac>();
            if (on && on.z > -40f) duyulan.Add(on);
            var giden = araclar.LastOrDefault(a => (a.durum == "gecis" || a.durum == "ceza") && a.motor != null);
            if (giden && !duyulan.Contains(giden)) duyulan.Add(giden);
            var kacak = araclar.FirstOrDefault(a => a.durum == "kacak");
            if (kacak && !duyulan.Contains(kacak)) duyulan.Add(kacak);
            foreach (var a in araclar)
            {
                if (a.motor != null && !duyulan.Contains(a))
                {
                    a.motor.Kapat(false);
                    a.motor = null;
                }
            }
            foreach (var a in duyulan)
            {
                var m = a.motor ?? MotorAc(a);
                if (a.durum == "kacak" && m.kacis == null) MotorKacis(a);
                // Escape recordings only get volume and pan here; the follow recording stays
                // centred.
                if (m.kacis != null && m.kacis != "yok")
                {
                    m.gH = m.aile == "motor" ? 0.8f : 0.9f;
                    m.panH = m.kacis == "takip" ? 0f : Mathf.Clamp(a.x / 7f, -0.5f, 0.5f);
                    continue;
                }
                float uzak = Mathf.Sqrt(a.x * a.x + (a.z - YOL.durZ) * (a.z - YOL.durZ));
                float olcek = m.kalkis ? 30 : a.durum == "kacak" ? 14 : 11;
                // Volume is DUZEY / (1 + (d / scale)²), so it halves at a distance equal to the
                // scale, e.g. 11 m for a waiting car.
                float g = Sesler.DUZEY[m.aile] / (1f + uzak / olcek * (uzak / olcek));
                if (Sesler.MuzikCaliyor(a)) g *= 0.5f;
                if (a.durum == "ceza" && a.z > 22f) g *= Mathf.Max(0f, 1f - (a.z - 22f) / 8f);
                m.gH = g;
                m.panH = Mathf.Clamp(a.x / 7f, -0.6f, 0.6f);
                if (m.kalkis) continue;
                // Idle and cruise blend by speed, with full cruise from 2.2 m/s; idle is quieter
                // while a revving burst plays.
                float seyir = Mathf.Min(1f, a.hiz / 2.2f);
                float gaz = zaman < m.gazBitis ? 0.35f : 1f;
                m.rolH = (1f - seyir) * gaz;
                m.seyH = seyir;
                m.seyPH = 0.85f + Mathf.Min(0.5f, a.hiz / 14f);
                // Modified exhausts rev during the check, then wait the clip length plus 3..7 s
                // before the next burst.
                if (m.aile == "abarti" && a.durum == "kontrol" && zaman > m.gazSonra)
                {
                    var tek = m.Tek("abarti_gaz", 1.1f, 0f, 0f);
                    float sure = tek != null && tek.s.clip ? tek.s.clip.length : 5.6f;
                    m.gazBitis = zaman + sure - 1f;
                    m.gazSonra = zaman + sure + 3f + Random.value * 4f;
                }
            }
        }
        private void MuzikGuncelle(Arac on)
        {
            // Only the front car's sound system plays, once it is past z -45.
            var a = on && on.sesSistemi && on.z > -45f ? on : null;
            if (a && !Sesler.MuzikCaliyor(a))
            {
                Sesler.MuzikBaslat(a);
                muzikArac = a;
            }
            if (!muzikArac || !Sesler.MuzikCaliyor(muzikArac))
            {
                muzikArac = null;
                return;
            }
            // 0 at 40 m before the stop line and 1 at it.
            float yakin = Mathf.Clamp01(1f - (YOL.durZ - muzikArac.z) / 40f);
            // A negative level gives 0.9, a level over the limit 1, and anything else 0.55.
            float ses = muzikArac.sesDb < 0 ? 0.9f : muzikArac.sesDb > SES_SINIR ? 1f : 0.55f;
            Sesler.MuzikAyar(yakin, ses);
        }

        // ---------------- plaka kamerası ----------------
        public RenderTexture PlakaGoruntu => plakaRT;
        private void PlakaKamerasiKur()
        {
            // A disabled camera renders every layer except layer 5 into the plate texture, with
            // HDR, MSAA, shadows and post-processing.
            plakaRT = new RenderTexture(632, 268, 24, RenderTextureFormat.ARGBHalf) { name = "PlakaKamerasi", antiAliasing = 4 };
            plakaKam = new GameObject("PlakaKamerasi").AddComponent<Camera>();
            plakaKam.targetTexture = plakaRT;
            plakaKam.fieldOfView = 18f;
            plakaKam.nearClipPlane = 0.05f;
            plakaKam.farClipPlane = 9f;
            plakaKam.cullingMask = ~(1 << 5);
            plakaKam.allowHDR = true;
            plakaKam.allowMSAA = true;
            plakaKam.depth = -5f;
            var veri = plakaKam.gameObject.AddComponent<UniversalAdditionalCameraData>();
            veri.renderPostProcessing = true;
            veri.renderShadows = true;
            veri.antialiasing = AntialiasingMode.None;
            plakaKam.enabled = false;
        }
        private void PlakaKamerasi()
        {
            var a = onArac;
            // Open only while the current vehicle is checked, has plate faces and the card shows;
            // rendering starts 0.25 s after opening.
            bool acik = a && a.durum == "kontrol" && a.plakaYuz.Count > 0 && Arayuz.Ornek && Arayuz.Ornek.KartAcik;
            if (acik != pkamAcik)
            {
                pkamAcik = acik;
                pkamT = zaman;
                Arayuz.Ornek?.PlakaKamerasi(acik);
            }
            plakaKam.enabled = acik && zaman - pkamT >= 0.25f;
            if (!plakaKam.enabled) return;
            var tr = a.transform;
            int sec = 0;
            float enAz = float.PositiveInfinity;
            for (int i = 0; i < a.plakaYuz.Count; i++)
            {
                // Picks the face whose forward direction points most toward -z.
                float z = tr.TransformDirection(a.plakaYuz[i].ileri).z;
                if (z < enAz) { enAz = z; sec = i; }
            }
            var yuz = a.plakaYuz[sec];
            var merkez = tr.TransformPoint(yuz.dunya);
            var normal = tr.TransformDirection(yuz.ileri);
            normal.y = 0f;
            if (normal.sqrMagnitude < 0.0001f) normal = Vector3.back;
            normal.Normalize();
            plakaKam.aspect = 632f / 268f;
            float dikey = plakaKam.fieldOfView * Mathf.Deg2Rad;
            float yatay = 2f * Mathf.Atan(Mathf.Tan(dikey / 2f) * plakaKam.aspect);
            // Distance at which the plate width (at least 0.2) fills 72% of the horizontal view
            // and its height 62% of the vertical, whichever needs more room.
            float mesafe = Mathf.Max(Mathf.Max(yuz.en, 0.2f) / 0.72f / 2f / Mathf.Tan(yatay / 2f), yuz.boy / 0.62f / 2f / Mathf.Tan(dikey / 2f));
            var sag = Vector3.Cross(Vector3.up, normal);
            // The camera sits on the plate normal, slightly right and up in proportion to the
            // distance.
            plakaKam.transform.position = merkez + normal * mesafe + sag * 0.08f * mesafe + Vector3.up * 0.03f * mesafe;
            plakaKam.transform.rotation = Quaternion.LookRotation(merkez - plakaKam.transform.position, Vector3.up);
        }

        // ---------------- iç türler ----------------
        /// <summary>Kamera kesmelerini önceliğe ve sıklığa göre süzer.</summary>
        private class Yonetmen
        {
            /// <summary>
            /// Request priorities; reasons not listed give 1 in Istek and 0 in Kesildi.
            /// </summary>
            private static readonly Dictionary<string, float> ONC = new Dictionary<string, float> { { "yeni", 1f }, { "hediye", 2f }, { "yayinci", 2.5f }, { "buyuk", 3f } };
            private float planBas;
            private float planOncelik;
            private string plan = "";
            private float sonYakin = -1e9f;
            /// <summary>
            /// Seconds until an idle cut is due, redrawn in 20..40 at every cut.
            /// </summary>
            private float bostaSure = 20f + Random.value * 20f;
            private string sonBosta = "";
            private readonly List<float> kesmeler = new List<float>();

            /// <summary>
            /// Drops cut times older than 60 s and returns how many remain.
            /// </summary>
            private int KesmeDk(float t)
            {
                while (kesmeler.Count > 0 && t - kesmeler[0] > 60f) kesmeler.RemoveAt(0);
                return kesmeler.Count;
            }
            /// <summary>
            /// Refuses equal or lower priority within 2.5 s of the last cut, gifts within 6 s and
            /// new-arrival cuts within 12 s of the last accepted request. Below priority 3 it also
            /// refuses after more than ten cuts in the last minute.
            /// </summary>
            public bool Istek(string tur, float t)
            {
                float onc = ONC.TryGetValue(tur, out var o) ? o : 1f;
                float gecen = t - planBas;
                if (onc <= planOncelik && gecen < 2.5f) return false;
                if (tur == "hediye" && t - sonYakin < 6f) return false;
                if (tur == "yeni" && t - sonYakin < 12f) return false;
                if (onc < 3f && KesmeDk(t) + 2 > 12) return false;
                sonYakin = t;
                planOncelik = onc;
                return true;
            }
            public void Kesildi(string ad, string neden, float t)
            {
                // A cut to the current shot changes nothing, so repeats do not count as cuts.
                if (ad == plan) return;
                plan = ad;
                planBas = t;
                planOncelik = ONC.TryGetValue(neden ?? "", out var o) ? o : 0f;
                kesmeler.Add(t);
                bostaSure = 20f + Random.value * 20f;
            }
            public bool BostaGerekli(float t) => t - planBas >= bostaSure;
            public string BostaSec(string[] planlar, string simdiki)
            {
                // Avoids the current and the previous idle shot, falling back to any other shot,
                // or the current one if it is the only one.
                var adaylar = planlar.Where(p => p != simdiki && p != sonBosta).ToList();
                if (adaylar.Count == 0) adaylar = planlar.Where(p => p != simdiki).ToList();
                string sec = adaylar.Count > 0 ? adaylar[Random.Range(0, adaylar.Count)] : simdiki;
                sonBosta = sec;
                return sec;
            }
        }
        /// <summary>
        /// Maps bekle, dur, gec and sevinc to the first clip whose name contains them, and loops
        /// every clip. Oynat with a duration returns to bekle after it; Kare must be called each
        /// frame for that.
        /// </summary>
        private class PolisAnim
        {
            public Animation an;
            public string simdiki;
            private float sonra = -1f;
            private readonly Dictionary<string, string> ad = new Dictionary<string, string>();
            public PolisAnim(GameObject g)
            {
                an = g.GetComponentInChildren<Animation>();
                if (!an) return;
                foreach (AnimationState s in an)
                    foreach (var k in new[] { "bekle", "dur", "gec", "sevinc" })
                        if (s.name.ToLowerInvariant().Contains(k) && !ad.ContainsKey(k)) ad[k] = s.name;
                foreach (AnimationState s in an) s.wrapMode = WrapMode.Loop;
                Oynat("bekle");
            }
            public void Oynat(string k, float sure = 0f)
            {
                if (!an || !ad.TryGetValue(k, out var klip)) return;
                if (simdiki != k)
                {
                    an.CrossFade(klip, 0.3f);
                    simdiki = k;
                }
                sonra = sure > 0f ? Time.time + sure : -1f;
            }
            public void Kare()
            {
                if (sonra > 0f && Time.time > sonra)
                {
                    sonra = -1f;
                    Oynat("bekle");
                }
            }
        }
        /// <summary>
        /// Check item definition; see the catalogue for how each field is used.
        /// </summary>
        private class Kalem
        {
            public string id;
            public string ad;
            public Dictionary<string, float> agir;
            public string[] tipler;
            public string[] haric;
            public Func<Arac, bool, bool, string> deger;
            public float w = 1f;
        }
        /// <summary>
        /// xray holds stored charges. The Bitis fields are end times, planDon is the end of the
        /// event-shot hold with priority planOnc, planBekle is a remembered shot, and seritSira
        /// holds the queued escape givers.
        /// </summary>
        private class Eylem
        {
            public float xray;
            public float sisBitis;
            public float memurBitis;
            public float sirenBitis;
            public float planDon;
            public float planOnc;
            public (string ad, string tur, float sure, float onc, float bitis)? planBekle;
            public readonly List<KKKisi> seritSira = new List<KKKisi>();
        }
        /// <summary>
        /// A timed effect started at t0 and lasting sure seconds.
        /// </summary>
        private class EfektK
        {
            public float t0;
            public float sure;
            public Action<float> guncelle;
            public Action bitir;
        }
        /// <summary>
        /// z -300 marks the parked, inactive position.
        /// </summary>
        private class Kovalayan
        {
            public GameObject g;
            public List<IsikYuva> k;
            public List<IsikYuva> m;
            public Parlama pk;
            public Parlama pm;
            public float uzunluk;
            public float x;
            public float hiz;
            public float durma;
            public bool aktif;
            public bool siren;
            public bool gecti;
            public float z = -300f;
        }
    }
}
