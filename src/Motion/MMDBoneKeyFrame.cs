using MMDIKBakerLibrary.Misc;

namespace MMDIKBakerLibrary.Motion
{
    /// <summary>
    /// ボーンのキーフレーム
    /// </summary>
    internal class MMDBoneKeyFrame
    {
        public string BoneName;
        public uint FrameNo;
        /// <summary>
        /// X, Y, Z, 回転の補完曲線
        /// </summary>
        public BezierCurve[] Curve;
        public Vector3 Scales;
        public Vector3 Location;
        public Quaternion Quatanion;
    }
}
