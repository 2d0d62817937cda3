// Unity'nin yerine: sahneyi kurar, oyunu başlatır, kareleri çalıştırır; girdi satırları standart girdiden.
// Canlı yayının yerine: yorum, hediye, begeni, takip ve paylas satırları izleyici olayı olur (Olay).
using System;
using System.Linq;
using System.Threading;
using ObneRex;
using UnityEngine;
using UnityEngine.InputSystem;

namespace Ornek
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            OrnekSahne.Kur();
            GirdiSatirlari.KonakSatiri = Olay;
            new Thread(() => { string s; while ((s = Console.ReadLine()) != null) GirdiSatirlari.Ekle(s); }) { IsBackground = true }.Start();
            EngineLoop.SahneYuklendi(typeof(Cevirme.Oyun).Assembly);
            EngineLoop.Calistir(args.Contains("-otomatik"));
            return 0;
        }

        static readonly string[] SATIRLAR = { "yorum", "hediye", "begeni", "takip", "paylas" };
        static readonly string[] TURLER = { "chat", "gift", "like", "follow", "share" };

        /// <summary>
        /// yorum ID AD [METİN…], hediye ID AD ADET HEDİYE…, begeni ID AD ADET, takip ID AD, paylas ID AD:
        /// KKOlay olup Arayuz.TestOlay'a gider. Alanı eksik ya da ADET'i sayı olmayan satır alınmaz (false).
        /// </summary>
        static bool Olay(string[] p)
        {
            int i = Array.IndexOf(SATIRLAR, p[0]), adet = 0;
            bool adetli = i == 1 || i == 2;
            if (i < 0 || p.Length < (i == 1 ? 5 : adetli ? 4 : 3) || adetli && !int.TryParse(p[3], out adet)) return false;
            string kalan = string.Join(" ", p.Skip(adetli ? 4 : 3));
            Cevirme.Arayuz.Ornek.TestOlay(new KKOlay
            {
                Tur = TURLER[i], Adet = adet, Kisi = new KKKisi { Id = p[1], Ad = p[2] },
                Metin = i == 0 ? kalan : null, HediyeAd = i == 1 ? kalan : null
            });
            return true;
        }
    }
}
