// Stand-in for the Unity engine: lights, cameras, probe, render and quality settings, screen, animation, post-processing volumes; plain state, nothing drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Rendering;

namespace UnityEngine.Rendering
{
    public enum ReflectionProbeMode { Baked, Realtime, Custom }
    public enum ReflectionProbeRefreshMode { OnAwake, EveryFrame, ViaScripting }
    public enum ReflectionProbeTimeSlicingMode { AllFacesAtOnce, IndividualFaces, NoTimeSlicing }

    /// <summary>A post-processing profile: its components, found by type.</summary>
    public class VolumeProfile : Object
    {
        public List<VolumeComponent> components = new List<VolumeComponent>();
        public VolumeProfile() { name = ""; }
        /// <summary>
        /// The overrides argument is ignored here, unlike Unity, where passing true sets
        /// overrideState on every parameter of the new component.
        /// </summary>
        public T Add<T>(bool overrides = false) where T : VolumeComponent, new()
        {
            var c = new T { name = typeof(T).Name };
            components.Add(c);
            return c;
        }
        public bool TryGet<T>(out T component) where T : VolumeComponent
        {
            component = components.OfType<T>().FirstOrDefault();
            return component != null;
        }
    }

    public class VolumeComponent : Object
    {
        public bool active = true;
    }

    public class VolumeParameter<T>
    {
        public bool overrideState;
        protected T v;
        public virtual T value { get => v; set => v = value; }
        public VolumeParameter(T value, bool overrideState = false) { v = value; this.overrideState = overrideState; }
        public void Override(T x) { overrideState = true; value = x; }
    }
    public class FloatParameter : VolumeParameter<float>
    {
        public FloatParameter(float value, bool overrideState = false) : base(value, overrideState) { }
    }
    public class MinFloatParameter : FloatParameter
    {
        public float min;
        public MinFloatParameter(float value, float min, bool overrideState = false) : base(value, overrideState) { this.min = min; }
        public override float value { get => v; set => v = Math.Max(value, min); }
    }
    public class ClampedFloatParameter : FloatParameter
    {
        public float min, max;
        public ClampedFloatParameter(float value, float min, float max, bool overrideState = false) : base(value, overrideState) { this.min = min; this.max = max; }
        public override float value { get => v; set => v = Mathf.Clamp(value, min, max); }
    }
}

namespace UnityEngine.Rendering.Universal
{
    public enum AntialiasingMode { None, FastApproximateAntialiasing, SubpixelMorphologicalAntiAliasing, TemporalAntiAliasing }

    public class UniversalAdditionalCameraData : MonoBehaviour
    {
        public bool renderPostProcessing;
        public bool renderShadows = true;
        public AntialiasingMode antialiasing;
    }

    public sealed class ColorAdjustments : VolumeComponent
    {
        public FloatParameter postExposure = new FloatParameter(0f);
        public ClampedFloatParameter contrast = new ClampedFloatParameter(0f, -100f, 100f);
        public ClampedFloatParameter saturation = new ClampedFloatParameter(0f, -100f, 100f);
    }
    public sealed class Bloom : VolumeComponent
    {
        public MinFloatParameter intensity = new MinFloatParameter(0f, 0f);
    }
    public sealed class Vignette : VolumeComponent
    {
        public ClampedFloatParameter intensity = new ClampedFloatParameter(0f, 0f, 1f);
    }
    public sealed class FilmGrain : VolumeComponent
    {
        public ClampedFloatParameter intensity = new ClampedFloatParameter(0f, 0f, 1f);
    }
}

namespace UnityEngine
{
    public enum LightType { Spot, Directional, Point, Area }
    public enum LightShadows { None, Hard, Soft }
    public enum LightShadowResolution { FromQualitySettings = -1, Low, Medium, High, VeryHigh }
    public enum FullScreenMode { ExclusiveFullScreen, FullScreenWindow, MaximizedWindow, Windowed }
    public enum WrapMode { Default = 0, Once = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

    public class Light : Behaviour
    {
        public LightType type = LightType.Point;
        public Color color = Color.white;
        public float intensity = 1f;
        public float range = 10f;
        public float spotAngle = 30f;
        public float innerSpotAngle = 21.80208f;
        public LightShadows shadows;
        public LightShadowResolution shadowResolution = LightShadowResolution.FromQualitySettings;
        public float shadowStrength = 1f;
        public float shadowBias = 0.05f;
        public float shadowNormalBias = 0.4f;
        public float shadowNearPlane = 0.2f;
    }

