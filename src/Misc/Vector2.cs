/*
 * Holds a 2D float point, used as a control point by BezierCurve.
 */
namespace MMDIKBakerLibrary.Misc
{
    /// <summary>
    /// 2次元ベクトル
    /// </summary>
    internal struct Vector2
    {
        public float X;
        public float Y;

        public Vector2(float x, float y)
        {
            this.X = x;
            this.Y = y;
        }
    }
}
