/*
 * Runs the game's own loop under xUnit and checks the first eight jobs from the outside. Each test
 * feeds input lines through GirdiSatirlari, advances simulated time with the inherited Bekle, or
 * pushes broadcast events through Arayuz.TestOlay, then reads the result back from oyun, Sahne.O
 * and scene objects found by name. KontroleKadar, from the base class, hands back a vehicle once
 * it has stopped at the check. Most asserts count decisions, so the constructor first resets two
 * saved settings that could otherwise make a decision on its own. The private helpers read screen
 * text, read the police clip and build events.
 */
using System;
using System.Globalization;
using System.Linq;
using ObneRex;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Xunit;
using Nesne = UnityEngine.Object;

namespace Cevirme.Tests
{
    /// <summary>JOBS.md'nin 1-8. işleri, oyunun kendi yolundan: girdi satırları, menü tıklamaları, yayın olayları.</summary>
    public class IslerTestleri1 : OyunKurulu
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so this runs before each one. With Yardimci
        /// at "kapali" no decision is made without input; Yardimci_BeklemedenSonraDogruKarariVerir
        /// shows the other values decide by themselves after 1.2 s or 8 s, which would move
        /// oyun.sayac in tests that expect 0 or 1. Tests that need another value set it after this.
        /// </summary>
        public IslerTestleri1()
        {
            // Önceki koşuların sakladığı seçenekler karışmasın.
            oyun.Yardimci = "kapali";
            oyun.KartAyar = "oku";
        }

        /// <summary>Adı verilen ekran yazısı (zemin ve yazı aynı adlı olabilir); görünmüyorsa "".</summary>
        private static string Yazi(string ad) => GameObject.Find(ad)?.GetComponentInChildren<Text>().text ?? "";
        /// <summary>
        /// Queues the line for the game's input reader, then advances time by sn (0.1 s by default)
        /// so the line is handled before the caller asserts on it.
        /// </summary>
        private static void Girdi(string satir, float sn = 0.1f)
        {
            GirdiSatirlari.Ekle(satir);
            Bekle(sn);
        }
        /// <summary>
        /// Returns the name of the first enabled state on the Polis object's Animation. The Karar
        /// test expects "gec" after a pass and "dur" after a fine. First throws when no state is
        /// enabled.
        /// </summary>
        private static string Klip() => GameObject.Find("Polis").GetComponentInChildren<Animation>().Cast<AnimationState>().First(s => s.enabled).name;
        /// <summary>
        /// Ad is the upper-cased Id, so "u42" shows as "U42" and "v1" as "V1". The invariant
        /// culture keeps 'i' mapping to 'I' under any current culture; the vehicle label and the
        /// "V1: ..." notification are checked against these strings.
        /// </summary>
        private static KKOlay Olay(string tur, string id, string hediye = null) => new KKOlay { Tur = tur, HediyeAd = hediye, Adet = 1, Kisi = new KKKisi { Id = id, Ad = id.ToUpperInvariant() } };

