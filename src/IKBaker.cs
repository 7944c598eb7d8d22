/*
 * Bakes IK into a motion. The model and the motion are first turned into the library's own bone
 * manager and motion types, and a copy of the motion is prepared in which bones under IK start
 * with empty keyframe lists. The source motion is then played frame by frame. On each frame,
 * global transforms and IK are computed and passed, with the frame number, to the bone manager's
 * bake step. The filled copy is finally turned back into the input format.
 */
using System;
using System.Collections.Generic;
using System.Text;
using MMDIKBakerLibrary.Motion;
using MikuMikuDance.Motion.Motion2;
using MikuMikuDance.Model.Ver1;
using MMDIKBakerLibrary.Model;

namespace MMDIKBakerLibrary
{
    /// <summary>
    /// IKベイクライブラリ。
    /// </summary>
    public class IKBaker
    {
        /// <summary>
        /// 新しいモーションを作成する。
        /// </summary>
        /// <param name="motion">元になるモーション</param>
        /// <param name="model">モデル</param>
        public static MMDMotion2 bake(MMDMotion2 motion, MMDModel1 model)
        {
            MMDBoneManager boneManager = ModelConverter.BuildBoneManager(model);
            MMDMotion srcMotion = MotionConverter.Convert(motion);
            //焼き中継データを作成する
            MMDMotion afterMotion = CreateAfterMotionPrototype(srcMotion, boneManager);
            AnimationPlayer player = new AnimationPlayer(boneManager);
            player.SetMotion(srcMotion);
            uint frameNo = 0;
            bool finish = false;
            while (!finish)
            {
                // Update's result is read before the frame is processed, so the frame on which it
                // returns false is still computed and baked before the loop stops.
                finish = !player.Update();
                boneManager.CalcGlobalTransform();
                // IK is solved only after the global transforms have been refreshed for this
                // frame.
                boneManager.CalcIK();
                boneManager.bake(frameNo, afterMotion);
                frameNo++;
            }
            // The result keeps the model name of the input motion.
            return MotionConverter.Convert(afterMotion, motion.ModelName);
        }

        private static MMDMotion CreateAfterMotionPrototype(MMDMotion beforeMotion, MMDBoneManager boneManager)
        {
            MMDMotion afterMotion = new MMDMotion();
            afterMotion.FaceFrames = beforeMotion.FaceFrames;
            afterMotion.BoneFrames = new Dictionary<string, List<MMDBoneKeyFrame>>();
            foreach (KeyValuePair<string, List<MMDBoneKeyFrame>> pair in beforeMotion.BoneFrames)
            {
                // Bones not under IK keep the source's own list object. IK-driven bones get a
                // fresh empty list for the frame loop to fill. Bones without any source keyframes
                // get no entry at all.
                if (!boneManager.IsUnderIK(pair.Key))
                {
                    afterMotion.BoneFrames.Add(pair.Key, pair.Value);
                }
                else
                {
                    afterMotion.BoneFrames.Add(pair.Key, new List<MMDBoneKeyFrame>());
                }
            }
            return afterMotion;
        }
    }
}
