using System;
using System.IO;
using System.Runtime.CompilerServices;
using Cevirme;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Cevirme.Tests
{
    static class VeriKlasoru
    {
        /// <summary>
        /// Testler oyunun veri klasörünü (geçici klasörde "cevirme": PlayerPrefs, otomatik çekimler)
        /// oyuncuyla paylaşmaz: her test süreci ilk açılıştaki gibi boş bir geçici klasörle başlar,
        /// süreç bitince klasör silinir.
        /// </summary>
        [ModuleInitializer]
        internal static void Ayir()
        {
            string klasor = Directory.CreateTempSubdirectory("cevirme-test-").FullName;
            Environment.SetEnvironmentVariable("TMPDIR", klasor);
            AppDomain.CurrentDomain.ProcessExit += (s, e) => Directory.Delete(klasor, true);
        }
    }

    /// <summary>
    /// Her test sahneyi ornek'in kurduğu gibi baştan yükler (aynı yer tutucu modeller) ve oyunu
    /// Unity'nin başlattığı yoldan başlatır; kareler elle ilerletilir.
    /// </summary>
    public abstract class OyunKurulu
    {
        protected readonly Oyun oyun;

        protected OyunKurulu()
        {
            SahneYukle();
            oyun = Oyun.Ornek;
        }

        /// <summary>Sahneyi ornek'in kurduğu gibi baştan yükler; Unity oyunu sahne yüklenince başlatır.</summary>
        protected static void SahneYukle()
        {
            EngineLoop.Sifirla();
            Ornek.OrnekSahne.Kur();
            EngineLoop.SahneYuklendi(typeof(Oyun).Assembly);
        }

        /// <summary>Oyun saatiyle sn saniye kare ilerletir.</summary>
        protected static void Bekle(float sn)
        {
            float son = Time.time + sn;
            while (Time.time < son && !EngineLoop.Bitti) EngineLoop.Kare();
        }

        /// <summary>Koşul tutana dek (en çok enCok saniye) kare ilerletir; tuttu mu döner.</summary>
        protected static bool Bekle(Func<bool> kosul, float enCok)
        {
            float son = Time.time + enCok;
            while (!kosul()) { if (Time.time >= son || EngineLoop.Bitti) return false; EngineLoop.Kare(); }
            return true;
        }

        /// <summary>Menüyü geçer, ilk aracın kontrolü başlayana dek bekler.</summary>
        protected Arac KontroleKadar(float enCok = 60f)
        {
            if (Arayuz.Ornek.MenuAcik) Arayuz.Ornek.TestHazir();
            Assert.True(Bekle(() => oyun.onArac && oyun.onArac.durum == "kontrol" && Arayuz.Ornek.KartAcik, enCok), "kontrol başlamadı");
            return oyun.onArac;
        }
    }
}
