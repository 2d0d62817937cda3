using UnityEngine;

namespace Cevirme
{
    /// <summary>
    /// Cihaz üstünde kare ölçümü: 4 saniyelik pencerelerde fps, en kötü kare, ortalama CPU/GPU kare süresi
    /// ve sahne sayıları UnityEngine.Debug.Log ile yazılır ve burada alan olarak tutulur.
    /// Görüntü çekimi sırasında geçen kareler en kötü kare ve takılma sayısına katılmaz.
    /// </summary>
    public class Olcum : MonoBehaviour
    {
        public static float SonFps;
        public static float SonEnKotuMs;
        public static float SonCpu;
        public static float SonGpu;
        public static int CekimKaresi;

        float t;
        float enKotu;
        int kare, atlanan, takilma;
        double cpuTop, gpuTop;
        int zSay;

        void Update()
        {
            float dt = Time.unscaledDeltaTime;
            t += dt;
            // Capture frames still count here, so fps includes them; only worst frame and stutter
            // count exclude them.
            kare++;
            // Görüntü çekimi boyunca geçen karelerin dt'si ölçümü geçersiz kılar.
            if (CekimKaresi > 0) { CekimKaresi--; atlanan++; }
            else
            {
                enKotu = Mathf.Max(enKotu, dt);
                if (dt > 0.05f) takilma++;  // Update başlama-başlama: görünür takılmanın tanımı
            }
            UnityEngine.FrameTimingManager.CaptureFrameTimings();
            // Averages cover only frames that returned a timing, and -1 is logged when none did.
            if (UnityEngine.FrameTimingManager.GetLatestTimings(1, zaman) > 0) { cpuTop += zaman[0].cpuFrameTime; gpuTop += zaman[0].gpuFrameTime; zSay++; }
            // The window closes on the first frame past 4 s; 240 frames over 4.02 s gives 59.7
            // fps.
            if (t < 4f) return;
            SonFps = kare / t; SonEnKotuMs = enKotu * 1000f;
            SonCpu = zSay > 0 ? (float)(cpuTop / zSay) : -1f;
            SonGpu = zSay > 0 ? (float)(gpuTop / zSay) : -1f;
            var o = Oyun.Ornek;
            Debug.Log("KK ölçüm: fps " + SonFps.ToString("0.0") + ", en kötü kare " + SonEnKotuMs.ToString("0.0")
                + " ms, cpu " + SonCpu.ToString("0.0") + " ms, gpu " + SonGpu.ToString("0.0")
                + " ms, ekran " + Screen.width + "x" + Screen.height + ", "
                + "araç " + (o ? o.AracSayisi : 0) + ", ışık " + (o ? o.IsikSayisi : 0) + ", plan " + (o ? o.PlanAd : "-")
                + ", 50ms+ kare " + takilma
                + (atlanan > 0 ? ", görüntü çekimi " + atlanan + " kare sayılmadı" : ""));
            // CekimKaresi is not reset, so a capture spanning two windows keeps being skipped.
            t = 0f; kare = 0; enKotu = 0f; atlanan = 0; takilma = 0; cpuTop = gpuTop = 0; zSay = 0;
        }

        readonly UnityEngine.FrameTiming[] zaman = new UnityEngine.FrameTiming[1];
    }
}
