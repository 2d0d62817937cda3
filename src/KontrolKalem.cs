/*
 * Plain data holder with three string fields and one flag, and no logic.
 */
namespace Cevirme
{
    public class KontrolKalem
    {
        public string id;
        public string ad;
        public string deger;
        /// <summary>
        /// Stays false unless set.
        /// </summary>
        public bool kotu;
    }
}
