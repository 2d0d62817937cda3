// Stand-in for the Unity engine: ParticleSystem with the modules the game sets; plain state, no particles are simulated or drawn.
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity's particle system as plain settings. Each system owns its own module objects.
    /// Play and Stop only flip isPlaying, and no particles ever exist or move.
    /// </summary>
    public enum ParticleSystemSimulationSpace { Local, World, Custom }
    public enum ParticleSystemStopBehavior { StopEmittingAndClear, StopEmitting }
    public enum ParticleSystemShapeType { Sphere = 0, Hemisphere = 2, Cone = 4, Box = 5, Circle = 10, Edge = 12 }
    public enum ParticleSystemRenderMode { Billboard, Stretch, HorizontalBillboard, VerticalBillboard, Mesh, None }
    public enum ParticleSystemCurveMode { Constant, Curve, TwoCurves, TwoConstants }
    public enum ParticleSystemGradientMode { Color, Gradient, TwoGradients, TwoColors, RandomColor }

    /// <summary>
    /// The modules are kept per system: reading ps.main (etc.) gives the system's own module, so setting
    /// its fields changes the system, as with Unity's module structs.
    /// </summary>
    [RequireComponent(typeof(ParticleSystemRenderer))]
    public class ParticleSystem : Component
    {
        MainModule ana = new MainModule();
        EmissionModule yayim = new EmissionModule();
        ShapeModule sekil = new ShapeModule();
        VelocityOverLifetimeModule hiz = new VelocityOverLifetimeModule();
        CollisionModule carpisma = new CollisionModule();

        public MainModule main => ana;
        public EmissionModule emission => yayim;
        public ShapeModule shape => sekil;
        public VelocityOverLifetimeModule velocityOverLifetime => hiz;
        public CollisionModule collision => carpisma;
        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = true;
        /// <summary>
        /// Both arguments are ignored here and only isPlaying changes. Unity's Stop also stops the
        /// child systems when withChildren is true, and with StopEmittingAndClear it removes the
        /// live particles.
        /// </summary>
        public void Stop(bool withChildren = true, ParticleSystemStopBehavior stopBehavior = ParticleSystemStopBehavior.StopEmitting) => isPlaying = false;
        /// <summary>
        /// The body is empty in this stub. Unity's Clear removes every live particle from the
        /// system.
        /// </summary>
        public void Clear() { }

        internal override Component Klonla(GameObject g)
        {
            var k = (ParticleSystem)base.Klonla(g);
            k.ana = Kopya(ana); k.yayim = Kopya(yayim); k.sekil = Kopya(sekil); k.hiz = Kopya(hiz); k.carpisma = Kopya(carpisma);
            return k;
        }
        static T Kopya<T>(T o) => (T)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(o, null);

        public class MainModule
        {
            public bool loop { get; set; } = true;
            public bool playOnAwake { get; set; } = true;
            public MinMaxCurve startLifetime { get; set; } = 5f;
            public MinMaxCurve startSpeed { get; set; } = 5f;
            public bool startSize3D { get; set; }
            public MinMaxCurve startSize { get; set; } = 1f;
            public MinMaxGradient startColor { get; set; } = Color.white;
            public MinMaxCurve gravityModifier { get; set; } = 0f;
            public int maxParticles { get; set; } = 1000;
            public ParticleSystemSimulationSpace simulationSpace { get; set; }
        }
        public class EmissionModule
        {
            public bool enabled { get; set; } = true;
            public MinMaxCurve rateOverTime { get; set; } = 10f;
        }
        public class ShapeModule
        {
            public bool enabled { get; set; } = true;
            public ParticleSystemShapeType shapeType { get; set; } = ParticleSystemShapeType.Cone;
            public Vector3 position { get; set; }
            public Vector3 scale { get; set; } = Vector3.one;
        }
        public class VelocityOverLifetimeModule
        {
            public bool enabled { get; set; }
            public ParticleSystemSimulationSpace space { get; set; }
            public MinMaxCurve x { get; set; }
            public MinMaxCurve y { get; set; }
            public MinMaxCurve z { get; set; }
        }
        public class CollisionModule
        {
            public bool enabled { get; set; }
        }

        public struct MinMaxCurve
        {
            public ParticleSystemCurveMode mode;
            public float constant, constantMin, constantMax;
            public MinMaxCurve(float constant) : this() { this.constant = constant; }
            public MinMaxCurve(float min, float max) : this() { mode = ParticleSystemCurveMode.TwoConstants; constantMin = min; constantMax = max; }
            public static implicit operator MinMaxCurve(float f) => new MinMaxCurve(f);
        }
        public struct MinMaxGradient
        {
            public ParticleSystemGradientMode mode;
            public Color color, colorMin, colorMax;
            public MinMaxGradient(Color color) : this() { this.color = color; }
            public MinMaxGradient(Color min, Color max) : this() { mode = ParticleSystemGradientMode.TwoColors; colorMin = min; colorMax = max; }
            public static implicit operator MinMaxGradient(Color c) => new MinMaxGradient(c);
        }
    }

    public class ParticleSystemRenderer : Renderer
    {
        public ParticleSystemRenderMode renderMode { get; set; }
        public float velocityScale { get; set; }
        public float lengthScale { get; set; } = 2f;
        public float sortingFudge { get; set; }
    }
}
