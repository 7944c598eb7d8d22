/*
 * Runs IKBaker.bake end to end on a two-segment leg whose root leg IK bone is the goal. Checks
 * rebuild the ankle from the baked hip and knee rotations with System.Numerics. Cases cover
 * per-frame keys for chain and target, unchanged pass-through of other bones and faces, curve
 * shaping, the ControlWeight cap, and goals where the cross product vanishes or reach runs out.
 */
using System;
using System.Linq;
using System.Numerics;
using MikuMikuDance.Model.Ver1;
using MikuMikuDance.Motion.Motion2;
using MMDIKBakerLibrary;
using Xunit;

public class IKBakerTests
{
    // hip -> knee (bent slightly forward) -> ankle; the leg IK bone, at the ankle's rest position, is the goal.
    static readonly Vector3 Hip = new Vector3(0, 10, 0), Knee = new Vector3(0, 5, 0.5f);

    static MMDModel1 Leg(float controlWeight = 0.5f, ushort iterations = 100)
    {
        ModelBone Bone(string name, ushort parent, Vector3 head) => new ModelBone { BoneName = name, ParentBoneIndex = parent, BoneHeadPos = new[] { head.X, head.Y, head.Z } };
        return new MMDModel1
        {
            Bones = new[] { Bone("hip", 0xFFFF, Hip), Bone("knee", 0, Knee), Bone("ankle", 1, Vector3.Zero), Bone("leg IK", 0xFFFF, Vector3.Zero) },
            IKs = new[] { new ModelIK { IKBoneIndex = 3, IKTargetBoneIndex = 2, Iterations = iterations, ControlWeight = controlWeight, IKChildBoneIndex = new ushort[] { 1, 0 } } },
        };
    }

    static MotionData Key(string bone, uint frame, Vector3 location, Quaternion rotation)
    {
        return new MotionData { BoneName = bone, FrameNo = frame, Location = new[] { location.X, location.Y, location.Z }, Quatanion = new[] { rotation.X, rotation.Y, rotation.Z, rotation.W } };
    }

    static MMDMotion2 Bake(MMDModel1 model, params MotionData[] keys)
    {
        FaceMotionData[] faces = { new FaceMotionData { FaceName = "smile", FrameNo = 4, Rate = 0.25f } };
        return IKBaker.bake(new MMDMotion2 { ModelName = "leg", Motions = keys, FaceMotions = faces }, model);
    }

    static MotionData Baked(MMDMotion2 motion, string bone, uint frame)
    {
        return motion.Motions.Single(key => key.BoneName == bone && key.FrameNo == frame);
    }

    static Quaternion Rotation(MotionData key)
    {
        return new Quaternion(key.Quatanion[0], key.Quatanion[1], key.Quatanion[2], key.Quatanion[3]);
    }

    static float Angle(MotionData key)
    {
        // The rotation angle is 2·acos(|w|); the absolute value treats q and −q alike, and Min
        // guards against rounding just above 1.
        return 2 * MathF.Acos(Math.Min(1, Math.Abs(key.Quatanion[3])));
    }

    /// <summary>
    /// The ankle's position from the baked hip and knee rotations.
    /// </summary>
    static Vector3 Ankle(MMDMotion2 motion, uint frame)
    {
        // Mirrors CalcGlobalTransform: the knee-to-ankle offset −Knee is turned by the knee and
        // added to the hip-to-knee offset, and the sum is turned by the hip; identity rotations
        // give the origin.
        Vector3 shin = Vector3.Transform(-Knee, Rotation(Baked(motion, "knee", frame)));
        return Hip + Vector3.Transform(Knee - Hip + shin, Rotation(Baked(motion, "hip", frame)));
    }

    [Fact]
    public void BakePutsAnkleOnIKBoneInEveryFrame()
    {
        Vector3 lifted = new Vector3(1, 3, -2);
        MotionData twist = Key("hip", 0, Vector3.Zero, Quaternion.CreateFromAxisAngle(Vector3.UnitY, 1));
        // Keys arrive out of frame order, and the hip key twists the chain by 1 radian about Y
        // before IK runs.
        MMDMotion2 baked = Bake(Leg(), Key("leg IK", 10, lifted, Quaternion.Identity), Key("leg IK", 0, Vector3.Zero, Quaternion.Identity), twist);

        foreach (string bone in new[] { "hip", "knee", "ankle" })
        {
            Assert.Equal(Enumerable.Range(0, 11).Select(i => (uint)i), baked.Motions.Where(key => key.BoneName == bone).Select(key => key.FrameNo));
        }
        for (uint frame = 0; frame <= 10; frame++)
        {
            // leg IK is a root at the origin, so its location is its global position; frame 5
            // expects the ankle at (0.5, 1.5, −1).
            Assert.True(Vector3.Distance(lifted * frame / 10, Ankle(baked, frame)) < 0.01f, $"frame {frame}");
        }
        // Checks that the knee bends, not only the hip.
        Assert.True(Angle(Baked(baked, "knee", 10)) > 0.5f);
    }