        [Fact]
        public void Kur_SahayiOyunuVeDortAraclikKuyruguKurar()
        {
            // Every queued vehicle must have sb set and at least one entry in tekerler.
            Assert.Equal(4, oyun.araclar.Count);
            Assert.All(oyun.araclar, a => Assert.True(a.sb != null && a.tekerler.Count > 0));
            var s = Sahne.O;
            // The scene objects are tested through UnityEngine.Object's implicit bool, which is
            // false for null and for destroyed objects.
            Assert.True(s.bariyerKol && s.polisArac && s.cekici && s.ana && s.dubalar.Count > 0 && s.lambaParlama.Count > 0);
            // GameObject.Find only returns active objects. The name is passed as the message, so a
            // failure names the missing object.
            foreach (var ad in new[] { "KKImza", "YansimaSondasi", "Yagmur", "Polis", "PlakaKamerasi", "TakipIsigi", "EgzozIsigi" })
                Assert.True(GameObject.Find(ad), ad);
            Assert.True(oyun.Kamera.GetComponent<Karistirici>());
            Assert.Equal("ana", oyun.PlanAd);
            Assert.True(Arayuz.Ornek.MenuAcik);
            Assert.True(Nesne.FindFirstObjectByType<Olcum>());
            // The automatic runner is not attached by default; Otomatik_OyunuOynayipHatasizBitirir
            // attaches it by hand.
            Assert.False(Nesne.FindFirstObjectByType<OtoTest>());
            // Isınma araçları üç kare sonra silinir: sahnede yalnız kuyruk kalır.
            Bekle(0.1f);
            Assert.Equal(oyun.araclar.Count, Nesne.FindObjectsByType<Arac>(FindObjectsSortMode.None).Length);
            // Kol eksenine taşındıktan sonra dolap üstü kolun dışındaki parçalardan ölçülür (yer tutucu dolap 1.1 m).
            string bariyer = null;
            // Later matches overwrite earlier ones, so bariyer keeps the last "DRAVOLIN bariyer"
            // line logged during the reload.
            Application.LogCallback dinle = (m, iz, tur) => { if (m.StartsWith("DRAVOLIN bariyer")) bariyer = m; };
            Application.logMessageReceived += dinle;
            // The listener is removed in finally, so a reload that throws doesn't leave it hooked
            // into later tests.
            try { SahneYukle(); }
            finally { Application.logMessageReceived -= dinle; }
            // A null bariyer means the line was never logged, and StartsWith then fails.
            Assert.StartsWith("DRAVOLIN bariyer: dolap üstü 1.10 m", bariyer);
        }

        [Fact]
        public void Kuyruk_OnAracIsaretindeDurupKartVePlakaGoruntusuAcilir()
        {
            var a = KontroleKadar();
            // The vehicle at the check has the largest z of all vehicles still queued or in check,
            // so the queue moves towards +z.
            Assert.Same(a, oyun.araclar.Where(x => x.durum == "kuyruk" || x.durum == "kontrol").OrderByDescending(x => x.z).First());
            // The vehicle has stopped: its speed is under 0.15 and it is within 0.08 of hedefZ.
            Assert.True(a.hiz < 0.15f && Mathf.Abs(a.z - a.hedefZ) < 0.08f);
            Assert.InRange(a.kontrol.Count, 3, 4);
            Assert.Equal(a.plaka, Yazi("Kart_Plaka"));
            // The card's line objects are numbered from 1 (Kart_Satir1 ...). EndsWith leaves room
            // for a leading mark such as the "× " that the Perfume gift adds.
            for (int i = 0; i < a.kontrol.Count; i++) Assert.EndsWith(a.kontrol[i].ad + ": " + a.kontrol[i].deger, Yazi("Kart_Satir" + (i + 1)));
            // The plate image and the plate camera are checked only after a further 0.3 s.
            Bekle(0.3f);
            Assert.True(GameObject.Find("PlakaGoruntu"));
            Assert.True(GameObject.Find("PlakaKamerasi").GetComponent<Camera>().enabled);
            // 6-11 araçta bir özel araç: sonraki 11 araçtan biri karpuzcu ya da taşınma.
            var yeni = Enumerable.Range(0, 11).Select(_ => oyun.AracYap(null)).ToList();
            Assert.Contains(yeni, x => x.ozel?.ad is "karpuz" or "tasinma");
            // The extra vehicles are destroyed so they don't stay in the scene.
            yeni.ForEach(x => Nesne.Destroy(x.gameObject));
        }

