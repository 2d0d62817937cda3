// Unity'nin yerine: sahneyi kurar, oyunu başlatır, kareleri çalıştırır; girdi satırları standart girdiden.
using System;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.InputSystem;

namespace Ornek
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            OrnekSahne.Kur();
            new Thread(() => { string s; while ((s = Console.ReadLine()) != null) GirdiSatirlari.Ekle(s); }) { IsBackground = true }.Start();
            EngineLoop.SahneYuklendi(typeof(Cevirme.Oyun).Assembly);
            EngineLoop.Calistir(args.Contains("-otomatik"));
            return 0;
        }
    }
}
