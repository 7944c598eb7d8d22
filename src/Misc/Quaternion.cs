/*
 * Provides decimal quaternions for bone rotations: construction, normalizing, composition by the
 * Hamilton product, conjugation, axis-angle creation and spherical interpolation. Square roots and
 * trigonometry go through double, so results carry only double precision although storage is
 * decimal.
 */
using System;

namespace MMDIKBakerLibrary.Misc
{
    /// <summary>
    /// クォータニオン
    /// </summary>
    internal struct Quaternion
    {
        public decimal X;
        public decimal Y;
        public decimal Z;
        public decimal W;

        public Quaternion(decimal x, decimal y, decimal z, decimal w)
        {
            this.X = x;
            this.Y = y;
            this.Z = z;
            this.W = w;
        }

        /// <summary>
        /// 単位クォータニオン
        /// </summary>
        public static Quaternion Identity
        {
            get { return new Quaternion(0, 0, 0, 1); }
        }

        /// <summary>
        /// 正規化する。ゼロクォータニオンはそのまま。
        /// </summary>
        public void Normalize()
        {
            decimal val = X * X + Y * Y + Z * Z + W * W;
            if (val == 0)
            {
                return;
            }
            decimal length = (decimal)Math.Sqrt((double)val);
            X /= length;
            Y /= length;
            Z /= length;
            W /= length;
        }

        /// <summary>
        /// ハミルトン積。<paramref name="b"/>で回してから<paramref name="a"/>で回す。
        /// </summary>
        public static Quaternion operator *(Quaternion a, Quaternion b)
        {
            // Because b is applied first, parent * child turns the child's rotation into the
            // parent's frame, which is how MMDBoneManager builds global rotations.
            return new Quaternion(
                a.W * b.X + a.X * b.W + a.Y * b.Z - a.Z * b.Y,
                a.W * b.Y - a.X * b.Z + a.Y * b.W + a.Z * b.X,
                a.W * b.Z + a.X * b.Y - a.Y * b.X + a.Z * b.W,
                a.W * b.W - a.X * b.X - a.Y * b.Y - a.Z * b.Z);
        }

        /// <summary>
        /// For a unit quaternion the conjugate is the inverse rotation, which CalcIK uses to bring
        /// world vectors into a bone's frame.
        /// </summary>
        public static Quaternion Conjugate(Quaternion value)
        {
            return new Quaternion(-value.X, -value.Y, -value.Z, value.W);
        }

        /// <summary>
        /// The axis is used unscaled, so only a unit axis gives a unit quaternion; angle is in
        /// radians, e.g. axis (0,1,0) with π gives about (0,1,0,0).
        /// </summary>
        public static Quaternion CreateFromAxisAngle(Vector3 axis, double angle)
        {
            decimal sin = (decimal)Math.Sin(angle / 2);
            return new Quaternion(axis.X * sin, axis.Y * sin, axis.Z * sin, (decimal)Math.Cos(angle / 2));
        }

        /// <summary>
        /// <paramref name="amount"/>だけ、<paramref name="value1"/>から<paramref name="value2"/>に球面補完する。
        /// </summary>
        public static Quaternion Slerp(Quaternion value1, Quaternion value2, decimal amount)
        {
            decimal dot = value1.X * value2.X + value1.Y * value2.Y + value1.Z * value2.Z + value1.W * value2.W;
            // A negative dot product negates value2's weight, so interpolation takes the shorter
            // arc; q and −q are the same rotation.
            decimal sign = dot < 0 ? -1 : 1;
            decimal weight1 = 1 - amount, weight2 = amount;
            // Near-parallel inputs keep the linear weights 1−amount and amount because sin(theta)
            // nears zero; the Normalize below restores unit length.
            if (dot * sign < 0.9999m)
            {
                double theta = Math.Acos((double)(dot * sign)), sin = Math.Sin(theta);
                weight1 = (decimal)(Math.Sin((1 - (double)amount) * theta) / sin);
                weight2 = (decimal)(Math.Sin((double)amount * theta) / sin);
            }
            weight2 *= sign;
            Quaternion result = new Quaternion(
                value1.X * weight1 + value2.X * weight2, value1.Y * weight1 + value2.Y * weight2,
                value1.Z * weight1 + value2.Z * weight2, value1.W * weight1 + value2.W * weight2);
            result.Normalize();
            return result;
        }
    }
}
