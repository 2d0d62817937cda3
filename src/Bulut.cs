/*
 * Creates collider-less quad smoke puffs under a parent and keeps every puff in one static list.
 * Ayarla sets a puff's alpha through a shared property block and hides it when the alpha is near
 * zero. Dondur runs once per frame with a camera. It turns each visible puff to face that camera,
 * applies its own fixed roll, sets its size, and drops puffs that have been destroyed.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

namespace Cevirme
{
    /// <summary>Kameraya bakan, yai dagilan duman levhasi. Dondurme her kare
    /// Dondur() ile bir kez yapilir; bloklar yalniz konum ve mesale oynatir.</summary>
    public class Bulut
    {
        /// <summary>
        /// One block serves all puffs: GetPropertyBlock reloads the renderer's current values
        /// before the color is overwritten.
        /// </summary>
        static readonly MaterialPropertyBlock mpb = new MaterialPropertyBlock();
        static readonly List<Bulut> hepsi = new List<Bulut>();

        public MeshRenderer r;
        public Transform t;
        public float boy, don;
        public Color renk = Color.white;
        public float x, y, z, faz, yas, omur = 1f;
        public float s0, s1, vx, vy, vz, op, wx, wy, wz;

        public Bulut(Transform ust, float boy)
        {
            GameObject o = GameObject.CreatePrimitive(PrimitiveType.Quad);
            o.name = "Duman";
            K.ColliderSil(o);
            t = o.transform;
            t.SetParent(ust, false);
            this.boy = boy;
            // Fixed random roll in degrees (0–360), so neighbouring puffs do not show the same
            // orientation.
            don = Random.value * 360f;
            r = o.GetComponent<MeshRenderer>();
            r.sharedMaterial = Varliklar.O.M("Duman");
            r.shadowCastingMode = ShadowCastingMode.Off;
            r.receiveShadows = false;
            // Hidden until Ayarla receives an opacity above the threshold.
            r.enabled = false;
            hepsi.Add(this);
        }

        public void Yer(Vector3 dunya) { t.position = dunya; }

        /// <summary>Yalniz alfa.</summary>
        public void Ayarla(float op)
        {
            // With op 0.002 the puff stays hidden and no property write happens.
            r.enabled = op > 0.003f;
            if (!r.enabled) return;
            Color c = renk; c.a = op;
            r.GetPropertyBlock(mpb); mpb.SetColor("_BaseColor", c); r.SetPropertyBlock(mpb);
        }

        /// <summary>Kare basinda bir kez; kameraya cevirip kendi acisiyla dondurur.</summary>
        public static void Dondur(Camera k)
        {
            Quaternion kk = k.transform.rotation;
            // Walks backwards so RemoveAt does not skip the next entry.
            for (int i = hepsi.Count - 1; i >= 0; i--)
            {
                Bulut b = hepsi[i];
                if (!b.t) { hepsi.RemoveAt(i); continue; }
                if (!b.r.enabled) continue;
                // The camera rotation comes first, then the roll about the quad's own facing axis;
                // size is reapplied every frame, so changing boy shows at the next Dondur.
                b.t.rotation = kk * Quaternion.Euler(0f, 0f, b.don);
                b.t.localScale = Vector3.one * b.boy;
            }
        }
    }
}