    [Fact]
    public void BakePassesOtherBonesAndFacesThroughUnchanged()
    {
        // "head" is a bone that the model lacks.
        MotionData head = Key("head", 7, new Vector3(1, 2, 3), new Quaternion(0, 0.6f, 0, 0.8f));
        head.Interpolation[0][0][3] = 10;
        head.Interpolation[0][3][1] = 117;
        MotionData legIK = Key("leg IK", 2, new Vector3(0, 1, 0), Quaternion.Identity);

        MMDMotion2 baked = Bake(Leg(), head, legIK);

        Assert.Equal("leg", baked.ModelName);
        // head is absent from the model and leg IK is in no chain, so each keeps exactly its one
        // key.
        Assert.Equal(2, baked.Motions.Count(key => key.BoneName == "head" || key.BoneName == "leg IK"));
        foreach (MotionData key in new[] { head, legIK })
        {
            MotionData after = Baked(baked, key.BoneName, key.FrameNo);
            Assert.Equal(key.Location, after.Location);
            Assert.Equal(key.Quatanion, after.Quatanion);
            Assert.Equal(key.Interpolation[0], after.Interpolation[0]);
        }
        FaceMotionData face = Assert.Single(baked.FaceMotions);
        Assert.Equal(("smile", 4u, 0.25f), (face.FaceName, face.FrameNo, face.Rate));
    }

    [Fact]
    public void BakeShapesFramesBetweenKeysWithSecondKeysCurve()
    {
        MotionData second = Key("knee", 10, new Vector3(10, 10, 0), -Quaternion.CreateFromAxisAngle(Vector3.UnitX, MathF.PI / 2));
        // X eases in (x1 = x2 = 127), the rotation eases out (y1 = y2 = 127), Y stays linear.
        second.Interpolation[0][0][0] = second.Interpolation[0][2][0] = 127;
        second.Interpolation[0][1][3] = second.Interpolation[0][3][3] = 127;

        // A control weight of 0 leaves the keyed rotations as they are.
        MotionData middle = Baked(Bake(Leg(controlWeight: 0), Key("knee", 0, Vector3.Zero, Quaternion.Identity), second), "knee", 5);

        // Halfway, linear X would be 5 and Y is exactly 5; the eased rotation exceeds 1.4 rad, and
        // the negated quaternion stays within π/2 because Slerp takes the shorter arc.
        Assert.InRange(middle.Location[0], 0f, 0.5f);
        Assert.Equal(5f, middle.Location[1], 3);
        Assert.InRange(Angle(middle), 1.4f, MathF.PI / 2);
    }

    [Fact]
    public void BakeCapsEachTurnAtControlWeight()
    {
        // With one iteration and goal (0,5,5), both turns hit the cap, knee first and then hip:
        // 0.05π ≈ 0.157 rad each.
        MMDMotion2 baked = Bake(Leg(controlWeight: 0.05f, iterations: 1), Key("leg IK", 0, new Vector3(0, 5, 5), Quaternion.Identity));

        Assert.Equal(0.05f * MathF.PI, Angle(Baked(baked, "knee", 0)), 3);
        Assert.Equal(0.05f * MathF.PI, Angle(Baked(baked, "hip", 0)), 3);
    }

    [Theory]
    [InlineData(-5, 0, 4.95f)] // beyond reach, on the line from the hip through the ankle
    [InlineData(10, 1, 0)] // on the line from the ankle through the knee, on the knee's far side
    public void BakeGoalOnChainLineOrBeyondReachDoesNoHarm(float y, float z, float distance)
    {
        Vector3 goal = new Vector3(0, y, z);
        MMDMotion2 baked = Bake(Leg(), Key("leg IK", 0, goal, Quaternion.Identity));

        // First case: the goal lies 15 from the hip, beyond the ≈10.05 reach, so the ankle stops
        // 4.95 short. Second case: at rest the knee sees the ankle and goal in exactly opposite
        // directions, a zero cross product.
        Assert.Equal(distance, Vector3.Distance(Ankle(baked, 0), goal), 2);
    }
}
