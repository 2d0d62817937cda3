/*
 * Plain record holding a name, a tag, two string arrays and a float.
 */
using UnityEngine;

namespace Cevirme
{
    public class OzelArac
    {
        public string ad;
        public string etiket;
        public string[] tipler;
        public string[] kalemler;
        public float kotu;
    }
}