    public class Camera : Behaviour
    {
        float en = -1f;
        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;
        public float farClipPlane = 1000f;
        public RenderTexture targetTexture;
        public int cullingMask = -1;
        public bool allowHDR = true;
        public bool allowMSAA = true;
        public float depth;
        /// <summary>Width over height: of the target texture or the screen until set.</summary>
        public float aspect
        {
            get => en > 0f ? en : targetTexture ? (float)targetTexture.width / targetTexture.height : (float)Screen.width / Screen.height;
            set => en = value;
        }
        /// <summary>
        /// The empty body draws nothing and leaves targetTexture untouched, unlike Unity, which
        /// renders the camera's view into it.
        /// </summary>
        public void Render() { }
    }

    public class ReflectionProbe : Behaviour
    {
        public ReflectionProbeMode mode;
        public ReflectionProbeRefreshMode refreshMode;
        public ReflectionProbeTimeSlicingMode timeSlicingMode;
        public Vector3 size = new Vector3(10f, 10f, 10f);
        public bool boxProjection;
        public int resolution = 128;
        public bool hdr = true;
        public int importance = 1;
        public int cullingMask = -1;
        public float farClipPlane = 1000f;
        public float intensity = 1f;
        static int sonIs;
        /// <summary>Nothing is rendered; gives a render id as Unity does.</summary>
        public int RenderProbe() => ++sonIs;
    }

    public static class RenderSettings
    {
        public static Color fogColor = Color.gray;
        public static float fogDensity = 0.01f;
        public static float reflectionIntensity = 1f;
        public static Color ambientSkyColor, ambientEquatorColor, ambientGroundColor;
    }

    public static class QualitySettings
    {
        public static int vSyncCount = 1;
    }

    public static class DynamicGI
    {
        /// <summary>
        /// Does nothing, unlike Unity, which recomputes the ambient lighting from the current
        /// environment settings.
        /// </summary>
        public static void UpdateEnvironment() { }
    }

    /// <summary>The screen starts upright at 1080x1920, as the game is shot for live streams.</summary>
    public static class Screen
    {
        public static int width { get; private set; } = 1080;
        public static int height { get; private set; } = 1920;
        /// <summary>
        /// Width and height change at once here, whereas Unity applies a resolution change only at
        /// the end of the current frame.
        /// </summary>
        public static void SetResolution(int w, int h, FullScreenMode mode) { width = w; height = h; }
    }

    public static class ScreenCapture
    {
        /// <summary>A blank (opaque black) texture of the screen's size times superSize.</summary>
        public static Texture2D CaptureScreenshotAsTexture(int superSize = 1)
        {
            int k = Math.Max(1, superSize);
            var t = new Texture2D(Screen.width * k, Screen.height * k, TextureFormat.RGBA32, false);
            t.Doldur(new Color32(0, 0, 0, 255));
            return t;
        }
    }

    public struct FrameTiming
    {
        public double cpuFrameTime, gpuFrameTime;
    }
    /// <summary>Nothing is drawn, so no timings are ever available.</summary>
    public static class FrameTimingManager
    {
        public static void CaptureFrameTimings() { }
        public static uint GetLatestTimings(uint numFrames, FrameTiming[] timings) => 0;
    }

    public class AnimationClip : Object
    {
        public bool legacy;
        public AnimationClip() { name = ""; }
    }

    public class AnimationState
    {
        public string name;
        public AnimationClip clip;
        public WrapMode wrapMode;
        public bool enabled;
    }

    /// <summary>Legacy animation: a state per added clip; CrossFade only marks which one plays.</summary>
    public class Animation : Behaviour, IEnumerable
    {
        List<AnimationState> durumlar = new List<AnimationState>();
        public IEnumerator GetEnumerator() => durumlar.ToArray().GetEnumerator();
        public void AddClip(AnimationClip c, string ad)
        {
            durumlar.RemoveAll(s => s.name == ad);
            durumlar.Add(new AnimationState { name = ad, clip = c });
        }
        /// <summary>
        /// fadeLength is ignored and the switch is instant, whereas Unity blends the states'
        /// weights over that time.
        /// </summary>
        public void CrossFade(string ad, float fadeLength = 0.3f)
        {
            if (durumlar.Any(s => s.name == ad)) foreach (var s in durumlar) s.enabled = s.name == ad;
        }

        internal override Component Klonla(GameObject g)
        {
            var k = (Animation)base.Klonla(g);
            k.durumlar = durumlar.Select(s => new AnimationState { name = s.name, clip = s.clip, wrapMode = s.wrapMode, enabled = s.enabled }).ToList();
            return k;
        }
    }
}
