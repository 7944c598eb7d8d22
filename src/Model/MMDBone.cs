/*
 * Holds one bone's rest offset from its parent, its animated local pose, and the global pose
 * MMDBoneManager derives from them.
 */
using MMDIKBakerLibrary.Misc;

namespace MMDIKBakerLibrary.Model
{
    /// <summary>
    /// ボーン。姿勢は親に対する値。
    /// </summary>
    internal class MMDBone
    {
        public string Name;
        public MMDBone Parent;
        /// <summary>
        /// 初期姿勢での親の頭からの位置
        /// </summary>
        public Vector3 Offset;
        public Vector3 Location;
        public Quaternion Rotation;
        public Vector3 GlobalPosition;
        public Quaternion GlobalRotation;
    }
}
