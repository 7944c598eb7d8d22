/*
 * Describes one IK: the IK bone's position is the goal, Target must reach it, and Chain bones
 * turn.
 */
namespace MMDIKBakerLibrary.Model
{
    /// <summary>
    /// IK。Chainはターゲットに近いボーンから並ぶ。
    /// </summary>
    internal class MMDIK
    {
        public MMDBone IKBone;
        public MMDBone Target;
        public ushort Iterations;
        public float ControlWeight;
        public MMDBone[] Chain;
    }
}
