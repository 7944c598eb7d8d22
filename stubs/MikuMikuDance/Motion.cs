// Stand-in for the MikuMikuDance model and motion data library: the motion (VMD) data that MMDIKBakerLibrary reads and writes.

namespace MikuMikuDance.Motion
{
    public enum CoordinateType
    {
    }
}

namespace MikuMikuDance.Motion.Motion2
{
    public class MMDMotion2
    {
        public string ModelName;
        public CoordinateType Coordinate;
        public MotionData[] Motions;
        public FaceMotionData[] FaceMotions;
        public CameraMotionData[] CameraMotions;
        public LightMotionData[] LightMotions;
    }

    public class MotionData
    {
        public string BoneName;
        public uint FrameNo;
        /// <summary>
        /// A key's 64 interpolation bytes; [0][row][channel]: rows x1, y1, x2, y2; channels X, Y, Z, rotation.
        /// </summary>
        public byte[][][] Interpolation;
        public float[] Location;
        /// <summary>
        /// x, y, z, w
        /// </summary>
        public float[] Quatanion;

        public MotionData()
        {
            Interpolation = new byte[4][][];
            for (int i = 0; i < 4; i++)
            {
                Interpolation[i] = new byte[4][];
                for (int j = 0; j < 4; j++)
                {
                    Interpolation[i][j] = new byte[4];
                }
            }
            Location = new float[3];
            Quatanion = new float[4];
        }
    }

    public class FaceMotionData
    {
        public string FaceName;
        public uint FrameNo;
        public float Rate;
    }

    public class CameraMotionData
    {
    }

    public class LightMotionData
    {
    }
}