        [Theory]
        [InlineData("tus d", true)]
        [InlineData("tikla 900 1000", true)]
        [InlineData("kaydir 300 1000 700 1000", true)]
        [InlineData("tus a", false)]
        [InlineData("tikla 200 1000", false)]
        [InlineData("kaydir 700 1000 300 1000", false)]
        public void Karar_GirdiyleGecerYaDaCezaKeser(string girdi, bool gec)
        {
            // temiz and kontrol[0].kotu are set to match the input, so each row is a correct
            // decision. The right-hand inputs pass and the left-hand ones fine: "tus d", a click
            // at x 900 and a swipe from 300 to 700 pass; "tus a", a click at x 200 and the reverse
            // swipe fine.
            var a = KontroleKadar();
            a.temiz = gec;
            a.kontrol[0].kotu = !gec;
            Girdi(girdi);
            Assert.Equal(1, oyun.sayac);
            Assert.Equal("Karar: 1", Yazi("Sayac"));
            Assert.Equal(gec ? "GEÇ" : "CEZA", Yazi("Damga"));
            Assert.Equal(gec ? "gecis" : "ceza", a.durum);
            Assert.Equal(gec ? "gec" : "dur", Klip());
            if (gec)
            {
                // Araç ancak bariyer açılınca hızlanır, geçip silinir.
                Assert.True(Bekle(() => a.z > 1f, 6f));
                Assert.True(Sahne.O.bariyerAci > 1f);
                // !a turns true once the vehicle's GameObject has been destroyed.
                Assert.True(Bekle(() => !a, 10f));
                return;
            }
            // The fine is formatted with invariant group commas, which are then turned into dots.
            // For example, 1234567 gives "1,234,567", then "1.234.567 TL".
            Assert.Equal(Oyun.CezaTutari(a).ToString("#,0", CultureInfo.InvariantCulture).Replace(',', '.') + " TL", Yazi("CezaTL"));
            // A fined vehicle drives off towards negative x, into the fine lane.
            Assert.True(Bekle(() => a.x < -3f, 10f), "ceza şeridine girmedi");
        }

        [Fact]
        public void Karar_YanlisKarardaHataBipVeGecikmeliUygulama()
        {
            // The vehicle is clean, so the "tus a" (fine) input below is the wrong decision.
            var a = KontroleKadar();
            a.temiz = true;
            GirdiSatirlari.Ekle("tus a");
            // Polls for up to 0.5 s until the HATA stamp shows.
            Assert.True(Bekle(() => Yazi("Damga") == "HATA", 0.5f));
            Assert.Contains(Nesne.FindObjectsByType<AudioSource>(FindObjectsSortMode.None), s => s.isPlaying && s.clip && s.clip.name == "KK_bip");
            // A wrong decision isn't counted straight away.
            Assert.Equal(0, oyun.sayac);
            // Kilit süresince başka karar alınmaz; yayıncının seçimi 1,2 sn sonra uygulanır, HATA damgası kalır.
            Girdi("tus d", 0.9f);
            Assert.Equal(0, oyun.sayac);
            Assert.Equal("kontrol", a.durum);
            Bekle(0.4f);
            Assert.Equal(1, oyun.sayac);
            Assert.Equal("ceza", a.durum);
            Assert.Equal("HATA", Yazi("Damga"));
        }

        [Theory]
        [InlineData("hep", 1.2f)]
        [InlineData("birakinca", 8f)]
        public void Yardimci_BeklemedenSonraDogruKarariVerir(string ayar, float sn)
        {
            // Set before KontroleKadar, so the helper is already active when the vehicle arrives.
            oyun.Yardimci = ayar;
            var a = KontroleKadar();
            Bekle(sn - 0.1f);
            Assert.Equal(0, oyun.sayac);
            // The counter is 0 at sn - 0.1 and 1 at sn + 0.1, which brackets the helper's delay to
            // within 0.1 s. With "hep" that means 1.1 s and 1.3 s.
            Bekle(0.2f);
            Assert.Equal(1, oyun.sayac);
            Assert.Equal(a.temiz ? "GEÇ" : "CEZA", Yazi("Damga"));
        }

