// Stand-in for the Unity engine: clips, sources and the output, following the frame clock; nothing is heard.
using System;
using Unity.Collections;

namespace UnityEngine
{
    public enum AudioSpeakerMode { Mono = 1, Stereo = 2 }

    public sealed class AudioClip : Object
    {
        /// <summary>Interleaved samples, samples × channels.</summary>
        internal float[] veri;
        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }
        public float length => samples / (float)frequency;

        internal AudioClip(string ad, int samples, int channels, int frequency)
        {
            name = ad; this.samples = samples; this.channels = channels; this.frequency = frequency;
            veri = new float[samples * channels];
        }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
            => new AudioClip(name, lengthSamples, channels, frequency);

        /// <summary>Reads from the frame offsetSamples on; past the end the read wraps to the start.</summary>
        public bool GetData(float[] data, int offsetSamples)
        {
            if (veri.Length == 0) return false;
            for (int i = 0; i < data.Length; i++) data[i] = veri[(offsetSamples * channels + i) % veri.Length];
            return true;
        }
        public bool SetData(float[] data, int offsetSamples)
        {
            if (veri.Length == 0) return false;
            for (int i = 0; i < data.Length; i++) veri[(offsetSamples * channels + i) % veri.Length] = data[i];
            return true;
        }
    }

    /// <summary>
    /// The play position is worked out when asked, from the dsp clock: konum holds at dsp time bas
    /// and moves on at pitch seconds per second from there.
    /// </summary>
    public class AudioSource : Behaviour
    {
        AudioClip klip;
        float perde = 1, konum;
        double bas;
        bool caliyor;
        public float volume = 1, panStereo, spatialBlend, dopplerLevel = 1;
        public bool loop, playOnAwake = true, mute;

        public AudioClip clip
        {
            get => klip;
            set { if (!ReferenceEquals(value, klip)) { caliyor = false; konum = 0; } klip = value; }
        }
        public float pitch
        {
            get => perde;
            set { if (caliyor && AudioSettings.dspTime > bas) { konum = Konum(); bas = AudioSettings.dspTime; } perde = value; }
        }
        public bool isPlaying { get { Konum(); return caliyor; } }
        public float time
        {
            get => Konum();
            set
            {
                konum = klip ? Mathf.Clamp(value, 0, klip.length) : 0;
                if (caliyor && AudioSettings.dspTime > bas) bas = AudioSettings.dspTime;
            }
        }

        /// <summary>The position now; a clip that does not loop stops at its end and goes back to 0.</summary>
        float Konum()
        {
            double simdi = AudioSettings.dspTime;
            if (!caliyor || simdi <= bas) return konum;
            if (!klip) { caliyor = false; konum = 0; return 0; }
            double p = konum + (simdi - bas) * perde, uzun = klip.length;
            if (loop && uzun > 0) return (float)(p - Math.Floor(p / uzun) * uzun);
            if (p >= 0 && p < uzun) return (float)p;
            caliyor = false; konum = 0;
            return 0;
        }

        public void Play() => PlayScheduled(AudioSettings.dspTime);
        /// <summary>Starts at the given dsp time; isPlaying is true while it waits, as for a delayed play.</summary>
        public void PlayScheduled(double time)
        {
            if (!klip) return;
            if (isPlaying) konum = 0;
            caliyor = true;
            bas = Math.Max(time, AudioSettings.dspTime);
        }
        public void Stop() { caliyor = false; konum = 0; }
        public void Pause() { konum = Konum(); caliyor = false; }
    }

    public class AudioListener : Behaviour { }

    public class AudioLowPassFilter : Behaviour
    {
        public float cutoffFrequency = 5000, lowpassResonanceQ = 1;
    }

    public static class AudioSettings
    {
        /// <summary>The audio clock follows the unscaled frame clock.</summary>
        public static double dspTime => Time.realtimeSinceStartup;
        public static int outputSampleRate => 48000;
        public static AudioSpeakerMode speakerMode => AudioSpeakerMode.Stereo;
    }

    /// <summary>Records the output for video capture: silence, passed through the listener's OnAudioFilterRead.</summary>
    public static class AudioRenderer
    {
        static bool kayit;
        /// <summary>The fraction of a sample frame owed from the frames rendered so far.</summary>
        static double artan;

        public static bool Start() { kayit = true; artan = 0; return true; }
        public static bool Stop() { kayit = false; return true; }

        static double KareOrnek => AudioSettings.outputSampleRate * (Time.captureFramerate > 0 ? 1.0 / Time.captureFramerate : Time.unscaledDeltaTime);

        /// <summary>Sample frames (per channel) of one captured frame; the buffer holds this × the speaker mode's channels.</summary>
        public static int GetSampleCountForCaptureFrame() => kayit ? (int)Math.Floor(artan + KareOrnek) : 0;

        public static bool Render(NativeArray<float> buffer)
        {
            if (!kayit) return false;
            int kanal = (int)AudioSettings.speakerMode;
            var d = new float[buffer.Length];
            var dinleyici = Object.FindFirstObjectByType<AudioListener>();
            if (dinleyici)
                foreach (var m in dinleyici.GetComponents<MonoBehaviour>())
                    if (m.isActiveAndEnabled && EngineLoop.Var(m, "OnAudioFilterRead")) EngineLoop.Mesaj(m, "OnAudioFilterRead", d, kanal);
            Array.Copy(d, buffer.dizi, d.Length);
            artan += KareOrnek - d.Length / kanal;
            return true;
        }
    }
}
