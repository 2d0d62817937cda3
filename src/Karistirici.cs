using System;
using UnityEngine;

namespace Cevirme
{
    /// <summary>
    /// Çıkışa bağlı karıştırıcı: önce sıkıştırıcı, ardından sınırlayıcı, en sonda 0.9 eşikli yumuşak kırpıcı.
    /// ANA (0.8) sıkıştırıcı kazancını ölçekler.
    ///
    /// Zarf takipçisi, dB alanında yumuşak diz, tepe yakalama yok.
    /// </summary>
    public class Karistirici : MonoBehaviour
    {
        Komp komp, sinir;

        void Awake()
        {
            int sr = AudioSettings.outputSampleRate;
            // A zero rate would turn the time constants into exp(-1/0) = 0 and remove all
            // smoothing, so 48000 is assumed.
            if (sr <= 0) sr = 48000;
            komp = new Komp(-20f, 14f, 4f, 0.004f, 0.25f, sr);
            sinir = new Komp(-2f, 0f, 20f, 0.0015f, 0.12f, sr);
        }

        private sealed class Komp
        {
            readonly float T, W, R, aA, aR, telafi;
            float zarf;

            public Komp(float esik, float diz, float oran, float atak, float birak, int sr)
            {
                T = esik; W = diz; R = oran;
                aA = Mathf.Exp(-1f / (atak * sr));
                aR = Mathf.Exp(-1f / (birak * sr));
                // Makeup gain restores 60% of the reduction at 0 dBFS: for komp the curve gives
                // -15 dB, so 10^(0.45) ≈ 2.82.
                telafi = Mathf.Pow(10f, -Egri(0f) / 20f * 0.6f);
            }

            float Egri(float x)
            {
                if (W > 0 && 2f * (x - T) < -W) return x;
                if (W > 0 && 2f * Mathf.Abs(x - T) <= W)
                {
                    float d = x - T + W / 2f;
                    return x + (1f / R - 1f) * d * d / (2f * W);
                }
                return x <= T ? x : T + (x - T) / R;
            }

            public float Kazanc(float seviye)
            {
                float xDb = 20f * Mathf.Log10(Mathf.Max(seviye, 1e-6f));
                float kDb = Egri(xDb) - xDb;
                // Deeper reduction follows the attack coefficient, recovery the release one; zarf
                // starts at 0 dB.
                float a = kDb < zarf ? aA : aR;
                zarf = a * zarf + (1f - a) * kDb;
                return Mathf.Pow(10f, zarf / 20f) * telafi;
            }
        }

        const float ANA = 0.8f;

        static float Kirp(float x)
        {
            float a = Mathf.Abs(x);
            // Above 0.9, tanh squeezes the excess into 0.9–1.0; the slope is 1 at the joint. In
            // float the sum rounds to 1 for a loud input, so it is held just under 1.
            return a < 0.9f ? x : Mathf.Sign(x) * Mathf.Min(0.9f + 0.1f * (float)Math.Tanh((a - 0.9f) / 0.1f), 0.99999994f);
        }

        void OnAudioFilterRead(float[] d, int kanal)
        {
            if (komp == null) return;
            for (int i = 0; i < d.Length; i += kanal)
            {
                float seviye = 0f;
                // One peak per frame across channels, so every channel gets the same gain and the
                // balance holds.
                for (int c = 0; c < kanal; c++) seviye = Mathf.Max(seviye, Mathf.Abs(d[i + c]));
                float k = komp.Kazanc(seviye) * ANA;
                float u = seviye * k;
                float g = k * sinir.Kazanc(u);
                for (int c = 0; c < kanal; c++) d[i + c] = Kirp(d[i + c] * g);
            }
        }
    }
}
