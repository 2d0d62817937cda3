/*
 * Tests game rules in two groups. KuralTestleri needs no prepared scene and checks the JSON
 * reader, the gift-to-action table, fine amounts, cut throttling, the loudness limiter and the
 * sound channel pool. KuralSahneTestleri inherits the prepared `oyun` from OyunKurulu and drives
 * it through simulated time with Bekle. Several tests reach private members by reflection (the
 * nested Yonetmen type, OnAudioFilterRead, the static `dongu` cache), so renaming those fails at
 * run time, not at compile time. Shared static state such as Oyun.TestHediyeTip and the `dongu`
 * cache is restored in finally blocks so it does not leak into later tests.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ObneRex;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Cevirme.Tests
{
    /// <summary>Sahnesiz kurallar: JSON, hediye tablosu, ceza tutarı, yönetmen, karıştırıcı, ses kanalları.</summary>
    public class KuralTestleri
    {
        /// <summary>
        /// One document covers every value kind, whitespace (including newline and tab) between
        /// tokens, and every escape. Every number comes back as a double (1 gives 1.0, 3e2 gives
        /// 300.0). Empty {} and [] come back as an empty Dictionary and an empty List, which xUnit
        /// compares by content.
        /// </summary>
        [Fact]
        public void KKJson_NesneDiziSayiVeKacisliMetniOkur()
        {
            var d = (Dictionary<string, object>)KKJson.Parse(" {\"a\": [1, -2.5, 3e2, true, false, null, {}, []],\n\t\"s\": \"x\\\"\\\\\\/\\b\\f\\n\\r\\t\\u00e7\\ud83d\\ude97\", \"b\": {\"c\": \"5\"}} ");
            Assert.Equal(new object[] { 1.0, -2.5, 300.0, true, false, null, new Dictionary<string, object>(), new List<object>() }, (List<object>)d["a"]);
            // The escaped surrogate pair must join into a single code point, and \/ must become a
            // plain slash.
            Assert.Equal("x\"\\/\b\f\n\r\tç\U0001F697", d["s"]);
            var b = (Dictionary<string, object>)d["b"];
            // Num returns the double stored under the key and ignores the default.
            Assert.Equal(7.0, KKJson.Num(new Dictionary<string, object> { { "n", 7.0 } }, "n", 1));
            // Eksik anahtar da sayı olmayan değer de varsayılanı verir.
            Assert.Equal(1.0, KKJson.Num(b, "yok", 1));
            Assert.Equal(1.0, KKJson.Num(b, "c", 1));
        }

        [Theory]
        [InlineData("")]
        [InlineData("{")]
        [InlineData("{\"a\" 1}")]
        [InlineData("{a:1}")]
        [InlineData("{\"a\":1,}")]
        [InlineData("[1,]")]
        [InlineData("[1 2]")]
        [InlineData("1 2")]
        [InlineData("\"abc")]
        [InlineData("\"\\x\"")]
        [InlineData("\"\\u12\"")]
        [InlineData("tru")]
        [InlineData("+1")]
        [InlineData("1.2.3")]
        public void KKJson_BozukGirdideFormatException(string s)
        {
            // Every one must end in FormatException, not another exception type or a partial
            // result.
            Assert.Throws<FormatException>(() => KKJson.Parse(s));
        }

        [Fact]
        public void KKAyar_TabloVeVarsayilanlar()
        {
            // Each known gift name maps to one action name. With no overrides, each action must be
            // known to Oyun.EylemAdi and have a Guc and a Sure of 1.
            var t = new Dictionary<string, string> {
                { "Finger Heart", "Kacak" }, { "Perfume", "Xray" }, { "Rose", "SesSistemi" }, { "TikTok", "Egzoz" },
                { "Ice Cream Cone", "Selektor" }, { "Doughnut", "Sis" }, { "Galaxy", "IkinciMemur" } };
            foreach (var h in t)
            {
                Assert.Equal(h.Value, KKAyar.Eylem(h.Key));
                Assert.NotNull(Oyun.EylemAdi(h.Value));
                Assert.Equal(1f, KKAyar.Guc(h.Value));
                Assert.Equal(1f, KKAyar.Sure(h.Value));
            }
            // An unknown or null gift gives no action, but Guc and Sure still fall back to 1
            // instead of throwing.
            Assert.Null(KKAyar.Eylem("Bilinmeyen"));
            Assert.Null(KKAyar.Eylem(null));
            Assert.Equal(1f, KKAyar.Guc("Bilinmeyen"));
            Assert.Equal(1f, KKAyar.Sure(null));
        }

        /// <summary>
        /// Only the first number in the radar text sets the fine. 100 gives 2000 and 101 gives
        /// 4000, while 155 gives 25000 and 156 gives 30000, so both band edges are pinned. Text
        /// that cannot be read is charged the 12000 band.
        /// </summary>
        [Theory]
        [InlineData("100 / 90 km/s", 2000)]
        [InlineData("101 / 90 km/s", 4000)]
        [InlineData("125 / 90 km/s", 12000)]
        [InlineData("155 / 90 km/s", 25000)]
        [InlineData("156 / 90 km/s", 30000)]
        [InlineData("okunmuyor", 12000)]
        public void CezaTutari_RadarDilimleri(string radar, int tl)
        {
            var a = new GameObject("A").AddComponent<Arac>();
            a.kontrol.Add(new KontrolKalem { id = "radar", deger = radar, kotu = true });
            // A plate item that is not faulty adds nothing, so only the radar item counts.
            a.kontrol.Add(new KontrolKalem { id = "plaka", deger = "34 AB 1", kotu = false });
            Assert.Equal(tl, Oyun.CezaTutari(a));
            // Kusurlu bagaj ses sistemli araçta 3000, diğerlerinde 2719 ekler.
            a.kontrol.Add(new KontrolKalem { id = "bagaj", kotu = true });
            Assert.Equal(tl + 2719, Oyun.CezaTutari(a));
            a.sesSistemi = true;
            Assert.Equal(tl + 3000, Oyun.CezaTutari(a));
            UnityEngine.Object.Destroy(a.gameObject);
        }

        [Fact]
        public void Yonetmen_IkiBucukSaniyeVeDakikaSiniri()
        {
            // Yonetmen is private and nested, so it is built and called through reflection. Istek
            // returns whether a cut of the given kind is allowed at time t, and Kesildi records a
            // cut to a named plan.
            var tip = typeof(Oyun).GetNestedType("Yonetmen", BindingFlags.NonPublic);
            object y = Activator.CreateInstance(tip, true);
            bool Istek(string tur, float t) => (bool)tip.GetMethod("Istek").Invoke(y, new object[] { tur, t });
            void Kes(string ad, string neden, float t) => tip.GetMethod("Kesildi").Invoke(y, new object[] { ad, neden, t });

            Kes("genis", "yeni", 100f);
            // 2.49 s after the cut at 100 a "durum" request is refused, while at 102.5 it passes,
            // so exactly 2.5 s counts as enough.
            Assert.False(Istek("durum", 102.49f));
            // Daha öncelikli istek 2,5 sn dolmadan da keser; hediye 6 sn içinde ikinciyi alamaz.
            Assert.True(Istek("hediye", 102.49f));
            Assert.False(Istek("hediye", 102.6f));
            Assert.True(Istek("durum", 102.5f));

            // A fresh instance, so the cuts above do not count toward the per-minute limit.
            y = Activator.CreateInstance(tip, true);
            for (int i = 0; i < 10; i++) Kes("p" + i, "durum", i);
            // Aynı plana kesme sayılmaz.
            Kes("p9", "durum", 10f);
            // Repeating p9 left the count at ten cuts, and durum is still allowed.
            Assert.True(Istek("durum", 20f));
            // The eleventh distinct cut (p10) makes durum refused at 20 s.
            Kes("p10", "durum", 10f);
            Assert.False(Istek("durum", 20f));
            // "buyuk" is not held back by that limit.
            Assert.True(Istek("buyuk", 20f));
            // 60 sn'den eski kesmeler düşer: 0'daki kesme 60'ta hâlâ sayılır.
            Assert.False(Istek("durum", 60f));
            // At 60.5 the cut from 0 falls out, leaving ten, and durum is allowed again.
            Assert.True(Istek("durum", 60.5f));
        }

        [Fact]
        public void Karistirici_YuksekSesiBirinAltindaTutar()
        {
            var k = new GameObject("Dinleyici").AddComponent<Karistirici>();
            // OnAudioFilterRead is private and is invoked directly with an interleaved stereo
            // buffer and 2 channels.
            var m = typeof(Karistirici).GetMethod("OnAudioFilterRead", BindingFlags.Instance | BindingFlags.NonPublic);
            // Sessizlikten ani, dört kat tam ölçekli bir ton (sol kanalda yarısı).
            var d = new float[2 * 48000];
            // The first 4800 frames are silent. Then a sine of amplitude 4 on the right and 2 on
            // the left starts at once, so the limiter must catch the very first loud sample.
            for (int i = 0; i < 48000; i++) { float s = i < 4800 ? 0f : 4f * Mathf.Sin(i * 0.05f); d[2 * i] = s / 2; d[2 * i + 1] = s; }
            m.Invoke(k, new object[] { d, 2 });
            // Every sample, including the onset, must stay below full scale.
            Assert.True(d.Max(Math.Abs) < 1f, "tepe " + d.Max(Math.Abs));
            // Skipping 48000 samples leaves the second 24000 frames. Their peak must stay above
            // 0.5, so the limiter cannot simply mute the signal.
            Assert.True(d.Skip(48000).Max(Math.Abs) > 0.5f);
            UnityEngine.Object.Destroy(k.gameObject);
        }

        [Fact]
        public void Cal_UcKanaldaEnOnemsiziKeser()
        {
            EngineLoop.Sifirla();
            // Six one-second mono clips, one per test step, so the playing channels can be told
            // apart by clip name.
            var c = Enumerable.Range(0, 6).Select(i => AudioClip.Create("t" + i, 44100, 1, 44100, false)).ToArray();
            // Kanalların sırası önceki çalmalardan kalır: çalan kliplerin adları, sıralı.
            string Kanallar() => string.Join(" ", Enumerable.Range(0, 3).Select(i => GameObject.Find("Efekt" + i).GetComponent<AudioSource>().clip.name).OrderBy(x => x));
            Sesler.Cal(c[0], onem: 2f); Sesler.Cal(c[1], onem: 1f); Sesler.Cal(c[2], onem: 3f);
            // All three channels are busy, and 0.5 is below the lowest importance (1), so t3 is
            // dropped.
            Sesler.Cal(c[3], onem: 0.5f);
            Assert.Equal("t0 t1 t2", Kanallar());
            // Eşit önem en önemsizin yerini alır, daha düşük olan alamaz.
            Sesler.Cal(c[3], onem: 1f);
            Assert.Equal("t0 t2 t3", Kanallar());
            // 1.5 beats the least important channel still playing (t3 at 1) and takes its place.
            Sesler.Cal(c[4], onem: 1.5f);
            Assert.Equal("t0 t2 t4", Kanallar());
            // Boş kanal, öneminden bağımsız önce alınır.
            Enumerable.Range(0, 3).Select(i => GameObject.Find("Efekt" + i).GetComponent<AudioSource>()).First(a => a.clip == c[2]).Stop();
            Sesler.Cal(c[5], onem: 0.1f);
            Assert.Equal("t0 t4 t5", Kanallar());
        }

        [Fact]
        public void DonguKaydi_BilgidekiAraligiKeser()
        {
            // The private static `dongu` cache is cleared before and after the test. This forces
            // DonguKaydi to build its clip from the changed samples, and keeps the ramp out of
            // later tests.
            var onbellek = (IDictionary)typeof(Sesler).GetField("dongu", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            onbellek.Remove("polis_siren");
            var src = Sesler.Kayit("polis_siren");
            var eski = new float[src.samples];
            src.GetData(eski, 0);
            // The samples are replaced by their own index, so each output value shows which source
            // frame it was copied from.
            src.SetData(Enumerable.Range(0, src.samples).Select(i => (float)i).ToArray(), 0);
            try
            {
                // "dongu" [0,05, 1,95], 44100 Hz'de 2205-85995 kareleri.
                var c = Sesler.DonguKaydi("polis_siren");
                var d = new float[c.samples];
                c.GetData(d, 0);
                // 0.05 × 44100 = 2205 and 1.95 × 44100 = 85995, giving 83790 mono samples. A last
                // value of 85994 shows that the end frame is excluded.
                Assert.Equal((85995 - 2205, 1, 44100), (c.samples, c.channels, c.frequency));
                Assert.Equal((2205f, 85994f), (d[0], d[^1]));
                // Aralığı olmayan kayıt olduğu gibi döner.
                Assert.Same(Sesler.Kayit("kacak_gecis"), Sesler.DonguKaydi("kacak_gecis"));
            }
            finally
            {
                // Puts the original samples back even if an assertion failed.
                src.SetData(eski, 0);
                onbellek.Remove("polis_siren");
            }
        }
    }

    /// <summary>Sahne isteyen kurallar: plaka, yanlış karar, kontrol kartı, bekleme listesi, araç şablonu.</summary>
    public class KuralSahneTestleri : OyunKurulu
    {
        public KuralSahneTestleri()
        {
            // Every test here starts with Yardimci set to "kapali" and KartAyar set to "oku".
            // Katil later switches Yardimci to "hep".
            oyun.Yardimci = "kapali";
            oyun.KartAyar = "oku";
        }

        [Fact]
        public void Plaka_AyniKimlikHepAyniPlakayiVerir()
        {
            // Builds a car for a person with only an Id and a name, and reads its plate.
            string Plaka(string id) => oyun.AracYap(new KKKisi { Id = id, Ad = id }).plaka;
            string p = Plaka("kk_7");
            Assert.Equal(p, Plaka("kk_7"));
            Assert.NotEqual(p, Plaka("kk_8"));
            // Süreçten sürece de aynı; vekil çifti tek karakter sayılır.
            Assert.Equal("37 UDEK 92", p);
            Assert.Equal("27 NKMP 70", Plaka("\U0001F697x"));
            // Bu kimliklerin üretecinden tam 1 çıkar (il, ilk harf, numara): plaka yine il 01-81, 21 harf, 01-99.
            foreach (var id in new[] { "k5495730", "k14686091", "k9982001" })
                Assert.Matches("^(0[1-9]|[1-7][0-9]|8[01]) [A-HJ-NPR-VYZ]{4} (0[1-9]|[1-9][0-9])$", Plaka(id));
        }

        [Fact]
        public void Karar_YanlistaUcSaniyeKilitVeBirBucukSonraUygulama()
        {
            var a = KontroleKadar();
            int n = oyun.sayac;
            string yanlis = a.temiz ? "ceza" : "gec";
            // The wrong decision is not applied at once. At 1.1 s the right decision is ignored:
            // the state is still kontrol and the counter is unchanged. The wrong one lands by 1.25
            // s, and the stamp reads HATA.
            oyun.Karar(yanlis);
            Bekle(1.1f);
            oyun.Karar(a.temiz ? "gec" : "ceza");
            Assert.Equal(("kontrol", n), (a.durum, oyun.sayac));
            Bekle(0.15f);
            Assert.Equal((yanlis == "gec" ? "gecis" : "ceza", n + 1), (a.durum, oyun.sayac));
            Assert.Equal("HATA", GameObject.Find("Damga").GetComponentInChildren<Text>().text);
            // Sıradaki araç işaretine konsa da kilit bitmeden kontrolü başlamaz.
            if (a.durum == "gecis") a.z = 31f; else a.x = -6f;
            var b = oyun.araclar.First(x => x.durum == "kuyruk");
            Bekle(0.05f);
            // Sets the next queued car exactly on its mark and at rest, so only the lock can keep
            // it waiting.
            b.z = b.hedefZ; b.hiz = 0f;
            // 1.1 + 0.15 + 0.05 + 1.55 = 2.85 s after the wrong decision the car still waits.
            // After another 0.25 s (3.1 s in total) its check starts.
            Bekle(1.55f);
            Assert.Equal("kuyruk", b.durum);
            Bekle(0.25f);
            Assert.Equal("kontrol", b.durum);
        }

        [Fact]
        public void KontrolUret_OzelVeHediyeAraclardaZorunluKalemler()
        {
            // Invariants for any generated car. Item ids are unique and there are at least three.
            // Every item a special car lists is present. A sound-system car has a bagaj item named
            // "Ses sistemi". An egzoz gift car has a faulty egzoz item. temiz is true exactly when
            // no item is faulty.
            void Zorunlu(Arac a)
            {
                var id = a.kontrol.Select(k => k.id).ToList();
                Assert.Equal(id.Count, id.Distinct().Count());
                Assert.True(id.Count >= 3);
                foreach (var z in a.ozel?.kalemler ?? new string[0]) Assert.Contains(z, id);
                if (a.sesSistemi) Assert.Contains(a.kontrol, k => k.id == "bagaj" && k.ad == "Ses sistemi");
                if (a.hediye == "egzoz") Assert.Contains(a.kontrol, k => k.id == "egzoz" && k.kotu);
                Assert.Equal(a.temiz, !a.kontrol.Any(k => k.kotu));
            }
            // Özel araç en geç 11 araçta bir gelir.
            var ozel = Enumerable.Range(0, 12).Select(_ => oyun.AracYap(null)).ToList();
            ozel.ForEach(Zorunlu);
            Assert.Contains(ozel, a => a.ozel?.ad == "karpuz" || a.ozel?.ad == "tasinma");
            try
            {
                // Tofaş hediye aracı modifiyelidir: bagaj ve egzoz hem zorunlu hem hediye kalemi.
                foreach (var tip in new[] { "tofas", null })
                {
                    // TestHediyeTip forces the gift car type, and null leaves the normal choice.
                    // The finally block resets the static.
                    Oyun.TestHediyeTip = tip;
                    for (int i = 0; i < 3; i++) { Zorunlu(oyun.AracYap(null, null, "ses")); Zorunlu(oyun.AracYap(null, null, "egzoz")); }
                }
            }
            finally { Oyun.TestHediyeTip = null; }
        }

        [Fact]
        public void Katil_OnIkiIzleyicidenSonraBeklemeListesi()
        {
            KKKisi K(string id) => new KKKisi { Id = id, Ad = id };
            // The first twelve people get cars, and the next 402 go onto the waiting list.
            for (int i = 0; i < 12; i++) Assert.True(oyun.Katil(K("k" + i)));
            for (int i = 0; i < 402; i++) Assert.True(oyun.Katil(K("b" + i)));
            // Someone already waiting cannot join again.
            Assert.False(oyun.Katil(K("b5")));
            Assert.Equal(12, oyun.araclar.Count(a => a.kisi != null));
            // 400'ü aşınca en eski bekleyen düşer.
            Assert.False(oyun.Katildi("b1"));
            Assert.True(oyun.Katildi("b2") && oyun.Katildi("b401"));
            oyun.Yardimci = "hep";
            // Waits up to 60 s of simulated time for the oldest remaining person to get a car.
            Assert.True(Bekle(() => oyun.araclar.Any(a => a.kisi?.Id == "b2"), 60f));
            // Yer açılınca, tek tek: kuyruk 12'yi aşmaz, sıradaki hâlâ bekler.
            Assert.True(oyun.araclar.Count(a => a.durum == "kuyruk" || a.durum == "kontrol") <= 12);
            Assert.DoesNotContain(oyun.araclar, a => a.kisi?.Id == "b3");
        }

        [Fact]
        public void AracSablon_TekerEkseniFarVeStopNoktalari()
        {
            // Three car templates and one motorcycle.
            foreach (var tip in new[] { "golf", "pikap3", "tofas", "motor1" })
            {
                var a = oyun.AracYap(null, tip);
                var s = a.sb;
                bool moto = Oyun.Motosiklet(tip);
                float yari = s.uzunluk / 2f;
                Assert.Equal(2, s.farlar.Count);
                // Both headlights sit at the front, within 0.01 of half the length, and the
                // opposite signs of their x values put them on different sides.
                Assert.All(s.farlar, f => Assert.InRange(f.z, yari - 0.01f, yari + 0.01f));
                Assert.True(s.farlar[0].x * s.farlar[1].x < 0f);
                // Her yanda bir ana stop (w 0).
                Assert.Equal(2, s.stoplar.Count);
                Assert.True(s.stoplar[0].x * s.stoplar[1].x < 0f && s.stoplar.All(p => p.w == 0f));
                Assert.All(s.stoplar, p => Assert.InRange(p.z, -yari - 0.01f, -yari + 0.01f));
                // Motorcycles have two wheels and other vehicles four. Each wheel axle must point
                // along +x (dot product above 0.999).
                Assert.Equal(moto ? 2 : 4, a.tekerler.Count);
                Assert.All(a.tekerler, t => Assert.True(Vector3.Dot(AracSablon.TekerEkseni(t, a.fbx), Vector3.right) > 0.999f, tip + " " + t.name));
                if (tip != "tofas") continue;
                // Spor farın mavisi her far yuvasında bir kez 1.6 kat: yuvalar ışığı katlamaz.
                a.Far(1f);
                var blok = new MaterialPropertyBlock();
                foreach (var r in a.fbx.GetComponentsInChildren<Renderer>().Where(r => r.name == "Far"))
                {
                    r.GetPropertyBlock(blok, 0);
                    Assert.Equal(1.6f, blok.GetColor("_EmissionColor").maxColorComponent, 3);
                }
            }
        }
    }
}
