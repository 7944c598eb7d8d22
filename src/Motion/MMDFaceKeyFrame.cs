/*
 * Holds one expression key: name, frame number and rate.
 */
namespace MMDIKBakerLibrary.Motion
{
    /// <summary>
    /// 表情のキーフレーム
    /// </summary>
    internal class MMDFaceKeyFrame
    {
        public string FaceName;
        public uint FrameNo;
        public float Rate;
    }
}
