// Stand-in for the Unity engine: uGUI (Canvas, RectTransform, Text, Image, RawImage, Button) and the EventSystem.
// Nothing is drawn; every change of a Text's text is printed as "[ekran] <object name>: <text>".
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
        public int sortingOrder { get; set; }
    }

    /// <summary>A Transform with a rectangle laid out in its parent's rectangle by anchors, pivot, position and size.</summary>
    public sealed class RectTransform : Transform
    {
        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchoredPosition { get; set; }
        public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);

        /// <summary>Corners in screen pixels (origin bottom-left, as mouse positions): a root screen-space canvas covers the
        /// screen, the rest lie in their parent's rectangle. Scale is not applied.</summary>
        internal (Vector2 min, Vector2 max) EkranAlani()
        {
            var c = GetComponent<Canvas>();
            var ustR = parent as RectTransform;
            if (c && c.renderMode != RenderMode.WorldSpace && !ustR) return (Vector2.zero, new Vector2(Screen.width, Screen.height));
            var (pmin, pmax) = ustR ? ustR.EkranAlani() : (Vector2.zero, Vector2.zero);
            var amin = new Vector2(pmin.x + (pmax.x - pmin.x) * anchorMin.x, pmin.y + (pmax.y - pmin.y) * anchorMin.y);
            var amax = new Vector2(pmin.x + (pmax.x - pmin.x) * anchorMax.x, pmin.y + (pmax.y - pmin.y) * anchorMax.y);
            var min = amin + anchoredPosition - new Vector2(sizeDelta.x * pivot.x, sizeDelta.y * pivot.y);
            var max = amax + anchoredPosition + new Vector2(sizeDelta.x * (1f - pivot.x), sizeDelta.y * (1f - pivot.y));
            return (min, max);
        }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> dinleyenler = new List<UnityAction>();
        public void AddListener(UnityAction a) => dinleyenler.Add(a);
        public void Invoke() { foreach (var a in dinleyenler.ToArray()) a(); }
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : MonoBehaviour
    {
        public virtual Color color { get; set; } = Color.white;
        public bool raycastTarget { get; set; } = true;

        internal bool Icinde(Vector2 p)
        {
            if (!(transform is RectTransform r)) return false;
            var (min, max) = r.EkranAlani();
            return p.x >= min.x && p.x <= max.x && p.y >= min.y && p.y <= max.y;
        }
    }

    public class Text : Graphic
    {
        string yazi = "";
        public Font font { get; set; }
        public int fontSize { get; set; } = 14;
        public FontStyle fontStyle { get; set; }
        public TextAnchor alignment { get; set; }
        /// <summary>The stand-in's display: each change is printed.</summary>
        public string text
        {
            get => yazi;
            set
            {
                value ??= "";
                if (value == yazi) return;
                yazi = value;
                Console.WriteLine("[ekran] " + name + ": " + value);
            }
        }
    }

    public class Image : Graphic { }

    /// <summary>Lets the EventSystem raycast the Graphics of its canvas.</summary>
    public class GraphicRaycaster : MonoBehaviour { }

    public class RawImage : Graphic
    {
        public Texture texture { get; set; }
    }

    public class Button : MonoBehaviour
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
        public bool interactable { get; set; } = true;
    }
}

namespace UnityEngine.EventSystems
{
    public abstract class BaseInputModule : MonoBehaviour { }

    /// <summary>Raycasts the mouse against the Graphics of the enabled screen-space canvases with a GraphicRaycaster (drawn
    /// in hierarchy order, canvases by sortingOrder) and clicks the Button pressed and released on.</summary>
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; set; }
        Button basilan;

        void OnEnable() { if (!current) current = this; }
        void OnDisable() { if (current == this) current = null; }

        public bool IsPointerOverGameObject() => Ustteki();

        void Update()
        {
            if (!GetComponent<BaseInputModule>()) return;
            var sol = Mouse.current.leftButton;
            if (sol.wasPressedThisFrame) basilan = Dugme();
            if (!sol.wasReleasedThisFrame) return;
            var b = Dugme();
            if (b && b == basilan) b.onClick.Invoke();
            basilan = null;
        }

        static Button Dugme()
        {
            var g = Ustteki();
            var b = g ? g.GetComponentInParent<Button>() : null;
            return b && b.isActiveAndEnabled && b.interactable ? b : null;
        }

        /// <summary>The top-most raycast-target Graphic under the mouse.</summary>
        static Graphic Ustteki()
        {
            var p = Mouse.current.position.ReadValue();
            Graphic ust = null;
            var tuvaller = Object.FindObjectsByType<Canvas>(FindObjectsSortMode.None)
                .Where(c => c.renderMode != RenderMode.WorldSpace && c.GetComponent<GraphicRaycaster>());
            foreach (var c in tuvaller.OrderBy(c => c.sortingOrder))
                foreach (var g in c.GetComponentsInChildren<Graphic>())
                    if (g.enabled && g.raycastTarget && g.Icinde(p)) ust = g;
            return ust;
        }
    }
}

namespace UnityEngine.InputSystem.UI
{
    /// <summary>The Input System's UI module: the EventSystem takes the pointer only when one is on its object.</summary>
    public class InputSystemUIInputModule : EventSystems.BaseInputModule { }
}
