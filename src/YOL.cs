/*
 * Float constants for the road layout: x positions, z positions, two spacings and one speed. Being
 * const, they are compiled into every caller.
 */
using UnityEngine;

namespace Cevirme {
    public static class YOL {
        public const float kontrolX = 0.0f;
        public const float acikX = -3.7f;
        public const float solKenar = -5.6f;
        public const float sagKenar = 1.95f;
        public const float durZ = -3.9f;
        public const float bariyerZ = 0.6f;
        public const float aramesafe = 2.2f;
        public const float siraMesafe = 14f;
        public const float yaklasmaHiz = 3.2f;
    }
}
