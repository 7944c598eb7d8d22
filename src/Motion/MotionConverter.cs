/*
 * Translates motions between MMDMotion2, with float values and flat keyframe arrays, and the
 * library's MMDMotion, with decimal vectors and keyframes grouped by MotionHelper. The forward
 * direction divides interpolation control values by 128, sets unit scale and normalizes rotations.
 * The reverse direction multiplies those values back by 128 with clamping, narrows decimals to
 * float and flattens the groups again. Only bone and face keyframes are carried across, and the
 * output always gets empty camera and light arrays.
 */
using System;
using MikuMikuDance.Motion.Motion2;

namespace MMDIKBakerLibrary.Motion
{
    /// <summary>
    /// MotionDataからAnimation.MMDMotionに変換する。
    /// </summary>
    internal static class MotionConverter
    {
        /// <summary>
        /// MotionDataからAnimation.MMDMotionに変換する。
        /// </summary>
        /// <param name="input">変換を行う元</param>
        /// <returns>変換結果</returns>
        internal static MMDMotion Convert(MMDMotion2 input)
        {
            MMDMotion mmd = new MMDMotion();
            //モーション作成
            MMDBoneKeyFrame[] boneFrames = new MMDBoneKeyFrame[input.Motions.LongLength];
            for (long i = 0; i < input.Motions.LongLength; i++)
            {
                boneFrames[i] = new MMDBoneKeyFrame();
                boneFrames[i].BoneName = input.Motions[i].BoneName;
                boneFrames[i].FrameNo = input.Motions[i].FrameNo;
                // Four curves are read per keyframe. Column j of each Interpolation[0] row selects
                // the curve: rows 0 and 1 give the first control point, and rows 2 and 3 give the
                // second. Dividing by 128 maps a stored 64 to 0.5.
                boneFrames[i].Curve = new Misc.BezierCurve[4];
                for (int j = 0; j < boneFrames[i].Curve.Length; j++)
                {
                    boneFrames[i].Curve[j].v1 = new Misc.Vector2(input.Motions[i].Interpolation[0][0][j] / 128f, input.Motions[i].Interpolation[0][1][j] / 128f);
                    boneFrames[i].Curve[j].v2 = new Misc.Vector2(input.Motions[i].Interpolation[0][2][j] / 128f, input.Motions[i].Interpolation[0][3][j] / 128f);
                }
                // Source keyframes carry no scale, so every frame gets unit scale.
                boneFrames[i].Scales = Misc.Vector3.One;
                // Casting float to decimal throws OverflowException for NaN, infinity or values
                // beyond the decimal range, so such input aborts the whole conversion.
                boneFrames[i].Location = new Misc.Vector3((decimal)input.Motions[i].Location[0], (decimal)input.Motions[i].Location[1],(decimal)input.Motions[i].Location[2]);
                boneFrames[i].Quatanion = new Misc.Quaternion((decimal)input.Motions[i].Quatanion[0], (decimal)input.Motions[i].Quatanion[1],(decimal)input.Motions[i].Quatanion[2], (decimal)input.Motions[i].Quatanion[3]);
                // Rotations are normalized on entry, so later quaternion math sees unit length.
                boneFrames[i].Quatanion.Normalize();
            }
            // MotionHelper groups the flat array into the per-bone dictionary that IKBaker
            // iterates over.
            mmd.BoneFrames = MotionHelper.SplitBoneMotion(boneFrames);
            MMDFaceKeyFrame[] faceFrames = new MMDFaceKeyFrame[input.FaceMotions.LongLength];
            for (long i = 0; i < input.FaceMotions.Length; i++)
            {
                faceFrames[i] = new MMDFaceKeyFrame();
                faceFrames[i].Rate = input.FaceMotions[i].Rate;
                faceFrames[i].FaceName = input.FaceMotions[i].FaceName;
                faceFrames[i].FrameNo = input.FaceMotions[i].FrameNo;
            }
            mmd.FaceFrames = MotionHelper.SplitFaceMotion(faceFrames);
            return mmd;
        }

        /// <summary>
        /// Animation.MMDMotionからMotionDataに変換する。
        /// </summary>
        /// <param name="input">変換を行う元</param>
        /// <returns>変換結果</returns>
        public static MMDMotion2 Convert(MMDMotion input, string modelName)
        {
            MMDMotion2 motionData = new MMDMotion2();
            motionData.ModelName = modelName;
            motionData.Coordinate = unchecked((MikuMikuDance.Motion.CoordinateType)(-1));
            //ボーンフレーム構築
            MMDBoneKeyFrame[] boneFrames = MotionHelper.ImplodeBoneMotion(input.BoneFrames);
            MotionData[] boneData = new MotionData[boneFrames.LongLength];
            for (long i = 0; i < boneFrames.LongLength; i++)
            {
                boneData[i] = new MotionData();
                boneData[i].BoneName = boneFrames[i].BoneName;
                boneData[i].FrameNo = boneFrames[i].FrameNo;
                for (int j = 0; j < boneFrames[i].Curve.Length; j++)
                {
                    // Reverses the scaling done on read: the value is multiplied by 128 and
                    // clamped to 0..255 before the byte cast. For example, 0.5 becomes 64, and an
                    // out-of-range 2.5 (320) is stored as 255 instead of wrapping.
                    boneData[i].Interpolation[0][0][j] = (byte)Misc.MathHelper.Clamp(boneFrames[i].Curve[j].v1.X * 128, 0, 255);
                    boneData[i].Interpolation[0][1][j] = (byte)Misc.MathHelper.Clamp(boneFrames[i].Curve[j].v1.Y * 128, 0, 255);
                    boneData[i].Interpolation[0][2][j] = (byte)Misc.MathHelper.Clamp(boneFrames[i].Curve[j].v2.X * 128, 0, 255);
                    boneData[i].Interpolation[0][3][j] = (byte)Misc.MathHelper.Clamp(boneFrames[i].Curve[j].v2.Y * 128, 0, 255);
                }
                // Narrowing decimal to float keeps only about seven significant digits.
                boneData[i].Location[0] = (float)boneFrames[i].Location.X;
                boneData[i].Location[1] = (float)boneFrames[i].Location.Y;
                boneData[i].Location[2] = (float)boneFrames[i].Location.Z;
                // The keyframe's rotation is normalized in place before narrowing, so stored
                // rotations are unit length like those produced on read.
                boneFrames[i].Quatanion.Normalize();
                boneData[i].Quatanion[0] = (float)boneFrames[i].Quatanion.X;
                boneData[i].Quatanion[1] = (float)boneFrames[i].Quatanion.Y;
                boneData[i].Quatanion[2] = (float)boneFrames[i].Quatanion.Z;
                boneData[i].Quatanion[3] = (float)boneFrames[i].Quatanion.W;
            }
            motionData.Motions = boneData;
            MMDFaceKeyFrame[] faceFrames = MotionHelper.ImplodeFaceMotion(input.FaceFrames);
            FaceMotionData[] faceData = new FaceMotionData[faceFrames.LongLength];
            for (long i = 0; i < faceFrames.LongLength; i++)
            {
                faceData[i] = new FaceMotionData();
                faceData[i].Rate = faceFrames[i].Rate;
                faceData[i].FaceName = faceFrames[i].FaceName;
                faceData[i].FrameNo = faceFrames[i].FrameNo;
            }
            motionData.FaceMotions = faceData;
            // The input supplies only bone and face frames here, so camera and light get empty
            // arrays rather than null.
            motionData.CameraMotions = new CameraMotionData[0];
            motionData.LightMotions = new LightMotionData[0];
            return motionData;
        }
    }
}
