/*
 * Maps animation progress to an eased value with a cubic Bézier from (0,0) to (1,1), by bisecting
 * for the parameter whose x equals the progress.
 */
namespace MMDIKBakerLibrary.Misc
{
    /// <summary>
    /// (0,0)から(1,1)への3次ベジェ曲線。v1, v2は制御点。
    /// </summary>
    internal struct BezierCurve
    {
        public Vector2 v1;
        public Vector2 v2;

        /// <summary>
        /// xが<paramref name="progress"/>となる点のyを返す。
        /// </summary>
        public float Evaluate(float progress)
        {
            float low = 0, high = 1, t = progress;
            // Bisection needs x to rise with t, which holds while both control x values lie in
            // [0,1]; progress outside [0,1] ends with t near 0 or 1.
            for (int i = 0; i < 32; i++)
            {
                t = (low + high) / 2;
                if (Bezier(t, v1.X, v2.X) < progress)
                {
                    low = t;
                }
                else
                {
                    high = t;
                }
            }
            return Bezier(t, v1.Y, v2.Y);
        }

        private static float Bezier(float t, float p1, float p2)
        {
            float s = 1 - t;
            return 3 * s * s * t * p1 + 3 * s * t * t * p2 + t * t * t;
        }
    }
}
