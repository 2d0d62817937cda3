// Stand-in for the Unity engine: assets loaded from Resources/ in the build output, and PlayerPrefs kept in a file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        public string text { get; }
        public TextAsset() : this("") { }
        public TextAsset(string text) { this.text = text; }
    }

    public static class Resources
    {
        /// <summary>
        /// Load only reads TextAsset files ending in .json or .txt and AudioClip files ending in
        /// .wav, so any other T always gives null here, unlike Unity, which loads assets of any
        /// imported type.
        /// </summary>
        static readonly Dictionary<string, Object> yuklenen = new Dictionary<string, Object>();
        static readonly Dictionary<string, Object> gomulu = new Dictionary<string, Object>();

        /// <summary>The asset at path (no extension) under Resources/, or null when no such file holds a T.</summary>
        public static T Load<T>(string path) where T : Object
        {
            string kok = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            string[] uzantilar = typeof(T) == typeof(TextAsset) ? new[] { ".json", ".txt" } : typeof(T) == typeof(AudioClip) ? new[] { ".wav" } : new string[0];
            foreach (var u in uzantilar)
            {
                string yol = kok + u;
                if (yuklenen.TryGetValue(yol, out var o) && o) return (T)o;
                if (!File.Exists(yol)) continue;
                o = typeof(T) == typeof(TextAsset) ? new TextAsset(File.ReadAllText(yol)) : Wav(File.ReadAllBytes(yol));
                if (o == null) continue;
                o.name = Path.GetFileName(path);
                yuklenen[yol] = o;
                return (T)o;
            }
            return null;
        }

        /// <summary>A 16-bit PCM WAV: the fmt and data chunks of the RIFF file, samples scaled to -1..1.</summary>
        static AudioClip Wav(byte[] b)
        {
            // Only uncompressed 16-bit PCM WAV data becomes a clip in this stub; other WAV
            // encodings and bit depths give null, where Unity imports other audio formats as well.
            if (b.Length < 12 || Encoding.ASCII.GetString(b, 0, 4) != "RIFF" || Encoding.ASCII.GetString(b, 8, 4) != "WAVE") return null;
            int kanal = 0, hz = 0, bit = 0, bicim = 0;
            for (int i = 12; i + 8 <= b.Length;)
            {
                string ad = Encoding.ASCII.GetString(b, i, 4);
                int boy = BitConverter.ToInt32(b, i + 4), bas = i + 8;
                if (ad == "fmt ")
                {
                    bicim = BitConverter.ToInt16(b, bas); kanal = BitConverter.ToInt16(b, bas + 2);
                    hz = BitConverter.ToInt32(b, bas + 4); bit = BitConverter.ToInt16(b, bas + 14);
                }
                else if (ad == "data")
                {
                    if (bicim != 1 || bit != 16 || kanal <= 0 || hz <= 0) return null;
                    boy = Math.Min(boy, b.Length - bas);
                    var c = new AudioClip("", boy / 2 / kanal, kanal, hz);
                    for (int k = 0; k < c.veri.Length; k++) c.veri[k] = BitConverter.ToInt16(b, bas + 2 * k) / 32768f;
                    return c;
                }
                i = bas + boy + (boy & 1);
            }
            return null;
        }

        /// <summary>A built-in asset such as the font "LegacyRuntime.ttf": the same object on every call.</summary>
        public static T GetBuiltinResource<T>(string path) where T : Object
        {
            if (gomulu.TryGetValue(path, out var o) && o) return (T)o;
            // Any path, known or not, yields a new blank instance here, where Unity finds no asset
            // for a name it does not ship.
            var y = (T)Activator.CreateInstance(typeof(T), true);
            y.name = Path.GetFileNameWithoutExtension(path);
            gomulu[path] = y;
            return y;
        }
    }

    /// <summary>Key-value lines in playerprefs.txt in persistentDataPath, read once and written on each set.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> degerler;
        static string Dosya => Path.Combine(Application.persistentDataPath, "playerprefs.txt");

        static Dictionary<string, string> Degerler
        {
            get
            {
                if (degerler != null) return degerler;
                degerler = new Dictionary<string, string>();
                if (File.Exists(Dosya))
                    foreach (var satir in File.ReadAllLines(Dosya))
                    {
                        int e = satir.IndexOf('=');
                        if (e > 0) degerler[Uri.UnescapeDataString(satir.Substring(0, e))] = Uri.UnescapeDataString(satir.Substring(e + 1));
                    }
                return degerler;
            }
        }

        public static string GetString(string key, string defaultValue) => Degerler.TryGetValue(key, out var v) ? v : defaultValue;
        /// <summary>
        /// Each SetString writes the whole file at once, unlike Unity, which keeps changes in
        /// memory until PlayerPrefs.Save or application quit.
        /// </summary>
        public static void SetString(string key, string value)
        {
            Degerler[key] = value;
            var sb = new StringBuilder();
            foreach (var kv in degerler) sb.Append(Uri.EscapeDataString(kv.Key)).Append('=').Append(Uri.EscapeDataString(kv.Value)).Append('\n');
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(Dosya, sb.ToString());
        }
    }
}
