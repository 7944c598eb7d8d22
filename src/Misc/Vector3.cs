/*
 * Three-component vector used by the library's bone math, with decimal components and a NaN flag
 * that marks a failed normalization of a zero vector. It provides component arithmetic, linear
 * interpolation, length, dot and cross products, and transforms by a quaternion or a matrix.
 * Square roots go through double and back to decimal, so lengths and normalized results carry only
 * double precision. Operations that build a new vector set the flag themselves instead of copying
 * it from their inputs, and only normalizing a zero vector sets it true.
 */
using System;

namespace MMDIKBakerLibrary.Misc
{
    /// <summary>
    /// 3次元ベクトル
    /// </summary>
    internal struct Vector3
    {
        public decimal X;
        public decimal Y;
        public decimal Z;
        /// <summary>
        /// True marks a vector whose normalization failed because its length was zero; its
        /// components are then all zero.
        /// </summary>
        public bool NaN;

        /// <summary>
        /// ゼロベクトル
        /// </summary>
        public static Vector3 Zero
        {
            // The default struct value already has all components zero and NaN false.
            get { return new Vector3(); }
        }

        /// <summary>
        /// 全ての値が1のベクトル
        /// </summary>
        public static Vector3 One
        {
            get { return new Vector3(1, 1, 1); }
        }

        /// <summary>
        /// ベクトルの生成
        /// </summary>
        /// <param name="x">X要素</param>
        /// <param name="y">Y要素</param>
        /// <param name="z">Z要素</param>
        public Vector3(decimal x, decimal y, decimal z)
        {
            this.X = x;
            this.Y = y;
            this.Z = z;
            NaN = false;
        }

        public static Vector3 operator +(Vector3 value1, Vector3 value2)
        {
            return new Vector3(value1.X + value2.X, value1.Y + value2.Y, value1.Z + value2.Z);
        }

        public static Vector3 operator -(Vector3 value1, Vector3 value2)
        {
            return new Vector3(value1.X - value2.X, value1.Y - value2.Y, value1.Z - value2.Z);
        }

        /// <summary>
        /// <paramref name="amount"/>だけ、<paramref name="value1"/>から<paramref name="value2"/>に補完する。
        /// </summary>
        public static void Lerp(
            ref Vector3 value1, ref Vector3 value2, decimal amount, out Vector3 result)
        {
            // The result is value1 at amount 0 and value2 at amount 1. Amount is not clamped, so
            // values outside 0..1 extrapolate. Example: from (0,0,0) to (2,4,6) at 0.5 gives
            // (1,2,3).
            result.X = value1.X + (value2.X - value1.X) * amount;
            result.Y = value1.Y + (value2.Y - value1.Y) * amount;
            result.Z = value1.Z + (value2.Z - value1.Z) * amount;
            result.NaN = false;
        }

        /// <summary>
        /// ベクトルの長さを求める。
        /// </summary>
        /// <returns>ベクトルの長さ</returns>
        public decimal Length()
        {
            // Squares are summed in decimal and rooted in double. A sum beyond the decimal range
            // throws OverflowException before the root is taken.
            return (decimal)Math.Sqrt((double)(X * X + Y * Y + Z * Z));
        }

        /// <summary>
        /// ベクトルをquaternionで変換する
        /// </summary>
        public static void Transform(
            ref Vector3 value, ref Quaternion rotation, out Vector3 result)
        {
            // Products are pre-doubled so they form the rotation matrix entries directly, and the
            // result is a pure rotation only for a unit quaternion. Example: (0,0,0.7071,0.7071),
            // a quarter turn about Z, gives zz and wz of 1, so (1,0,0) maps to (0,1,0).
            decimal xx = rotation.X * rotation.X * 2;
            decimal xy = rotation.X * rotation.Y * 2;
            decimal xz = rotation.X * rotation.Z * 2;
            decimal wx = rotation.W * rotation.X * 2;
            decimal yy = rotation.Y * rotation.Y * 2;
            decimal yz = rotation.Y * rotation.Z * 2;
            decimal wy = rotation.W * rotation.Y * 2;
            decimal zz = rotation.Z * rotation.Z * 2;
            decimal wz = rotation.W * rotation.Z * 2;
            result.X = value.X * (1 - yy - zz) + value.Y * (xy - wz) + value.Z * (xz + wy);
            result.Y = value.X * (xy + wz) + value.Y * (1 - xx - zz) + value.Z * (yz - wx);
            result.Z = value.X * (xz - wy) + value.Y * (yz + wx) + value.Z * (1 - xx - yy);
            result.NaN = false;
        }

