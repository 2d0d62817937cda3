/*
 * Checks jobs 9 to 17 the same way as the first test class. Each test sets up a case through oyun,
 * Arayuz.Ornek or simulated input, advances time with the inherited Bekle, and reads back lights,
 * sounds, camera plans, banner text, cargo meshes, log lines and post-processing values. Bekle
 * with a predicate polls until the predicate is true or the time runs out, and returns which
 * happened, so most checks are wrapped in Assert.True with a timeout. Tests that read the log hook
 * Application.logMessageReceived only around the code under test and unhook in finally.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ObneRex;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.Rendering.Universal;
using UnityEngine.UI;
using Xunit;

namespace Cevirme.Tests
{
    /// <summary>İşler 9-17: her işin ana yolu, oyunun bağladığı gibi.</summary>
    public class IslerTestleri2 : OyunKurulu
    {
        private static KKKisi Kisi(string ad) => new KKKisi { Id = ad, Ad = ad, Avatar = "" };
        /// <summary>
        /// The Text component itself must carry the name. Unlike the helper in the first test
        /// class, this one throws when no such text is active.
        /// </summary>
        private static string Yazi(string ad) => Object.FindObjectsByType<Text>(FindObjectsSortMode.None).First(t => t.name == ad).text;
        /// <summary>Alttaki yayıncı düğmesine (0 Menü, 1 Kamera, 2 Selamla, 3 Teşekkür) fareyle tıklar.</summary>
        private static void Dugme(int i) { GirdiSatirlari.Ekle($"tikla {150 + i * 262} 75"); Bekle(0.1f); }
        /// <summary>
        /// Matches a playing source by its object name or its clip name. The clip is null-checked
        /// through Unity's implicit bool before its name is read.
        /// </summary>
        private static bool Caliyor(string ad) => Object.FindObjectsByType<AudioSource>(FindObjectsSortMode.None).Any(s => s.isPlaying && (s.name == ad || s.clip && s.clip.name == ad));

        [Fact]
        public void Begeni_CoskuylaFarlarKisaCakar()
        {
            // Three quiet seconds with no flashing show that any later flash comes from the like
            // event.
            Bekle(3f);
            Assert.DoesNotContain(oyun.araclar, a => a.cakti);
            Arayuz.Ornek.TestOlay(new KKOlay { Tur = "like", Adet = 100, Kisi = Kisi("begenen") });
            // A like event with Adet 100 must make at least two vehicles flash within 3 s, with
            // one lit at that moment.
            Assert.True(Bekle(() => oyun.araclar.Count(a => a.cakti) >= 2 && oyun.araclar.Any(a => a.cakNow), 3f));
            var c = oyun.araclar.First(a => a.cakti);
            // The flash must end within 2.5 s.
            Assert.True(Bekle(() => !c.cakti, 2.5f), "çakma kısa değil");
        }

        [Fact]
        public void Kamera_DugmeDurumVeBostaKesmeleri()
        {
            // The helper is off so that the only decision is the one made below.
            oyun.Yardimci = "kapali";
            var a = KontroleKadar();
            Assert.Equal("ana", oyun.PlanAd);
            var poz = oyun.Kamera.transform.position;
            // Each press of the camera button steps the plan from "ana" to "ana2" to "genis" and
            // moves the camera.
            Dugme(1);
            Assert.Equal("ana2", oyun.PlanAd);
            Assert.NotEqual(poz, oyun.Kamera.transform.position);
            Dugme(1);
            Assert.Equal("genis", oyun.PlanAd);
            Assert.Equal(0, oyun.sayac);
            // Calls Karar directly with the correct choice for this vehicle, without going through
            // input; a decision returns the plan to "ana".
            oyun.Karar(a.temiz ? "gec" : "ceza");
            Bekle(0.1f);
            Assert.Equal("ana", oyun.PlanAd);
            // With no input, an idle cut changes the plan within 41 s, and the first cut goes to
            // "ana2".
            Assert.True(Bekle(() => oyun.PlanAd != "ana", 41f), "boşta kesme yok");
            Assert.Equal("ana2", oyun.PlanAd);
        }

        [Fact]
        public void Selamla_Tesekkur_AfisAdlariSayar()
        {
            var ar = Arayuz.Ornek;
            // Ready is set straight away, without clicking through the menu.
            ar.TestHazir();
            for (int i = 0; i < 10; i++) ar.TestOlay(new KKOlay { Tur = "chat", Metin = "selam", Kisi = Kisi("k" + i) });
            ar.TestOlay(new KKOlay { Tur = "gift", HediyeAd = "Bilinmeyen", Adet = 1, Kisi = Kisi("veren") });
            Dugme(2);
            // The greeting lists the first eight names and counts the rest: 10 chatters minus 8
            // shown gives "+2".
            Assert.Equal("Hoş geldiniz k0, k1, k2, k3, k4, k5, k6, k7 +2!", Yazi("Afis"));
            Dugme(3);
            Assert.Equal("Teşekkürler veren!", Yazi("Afis"));
            Dugme(2);
            // The names were used up by the first greeting, so the second one has none.
            Assert.Equal("Hoş geldiniz!", Yazi("Afis"));
        }

        [Fact]
        public void Sahne_IsiklarKolYagmurVeTarz()
        {
            var s = Sahne.O;
            bool k = false, m = false, sonuk = false, dubaY = false, dubaS = false;
            Assert.True(Bekle(() =>
            {
                // Each flag latches once its state has been seen in any polled frame. All five are
                // needed, so the police lights and the cone light must both light up and go dark
                // within 2 s.
                k |= s.polisK.intensity > 0; m |= s.polisM.intensity > 0; sonuk |= s.polisK.intensity + s.polisM.intensity == 0;
                dubaY |= s.dubalar[0].benek.guc == 1f; dubaS |= s.dubalar[0].benek.guc < 0.1f;
                return k && m && sonuk && dubaY && dubaS;
            }, 2f), "çakarlar/dubalar yanıp sönmüyor");

            var a = KontroleKadar();
            var kol = s.bariyerKol.rotation;
            oyun.Karar("gec");
            // The arm's rotation must move more than 45° from its closed pose within 4 s of the
            // pass.
            Assert.True(Bekle(() => Quaternion.Angle(kol, s.bariyerKol.rotation) > 45f, 4f), "kol açılmadı");
            Assert.True(Bekle(() => !a || a.z > 4f, 10f));
            // Once the vehicle is gone or past z 4, the arm must come back to within 1° of closed.
            Assert.True(Bekle(() => Quaternion.Angle(kol, s.bariyerKol.rotation) < 1f, 5f), "kol inmedi");

            var yagmur = GameObject.Find("Yagmur").GetComponent<ParticleSystem>();
            oyun.PlanSec("ust");
            Bekle(0.05f);
            var kam = oyun.Kamera.transform.position;
            // The rain follows the camera: its x is half the camera's x, and its z stays 26 from
            // the camera's (both to 2 decimals).
            Assert.Equal(kam.x * 0.5f, yagmur.transform.position.x, 2);
            Assert.Equal(26f, Mathf.Abs(yagmur.transform.position.z - kam.z), 2);

            var yol = GameObject.Find("Yol").GetComponent<MeshRenderer>();
            foreach (var (tarz, islak, sis) in new[] { ("acik", false, 0.0085f), ("yagmur", true, 0.02f) })
            {
                oyun.TarzDegis(tarz);
                // Each style change gets 5 s before its results are checked.
                Bekle(5f);
                // Assert.Same needs the very material instance that Varliklar.O.M hands out, not a
                // copy.
                Assert.Same(Varliklar.O.M(islak ? "AsfaltIslak" : "Asfalt"), yol.sharedMaterial);
                Assert.Equal(islak, yagmur.emission.enabled);
                Assert.Equal(sis, RenderSettings.fogDensity, 0.001f);
            }
        }

        [Fact]
        public void Ses_MotorlarBipSirenVeKaristirici()
        {
            Assert.True(oyun.Kamera.GetComponent<AudioListener>() && oyun.Kamera.GetComponent<Karistirici>());
            oyun.Yardimci = "kapali";
            var a = KontroleKadar();
            Bekle(0.5f);
            // After 0.5 s at the check, the vehicle's idle sound loops at a volume above zero.
            Assert.True(a.motor != null && a.motor.rol.isPlaying && a.motor.rol.loop && a.motor.rol.volume > 0f, "rölanti");
            // The vehicle is made dirty, so the "gec" decision below is the wrong one and sets off
            // the beep.
            a.temiz = false;
            // The start-off clip name is built from the engine family, which is read before the
            // decision.
            string aile = a.motor.aile;
            oyun.Karar("gec");
            Assert.True(Caliyor("KK_bip"), "bip");
            Assert.True(Bekle(() => Caliyor(aile + "_kalkis"), 1.5f), "kalkış");
            // Starts the fleeing-car gift action directly, without a broadcast event.
            oyun.HediyeEylemi("Kacak", 1, Kisi("kacan"));
            int enCok = 0;
            bool gecis = false;
            // The predicate always returns false, so this runs the full 8 s while recording the
            // most vehicles with engines at once and whether a pass or flee sound object appeared.
            Bekle(() =>
            {
                enCok = Mathf.Max(enCok, oyun.araclar.Count(x => x.motor != null));
                gecis |= Object.FindObjectsByType<AudioSource>(FindObjectsSortMode.None).Any(s => s.name.EndsWith("_gecis") || s.name == "motor_kacak");
                return false;
            }, 8f);
            Assert.True(Caliyor("Kovalama"), "kovalama sireni");
            Assert.True(gecis, "kaçış sesi");
            // No more than three vehicles ever have an engine at the same moment.
            Assert.Equal(3, enCok);
        }

        [Fact]
        public void Yuk_KarpuzVeTasinmaKasada()
        {
            // Her 6-11 araçta bir özel araç gelir, karpuzcu ile taşınma sırayla; bağlı taşınma yükü aranır.
            Arac karpuz = null, t = null;
            // Makes up to 300 vehicles, keeping the first karpuz one and the first tasinma one
            // whose yukBagsiz is false, and destroys all others.
            for (int i = 0; i < 300 && !(karpuz && t); i++)
            {
                var a = oyun.AracYap(null);
                if (a.ozel?.ad == "karpuz") karpuz = a;
                else if (a.ozel?.ad == "tasinma" && a.yukBagsiz == false) t = a;
                else Object.Destroy(a.gameObject);
            }
            var yigin = karpuz.fbx.Find("Karpuzlar");
            // The watermelon pile uses the shared "Karpuz" material and the vehicle's own mesh,
            // which must have more than 2000 vertices.
            Assert.Same(Varliklar.O.M("Karpuz"), yigin.GetComponent<MeshRenderer>().sharedMaterial);
            Assert.Same(karpuz.kendiMesh, yigin.GetComponent<MeshFilter>().sharedMesh);
            Assert.True(karpuz.kendiMesh.vertexCount > 2000);
            var adlar = t.fbx.Cast<Transform>().Select(c => c.name).ToList();
            // The moving load puts at least 20 koli or bavul children under fbx, at least one of
            // them a bavul, plus six Spanzet.
            Assert.True(adlar.Count(n => n == "koli" || n == "bavul") >= 20);
            Assert.Contains("bavul", adlar);
            Assert.Equal(6, adlar.Count(n => n == "Spanzet"));
        }

        [Fact]
        public void Olcum_DortSaniyedeBirSatir()
        {
            var satirlar = new List<string>();
            Application.LogCallback dinle = (m, iz, tur) => { if (m.StartsWith("KK ölçüm")) satirlar.Add(m); };
            Application.logMessageReceived += dinle;
            // 8.1 s covers the lines written at 4 s and 8 s but not the one at 12 s, so exactly
            // two are expected.
            try { Bekle(8.1f); }
            finally { Application.logMessageReceived -= dinle; }
            Assert.Equal(2, satirlar.Count);
            Assert.StartsWith("KK ölçüm: fps 60.0,", satirlar[1]);
            // The second line reports the current vehicle count.
            Assert.Contains("araç " + oyun.AracSayisi, satirlar[1]);
        }

        [Fact]
        public void Otomatik_OyunuOynayipHatasizBitirir()
        {
            // Test sürecinin komut satırında -otomatik yok: Oyun.Kur'un eklediği gibi eklenir; bayraksız (varsayılan) yol koşar.
            Assert.False(OtoTest.Istendi);
            // The screenshot that the automatic run must save under persistentDataPath.
            string cekim = Path.Combine(Application.persistentDataPath, "otomatik", "02_kontrol_karti.png");
            var satirlar = new List<string>();
            // Every log line is kept, because the run's summary lines are searched afterwards.
            Application.LogCallback dinle = (m, iz, tur) => satirlar.Add(m);
            Application.logMessageReceived += dinle;
            try
            {
                // The runner is attached by hand, since the flag is not set. EngineLoop.Bitti
                // becomes true when the run ends, and the run gets up to 240 s.
                oyun.gameObject.AddComponent<OtoTest>();
                Assert.True(Bekle(() => EngineLoop.Bitti, 240f), "otomatik bitmedi");
            }
            finally { Application.logMessageReceived -= dinle; }
            Assert.Contains(satirlar, s => s.Contains("10 yorumdan katılan 10;") && s.Contains("(değişmedi)"));
            // The final line must report zero errors and no error or exception in the log.
            Assert.Contains(satirlar, s => s.Contains("] BİTTİ: 0 hata, günlükte 0 hata/istisna"));
            Assert.True(File.Exists(cekim));
        }

        [Fact]
        public void SonIslem_PozlamaBloomVinyetGrenYok()
        {
            // The profile is shared, so values set on it before the reload are the ones the game
            // must overwrite.
            var p = Varliklar.O.sonIslem;
            p.TryGet<ColorAdjustments>(out var renk); p.TryGet<Bloom>(out var bloom);
            p.TryGet<Vignette>(out var vinyet); p.TryGet<FilmGrain>(out var gren);
            // Every setting is moved away from what the game should set, so each assert below
            // shows the reload reset it.
            renk.postExposure.value = 3f; renk.contrast.value = 50f; bloom.active = vinyet.active = gren.active = true; bloom.intensity.value = 5f;
            SahneYukle();
            // Exposure is set to Oyun.POZLAMA with its override on, while contrast, bloom,
            // vignette and grain are neutralised.
            Assert.Equal(Oyun.POZLAMA, renk.postExposure.value);
            Assert.True(renk.postExposure.overrideState);
            Assert.Equal(0f, renk.contrast.value);
            Assert.False(bloom.active);
            Assert.Equal(0f, bloom.intensity.value);
            Assert.False(vinyet.active || gren.active);
        }
    }
}
