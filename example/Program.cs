using System;
using MikuMikuDance.Model.Ver1;
using MikuMikuDance.Motion.Motion2;
using MMDIKBakerLibrary;

// A small leg: hip, knee (slightly bent forward), ankle, and a leg IK bone whose position the ankle must reach.
MMDModel1 model = new MMDModel1
{
    Bones = new[]
    {
        new ModelBone { BoneName = "hip", ParentBoneIndex = 0xFFFF, BoneHeadPos = new[] { 0f, 10f, 0f } },
        new ModelBone { BoneName = "knee", ParentBoneIndex = 0, BoneHeadPos = new[] { 0f, 5f, 0.5f } },
        new ModelBone { BoneName = "ankle", ParentBoneIndex = 1, BoneHeadPos = new[] { 0f, 0f, 0f } },
        new ModelBone { BoneName = "leg IK", ParentBoneIndex = 0xFFFF, BoneHeadPos = new[] { 0f, 0f, 0f } },
    },
    IKs = new[] { new ModelIK { IKBoneIndex = 3, IKTargetBoneIndex = 2, Iterations = 40, ControlWeight = 0.5f, IKChildBoneIndex = new ushort[] { 1, 0 } } },
};

// The leg IK bone lifts the foot up and back over frames 0 to 10; "center" lies outside IK.
MotionData Key(string bone, uint frame, float y, float z)
{
    MotionData key = new MotionData { BoneName = bone, FrameNo = frame };
    key.Location[1] = y;
    key.Location[2] = z;
    key.Quatanion[3] = 1;
    return key;
}
MMDMotion2 motion = new MMDMotion2
{
    ModelName = "leg",
    Motions = new[] { Key("leg IK", 0, 0, 0), Key("leg IK", 10, 3, -2), Key("center", 5, 1, 0) },
    FaceMotions = new[] { new FaceMotionData { FaceName = "smile", FrameNo = 3, Rate = 0.5f } },
};

MMDMotion2 baked = IKBaker.bake(motion, model);
Console.WriteLine($"model {baked.ModelName}: {baked.Motions.Length} bone keys, {baked.FaceMotions.Length} face keys");
foreach (MotionData key in baked.Motions)
{
    Console.WriteLine($"{key.BoneName,-7} frame {key.FrameNo,2}  location ({string.Join(", ", key.Location)})  rotation ({string.Join(", ", Array.ConvertAll(key.Quatanion, v => v.ToString("0.0000")))})");
}
foreach (FaceMotionData key in baked.FaceMotions)
{
    Console.WriteLine($"face {key.FaceName} frame {key.FrameNo} rate {key.Rate}");
}
