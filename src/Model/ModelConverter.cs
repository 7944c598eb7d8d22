/*
 * Builds an MMDBoneManager from model bone and IK records. Bones keep the model's order and
 * indices, so MMDBoneManager's parent-before-child rule must already hold in the model. Head
 * positions become offsets from each parent, and IK indices become bone references.
 */
using System;
using MikuMikuDance.Model.Ver1;
using MMDIKBakerLibrary.Misc;

namespace MMDIKBakerLibrary.Model
{
    /// <summary>
    /// MMDModel1からMMDBoneManagerを作る。
    /// </summary>
    internal static class ModelConverter
    {
        internal static MMDBoneManager BuildBoneManager(MMDModel1 model)
        {
            MMDBone[] bones = Array.ConvertAll(model.Bones, source => new MMDBone { Name = source.BoneName, Offset = ToVector3(source.BoneHeadPos) });
            for (int i = 0; i < bones.Length; i++)
            {
                ushort parent = model.Bones[i].ParentBoneIndex;
                // 0xFFFF marks a root, whose offset stays its absolute head position.
                if (parent != 0xFFFF)
                {
                    bones[i].Parent = bones[parent];
                    // Reads the parent's head from the model, not bones[parent].Offset, which may
                    // already be relative; knee (0,5,0.5) minus hip (0,10,0) gives (0,−5,0.5).
                    bones[i].Offset = bones[i].Offset - ToVector3(model.Bones[parent].BoneHeadPos);
                }
            }
            MMDIK[] iks = Array.ConvertAll(model.IKs, source => new MMDIK
            {
                IKBone = bones[source.IKBoneIndex],
                Target = bones[source.IKTargetBoneIndex],
                Iterations = source.Iterations,
                ControlWeight = source.ControlWeight,
                Chain = Array.ConvertAll(source.IKChildBoneIndex, index => bones[index])
            });
            return new MMDBoneManager { Bones = bones, IKs = iks };
        }

        private static Vector3 ToVector3(float[] value)
        {
            return new Vector3((decimal)value[0], (decimal)value[1], (decimal)value[2]);
        }
    }
}
