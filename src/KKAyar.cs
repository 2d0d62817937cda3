using System.Collections.Generic;
using ObneRex;
using UnityEngine;

namespace Cevirme
{
    /// <summary>
    /// Gift settings from Resources/KKAyar.json, read once on first use: "hediyeler" maps a gift's
    /// name to an action of Oyun.EYLEM_AD, "eylemler" gives each action its "guc" and "sure".
    /// A missing file, action or value counts as 1; a gift the file doesn't name has no action.
    /// </summary>
    public static class KKAyar
    {
        private static Dictionary<string, object> kok;

        public static float Guc(string eylem) => Deger(eylem, "guc");
        public static float Sure(string eylem) => Deger(eylem, "sure");
        public static string Eylem(string hediyeAd) => hediyeAd != null && Bolum("hediyeler").TryGetValue(hediyeAd, out var o) ? o as string : null;

        private static float Deger(string eylem, string alan)
        {
            if (eylem == null || !Bolum("eylemler").TryGetValue(eylem, out var o) || !(o is Dictionary<string, object> d)) return 1f;
            return (float)KKJson.Num(d, alan, 1);
        }

        private static Dictionary<string, object> Bolum(string ad)
        {
            if (kok == null)
            {
                var t = Resources.Load<TextAsset>("KKAyar");
                kok = (t ? KKJson.Parse(t.text) as Dictionary<string, object> : null) ?? new Dictionary<string, object>();
            }
            return kok.TryGetValue(ad, out var o) && o is Dictionary<string, object> d ? d : new Dictionary<string, object>();
        }
    }
}
