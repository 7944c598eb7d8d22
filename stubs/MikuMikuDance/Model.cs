// Stand-in for the MikuMikuDance model and motion data library: the model (PMD) fields that MMDIKBakerLibrary reads.

namespace MikuMikuDance.Model.Ver1
{
    public class MMDModel1
    {
        public ModelBone[] Bones;
        public ModelIK[] IKs;
    }

    public class ModelBone
    {
        public string BoneName;
        /// <summary>
        /// 0xFFFF for none
        /// </summary>
        public ushort ParentBoneIndex;
        public float[] BoneHeadPos;
    }

    public class ModelIK
    {
        public ushort IKBoneIndex;
        public ushort IKTargetBoneIndex;
        public ushort Iterations;
        public float ControlWeight;
        /// <summary>
        /// The chain, nearest the target bone first.
        /// </summary>
        public ushort[] IKChildBoneIndex;
    }
}