        [Fact]
        public void Menu_SeceneklerDonupSaklanir_HazirKapatir_MenuAcar()
        {
            // Reads the caption of the named button under MenuPanel.
            string Dugme(string ad) => GameObject.Find("MenuPanel").transform.Find(ad).GetComponentInChildren<Text>().text;
            // The invariant culture keeps the coordinates free of a culture's decimal separator in
            // the input line.
            void Tikla(float x, float y) => Girdi(string.Format(CultureInfo.InvariantCulture, "tikla {0} {1}", x, y));
            // Each row gives the button, its click height at x 540, the PlayerPrefs key, the cycle
            // order and a reader for the current value.
            var secenekler = new (string dugme, float y, string anahtar, string[] sira, Func<string> deger)[] {
                ("Tarz", 1110, "cn_tarz", new[] { "yagmur", "acik" }, () => oyun.Tarz),
                ("Kart", 990, "cn_kart", new[] { "oku", "isaretli" }, () => oyun.KartAyar),
                ("Yardimci", 870, "cn_yardimci", new[] { "kapali", "birakinca", "hep" }, () => oyun.Yardimci) };
            foreach (var s in secenekler)
            {
                // Sıradaki değere döner, saklanır, düğme yazısı değişir; sonuncuda (varsayılan olmayan) durur.
                do
                {
                    // The expected value is the next one in the order, wrapping at the end.
                    // Yardimci starts at "kapali" (set in the constructor) and goes to
                    // "birakinca", then "hep". If Tarz already stands at "acik", the do-while
                    // still clicks, to "yagmur" and then back to "acik".
                    string once = Dugme(s.dugme), beklenen = s.sira[(Array.IndexOf(s.sira, s.deger()) + 1) % s.sira.Length];
                    Tikla(540, s.y);
                    Assert.Equal(beklenen, s.deger());
                    Assert.Equal(beklenen, PlayerPrefs.GetString(s.anahtar, ""));
                    Assert.NotEqual(once, Dugme(s.dugme));
                } while (s.deger() != s.sira[^1]);
            }
            // Yeni açılış saklananları okur.
            SahneYukle();
            var o = Oyun.Ornek;
            // The values read after the reload are kept before the prefs are reset.
            var okunan = (o.Tarz, o.KartAyar, o.Yardimci);
            // The defaults are written back before the assert, so a failing assert still leaves
            // later tests and runs starting from the defaults.
            foreach (var (k, d) in new[] { ("cn_tarz", "yagmur"), ("cn_kart", "oku"), ("cn_yardimci", "kapali") }) PlayerPrefs.SetString(k, d);
            Assert.Equal(("acik", "isaretli", "hep"), okunan);
            // Turned off so the helper doesn't decide during the manual inputs below.
            o.Yardimci = "kapali";
            // Menü açıkken karar alınmaz; Hazır kapatır ve oyun başlar; Menü düğmesi yeniden açar.
            Assert.True(Bekle(() => o.onArac, 20f));
            // With a clean vehicle, "tus d" is the correct decision.
            o.onArac.temiz = true;
            Girdi("tus d");
            Assert.Equal(0, o.sayac);
            // A click at (540, 700) is the Hazır button. It closes the menu, and only after that
            // does an input count.
            Tikla(540, 700);
            Assert.True(!Arayuz.Ornek.MenuAcik && Arayuz.Ornek.Hazir);
            Girdi("tus d");
            Assert.Equal(1, o.sayac);
            // A click at (150, 75) is the bottom Menü button; this matches Dugme(0) in
            // IslerTestleri2.
            Tikla(150, 75);
            Assert.True(Arayuz.Ornek.MenuAcik);
        }

        [Fact]
        public void Katil_YorumAdliVePlakaliAracGetirir_DigerOlaylarGetirmez()
        {
            var ar = Arayuz.Ornek;
            ar.TestOlay(Olay("chat", "u42"));
            // A chat event joins its sender as exactly one vehicle with that person.
            var a = Assert.Single(oyun.araclar, x => x.kisi?.Id == "u42");
            // A second vehicle made for the same Id gets the same plate, so the plate follows from
            // the person. The copy is destroyed right after.
            var ikiz = oyun.AracYap(new KKKisi { Id = "u42" });
            Assert.Equal(ikiz.plaka, a.plaka);
            Nesne.Destroy(ikiz.gameObject);
            // The label shows Ad, which Olay builds by upper-casing the Id.
            Assert.Contains(a.etiketYeri.GetComponentsInChildren<Text>(), t => t.text == "U42");
            Bekle(0.1f);
            int n = oyun.AracSayisi;
            // A repeat chat from u42 and the like, follow and share events must neither add a
            // vehicle nor join anyone.
            foreach (var (tur, id) in new[] { ("chat", "u42"), ("like", "begenen"), ("follow", "takipci"), ("share", "paylasan") }) ar.TestOlay(Olay(tur, id));
            Bekle(0.1f);
            Assert.Equal(n, oyun.AracSayisi);
            Assert.Single(oyun.araclar, x => x.kisi?.Id == "u42");
            Assert.DoesNotContain(new[] { "begenen", "takipci", "paylasan" }, oyun.Katildi);
        }