        /// <summary>
        /// ベクトルの正規化を行います。		
        /// </summary>
        /// <param name="value">正規化を行うベクトル。</param>
        /// <returns>正規化されたベクトル。</returns>
        public static Vector3 Normalize(Vector3 value)
        {
            decimal val =
                value.X * value.X + value.Y * value.Y + value.Z * value.Z;
            Vector3 result;
            // A zero-length vector cannot be divided by its length, so it returns zero components
            // with NaN set for callers to test. Otherwise, for example, (3,0,4) has squared length
            // 25 and root 5, giving (0.6,0,0.8).
            if (val == 0)
            {
                result.X = 0;
                result.Y = 0;
                result.Z = 0;
                result.NaN = true;
                return result;
            }
            result.X = value.X / (decimal)Math.Sqrt((double)val);
            result.Y = value.Y / (decimal)Math.Sqrt((double)val);
            result.Z = value.Z / (decimal)Math.Sqrt((double)val);
            result.NaN = false;
            return result;
        }

        /// <summary>
        /// ２つのベクトルの内積を返します。		
        /// </summary>
        /// <param name="vector1">内積を行うベクトル。</param>
        /// <param name="vector2">内積を行うベクトル。</param>
        /// <returns>計算結果。</returns>
        public static decimal Dot(Vector3 vector1, Vector3 vector2)
        {
            return vector1.X * vector2.X + vector1.Y * vector2.Y + vector1.Z * vector2.Z;
        }

        /// <summary>
        /// ２つのベクトルの外積を返します。		
        /// </summary>
        /// <param name="vector1">外積を行うベクトル。</param>
        /// <param name="vector2">外積を行うベクトル。</param>
        /// <returns>計算結果。</returns>
        public static Vector3 Cross(Vector3 vector1, Vector3 vector2)
        {
            Vector3 output;
            // Example: the X axis crossed with the Y axis gives (0,0,1); swapping the arguments
            // negates the result.
            output.X = vector1.Y * vector2.Z - vector1.Z * vector2.Y;
            output.Y = vector1.Z * vector2.X - vector1.X * vector2.Z;
            output.Z = vector1.X * vector2.Y - vector1.Y * vector2.X;
            output.NaN = false;
            return output;
        }

        /// <summary>
        /// Treats position as a row vector with an implied fourth component of 1, so M41..M43 add
        /// translation. The fourth column is never read, so there is no perspective divide.
        /// </summary>
        public static void Transform(
            ref Vector3 position, ref Matrix matrix, out Vector3 result)
        {
            result.X =
                position.X * matrix.M11 + position.Y * matrix.M21 + position.Z
                * matrix.M31 + matrix.M41;
            result.Y =
                position.X * matrix.M12 + position.Y * matrix.M22 + position.Z
                * matrix.M32 + matrix.M42;
            result.Z =
                position.X * matrix.M13 + position.Y * matrix.M23 + position.Z
                * matrix.M33 + matrix.M43;
            result.NaN = false;
        }

        /// <summary>
        /// In-place variant. On zero length it sets NaN and leaves the components at zero. On
        /// success it does not reset NaN, so a flag set earlier stays set.
        /// </summary>
        public void Normalize()
        {
            decimal val = X * X + Y * Y + Z * Z;
            if (val == 0)
            {
                NaN = true;
                return;
            }
            X /= (decimal)Math.Sqrt((double)val);
            Y /= (decimal)Math.Sqrt((double)val);
            Z /= (decimal)Math.Sqrt((double)val);
        }
    }
}
