// Stand-in for the Unity engine: the Input System's keyboard and mouse, fed a line at a time
// (tus d|a|sag|sol, tikla X Y, kaydir X1 Y1 X2 Y2, bekle S, cik); other lines go to the host.
using System;
using System.Collections.Concurrent;
using System.Globalization;

namespace UnityEngine.InputSystem
{
    public class ButtonControl
    {
        internal int basKare = -1, birakKare = -1;
        public bool isPressed { get; internal set; }
        public bool wasPressedThisFrame => basKare == Time.frameCount;
        public bool wasReleasedThisFrame => birakKare == Time.frameCount;
        internal void Bas() { isPressed = true; basKare = Time.frameCount; }
        internal void Birak() { isPressed = false; birakKare = Time.frameCount; }
    }
    public class KeyControl : ButtonControl { }
    public class Vector2Control
    {
        internal Vector2 deger;
        public Vector2 ReadValue() => deger;
    }

    public class Keyboard
    {
        public static Keyboard current { get; } = new Keyboard();
        public readonly KeyControl dKey = new KeyControl(), aKey = new KeyControl(),
            rightArrowKey = new KeyControl(), leftArrowKey = new KeyControl();
    }

    public class Mouse
    {
        public static Mouse current { get; } = new Mouse();
        public readonly ButtonControl leftButton = new ButtonControl();
        public readonly Vector2Control position = new Vector2Control();
    }

    /// <summary>The host's input lines, taken one at a time at the start of a frame.</summary>
    public static class GirdiSatirlari
    {
        static readonly ConcurrentQueue<string> kuyruk = new ConcurrentQueue<string>();
        static float bekleSon;
        static KeyControl basili;
        static Vector2? birakYer;

        /// <summary>The host's own lines, in their turn on the frame: true when the host took the line.</summary>
        public static Func<string[], bool> KonakSatiri;

        public static void Ekle(string satir) => kuyruk.Enqueue(satir);

        internal static void Kare()
        {
            var kb = Keyboard.current; var fare = Mouse.current;
            if (basili != null) { basili.Birak(); basili = null; }
            if (birakYer.HasValue) { fare.position.deger = birakYer.Value; fare.leftButton.Birak(); birakYer = null; return; }
            while (Time.time >= bekleSon && kuyruk.TryDequeue(out var satir))
            {
                var p = satir.Trim().Split(' ', System.StringSplitOptions.RemoveEmptyEntries);
                if (p.Length == 0) continue;
                // The numbers a line needs, read once; a line short of them, or with a bad number or key, isn't understood.
                int gerek = p[0] switch { "bekle" => 1, "tikla" => 2, "kaydir" => 4, _ => 0 };
                var n = new float[gerek + 1];
                bool tamam = p.Length > gerek && (p[0] != "tus" || p.Length > 1 && p[1] is "d" or "a" or "sag" or "sol");
                for (int i = 1; tamam && i <= gerek; i++) tamam = float.TryParse(p[i], CultureInfo.InvariantCulture, out n[i]);
                if (!tamam) { Debug.LogWarning("girdi anlaşılmadı: " + satir); continue; }
                switch (p[0])
                {
                    case "bekle": bekleSon = Time.time + n[1]; continue;
                    case "cik": Application.Quit(); return;
                    case "tus":
                        basili = p[1] == "d" ? kb.dKey : p[1] == "a" ? kb.aKey : p[1] == "sag" ? kb.rightArrowKey : kb.leftArrowKey;
                        basili.Bas(); return;
                    case "tikla": fare.position.deger = new Vector2(n[1], n[2]); fare.leftButton.Bas(); birakYer = fare.position.deger; return;
                    case "kaydir": fare.position.deger = new Vector2(n[1], n[2]); fare.leftButton.Bas(); birakYer = new Vector2(n[3], n[4]); return;
                    default: if (KonakSatiri == null || !KonakSatiri(p)) Debug.LogWarning("girdi anlaşılmadı: " + satir); continue;
                }
            }
        }

        internal static void Sifirla()
        {
            while (kuyruk.TryDequeue(out _)) { }
            bekleSon = 0; basili = null; birakYer = null;
            var kb = Keyboard.current;
            foreach (var b in new ButtonControl[] { kb.dKey, kb.aKey, kb.rightArrowKey, kb.leftArrowKey, Mouse.current.leftButton })
            { b.basKare = b.birakKare = -1; b.isPressed = false; }
        }
    }
}