        [Theory]
        [InlineData("Ice Cream Cone", "Selektör")]
        [InlineData("Perfume", "X-ışını")]
        [InlineData("Doughnut", "Sis")]
        [InlineData("Galaxy", "İkinci memur")]
        [InlineData("Finger Heart", "Kaçak araç")]
        [InlineData("Rose", "Müzikli araç")]
        [InlineData("TikTok", "Abartı egzoz")]
        [InlineData("Bilinmeyen", "Bilinmeyen")]
        public void Hediye_EyleminiBaslatir(string hediye, string yazi)
        {
            oyun.sayac = 4;     // ilk dört kart hep işaretli; sonrası ayara (oku) bağlı
            var a = KontroleKadar();
            a.temiz = true;
            a.kontrol[0].kotu = true;
            Assert.DoesNotContain("×", Yazi("Kart_Satir1"));
            var ar = Arayuz.Ornek;
            // The chat comes first so that v1 has a vehicle; the gift's effects and glow are
            // looked up on that vehicle.
            ar.TestOlay(Olay("chat", "v1"));
            ar.TestOlay(Olay("gift", "v1", hediye));
            // An unknown gift name is shown as it is, but it triggers the same flash as Ice Cream
            // Cone below.
            Assert.Equal("V1: " + yazi, Yazi("Bildirim"));
            var veren = oyun.araclar.First(x => x.kisi?.Id == "v1");
            // The glow sits 0.2 below isimY. The Vector3 == used here allows for float error.
            Assert.Contains(veren.transform.Cast<Transform>(), t => t.name == "Parlama" && t.localPosition == new Vector3(0f, veren.isimY - 0.2f, 0f));
            // The queue is taken before the effects run, so vehicles the gift adds later are not
            // checked.
            var kuyruk = oyun.araclar.Where(x => x.durum == "kuyruk" || x.durum == "kontrol").ToList();
            switch (hediye)
            {
                case "Ice Cream Cone":
                case "Bilinmeyen":
                    Bekle(1.2f);
                    // After 1.2 s, every vehicle in that queue has flashed, and its selektorBitis
                    // lies more than 3 s past the current game time.
                    Assert.All(kuyruk, x => Assert.True(x.cakti && x.selektorBitis > oyun.zaman + 3f));
                    break;
                case "Perfume":
                    Assert.True(a.xrayli);
                    Assert.StartsWith("× ", Yazi("Kart_Satir1"));
                    break;
                case "Doughnut":
                    Bekle(2f);
                    Assert.True(oyun.SisK > 0.5f && GameObject.Find("SisPerde").GetComponent<Image>().color.a > 0.2f);
                    break;
                case "Galaxy":
                    Assert.True(GameObject.Find("Memur2"));
                    // The second officer decides on his own. The counter goes from the preset 4 to
                    // 5, and the clean vehicle passes.
                    Assert.True(Bekle(() => oyun.sayac == 5, 2.5f));
                    Assert.Equal("gecis", a.durum);
                    break;
                case "Finger Heart":
                    Assert.True(Bekle(() => oyun.araclar.Any(x => x.durum == "kacak"), 2f));
                    // A fleeing vehicle switches the camera plan to "takip" and adds a chasing
                    // police car.
                    Assert.Equal("takip", oyun.PlanAd);
                    Assert.True(GameObject.Find("KovalayanPolis"));
                    break;
                case "Rose":
                    // Some vehicle was added with a sound system and a bagaj line reading "... /
                    // 85 dB".
                    Assert.Contains(oyun.araclar, x => x.hediye == "ses" && x.sesSistemi && x.kontrol.Any(k => k.id == "bagaj" && k.deger.EndsWith(" / 85 dB")));
                    break;
                case "TikTok":
                    // Some vehicle was added with an exhaust marked bad as "Abartı", which makes
                    // the vehicle not clean.
                    Assert.Contains(oyun.araclar, x => x.hediye == "egzoz" && !x.temiz && x.kontrol.Any(k => k.kotu && k.deger == "Abartı"));
                    break;
            }
        }
    }
}
