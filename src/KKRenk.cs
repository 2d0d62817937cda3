/*
 * Holds the game's fixed palette as colours parsed once from hex strings when the class loads,
 * plus a helper that sets a colour's alpha.
 */
using UnityEngine;

namespace Cevirme
{
    /// <summary>
    /// Oyun paleti: lacivert zemin tonları, çizgi rengi, pembe vurgu, beyaz ve soluk metin.
    /// </summary>
    public static class KKRenk
    {
        /// <summary>
        /// Color is a struct, so only this copy's alpha changes and the caller's colour keeps its
        /// own.
        /// </summary>
        public static Color A(Color c, float a) { c.a = a; return c; }

        private static Color Hex(string h)
        {
            ColorUtility.TryParseHtmlString(h, out Color c);
            return c;
        }

        public static readonly Color Lacivert = Hex("#12172E");
        public static readonly Color Lacivert1 = Hex("#1A2040");
        public static readonly Color Lacivert2 = Hex("#232B52");
        public static readonly Color Cizgi = Hex("#2D3663");
        public static readonly Color Pembe = Hex("#FF5C8A");
        public static readonly Color Beyaz = Hex("#EEF0FA");
        public static readonly Color Soluk = Hex("#AEB5D3");
    }
}
