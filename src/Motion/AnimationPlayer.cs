/*
 * Plays a motion onto a bone manager's local poses, one frame per Update call. SetMotion stores
 * per-bone key lists, which Update expects sorted by frame, and finds the last key frame. Update
 * resets every bone, then holds or interpolates each named bone's keys for the current frame.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MMDIKBakerLibrary.Misc;
using MMDIKBakerLibrary.Model;

namespace MMDIKBakerLibrary.Motion
{
    /// <summary>
    /// モーションを1フレームずつボーンに当てる。
    /// </summary>
    internal class AnimationPlayer
    {
        private MMDBoneManager boneManager;
        private MMDMotion motion;
        private uint frameNo;
        private uint lastFrameNo;

        public AnimationPlayer(MMDBoneManager boneManager)
        {
            this.boneManager = boneManager;
        }

        public void SetMotion(MMDMotion motion)
        {
            this.motion = motion;
            frameNo = 0;
            // With no bone keys, DefaultIfEmpty yields 0.
            lastFrameNo = motion.BoneFrames.Values.SelectMany(list => list).Select(key => key.FrameNo).DefaultIfEmpty().Max();
        }

        /// <summary>
        /// 今のフレームの姿勢を作り、次のフレームへ進む。
        /// </summary>
        /// <returns>今のフレームが最後のキーより前か</returns>
        public bool Update()
        {
            // Resetting first leaves bones without keys at rest rather than in an earlier frame's
            // pose.
            foreach (MMDBone bone in boneManager.Bones)
            {
                bone.Location = Vector3.Zero;
                bone.Rotation = Quaternion.Identity;
            }
            foreach (KeyValuePair<string, List<MMDBoneKeyFrame>> pair in motion.BoneFrames)
            {
                MMDBone bone = Array.Find(boneManager.Bones, b => b.Name == pair.Key);
                if (bone == null)
                {
                    // Keys for names missing from the model are ignored.
                    continue;
                }
                List<MMDBoneKeyFrame> keys = pair.Value;
                int next = keys.FindIndex(key => key.FrameNo > frameNo);
                // −1 means every key is at or before this frame, so the last is held; 0 means all
                // keys lie ahead, so the first is held.
                if (next <= 0)
                {
                    MMDBoneKeyFrame key = keys[next < 0 ? keys.Count - 1 : 0];
                    bone.Location = key.Location;
                    bone.Rotation = key.Quatanion;
                    continue;
                }
                // Example: keys at 0 and 10 with frame 4 give progress 0.4. first is at or before
                // frameNo and second after it, so the divisor is never zero, even with duplicate
                // frames.
                MMDBoneKeyFrame first = keys[next - 1], second = keys[next];
                float progress = (float)(frameNo - first.FrameNo) / (second.FrameNo - first.FrameNo);
                Vector3 from = first.Location, to = second.Location;
                bone.Location = new Vector3(
                    from.X + (to.X - from.X) * (decimal)second.Curve[0].Evaluate(progress),
                    from.Y + (to.Y - from.Y) * (decimal)second.Curve[1].Evaluate(progress),
                    from.Z + (to.Z - from.Z) * (decimal)second.Curve[2].Evaluate(progress));
                bone.Rotation = Quaternion.Slerp(first.Quatanion, second.Quatanion, (decimal)second.Curve[3].Evaluate(progress));
            }
            // Reports on the frame just posed, then advances; posing the last key's frame returns
            // false.
            return frameNo++ < lastFrameNo;
        }
    }
}
