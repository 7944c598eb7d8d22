/*
 * Converts between flat key arrays and per-name key lists: splitting groups keys by name and sorts
 * each group by frame, and imploding concatenates the groups again.
 */
using System.Collections.Generic;
using System.Linq;

namespace MMDIKBakerLibrary.Motion
{
    /// <summary>
    /// キーフレームを名前ごとに分け、また一つにまとめる。
    /// </summary>
    internal static class MotionHelper
    {
        public static Dictionary<string, List<MMDBoneKeyFrame>> SplitBoneMotion(MMDBoneKeyFrame[] frames)
        {
            // OrderBy is stable, so keys sharing a frame keep input order;
            // AnimationPlayer.Update's next-key search needs these sorted lists.
            return frames.GroupBy(f => f.BoneName).ToDictionary(g => g.Key, g => g.OrderBy(f => f.FrameNo).ToList());
        }

        public static Dictionary<string, List<MMDFaceKeyFrame>> SplitFaceMotion(MMDFaceKeyFrame[] frames)
        {
            return frames.GroupBy(f => f.FaceName).ToDictionary(g => g.Key, g => g.OrderBy(f => f.FrameNo).ToList());
        }

        public static MMDBoneKeyFrame[] ImplodeBoneMotion(Dictionary<string, List<MMDBoneKeyFrame>> frames)
        {
            // Output is grouped by name in dictionary order, not sorted by frame overall.
            return frames.Values.SelectMany(list => list).ToArray();
        }

        public static MMDFaceKeyFrame[] ImplodeFaceMotion(Dictionary<string, List<MMDFaceKeyFrame>> frames)
        {
            return frames.Values.SelectMany(list => list).ToArray();
        }
    }
}
