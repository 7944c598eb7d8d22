/*
 * Stores a motion's keys grouped by bone or expression name, one list per name.
 */
using System.Collections.Generic;

namespace MMDIKBakerLibrary.Motion
{
    /// <summary>
    /// ボーン名、表情名ごとのキーフレームを持つモーション
    /// </summary>
    internal class MMDMotion
    {
        public Dictionary<string, List<MMDBoneKeyFrame>> BoneFrames;
        public Dictionary<string, List<MMDFaceKeyFrame>> FaceFrames;
    }
}
