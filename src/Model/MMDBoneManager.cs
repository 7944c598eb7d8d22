/*
 * Poses a skeleton and solves IK by cyclic coordinate descent. Callers set local Location and
 * Rotation, CalcGlobalTransform derives global poses, CalcIK turns chain bones until each target
 * nears its IK bone, and bake records the current local poses of chain and target bones, so it
 * must follow CalcIK to capture the solution.
 */
using System;
using System.Collections.Generic;
using MMDIKBakerLibrary.Misc;
using MMDIKBakerLibrary.Motion;

namespace MMDIKBakerLibrary.Model
{
    /// <summary>
    /// ボーンとIKを持ち、姿勢の計算とIK解決を行う。
    /// </summary>
    internal class MMDBoneManager
    {
        /// <summary>
        /// 親は子より前に並ぶ。
        /// </summary>
        public MMDBone[] Bones;
        public MMDIK[] IKs;

        /// <summary>
        /// ボーンがいずれかのIKのチェーン(末端のターゲットを含む)にあるか
        /// </summary>
        public bool IsUnderIK(string name)
        {
            // The IK bone itself does not count, so its keys are not baked; matching is by name.
            return Array.Exists(IKs, ik => ik.Target.Name == name || Array.Exists(ik.Chain, bone => bone.Name == name));
        }

        public void CalcGlobalTransform()
        {
            // Needs parents before children in Bones, so each parent's global pose is current when
            // a child reads it.
            foreach (MMDBone bone in Bones)
            {
                CalcGlobalTransform(bone);
            }
        }

        private static void CalcGlobalTransform(MMDBone bone)
        {
            Quaternion parentRotation = bone.Parent == null ? Quaternion.Identity : bone.Parent.GlobalRotation;
            Vector3 parentPosition = bone.Parent == null ? Vector3.Zero : bone.Parent.GlobalPosition;
            // Example: knee offset (0,−5,0.5) under an unrotated hip at (0,10,0) gives a knee
            // global position of (0,5,0.5).
            Vector3 local = bone.Offset + bone.Location;
            Vector3.Transform(ref local, ref parentRotation, out Vector3 moved);
            bone.GlobalRotation = parentRotation * bone.Rotation;
            bone.GlobalPosition = parentPosition + moved;
        }

        /// <summary>
        /// CCDでIKを解く。
        /// </summary>
        public void CalcIK()
        {
            foreach (MMDIK ik in IKs)
            {
                // Read once, so the IK bone's global pose must already be computed for this frame.
                Vector3 goal = ik.IKBone.GlobalPosition;
                for (int iteration = 0; iteration < ik.Iterations; iteration++)
                {
                    for (int i = 0; i < ik.Chain.Length; i++)
                    {
                        MMDBone bone = ik.Chain[i];
                        Quaternion inverse = Quaternion.Conjugate(bone.GlobalRotation);
                        Vector3 toTarget = ik.Target.GlobalPosition - bone.GlobalPosition;
                        Vector3 toGoal = goal - bone.GlobalPosition;
                        Vector3.Transform(ref toTarget, ref inverse, out Vector3 localTarget);
                        Vector3.Transform(ref toGoal, ref inverse, out Vector3 localGoal);
                        localTarget.Normalize();
                        localGoal.Normalize();
                        // A target or goal lying on the bone itself gives a zero direction, so the
                        // bone is skipped.
                        if (localTarget.NaN || localGoal.NaN)
                        {
                            continue;
                        }
                        // Each turn is capped at ControlWeight·π: π/2 for 0.5, and 0 for 0, which
                        // the angle check below then skips.
                        double angle = Math.Min(Math.Acos(Math.Clamp((double)Vector3.Dot(localTarget, localGoal), -1, 1)), ik.ControlWeight * Math.PI);
                        Vector3 axis = Vector3.Normalize(Vector3.Cross(localTarget, localGoal));
                        // Parallel or opposite directions give a zero cross product and no axis,
                        // leaving the move to other chain bones.
                        if (axis.NaN || angle < 1e-6)
                        {
                            continue;
                        }
                        bone.Rotation = bone.Rotation * Quaternion.CreateFromAxisAngle(axis, angle);
                        // Chain runs from the target toward the root, so j descending from i
                        // recomputes the turned bone first, then its chain descendants.
                        for (int j = i; j >= 0; j--)
                        {
                            CalcGlobalTransform(ik.Chain[j]);
                        }
                        CalcGlobalTransform(ik.Target);
                    }
                }
                // Bones outside the chain are refreshed only here, so later IKs see earlier
                // results.
                CalcGlobalTransform();
            }
        }

        /// <summary>
        /// IKの下にあるボーンの今の姿勢を<paramref name="frameNo"/>のキーとして加える。
        /// </summary>
        public void bake(uint frameNo, MMDMotion afterMotion)
        {
            // Both control points lie on the diagonal, so x(t) equals y(t) and interpolation is
            // linear.
            BezierCurve linear = new BezierCurve { v1 = new Vector2(20 / 128f, 20 / 128f), v2 = new Vector2(107 / 128f, 107 / 128f) };
            foreach (MMDBone bone in Bones)
            {
                if (!IsUnderIK(bone.Name))
                {
                    continue;
                }
                // Keys are appended, so calling bake with rising frame numbers keeps each list
                // sorted.
                if (!afterMotion.BoneFrames.TryGetValue(bone.Name, out List<MMDBoneKeyFrame> frames))
                {
                    frames = new List<MMDBoneKeyFrame>();
                    afterMotion.BoneFrames.Add(bone.Name, frames);
                }
                frames.Add(new MMDBoneKeyFrame
                {
                    BoneName = bone.Name,
                    FrameNo = frameNo,
                    Curve = new[] { linear, linear, linear, linear },
                    Scales = Vector3.One,
                    Location = bone.Location,
                    Quatanion = bone.Rotation
                });
            }
        }
    }
}
