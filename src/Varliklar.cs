/*
 * Holds asset references set in the Inspector and exposes the last instance to run Awake through
 * the static O. Materials and textures are found by asset name through dictionaries built on the
 * first lookup. Vehicle models and info texts are found by type name through arrays matched by
 * index with aracAd.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Cevirme {
    public class Varliklar : MonoBehaviour {
        public static Varliklar O;

        [Header("Araçlar (sıkıştırmasız Tripo parçalı modeller)")]
        public string[] aracAd;
        /// <summary>
        /// Read at the same index as aracAd, so these arrays must be at least as long as aracAd.
        /// </summary>
        public GameObject[] aracModel;
        public TextAsset[] aracBilgi;

        [Header("Sahne modelleri")]
        public GameObject bariyer, koni,
            duba, kulube, direk, polisArac, cekici,
            betonBariyer, trafo, harita;
        public GameObject koli;
        public GameObject sandik;
        public GameObject kasa, bavul, polis;
        public TextAsset polisBilgi;
        [Header("Malzemeler (adıyla)")]
        public Material[] malzemeler;
        [Header("Dokular (adıyla)")]
        public Texture2D[] dokular;
        public Cubemap gece;
        public UnityEngine.Rendering.VolumeProfile sonIslem;

        /// <summary>
        /// Built once, so later changes to the arrays are not seen. With duplicate names, the later
        /// entry wins.
        /// </summary>
        Dictionary<string, Material> mS; Dictionary<string, Texture2D> dS;

        void Awake() {
            O = this;
        }

        /// <summary>
        /// A miss logs a warning and returns null, while D returns null silently.
        /// </summary>
        public Material M(string ad) { if( mS == null ) { mS = new Dictionary<string, Material>(); foreach( var m in malzemeler ) if( m ) mS[m.name] = m; } if( mS.TryGetValue(ad, out var r) ) return r; Debug.LogWarning("KK malzeme yok: " + ad); return null; }
        public Texture2D D(string ad) { if( dS == null ) { dS = new Dictionary<string, Texture2D>(); foreach( var t in dokular ) if( t ) dS[t.name] = t; } dS.TryGetValue(ad, out var r); return r; }

        /// <summary>
        /// Returns the model at the first matching index, or null when no name matches.
        /// </summary>
        public GameObject Arac(string tip) { for( int i = 0; i < aracAd.Length; i++ ) if( aracAd[i] == tip ) return aracModel[i]; return null; }
        /// <summary>
        /// Also null when the matching slot has no text asset.
        /// </summary>
        public string AracBilgi(string tip) { for( int i = 0; i < aracAd.Length; i++ ) if( aracAd[i] == tip ) return aracBilgi[i] ? aracBilgi[i].text : null; return null; }
    }
}
