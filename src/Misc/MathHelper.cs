/*
 * Wraps Math.Clamp for floats, limiting value to [min, max].
 */
using System;

namespace MMDIKBakerLibrary.Misc
{
    internal static class MathHelper
    {
        public static float Clamp(float value, float min, float max)
        {
            return Math.Clamp(value, min, max);
        }
    }
}
