/*
 * Supplies all game audio from one static class: recorded clips loaded from Resources and cached
 * by name, short effects synthesized sample by sample into cached clips, a three-slot one-shot
 * player with priorities, timed gain envelopes for sirens, per-vehicle engine loops, and a
 * rotating music playlist behind a low-pass filter. Every source is parented under a root object
 * that survives scene loads and carries SesKosucu. SesKosucu's Update advances each registered
 * engine, each envelope and the music once per frame. Callers mostly set target values, and that
 * per-frame pass eases the current values toward them with Yaklas.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

namespace Cevirme {

    /// <summary>
    /// Ses ailesi: kayıtlı sesler, sinyal işlemeyle üretilen kısa efektler, motor döngüleri, siren ve müzik.
    /// </summary>
    public static class Sesler {
        /// <summary>
        /// Sample rate for every clip built by Yap.
        /// </summary>
        const int HZ = 44100;
        /// <summary>
        /// MuzikSes scales music volume in MuzikKare; EfektDuzey scales one-shots in Cal and
        /// envelope gains in SesKosucu; OrtamDuzey, read through Ortam, scales engine sources.
        /// </summary>
        public static float MuzikSes = 1f, EfektDuzey = 1f;
        public static float OrtamDuzey = 1;

        // ============ Sahne kaynakları ============
        static Transform kok;
        /// <summary>
        /// Unity's overloaded bool test also treats a destroyed root as missing, so a new root and
        /// runner are created on demand.
        /// </summary>
        static Transform Kok { get {
            if( !kok ) {
                var go = new GameObject("KK_Sesler"); UnityEngine.Object.DontDestroyOnLoad(go);
                kok = go.transform;
                go.AddComponent<SesKosucu>();
            }
            return kok;
        } }
        /// <summary>
        /// A failed load is stored too, so a missing clip is looked up only once and null is
        /// returned from the cache afterwards.
        /// </summary>
        static readonly Dictionary<string, AudioClip> kayit = new Dictionary<string, AudioClip>();
        /// <summary>
        /// Stays null until the first Tepe call parses it.
        /// </summary>
        static Dictionary<string, object> bilgi;
        static readonly Dictionary<string, AudioClip> dongu = new Dictionary<string, AudioClip>();
        static readonly Dictionary<string, AudioClip> onbellek = new Dictionary<string, AudioClip>();

        /// <summary>Kayıttan gerçek ses: <c>Ses/Motor/&lt;ad&gt;</c>.</summary>
        public static AudioClip Kayit(string ad) {
            if( kayit.TryGetValue(ad, out var c) ) return c;
            c = Resources.Load<AudioClip>("Ses/Motor/" + ad);
            kayit[ad] = c;
            return c;
        }

        /// <summary>Döngü için kayıt: bilgide "dongu" aralığı varsa yalnız o kısım kesilip kullanılır.</summary>
        public static AudioClip DonguKaydi(string ad) {
            if( dongu.TryGetValue(ad, out var c) ) return c;
            var src = Kayit(ad); c = src;
            // Called only so that bilgi is loaded; the condition below reads bilgi directly and
            // would throw on null without this call.
            Tepe(ad, 0);
            // "dongu" bilgisi Ses/Motor/bilgi'den; yoksa kayıt olduğu gibi kullanılır
            if( src && bilgi.TryGetValue(ad, out var e) && e is Dictionary<string, object> d
            && d.TryGetValue("dongu", out var o) && o is List<object> p && p.Count == 2 ) {
                int hz = src.frequency, ch = src.channels;
                // Example: a loop range of [0.5, 2.0] at 44100 Hz gives a = 22050 and b = 88200,
                // so 66150 frames are cut. a is clamped into the clip, and b is at least a + 1, so
                // the cut always has at least one frame.
                int a = Mathf.Clamp(Mathf.RoundToInt(Convert.ToSingle(p[0], CultureInfo.InvariantCulture) * hz), 0, src.samples - 1);
                int b = Mathf.Clamp(Mathf.RoundToInt(Convert.ToSingle(p[1], CultureInfo.InvariantCulture) * hz), a + 1, src.samples);
                // GetData fills interleaved samples, hence frames × channels. If it fails, the
                // whole source clip is kept.
                float[] tum = new float[(b - a) * ch];
                if( src.GetData(tum, a) ) {
                    c = AudioClip.Create(ad + "_dongu", b - a, ch, hz, false);
                    c.SetData(tum, 0);
                }
            }
            // The result is cached even when it is the uncut source or null.
            dongu[ad] = c;
            return c;
        }

        /// <summary>
        /// Returns the "tepe" number from this name's entry, or vars when there is no entry or the
        /// entry is not an object. If the text asset is missing, bilgi becomes an empty dictionary,
        /// so later lookups fall back without reloading.
        /// </summary>
        public static float Tepe(string ad, float vars = 0) {
            if( bilgi == null ) { var t = Resources.Load<TextAsset>("Ses/Motor/bilgi"); bilgi = t ? ObneRex.KKJson.Parse(t.text) as Dictionary<string, object> : new Dictionary<string, object>(); }
            if( !bilgi.TryGetValue(ad, out var o) || !(o is Dictionary<string, object> d) ) return vars;
            return (float)ObneRex.KKJson.Num(d, "tepe", vars);
        }

        /// <summary>
        /// Creates a non-spatial source with no Doppler, silent and not playing. Callers set the
        /// clip and volume, or leave the volume to a per-frame update.
        /// </summary>
        static AudioSource Kaynak(string ad, Transform ust = null) {
            var go = new GameObject(ad);
            go.transform.SetParent(ust ? ust : Kok, false);
            var s = go.AddComponent<AudioSource>();
            s.playOnAwake = false; s.spatialBlend = 0; s.dopplerLevel = 0; s.volume = 0;
            return s;
        }

        /// <summary>
        /// Frame-rate independent exponential easing. With x = 0, hedef = 1 and dt = tau = 0.12,
        /// the result is about 0.632. A tau of zero or less jumps straight to the target.
        /// </summary>
        static float Yaklas(float x, float hedef, float dt, float tau) => tau <= 0 ? hedef : x + (hedef - x) * (1 - Mathf.Exp(-dt / tau));

        // ============ Sinyal işleme ilkelleri (t = saniye, u = 0..1) ============
        static float S(float f, float t) => Mathf.Sin(2 * Mathf.PI * f * t);

        /// <summary>Metalik çınlama: harmonikler ve üstel zayıflama.</summary>
        static float Zil(float t, float f) {
            // A fundamental plus a 2.76× partial that dies faster (e^-9t), all under an overall
            // e^-5.5t decay.
            return (Mathf.Sin(2 * Mathf.PI * f * t) + 0.35f * Mathf.Sin(2 * Mathf.PI * f * 2.76f * t) * Mathf.Exp(-t * 9)) * Mathf.Exp(-t * 5.5f);
        }

        /// <summary>Kısa bip.</summary>
        public static AudioClip Bip() => Yap("bip", 0.13f, (t, u) =>
            S(880, t) * (t < 0.005f ? Mathf.Pow(0.0004f, 1 - t / 0.005f) : Mathf.Pow(0.0004f, Mathf.Clamp01((t - 0.005f) / 0.115f))));

        /// <summary>Yükselen ton ve zil çınlaması.</summary>
        public static AudioClip Cin() => Yap("cin", 1.3f, (t, u) =>
            S(700 + 900 * u, t) * Mathf.Sin(Mathf.PI * u) * 0.6f + Zil(t, 2637) * 0.5f + (t > 0.3f ? Zil(t - 0.3f, 3136) * 0.4f : 0f));

        // hışırtı: beyaz gürültü, iki alçak geçiren filtrenin farkı + sönen zarf
        static float alcak, bant;
        static uint tohum = 12345;
        /// <summary>
        /// A xorshift32 step with a fixed seed; the uint is mapped to roughly [-1, 1).
        /// </summary>
        static float Gurultu() { tohum ^= tohum << 13; tohum ^= tohum >> 17; tohum ^= tohum << 5; return tohum / 4294967296f * 2 - 1; }
        /// <summary>
        /// alcak follows the noise at rate 0.18 and bant follows alcak at 0.05, so their difference
        /// keeps a middle band. (1-u)^1.6 fades the noise out, and min(1, 6t) ramps it in over
        /// about 0.17 s.
        /// </summary>
        public static AudioClip Hisirti() => Yap("hisirti", 2.2f, (t, u) => { float g = Gurultu(); alcak += (g - alcak) * 0.18f; bant += (alcak - bant) * 0.05f; return (alcak - bant) * Mathf.Pow(1 - u, 1.6f) * Mathf.Min(1, t * 6); });

        /// <summary>
        /// Reuses the cached clip while it still exists. f receives time in seconds and progress u
        /// in [0, 1). For example, 0.13 s gives n = ceil(5733) = 5733 samples. The peak is
        /// normalized to 0.8, and tep starts at 0.0001 so a silent buffer does not divide by zero.
        /// </summary>
        static AudioClip Yap(string ad, float sure, Func<float, float, float> f) {
            if( onbellek.TryGetValue(ad, out var c) && c ) return c;
            int n = Mathf.CeilToInt(sure * HZ); var tampon = new float[n];
            float tep = 0.0001f;
            for( int i = 0; i < n; i++ ) { tampon[i] = f(i / (float)HZ, i / (float)n); tep = Mathf.Max(tep, Mathf.Abs(tampon[i])); }
            for( int i = 0; i < n; i++ ) tampon[i] = tampon[i] / tep * 0.8f;
            // uçlarda küçük soldurma: döngülerde / parça sonlarında tık olmasın
            {
                // At most 220 samples (about 5 ms). The n/4 cap keeps the start and end ramps from
                // overlapping on very short clips.
                int kenar = Mathf.Min(n / 4, 220);
                for( int i = 0; i < kenar; i++ ) { float k = i / (float)kenar; tampon[i] *= k; tampon[n - 1 - i] *= k; }
            }
            c = AudioClip.Create("KK_" + ad, n, 1, HZ, false);
            c.SetData(tampon, 0);
            onbellek[ad] = c;
            return c;
        }

        // ============ Tek seferlik sesler ============
        static AudioSource[] kanal; static float[] kanalOnem;
        /// <summary>
        /// The next search starts here, so idle slots are reused in round-robin order.
        /// </summary>
        static int sira;
        const int KANAL = 3;

        /// <summary>Kısa efekt: 3 kanal, isteğe bağlı öncelik.</summary>
        public static void Cal(AudioClip c, float ses = 1, float perde = 1, float onem = 1) {
            // A null or destroyed clip is ignored.
            if( !c ) return;
            // Slots are created on first use, and recreated if the first one was destroyed.
            if( kanal == null || !kanal[0] ) {
                kanal = new AudioSource[KANAL]; kanalOnem = new float[KANAL];
                for( int i = 0; i < KANAL; i++ ) kanal[i] = Kaynak("Efekt" + i);
            }
            // serbest kanal yoksa en önemsizini kes
            int yer = -1; float denk = float.MaxValue;
            // The first idle slot in scan order wins. If every slot is busy, the one with the
            // lowest onem is chosen; on a tie, the earliest in scan order wins.
            for( int k = 0; k < KANAL; k++ ) { int i = (sira + k) % KANAL;
                if( !kanal[i].isPlaying ) { yer = i; break; }
                if( kanalOnem[i] < denk ) { denk = kanalOnem[i]; yer = i; } }
            // Example: with all slots playing at onem {2, 1, 3}, a new sound with onem 1 replaces
            // the second slot, while onem 0.5 is dropped. An equal onem is allowed to replace.
            if( kanal[yer].isPlaying && onem < kanalOnem[yer] ) return;     // daha mühim sesi alttan almak yok
            sira = yer + 1;
            var s = kanal[yer]; s.Stop(); s.clip = c; s.volume = ses * 0.7f * EfektDuzey; s.pitch = perde; kanalOnem[yer] = onem; s.Play();
        }

        // ============ Kanal-zarf ============
        static readonly List<Zarf> zarflar = new List<Zarf>();
        /// <summary>
        /// g maps seconds since t0 to gain. When Time.time passes bitis, the runner destroys the
        /// source. pan, if set, is read every frame.
        /// </summary>
        class Zarf { public AudioSource s; public Func<float,float> g; public float t0, bitis; public Func<float> pan; }

        /// <summary>Belirli süre çalan, yumuşak açılıp kapanan siren döngüsü.</summary>
        public static void Siren(float sure) {
            var c = DonguKaydi("polis_siren"); if( !c ) return;
            // A random start offset, so repeated sirens do not begin at the same point of the
            // loop.
            var s = Kaynak("Siren"); s.clip = c; s.loop = true; s.time = UnityEngine.Random.Range(0f, Mathf.Max(0.1f, c.length - 1)); s.Play();
            // Gain ramps up over 0.3 s and fades over the last 0.8 s, peaking at 0.55. For
            // example, with sure = 3 the gain at t = 2.6 is 0.275. bitis falls 0.1 s after the
            // fade reaches zero.
            zarflar.Add(new Zarf { s = s, t0 = Time.time, bitis = Time.time + sure + 0.1f,
                g = t => 0.55f * Mathf.Min(1, t / 0.3f) * Mathf.Clamp01((sure - t) / 0.8f) });
        }

        /// <summary>Kovalama sireni: uzaklık ve pan her karede okunur; ses yüksekliği uzaklığa, perde yaklaşma hızına (Doppler) göre.
        /// uzaklik &lt; 0 olunca siren söner ve kaldırılır.</summary>
        public static void Kovalama(Func<float> uzaklik, Func<float> pan) {
            var c = DonguKaydi("polis_siren"); if( !c ) return;
            var s = Kaynak("Kovalama"); s.clip = c; s.loop = true; s.panStereo = 0; s.volume = 0; s.time = UnityEngine.Random.Range(0f, Mathf.Max(0.1f, c.length - 1)); s.Play();
            // Closure state kept between frames. onceki = -1 means no earlier distance yet, so the
            // first speed is 0.
            float onceki = -1, oncekiT = 0, gs = 0, perde = 1;   // gs: anlık siren seviyesi
            // g refers to z, so it is assigned after z exists. bitis stays at MaxValue until the
            // fade-out sets it to 0.
            var z = new Zarf { s = s, t0 = Time.time, bitis = float.MaxValue, pan = pan }; z.g = t => {
                float d = uzaklik();
                // Fades from the current level to silence at a rate of 1 per 0.6 s, after which
                // the runner removes the source.
                if( d < 0 ) { gs = Mathf.MoveTowards(gs, 0, Time.deltaTime / 0.6f); if(gs <= 0) z.bitis = 0; return gs; }
                // Doppler: yaklaşırken perde yükselir; hız gerçek zamana göre
                float hiz = onceki < 0 ? 0 : (onceki - d) / Mathf.Max(0.001f, t - oncekiT);
                onceki = d; oncekiT = t;
                // Formula for a source moving toward a still listener at 343 m/s. The ±60 clamp
                // bounds the target pitch between 343/403 ≈ 0.85 and 343/283 ≈ 1.21, and the lerp
                // moves 20% toward it each frame.
                perde = Mathf.Lerp(perde, 343f / (343f - Mathf.Clamp(hiz, -60, 60)), 0.2f);
                s.pitch = perde;
                // Target level is 0.7/(1+(d/18)²): 0.7 at d = 0, 0.35 at d = 18, and 0.14 at d =
                // 36. A full rise from 0 to 0.7 takes about 0.105 s.
                gs = Mathf.MoveTowards(gs, 0.7f / (1 + d / 18f * (d / 18f)), Time.deltaTime / 0.15f); return gs;
            };
            zarflar.Add(z);
        }

        static float Ortam => OrtamDuzey;

        /// <summary>
        /// Reading Kok forces the root and its runner to exist.
        /// </summary>
        static void KosucuHazir() { _ = Kok; }

        // ============ Motor ============

        public static readonly Dictionary<string, float> DUZEY = new Dictionary<string, float> {
            ["normal"] = 0.5f, ["abarti"] = 0.95f, ["dizel"] = 0.6f, ["motor"] = 0.55f };

        /// <summary>
        /// One vehicle engine with an idle loop (rol), a cruise loop (sey) and attached one-shots.
        /// Fields ending in H are targets, and Kare eases the matching current values toward them
        /// each frame.
        /// </summary>
        public class Motor {
            public string aile;
            public GameObject go;
            public AudioSource rol, sey;
            /// <summary>
            /// g is the overall gain that multiplies every source of this engine. gTau is its
            /// easing time, which Kapat changes.
            /// </summary>
            public float g, gH, gTau = 0.12f;
            public float pan, panH;
            public float rolK, rolH, seyK, seyH;
            public float seyP = 1, seyPH = 1;
            public float seySus = -1;                // >=0: bu zamanda seyir sesi susar
            /// <summary>
            /// -1 while running; otherwise the Time.time after which Bitti becomes true.
            /// </summary>
            float kapanis = -1;
            public bool Kapali => kapanis >= 0;
            public readonly List<TekSes> tek = new List<TekSes>();

            public bool kalkis; public string kacis; public float gazSonra, gazBitis;
            public TekSes takipSes; 

            /// <summary>
            /// Registering in Kosucu.motorlar is what makes the runner call Kare. Both loops start
            /// silent, and either may be null if its clip is missing.
            /// </summary>
            public Motor(string aile) {
                this.aile = aile;
                go = new GameObject("Motor_" + aile);
                go.transform.SetParent(Sesler.Kok, false);
                rol = Dongu(aile + "_rolanti");
                sey = Dongu(aile + "_seyir");
                Kosucu.motorlar.Add(this);
            }

            /// <summary>
            /// The random offset is capped at length minus 0.5 s, with a minimum cap of 0.1 s.
            /// </summary>
            AudioSource Dongu(string ad) {
                var c = Sesler.DonguKaydi(ad); if( !c ) return null;
                var s = Sesler.Kaynak(ad, go.transform);
                s.clip = c; s.loop = true;
                s.time = UnityEngine.Random.Range(0f, Mathf.Max(0.1f, c.length - 0.5f));
                s.Play();
                return s;
            }

            /// <summary>
            /// bas is the expected start time including any delay. k is this sound's gain. sus ≥ 0
            /// marks the time at which a fading sound is destroyed.
            /// </summary>
            public class TekSes { public AudioSource s; public float bas, k = 1, sus = -1; }

            /// <summary>Motora bağlı tek seferlik ses; isteğe bağlı başlangıç noktası ve gecikme.</summary>
            public TekSes Tek(string ad, float kazanc = 1, float bas = 0, float gecikme = 0) {
                var c = Sesler.Kayit(ad); if( !c ) return null;
                var s = Sesler.Kaynak(ad, go.transform);
                // Volume is set from the current g right away, so the first frame before Kare is
                // not at the wrong level.
                s.clip = c; s.loop = false; s.volume = g * kazanc * Sesler.Ortam;
                if( bas > 0 ) s.time = Mathf.Min(bas, c.length - 0.5f);
                // PlayScheduled on the DSP clock delays the start. bas records that delay, so Kare
                // does not clean up a sound that has not started yet.
                if( gecikme > 0 ) s.PlayScheduled(AudioSettings.dspTime + gecikme); else s.Play();
                var t = new TekSes { s = s, k = kazanc, bas = Time.time + Mathf.Max(0, gecikme) }; tek.Add(t);
                return t;
            }

            /// <summary>Motoru kapatır: ses söner, süre dolunca nesne silinir. hemen: kısa sönüş.</summary>
            public void Kapat(bool hemen) {
                // Repeated calls are ignored once closing has begun.
                if(kapanis >= 0) return;
                // With an active kacis, removal is only scheduled for 4.5 s later, and gH is left
                // unchanged.
                if(kacis != null && kacis != "yok") { kapanis = Time.time + 4.5f; return; }
                gH = 0; gTau = hemen ? 0.04f : 0.3f;
                // The removal time is about 6 or 5.3 time constants: e^-6.25 ≈ 0.002 and e^-5.33 ≈
                // 0.005 of the starting gain remain.
                kapanis = Time.time + (hemen ? 0.25f : 1.6f);
            }

            /// <summary>
            /// Called by the runner each frame with unscaled dt. It eases the values, applies them
            /// to the loops, then maintains the one-shots.
            /// </summary>
            public void Kare(float dt) {
                g = Sesler.Yaklas(g, gH, dt, gTau);
                pan = Sesler.Yaklas(pan, panH, dt, 0.2f);
                rolK = Sesler.Yaklas(rolK, rolH, dt, 0.12f);
                seyK = Sesler.Yaklas(seyK, seyH, dt, 0.12f);
                seyP = Sesler.Yaklas(seyP, seyPH, dt, 0.2f);
                if( seySus >= 0 && Time.time >= seySus ) { seyH = 0; seySus = -1; }
                if( rol ) { rol.volume = g * rolK * Sesler.Ortam; rol.panStereo = pan; }
                if( sey ) { sey.volume = g * seyK * Sesler.Ortam; sey.pitch = seyP; sey.panStereo = pan; }
                // Iterates backwards so RemoveAt does not skip entries.
                for( int i = tek.Count - 1; i >= 0; i-- ) {
                    var t = tek[i]; if( !t.s ) { tek.RemoveAt(i); continue; }
                    if( t.sus >= 0 ) {          // susturulan ses: sönerek biter, süre dolunca silinir
                        // A silenced sound fades with a 0.07 s time constant until its sus time
                        // has passed.
                        t.k = Sesler.Yaklas(t.k, 0, dt, 0.07f);
                        if( Time.time > t.sus ) { UnityEngine.Object.Destroy(t.s.gameObject); tek.RemoveAt(i); continue; }
                    }
                    t.s.volume = g * t.k * Sesler.Ortam; t.s.panStereo = pan;
                    // A 0.25 s grace period after the expected start keeps a sound that is just
                    // starting from being removed.
                    if( Time.time > t.bas + 0.25f && !t.s.isPlaying ) { UnityEngine.Object.Destroy(t.s.gameObject); tek.RemoveAt(i); }
                }
            }
            public bool Bitti => kapanis >= 0 && Time.time > kapanis;
        }

        /// <summary>
        /// Easing uses unscaled dt, while envelope timing and engine end times use Time.time.
        /// </summary>
        class SesKosucu : MonoBehaviour {
            void Update() {
                float dt = Time.unscaledDeltaTime;
                for( int i = Kosucu.motorlar.Count - 1; i >= 0; i-- ) {
                    var m = Kosucu.motorlar[i];
                    // Engines whose object was destroyed elsewhere are dropped.
                    if( !m.go ) { Kosucu.motorlar.RemoveAt(i); continue; }
                    m.Kare(dt);
                    // Destroying the engine object also destroys its child sources.
                    if( m.Bitti ) { Destroy(m.go); Kosucu.motorlar.RemoveAt(i); }
                }
                for( int i = zarflar.Count - 1; i >= 0; i-- ) {
                    var z = zarflar[i];
                    if( !z.s ) { zarflar.RemoveAt(i); continue; }
                    float t = Time.time - z.t0;
                    z.s.volume = z.g(t) * Sesler.EfektDuzey;
                    if( z.pan != null ) z.s.panStereo = z.pan();
                    if( Time.time > z.bitis ) { Destroy(z.s.gameObject); zarflar.RemoveAt(i); }
                }
                MuzikKare(dt);
            }
        }

        /// <summary>
        /// The engine list that the runner walks; Motor adds itself here.
        /// </summary>
        static class Kosucu {
            public static readonly List<Motor> motorlar = new List<Motor>();
        }

        // ============ Müzik ============

        public static Motor MotorAc(string aile) {
            // Makes sure the runner exists before the engine registers.
            KosucuHazir();
            return new Motor(aile);
        }

        /// <summary>
        /// The owner is compared by reference.
        /// </summary>
        public static bool MuzikCaliyor(object a) => a != null && muzikArac == a;
        /// <summary>
        /// The source and its filter are made once. Each call sets the owner and starts the next
        /// track at once, even if music is already playing.
        /// </summary>
        public static void MuzikBaslat(object a) {
            KosucuHazir();
            if( !muzik ) {
                muzik = Kaynak("Muzik");
                suzgec = muzik.gameObject.AddComponent<AudioLowPassFilter>(); suzgec.cutoffFrequency = 500; suzgec.lowpassResonanceQ = 1;
            }
            if( muzikSira < 0 ) muzikSira = UnityEngine.Random.Range(0, PARCA);
            muzikArac = a;
            Parca();
        }
        static void Parca() {
            // The track number cycles 1..14. For example, muzikSira 13 loads parca14, and 14 then
            // loads parca1. A missing track is skipped after 5 s.
            var c = Resources.Load<AudioClip>("Muzik/parca" + (muzikSira++ % PARCA + 1)); if( !c ) { muzikBitis = Time.time + 5; return; }   // yoksa atla
            muzik.clip = c; muzik.time = 0; muzik.Play(); muzikBitis = Time.time + c.length;
            Debug.Log($"[cevirme] müzik: {c.name} ({c.length:0} sn)");
        }

        /// <summary>
        /// Only clears the owner and target gain; MuzikKare fades the music and then pauses it.
        /// </summary>
        public static void MuzikDurdur() { muzikArac = null; muzikGH = 0; }
        const int PARCA = 14;

        /// <summary>Yakınlığa göre müzik: yakın=keskin+yüksek, uzakta bastırılıyor.</summary>
        public static void MuzikAyar(float yakin, float guc) { muzikFH = 350 + yakin * yakin * 15000; muzikGH = (0.2f + 0.8f * yakin) * guc; }

        /// <summary>
        /// MuzikAyar sets the targets: yakin = 1 gives a cutoff of 15350 Hz at full guc, 0.5 gives
        /// 4100 Hz at 0.6·guc, and 0 gives 350 Hz at 0.2·guc. Without an owner, the fade is faster
        /// and playback pauses below 0.005; with one, the next track starts when the current one
        /// ends.
        /// </summary>
        static void MuzikKare(float dt) {
            if( !muzik ) return;
            muzikG = Yaklas(muzikG, muzikGH, dt, muzikArac == null ? 0.12f : 0.2f);
            muzikF = Yaklas(muzikF, muzikFH, dt, 0.2f);
            suzgec.cutoffFrequency = Mathf.Clamp(muzikF, 10, 22000);
            muzik.volume = muzikG * MuzikSes;
            if( muzikArac == null ) { if( muzikG < 0.005f && muzik.isPlaying ) muzik.Pause(); }
            else if( Time.time > muzikBitis ) Parca();
        }
        /// <summary>
        /// muzikSira = -1 means no starting track has been chosen yet.
        /// </summary>
        static AudioSource muzik; static AudioLowPassFilter suzgec; static int muzikSira = -1;
        static object muzikArac; static float muzikBitis;
        static float muzikG = 0, muzikGH = 0, muzikF = 500, muzikFH = 500;
    }
}
