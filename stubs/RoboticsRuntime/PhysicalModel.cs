// Stand-in for the robotics runtime's physical model types (Vector3, Vector4, Pose).
using System;

namespace Microsoft.Robotics.PhysicalModel
{
    [Serializable]
    public struct Vector3
    {
        public float X, Y, Z;
        public Vector3(float x, float y, float z) { X = x; Y = y; Z = z; }
        public override string ToString() { return "{X:" + X + " Y:" + Y + " Z:" + Z + "}"; }
    }

    [Serializable]
    public struct Vector4
    {
        public float X, Y, Z, W;
        public Vector4(float x, float y, float z, float w) { X = x; Y = y; Z = z; W = w; }
    }

    [Serializable]
    public struct Pose
    {
        /// <summary>
        /// Pose has only a position here; the runtime's Pose also carries an orientation.
        /// </summary>
        public Vector3 Position;
        public Pose(Vector3 position) { Position = position; }
    }
}
