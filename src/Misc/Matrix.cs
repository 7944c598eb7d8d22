/*
 * Holds a 4x4 matrix as sixteen decimal fields named by row then column, with no operations.
 */
namespace MMDIKBakerLibrary.Misc
{
    /// <summary>
    /// 4x4行列
    /// </summary>
    internal struct Matrix
    {
        public decimal M11, M12, M13, M14;
        public decimal M21, M22, M23, M24;
        public decimal M31, M32, M33, M34;
        public decimal M41, M42, M43, M44;
    }
}
