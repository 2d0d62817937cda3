/*
 * Runs a scripted, unattended pass over the game when launched with -otomatik, sending synthetic
 * chat, like and gift events, saving screenshots and logging checks. Start hooks the log and
 * starts three coroutines that run side by side: the scripted flow Akis, the camera check
 * KameraDenetimi and the automatic decider Yayinci. Akis picks one branch from the flags
 * (-planlar, -donus, -reklam or the default sequence), and every branch it finishes ends in
 * Application.Quit. Akis turns yayinciKarar off while it decides cards itself, Arayuzsuz sets
 * kapakKaresi so Video drops frames, and Hata, GunlukGeldi and KameraDenetimi feed the counters
 * printed in the final summary.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using ObneRex;
using Unity.Collections;
using UnityEngine;

namespace Cevirme
{
    // Komut satırıyla açılınca: -otomatik KLASÖR
    // Oyunu gezdirir, olaylar gönderir, kamera/karar/kuyruk denetimlerini yapar, görüntü ve günlük bırakır.
    // -donus: kontrol kartından sonra ceza verip aracın dönüşünü ölçer ve çeker.
    public class OtoTest : MonoBehaviour
    {
        /// <summary>
        /// Twenty names; the flows index 0..9 for joins, and the gift pile uses i % ADLAR.Length,
        /// so the index stays in range.
        /// </summary>
        static readonly string[] ADLAR = {
            "zeynep", "kaan", "elif", "burak", "deniz", "emre", "mert", "ceren", "selin", "onur",
            "ayse", "fatma", "ahmet", "mehmet", "hatice", "yusuf", "esra", "cem", "busra", "ramazan"
        };
        string klasor;
        /// <summary>
        /// bilerekYanlis is read once by Yayinci, which flips that one decision and clears the
        /// flag; kapakKaresi is true while Arayuzsuz has the screen canvases hidden, and Video
        /// discards those frames.
        /// </summary>
        bool bilerekYanlis, kapakKaresi;
        int hataSayisi, istisnaSayisi;
        /// <summary>
        /// Each sample is one 0.2 s tick of KameraDenetimi; the ratio engelliOrnek / toplamOrnek is
        /// printed as a percentage in the summary.
        /// </summary>
        float toplamOrnek, engelliOrnek;        // kameranın engellendiği örnekler
        /// <summary>
        /// Numbers the blocked-camera screenshots E00, E01 and so on, and caps them at 10.
        /// </summary>
        int engelGoruntu;

        /// <summary>
        /// Becomes true when Start runs.
        /// </summary>
        public static bool Etkin { get; private set; }
        /// <summary>
        /// Rescans the whole command line on every read; the flag may sit anywhere in it.
        /// </summary>
        public static bool Istendi => Array.IndexOf(Environment.GetCommandLineArgs(), "-otomatik") >= 0;
        public static bool Reklam => Array.IndexOf(Environment.GetCommandLineArgs(), "-reklam") >= 0;

        /// <summary>
        /// Returns the token after the flag, or vars when the flag is missing, is the last token,
        /// or is followed by a token starting with "-". For "-video 12" this gives "12"; for
        /// "-video -reklam" it gives vars, and a negative number such as "-5" is treated as another
        /// flag.
        /// </summary>
        static string Arg(string ad, string vars)
        {
            var a = Environment.GetCommandLineArgs();
            int i = Array.IndexOf(a, ad);
            return i >= 0 && i + 1 < a.Length && !a[i + 1].StartsWith("-") ? a[i + 1] : vars;
        }
        static bool Var(string ad) => Array.IndexOf(Environment.GetCommandLineArgs(), ad) >= 0;

        /// <summary>
        /// Reads numeric tuning values only in automatic runs; without -otomatik it returns vars.
        /// The invariant culture makes "1.5" parse the same on every locale, and a missing or
        /// unparsable value also gives vars.
        /// </summary>
        public static float F(string ad, float vars)
        {
            if (!Istendi) return vars;
            return float.TryParse(Arg(ad, ""), NumberStyles.Float, CultureInfo.InvariantCulture, out float v) ? v : vars;
        }

        /// <summary>
        /// The folder is created before any capture coroutine writes to it, and the log hook is
        /// attached before the coroutines start, so errors they raise are counted. When -otomatik
        /// has no value, files go to persistentDataPath/otomatik.
        /// </summary>
        void Start()
        {
            Etkin = true;
            klasor = Arg("-otomatik", Path.Combine(Application.persistentDataPath, "otomatik"));
            Directory.CreateDirectory(klasor);
            Application.logMessageReceived += GunlukGeldi;
            StartCoroutine(Akis());
            StartCoroutine(KameraDenetimi());
            StartCoroutine(Yayinci());
        }

        /// <summary>
        /// Detaches from the static log event so a destroyed component is not called back.
        /// </summary>
        void OnDestroy() => Application.logMessageReceived -= GunlukGeldi;

        /// <summary>
        /// When false, Yayinci does nothing, so Akis can hold a card open or decide it by hand.
        /// </summary>
        bool yayinciKarar = true;
        int videoBuyut = 1;                    // -buyut: video karelerinin büyütmesi
        /// <summary>
        /// Blocked-camera seconds per PlanAd, adding 0.2 for each blocked sample.
        /// </summary>
        readonly Dictionary<string, float> engelPlan = new Dictionary<string, float>();

        // Yayıncı otomatiği: kart açılınca içerik sayısına göre bekler, sonra doğru kararı verir.
        IEnumerator Yayinci()
        {
            // Oyun.Ornek is read once; while it is null every frame is skipped.
            var oyun = Oyun.Ornek;
            Arac son = null;
            float bas = 0;
            while (true)
            {
                yield return null;
                if (!yayinciKarar || !oyun || Arayuz.Ornek && (Arayuz.Ornek.MenuAcik || !Arayuz.Ornek.Hazir)) continue;
                var k = oyun.onArac;
                // Clearing son means a vehicle that comes back to kontrol starts a fresh wait.
                if (!k || k.durum != "kontrol") { son = null; continue; }
                // The wait is timed from the first frame a new vehicle is seen at the front in
                // kontrol.
                if (k != son) { son = k; bas = Time.time; }
                // Waits 2.4 s plus 0.32 s per kontrol entry; with 5 entries that is 2.4 + 1.6 =
                // 4.0 s.
                if (Time.time - bas < 2.4f + k.kontrol.Count * 0.32f) continue;
                // The correct decision follows temiz: clean gives "gec", otherwise "ceza".
                bool gec = k.temiz;
                if (bilerekYanlis) { bilerekYanlis = false; gec = !gec; }
                oyun.Karar(gec ? "gec" : "ceza", "yayinci");
                // Resetting son restarts the timer if the same vehicle is still in kontrol next
                // frame, so it is not decided twice in a row.
                son = null;
            }
        }

        // Reklam videosu akışı: katılımlar ve hediyeler sabit bir zaman çizelgesiyle gelir.
        IEnumerator ReklamAkisi()
        {
            // Enables the automatic decider so cards are decided while the scheduled events
            // arrive.
            var ar = Arayuz.Ornek;
            yayinciKarar = true;
            float bas = Time.time;

            // Katılımlar ve hediyeler (zaman = başlangıçtan itibaren sn).
            var plan = new[] {
                (0.5f, "y", "zeynep"), (2.0f, "y", "kaan"), (3.6f, "y", "elif"), (5.5f, "y", "burak"), (8f, "y", "deniz"),
                (14f, "y", "selin"), (19f, "h:Rose", "emre"), (24f, "y", "onur"),
                (31f, "h:TikTok", "mert"), (36f, "y", "ayse"),
                (44f, "h:Finger Heart", "ceren"),
                (52f, "y", "fatma"), (58f, "y", "ahmet"),
                (66f, "h:Rose", "yusuf"), (74f, "y", "esra"),
                (82f, "h:Finger Heart", "cem"),
                (92f, "y", "busra"), (100f, "h:TikTok", "hatice"), (108f, "y", "ramazan"),
                (118f, "h:Finger Heart", "selin")
            };
            // Entries are in ascending time order, so each one waits until its offset from bas.
            // "y" sends a "katıl" chat; "h:Name" sends gift Name, with Substring(2) removing the
            // "h:" prefix.
            foreach (var p in plan)
            {
                while (Time.time - bas < p.Item1) yield return null;
                if (p.Item2 == "y") ar.TestOlay(Yorum("katıl", p.Item3));
                else ar.TestOlay(Hediye(p.Item2.Substring(2), p.Item3));
                Log("reklam " + p.Item1 + " sn: " + p.Item2 + " " + p.Item3);
            }
            // Süre dolana kadar bekle.
            float vsn = float.TryParse(Arg("-video", "0"), NumberStyles.Float, CultureInfo.InvariantCulture, out float v) ? v : 0;
            while (Time.time - bas < Mathf.Max(vsn, 140f) + 3f) yield return null;
        }

        /// <summary>
        /// Id is the invariant lower-case name, so "Zeynep" and "zeynep" map to the same person;
        /// Avatar is left empty.
        /// </summary>
        static KKKisi Kisi(string ad) => new KKKisi { Id = ad.ToLowerInvariant(), Ad = ad, Avatar = "" };

        // adet verilmezse 1
        static KKOlay Hediye(string ad, string kisi, int adet = 1) => new KKOlay { Tur = "gift", HediyeAd = ad, Adet = adet, Jeton = 1, Kisi = Kisi(kisi) };
        /// <summary>
        /// Builds a chat event carrying metin from the given person.
        /// </summary>
        static KKOlay Yorum(string metin, string kisi) => new KKOlay { Tur = "chat", Metin = metin, Kisi = Kisi(kisi) };

        /// <summary>
        /// Waits until the front vehicle is in kontrol and the card is open, or until enCok seconds
        /// of scaled time have passed. It gives no signal on timeout, so callers check onArac
        /// afterwards.
        /// </summary>
        IEnumerator KartBekle(float enCok)
        {
            var oyun = Oyun.Ornek;
            float f = 0;
            while (f < enCok && !(oyun.onArac && oyun.onArac.durum == "kontrol" && Arayuz.Ornek.KartAcik)) { f += Time.deltaTime; yield return null; }
        }


        /// <summary>
        /// Main scripted flow: menu and start screenshots, then one mode branch, each checking
        /// results and ending the application.
        /// </summary>
        IEnumerator Akis()
        {
            Oyun oyun = Oyun.Ornek;
            Arayuz ar = Arayuz.Ornek;
            yield return new WaitForSeconds(3f);                   // açılış mesajları silinsin
            Cek("00_menu");                                        // ana menü
            yield return new WaitForSeconds(0.5f);
            // Skips the ready screen; the wait after it gives the start view time to settle before
            // the shot.
            ar.TestHazir();                                        // hazır ekranını geç
            yield return new WaitForSeconds(2.5f);
            Cek("01_baslangic");
            // The rainy style is applied unless -acik is given.
            if (!Var("-acik")) oyun.TarzDegis("yagmur");

            // -hediyetip AD: planlar testinde bu tipteki araç ayrıca çekilir
            if (Var("-hediyetip")) Oyun.TestHediyeTip = Arg("-hediyetip", null);

            // The plan-shot branch quits at its end, so no other mode runs after it.
            if (Var("-planlar"))    // her kamera planının ve hediye eylemlerinin görüntüleri
            {
                // Automatic decisions are off so the first card stays open while the plans are
                // shot.
                yayinciKarar = false;
                // Five joins 0.4 s apart bring vehicles into the scene.
                for (int i = 0; i < 5; i++) { ar.TestOlay(Yorum("katıl", ADLAR[i])); yield return new WaitForSeconds(0.4f); }
                yield return KartBekle(40f);                        // ilk kart açılsın
                yield return new WaitForSeconds(2.5f);
                // planSabit holds the chosen plan until it is cleared after the loop.
                oyun.planSabit = true;
                // Her plan ayrı çekilir.
                foreach (string p in new[] { "ana", "ust", "ana2", "genis", "yakin", "serit" })
                {
                    oyun.PlanSec(p, "test");
                    yield return new WaitForSeconds(0.35f);          // plan geçişi bitsin
                    // If the plan has not switched after 0.35 s, it is selected once more and the
                    // shot waits one frame.
                    if (oyun.PlanAd != p) { oyun.PlanSec(p, "test"); yield return null; }
                    Cek("P_" + p);
                    yield return new WaitForSeconds(0.4f);
                }
                // Releases the plan lock and returns to "ana" before the gift actions.
                oyun.planSabit = false; oyun.PlanSec("ana", "test");
                yield return new WaitForSeconds(4f);
                // Her hediye eyleminin belirli anlarında (ms) çekim.
                foreach (var (tip, gec) in new[] {
                    ("Selektor", new[] { 600, 1800 }), ("Xray", new[] { 1200, 2600, 4200 }), ("Sis", new[] { 2500, 5000 }),
                    ("IkinciMemur", new[] { 1500, 3500 }), ("Kacak", new[] { 1500, 3000, 4500, 6000, 7500 }),
                    ("SesSistemi", new[] { 3000, 6000, 9000, 12000 }), ("Egzoz", new[] { 3000, 6000, 9000, 12000 }) })
                {
                    // Only Xray waits for an open card first.
                    if (tip == "Xray") yield return KartBekle(20f);  // kart açılmadan başlatılmasın
                    oyun.HediyeEylemi(tip, 1, new ObneRex.KKKisi { Id = "deneme_Deneme", Ad = "Deneme" });
                    // Offsets are measured in real time, so the millisecond marks hold even when
                    // captureFramerate or timeScale change game time. Kacak, for example, is shot
                    // at 1.5, 3, 4.5, 6 and 7.5 s as E_Kacak_1500 ... E_Kacak_7500.
                    float bas2 = Time.realtimeSinceStartup;
                    foreach (int g in gec)
                    {
                        while ((Time.realtimeSinceStartup - bas2) * 1000 < g) yield return null;
                        Cek($"E_{tip}_{g}");
                    }
                    yield return new WaitForSeconds(6f);            // eylemin bitmesi
                }
                // -hediyetip: o tipteki araç kontrole gelene kadar yayıncı otomatiği çalışır,
                // sonra planlar sabitlenip araç her plandan çekilir.
                if (Oyun.TestHediyeTip != null)
                {
                    yayinciKarar = true;
                    // Sends one SesSistemi gift, then waits up to 150 real seconds for a vehicle
                    // of the requested type to reach kontrol at the front.
                    oyun.HediyeEylemi("SesSistemi", 1, new ObneRex.KKKisi { Id = "deneme_Deneme", Ad = "Deneme" });
                    float bas3 = Time.realtimeSinceStartup;
                    while (Time.realtimeSinceStartup - bas3 < 150 && !(oyun.onArac && oyun.onArac.tip == Oyun.TestHediyeTip && oyun.onArac.durum == "kontrol"))
                    {
                        // The decider is turned off as soon as that type is the front vehicle, so
                        // it is not decided and sent away before the shots.
                        if (oyun.onArac && oyun.onArac.tip == Oyun.TestHediyeTip) yayinciKarar = false;
                        yield return null;
                    }
                    // Also covers the timeout, so the shots below run even if the type never
                    // arrived.
                    yayinciKarar = false;
                    oyun.planSabit = true;
                    yield return new WaitForSeconds(1.5f);           // geçiş (1,5 sn) bitsin
                    // Five plan shots, each 0.6 s after the plan is selected.
                    foreach (string p in new[] { "ana", "yakin", "ana2", "genis", "ust" })
                    {
                        oyun.PlanSec(p, "test");
                        yield return new WaitForSeconds(0.6f);
                        Cek("T_" + Oyun.TestHediyeTip + "_" + p);
                    }
                    oyun.planSabit = false;
                    // Decisions resume; the 5 s wait lets the vehicle be decided before the
                    // departure shot.
                    yayinciKarar = true;
                    yield return new WaitForSeconds(5f);             // karar verilsin
                    Cek("T_" + Oyun.TestHediyeTip + "_gidis");
                }
                yield return new WaitForSeconds(1f);
                Debug.Log("KK otomatik: planlar bitti");
                // Ends the run after the plan and gift shots.
                Application.Quit();
                yield break;
            }
            // -donus: her kontrol kartından sonra ceza verilip aracın dönüşü ölçülür ve çekilir.
            if (Var("-donus"))
            {
                // The decider stays off for this branch; every card here is given a penalty by
                // hand.
                yayinciKarar = false;
                for (int i = 0; i < 5; i++) { ar.TestOlay(Yorum("katıl", ADLAR[i])); yield return new WaitForSeconds(0.4f); }
                oyun.planSabit = true; oyun.PlanSec("ana", "test");
                // Four rounds, each skipped when no front vehicle is present after the 60 s wait.
                for (int r = 0; r < 4; r++)
                {
                    yield return KartBekle(60f);
                    var a = oyun.onArac;
                    if (!a) continue;
                    // Araç temiz olsa da ceza verilir, dönüş tetiklensin.
                    yield return new WaitForSeconds(1.5f);
                    a.temiz = false;
                    oyun.Karar("ceza", "yayinci");
                    // Dönüş boyunca en büyük direksiyon açısı ile gövde kutusunun z = -0,6 çizgisini kestiği en sağ x ölçülür.
                    float bas = Time.realtimeSinceStartup, enD = 0, kesX = -99;
                    // bz counts this round's screenshots, at most 3.
                    int bz = 0;
                    // Gövde kutusu: saydam olmayan parçaların tabandan 0,15 m yukarıda kalan köşeleri.
                    var kok = a.transform; bool ilk = true; Bounds kutu = default;
                    // Builds the body box in the vehicle root's local space from the 8 bound
                    // corners of each mesh, so the box turns with the vehicle.
                    foreach (var mf in a.GetComponentsInChildren<MeshFilter>())
                    {
                        // Skips parts without a renderer, mesh or material, and parts whose
                        // material queue is 2500 or above.
                        if (!mf.GetComponent<MeshRenderer>() || !mf.sharedMesh || !mf.GetComponent<MeshRenderer>().sharedMaterial || mf.GetComponent<MeshRenderer>().sharedMaterial.renderQueue >= 2500) continue;
                        var bb = mf.sharedMesh.bounds;
                        for (int c = 0; c < 8; c++)
                        {
                            // Bits of c choose min or max per axis: c = 5 (binary 101) gives max
                            // x, min y and max z. Each corner goes from mesh space to world and
                            // then into root space.
                            Vector3 p = kok.InverseTransformPoint(mf.transform.TransformPoint(new Vector3((c & 1) == 0 ? bb.min.x : bb.max.x, (c & 2) == 0 ? bb.min.y : bb.max.y, (c & 4) == 0 ? bb.min.z : bb.max.z)));
                            if (p.y < 0.15f) continue;
                            // The first kept corner seeds a zero-size box; if no corner clears
                            // 0.15 m, kutu stays the default zero box at the root origin.
                            if (ilk) { kutu = new Bounds(p, Vector3.zero); ilk = false; } else kutu.Encapsulate(p);
                        }
                    }
                    // Samples for at most 9 real seconds, and only while the vehicle exists and
                    // stays in "ceza".
                    while (Time.realtimeSinceStartup - bas < 9 && a && a.durum == "ceza")
                    {
                        // Keeps the largest absolute dumen; the log converts it with Rad2Deg.
                        enD = Mathf.Max(enD, Mathf.Abs(a.dumen));
                        // Walks the box outline at centre height in steps of 0.05; the 1.0001
                        // bound lets u reach 1 despite float drift. The pairs (u,0) and (u,1)
                        // trace the min-x and max-x sides along z, and (0,u) and (1,u) trace the
                        // min-z and max-z sides along x.
                        for (float u = 0; u <= 1.0001f; u += 0.05f)
                            foreach (var (w, x) in new[] { (u, 0f), (u, 1f), (0f, u), (1f, u) })
                            {
                                Vector3 W = kok.TransformPoint(new Vector3(Mathf.Lerp(kutu.min.x, kutu.max.x, x), kutu.center.y, Mathf.Lerp(kutu.min.z, kutu.max.z, w)));
                                // A point counts when -W.z is within 0.06 of YOL.bariyerZ; kesX
                                // keeps the largest world x, and -99 in the log means no point
                                // crossed.
                                if (Mathf.Abs(-W.z - YOL.bariyerZ) < 0.06f) kesX = Mathf.Max(kesX, W.x);
                            }
                        // Shots at 1.2, 2.5 and 3.8 real seconds, named by round, vehicle type and
                        // index.
                        if (bz < 3 && Time.realtimeSinceStartup - bas > 1.2f + bz * 1.3f) { Cek($"D_{r}_{a.tip}_{bz}"); bz++; }
                        yield return null;
                    }
                    Log($"dönüş {(a ? a.tip : "?")}: teker en çok {enD * Mathf.Rad2Deg:F0}°, kolu kesen en sağ x (gövde kutusu) {kesX:F2} (kol ucu -1,69)");
                    kutu = default;
                }
                // Ends the run after four rounds.
                Application.Quit();
                yield break;
            }

            // -video SANİYE: kare kaydı; -videosonra / -videohediye ile daha sonra başlar.
            float vsn = float.TryParse(Arg("-video", "0"), NumberStyles.Float, CultureInfo.InvariantCulture, out float v) ? v : 0;
            // A length of 0 or an unparsable value disables recording; with -videosonra or
            // -videohediye the start is deferred to those points.
            if (vsn > 0 && !Var("-videosonra") && !Var("-videohediye")) StartCoroutine(Video(vsn));

            // -reklam: reklam akışını oynat ve çık.
            if (Reklam) { yield return ReklamAkisi(); Application.Quit(); yield break; }
            // Katılımlar: 10 yorum, aralarında 0,5 sn.
            for (int i = 0; i < 10; i++) { ar.TestOlay(Yorum(i % 3 == 0 ? "katıl" : "selam", ADLAR[i])); yield return new WaitForSeconds(0.5f); }
            // Four of the ten chats say "katıl" (i = 0, 3, 6, 9), yet all ten senders are expected
            // to join, since any count other than 10 is reported.
            int n0 = 0;
            for (int i = 0; i < 10; i++) if (oyun.Katildi(ADLAR[i])) n0++;
            // Vehicle count snapshot; the repeats and likes below must leave it unchanged.
            int arac0 = oyun.AracSayisi;
            // Tekrar yorum, beğeni, takip ve paylaşım yeni katılım ya da araç üretmemeli.
            for (int i = 0; i < 5; i++) ar.TestOlay(Yorum("çok güzel", ADLAR[0]));   // tekrar yorum
            // A like from someone who already joined, then from a new person, then a follow and a
            // share from new people.
            ar.TestOlay(new KKOlay { Tur = "like", Adet = 15, Kisi = Kisi(ADLAR[1]) });
            ar.TestOlay(new KKOlay { Tur = "like", Adet = 15, Kisi = Kisi("begenen") });
            ar.TestOlay(new KKOlay { Tur = "follow", Kisi = Kisi("takipci") });
            ar.TestOlay(new KKOlay { Tur = "share", Kisi = Kisi("paylasan") });
            // One frame passes before the check so the events are handled first.
            yield return null;
            // Passes only if none of the new senders joined and the vehicle count did not move.
            bool temiz = !oyun.Katildi("begenen") && !oyun.Katildi("takipci") && !oyun.Katildi("paylasan") && oyun.AracSayisi == arac0;
            if (n0 != 10) Hata($"10 yorumla {n0} kişi katıldı");
            if (!temiz) Hata("tekrar yorum / beğeni / takip / paylaşım bir şey değiştirdi");
            Log($"10 yorumdan katılan {n0}; tekrar yorum + beğeni + takip + paylaşım sonrası araç {arac0}→{oyun.AracSayisi} ({(temiz ? "değişmedi" : "DEĞİŞTİ (HATA)")})");

            // Kararlar burada elle verilir.
            yayinciKarar = false;
            // Kart açılıp içeriği gösterilsin.
            yield return KartBekle(30f);
            // Uses the same reveal delay as Yayinci, but with 2.2 s as the base.
            yield return new WaitForSeconds(2.2f + (oyun.onArac ? oyun.onArac.kontrol.Count * 0.32f : 0));
            Cek("02_kontrol_karti");
            // Counter snapshot, checked after the two manual decisions.
            int s0 = oyun.sayac;
            // First decision follows temiz; its screenshot is named 03_gec or 03_ceza.
            if (oyun.onArac)    // doğru karar
            { bool gec = oyun.onArac.temiz; oyun.Karar(gec ? "gec" : "ceza", "yayinci"); yield return new WaitForSeconds(0.3f); Cek(gec ? "03_gec" : "03_ceza"); }
            yield return new WaitForSeconds(1.5f);
            yield return KartBekle(30f);                            // sonraki kart
            yield return new WaitForSeconds(2.4f);
            // Second decision is deliberately the inverse of temiz.
            if (oyun.onArac)    // bilerek yanlış karar
            { bool gec = !oyun.onArac.temiz; oyun.Karar(gec ? "gec" : "ceza", "yayinci"); yield return new WaitForSeconds(0.3f); Cek("04_hata"); }
            yield return new WaitForSeconds(3f);
            if (oyun.sayac <= s0) Hata("karar sayacı artmadı");
            // The automatic decider takes over again for the rest of the flow.
            yayinciKarar = true;
            Log("kararlar: sayaç " + s0 + "→" + oyun.sayac);

            // The gift section is skipped with -hediyesiz.
            if (!Var("-hediyesiz"))     // hediyeler
            {
                // -videohediye: kayıt hediyelerle başlar.
                if (Var("-videohediye") && vsn > 0) { StartCoroutine(Video(vsn)); yield return new WaitForSeconds(1.5f); }
                // Sıra: hediye, bekleme, çekim, bekleme.
                (string, string, int, float, float)[] sira = {
                    ("Perfume", "elif", 1, 2.5f, 3f), ("Ice Cream Cone", "burak", 1, 3.5f, 4f), ("Doughnut", "deniz", 1, 3.5f, 3f),
                    ("Rose", "emre", 1, 4.5f, 2.5f), ("TikTok", "mert", 1, 4.5f, 2.5f), ("Bilinmeyen Hediye", "yeni_biri", 2, 1.2f, 3f)
                };
                // Each tuple holds the gift name, sender, count, seconds before the shot and
                // seconds after it.
                foreach (var (ad, kisi, adet, once, sonra) in sira)
                {
                    // Only the first gift waits for an open card.
                    if (ad == "Perfume") yield return KartBekle(20f);      // kart açılmadan başlatılmasın
                    ar.TestOlay(Hediye(ad, kisi, adet));
                    Log("eylem " + ad + " (" + kisi + ")");
                    yield return new WaitForSeconds(once);
                    // The file number comes from the tuple's position: Perfume gives 10_Perfume,
                    // and Ice Cream Cone gives 11_IceCreamCone once the spaces are removed.
                    Cek($"{10 + Array.IndexOf(sira, (ad, kisi, adet, once, sonra)):00}_{ad.Replace(" ", "")}");
                    yield return new WaitForSeconds(sonra);
                }
                // Finger Heart kaçak aracı getirmeli.
                ar.TestOlay(Hediye("Finger Heart", "ceren", 1));
                Log("eylem Finger Heart (ceren)");
                // Timed in scaled game time, polling each frame for up to 25 s.
                float z0 = Time.time;
                Arac kacak = null;
                while (Time.time - z0 < 25 && !kacak)
                {
                    // Looks for any vehicle in state "kacak", skipping destroyed entries.
                    kacak = oyun.araclar.FirstOrDefault(cx => cx && cx.durum == "kacak");
                    yield return null;
                }
                if (!kacak) Hata("kaçak araç 25 sn içinde gelmedi");
                else
                    for (int i = 0; i < 4; i++)
                    {
                        // Four shots 1.6 s apart once the vehicle is found.
                        yield return new WaitForSeconds(1.6f);
                        Cek($"20_kacak_{i}");
                    }
                yield return new WaitForSeconds(6f);
            }

            // Kamera geçişleri
            for (int i = 0; i < 5; i++)
            {
                // KameraSirasi is called five times, and the name it returns goes into each file
                // name.
                var ad = oyun.KameraSirasi();
                yield return new WaitForSeconds(1.5f);
                Cek($"30_kamera_{i + 1}_{ad}");
                yield return null;
            }

            // Açık gece
            yield return new WaitForSeconds(2f);
            // Switches to "acik" for one shot, then back to "yagmur".
            oyun.TarzDegis("acik");
            yield return new WaitForSeconds(3f);
            Cek("35_acik_gece");
            yield return new WaitForSeconds(0.5f);
            oyun.TarzDegis("yagmur");

            yield return new WaitForSeconds(1f);
            // Selamla and Tesekkur each get a shot 1.2 s after they are called.
            ar.Selamla();
            yield return new WaitForSeconds(1.2f);
            Cek("40_selamla");
            yield return new WaitForSeconds(4f);
            ar.Tesekkur();
            yield return new WaitForSeconds(1.2f);
            Cek("41_tesekkur");
            yield return new WaitForSeconds(4f);

            // Kalabalık: 40 yeni kişi
            for (int i = 0; i < 40; i++)
            {
                // Forty new senders, misafir_0 to misafir_39; the pause after every fourth makes
                // ten batches 0.3 s apart.
                ar.TestOlay(Yorum("katıl", "misafir_" + i));
                if (i % 4 == 3) yield return new WaitForSeconds(0.3f);
            }
            yield return new WaitForSeconds(10f);
            Cek("45_kalabalik");
            // Runs after 10 s, so the crowd has had time to arrive.
            Denetle("kalabalık");

            // A video deferred with -videosonra starts here, before the gift pile.
            if (Var("-videosonra") && vsn > 0) StartCoroutine(Video(vsn));

            // Hediye yığını (-hatasiz ile atlanır): ardından kuyruk ve araç denetimi.
            if (!Var("-hatasiz"))
            {
                // Ten gifts, with some names repeated, are sent in the same frame.
                string[] yigin = { "Rose", "Finger Heart", "Perfume", "Doughnut", "Ice Cream Cone", "TikTok", "Galaxy", "Rose", "Finger Heart", "TikTok" };
                Log("yığın başlıyor");
                // Senders cycle through ADLAR, and the count runs 1, 2, 3, 1, 2, 3 and so on.
                for (int i = 0; i < yigin.Length; i++) ar.TestOlay(Hediye(yigin[i], ADLAR[i % ADLAR.Length], 1 + (i % 3)));
                // Senders misafir_0, 7, 14, 21, 28 and 35 all come from the crowd above.
                for (int i = 0; i < 6; i++) ar.TestOlay(Hediye("Rose", "misafir_" + (i * 7), 3));        // 3'lük Rose
                for (int i = 0; i < 4; i++) ar.TestOlay(Hediye("Finger Heart", "kaan", 5));
                // Four check points 4 s apart while the pile plays out.
                for (int i = 0; i < 4; i++)
                {
                    yield return new WaitForSeconds(4f);
                    Cek($"50_yigin_{i}");
                    Denetle("yığın " + i);
                }
                Log("bekleme: sahne düzelsin");
                // Final check after 30 s, once the pile should have settled.
                yield return new WaitForSeconds(30f);
                Denetle("son");
                Cek("55_yigin_sonrasi");
            }

            // -yatay: pencereli 1920x1080 çözünürlükte çekim.
            if (Var("-yatay"))
            {
                // Windowed 1920x1080; the log prints the size actually applied.
                Screen.SetResolution(1920, 1080, FullScreenMode.Windowed);
                yield return new WaitForSeconds(1.5f);
                yield return KartBekle(20f);
                yield return new WaitForSeconds(2.5f);
                Cek("60_yatay");
                Log("yatay " + Screen.width + "x" + Screen.height);
            }

            // Summary line; the blocked percentage is 0 when no camera samples were taken.
            Log($"BİTTİ: {hataSayisi} hata, günlükte {istisnaSayisi} hata/istisna, kamera engelli an %{(toplamOrnek > 0 ? 100f * engelliOrnek / toplamOrnek : 0):0.0}");
            foreach (var q in engelPlan) Debug.Log($"KK otomatik kamera engelli: {q.Key} {q.Value:0.0} sn");
            // Waits a little longer when -video is present before quitting.
            yield return new WaitForSeconds(Var("-video") ? 1f : 0.5f);
            Application.Quit();
        }

        // Her kareyi diske yazar. Çıktı: video/v_NNNN.jpg + video_ses.wav
        // Ses AudioRenderer ile kare başına toplanır, sonunda WAV olarak yazılır.
        IEnumerator Video(float sure)
        {
            // An unparsable -buyut leaves 0, which the clamp turns into 1.
            int.TryParse(Arg("-buyut", "1"), out videoBuyut);
            videoBuyut = Mathf.Clamp(videoBuyut, 1, 4);
            string k = Path.Combine(klasor, "video");
            Directory.CreateDirectory(k);
            int hz = Reklam ? 60 : 30;                              // reklam: 60 kare/sn
            // captureFramerate makes game time advance 1/hz per frame however long rendering
            // takes; it is reset to 0 at the end.
            Time.captureFramerate = hz;
            // Frame count, for example 12 s at 30 fps gives 360 frames; a mono speaker mode
            // records one channel, anything else two.
            int n = Mathf.RoundToInt(sure * hz), kanal = AudioSettings.speakerMode == AudioSpeakerMode.Mono ? 1 : 2;
            var ses = new List<float>();
            // If AudioRenderer cannot start, frames are still saved but no WAV is written.
            bool sesVar = AudioRenderer.Start();
            for (int i = 0; i < n; i++)
            {
                // Capturing at end of frame takes the fully rendered screen.
                yield return new WaitForEndOfFrame();
                if (sesVar)
                {
                    // Audio is rendered on every frame so it keeps pace, but it is only kept on
                    // frames that also go to the video.
                    int m = AudioRenderer.GetSampleCountForCaptureFrame();
                    using (var buf = new NativeArray<float>(m * kanal, Allocator.Temp, NativeArrayOptions.ClearMemory))
                    { AudioRenderer.Render(buf); if (!kapakKaresi) ses.AddRange(buf); }
                }
                // Decrementing i means a UI-less frame does not use up a frame number; the loop
                // still writes exactly n files.
                if (kapakKaresi) { i--; continue; }     // arayüzsüz çekim karesi videoya sayılmaz
                var sane = ScreenCapture.CaptureScreenshotAsTexture(videoBuyut);
                // JPEG at quality 92, named v_0000, v_0001 and so on.
                File.WriteAllBytes(Path.Combine(k, $"v_{i:0000}.jpg"), sane.EncodeToJPG(92));
                Destroy(sane);
            }
            if (sesVar)
            {
                AudioRenderer.Stop();
                // The WAV uses the engine's output sample rate and the same channel count as the
                // buffers.
                Wav(Path.Combine(klasor, "video_ses.wav"), ses, kanal, AudioSettings.outputSampleRate);
            }
            Time.captureFramerate = 0;
            Debug.Log("KK otomatik: video bitti " + n + " kare");
        }

        /// <summary>
        /// Writes 16-bit PCM with a 44-byte header: ds is the data size in bytes (2 per sample), so
        /// the RIFF size is 36 + ds, the byte rate is hz·channels·2 and the block size is
        /// channels·2. Samples are scaled by 32767 and clamped, so 1.2 becomes 39320 and is then
        /// capped at 32767.
        /// </summary>
        static void Wav(string yol, List<float> v, int kanalN, int hz)
        {
            using (var f = new BinaryWriter(File.Create(yol)))
            {
                int ds = v.Count * 2;
                f.Write(System.Text.Encoding.ASCII.GetBytes("RIFF")); f.Write(36 + ds);
                f.Write(System.Text.Encoding.ASCII.GetBytes("WAVEfmt ")); f.Write(16); f.Write((short)1); f.Write((short)kanalN);
                f.Write(hz); f.Write(hz * kanalN * 2); f.Write((short)(kanalN * 2)); f.Write((short)16);
                f.Write(System.Text.Encoding.ASCII.GetBytes("data")); f.Write(ds);
                foreach (float s in v) f.Write((short)Mathf.Clamp(Mathf.RoundToInt(s * 32767), -32768, 32767));
            }
        }

        // Arayüzsüz çekim: ekran tuvalleri kapatılıp kare K_ ön ekiyle ayrıca kaydedilir.
        IEnumerator Arayuzsuz(string ad, int buyut)
        {
            // One frame of delay lets CekKare, started in the same frame, take its shot with the
            // UI before the canvases are hidden.
            yield return null;
            var tuvaller = FindObjectsByType<Canvas>(FindObjectsInactive.Exclude, FindObjectsSortMode.None);
            // Only screen-space canvases are hidden; world-space ones stay in the picture.
            foreach (var t in tuvaller) if (t.renderMode != RenderMode.WorldSpace) t.enabled = false;
            // While set, Video drops its frames so no frame without UI reaches the video.
            kapakKaresi = true;
            yield return new WaitForEndOfFrame();
            Olcum.CekimKaresi = 3;
            var tx = ScreenCapture.CaptureScreenshotAsTexture(buyut);
            File.WriteAllBytes(Path.Combine(klasor, "K_" + ad + ".png"), tx.EncodeToPNG());
            Destroy(tx);
            // Canvases destroyed in the meantime are skipped.
            foreach (var t in tuvaller) if (t) t.enabled = true;
            // The flag is cleared one frame after the canvases come back.
            yield return null;
            kapakKaresi = false;
        }
        /// <summary>
        /// Waits for end of frame so the saved PNG is the finished frame.
        /// </summary>
        IEnumerator CekKare(string yol, int buyut)
        {
            yield return new WaitForEndOfFrame();
            Olcum.CekimKaresi = 3;
            var tx = ScreenCapture.CaptureScreenshotAsTexture(buyut);
            File.WriteAllBytes(yol, tx.EncodeToPNG());
            Destroy(tx);
        }
        /// <summary>
        /// Reads -buyut on every call, and the file is written later at end of frame, so the log
        /// line comes before the file exists.
        /// </summary>
        void Cek(string ad)
        {
            string yol = Path.Combine(klasor, ad + ".png");
            // -buyut: 1..4 kat büyütme
            int.TryParse(Arg("-buyut", "1"), out int buyut);
            StartCoroutine(CekKare(yol, Mathf.Clamp(buyut, 1, 4)));
            // With -kapak, a second UI-less copy is saved as K_name.png.
            if (Var("-kapak")) StartCoroutine(Arayuzsuz(ad, Mathf.Clamp(buyut, 1, 4)));
            Debug.Log("KK otomatik: görüntü " + yol);
        }
        /// <summary>
        /// Appends the game state to each message; the queue figure counts vehicles in "kuyruk" or
        /// "kontrol".
        /// </summary>
        void Log(string s) { var o = Oyun.Ornek; Debug.Log($"KK otomatik [{Time.time:0.0}] {s} · araç {o.AracSayisi} · kuyruk {o.araclar.Count(a => a && (a.durum == "kuyruk" || a.durum == "kontrol"))} · sayaç {o.sayac} · plan {o.PlanAd} · fps {Olcum.SonFps:0.0}"); }

        /// <summary>
        /// Counts exceptions, errors and asserts, and echoes only the first 20 with the first stack
        /// line; its own Debug.Log calls are plain logs and are not counted again.
        /// </summary>
        void GunlukGeldi(string m, string iz, LogType t)
        {
            if (t == LogType.Exception || t == LogType.Error || t == LogType.Assert)
            {
                istisnaSayisi++;
                if (istisnaSayisi <= 20) Debug.Log("KK otomatik HATA (günlük): " + m + " | " + iz.Split('\n')[0]);
            }
        }
        /// <summary>
        /// Counts a failed check; the total appears in the final summary.
        /// </summary>
        void Hata(string s) { hataSayisi++; Debug.Log("KK otomatik HATA: " + s); }

        // Kamera denetimi için aracın kutusu
        static Bounds Kutu(Arac a)
        {
            // The box stands on the transform position, centred half its height up, with size from
            // the fields of a.sb.
            var s = a.sb;
            return new Bounds(a.transform.position + Vector3.up * s.yukseklik * 0.5f, new Vector3(s.genislik, s.yukseklik, s.uzunluk));
        }

        // Kamera denetimi: 0,2 sn'de bir kameranın araç içinde olup olmadığına ve kontroldeki aracın önünü
        // başka bir aracın kesip kesmediğine bakar; 0,6 sn süren engelde görüntü alır (en çok 10).
        IEnumerator KameraDenetimi()
        {
            // Samples taken while no camera exists, the menu is open or the plan is "takip" are
            // not counted.
            var o = Oyun.Ornek;
            float sure = 0;
            while (true)
            {
                yield return new WaitForSeconds(0.2f);
                if (!o || !o.Kamera || Arayuz.Ornek && Arayuz.Ornek.MenuAcik || o.PlanAd == "takip") continue;
                toplamOrnek++;
                bool engel = false;
                string neden = "";
                Vector3 kam = o.Kamera.transform.position;
                foreach (var a in o.araclar)
                {
                    if (!a || !a.isActiveAndEnabled || a.sb == null) continue;
                    var b = Kutu(a);
                    // Expand adds to the size, so 0.8 grows the box by 0.4 on each side.
                    b.Expand(0.8f);
                    if (b.Contains(kam)) { engel = true; neden = "kamera araç içinde/dibinde: " + a.tip; break; }
                }
                var onA = o.onArac;
                if (!engel && onA && onA.sb != null)
                {
                    // A ray from the camera to the centre of the front vehicle's box.
                    Vector3 hedef = Kutu(onA).center;
                    var isin = new Ray(kam, (hedef - kam).normalized);
                    float uzaklik = Vector3.Distance(kam, hedef);
                    foreach (var a in o.araclar)
                    {
                        if (!a || a == onA || a.sb == null) continue;
                        var b = Kutu(a);
                        // Shrinking by 0.2 (0.1 per side) ignores rays that only graze another
                        // vehicle.
                        b.Expand(-0.2f);
                        // A hit only counts if it lies nearer than the target centre minus half
                        // its length, that is, in front of the front vehicle.
                        if (b.IntersectRay(isin, out float d) && d < uzaklik - onA.sb.uzunluk * 0.5f) { engel = true; neden = "kontroldeki aracın önünde araç: " + a.tip; break; }
                    }
                }
                if (engel)
                {
                    engelliOrnek++;
                    sure += 0.2f;
                    // Each blocked sample adds 0.2 s to the current plan's total.
                    engelPlan[o.PlanAd] = (engelPlan.TryGetValue(o.PlanAd, out float q) ? q : 0) + 0.2f;
                }
                else sure = 0;
                // Three blocked samples in a row reach 0.6.
                if (sure >= 0.6f && engelGoruntu < 10)
                {
                    // Setting -100 stops the same blocked spell from producing more shots; only a
                    // clear sample brings it back to 0.
                    sure = -100f;
                    Cek($"E{engelGoruntu++:00}_{o.PlanAd}");
                    Log(neden + " (plan " + o.PlanAd + ")");
                }
            }
        }

        // Araçların denetimi: geçersiz konum, çakışan kuyruk, araç sayısı sınırı
        void Denetle(string an)
        {
            var o = Oyun.Ornek;
            int gecersiz = 0, cakisan = 0;
            // A vehicle is invalid if x or z is NaN or z is infinite.
            foreach (var a in o.araclar) if (a && (float.IsNaN(a.z) || float.IsNaN(a.x) || float.IsInfinity(a.z))) gecersiz++;
            // Queue vehicles are sorted by z, highest first, so each is compared only with its
            // neighbour in that order.
            var kuyruk = o.araclar.Where(a => a && a.durum == "kuyruk" && a.sb != null).OrderByDescending(a => a.z).ToList();
            for (int i = 0; i + 1 < kuyruk.Count; i++)
            {
                // Neighbours more than 1.5 apart in x are skipped.
                if (Mathf.Abs(kuyruk[i].x - kuyruk[i + 1].x) > 1.5f) continue;     // farklı şerit
                // Gap is the centre distance minus both half lengths: at z 10 and 5 with lengths 4
                // and 5, it is 5 − 4.5 = 0.5 m.
                float boslukM = kuyruk[i].z - kuyruk[i + 1].z - (kuyruk[i].sb.uzunluk + kuyruk[i + 1].sb.uzunluk) / 2f;
                // Overlaps deeper than 0.2 m count; only the first three are logged.
                if (boslukM < -0.2f) { cakisan++; if (cakisan <= 3) Debug.Log($"KK otomatik çakışan: {kuyruk[i].tip} z {kuyruk[i].z:0.0} / {kuyruk[i + 1].tip} z {kuyruk[i + 1].z:0.0} boşluk {boslukM:0.00} m"); }
            }
            if (gecersiz > 0) Hata($"{an}: {gecersiz} aracın konumu geçersiz");
            if (cakisan > 0) Hata($"{an}: {cakisan} araç kuyrukta üst üste");
            // More than 24 vehicles is reported as an error.
            if (o.AracSayisi > 24) Hata($"{an}: araç sayısı çok ({o.AracSayisi})");
            Log($"denetim {an}: geçersiz {gecersiz}, çakışan {cakisan}");
        }
    }
}
