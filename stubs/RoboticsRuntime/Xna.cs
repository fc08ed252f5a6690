// Stand-in for the XNA math types that the simulation runtime uses (Vector2, Vector3, Vector4).
using System;

namespace Microsoft.Xna.Framework
{
    [Serializable]
    public struct Vector2
    {
        public float X, Y;
        public Vector2(float x, float y) { X = x; Y = y; }
        public override string ToString() { return "{X:" + X + " Y:" + Y + "}"; }
    }

    [Serializable]
    public struct Vector3
    {
        /// <summary>
        /// Only part of XNA's Vector3 is here: there is no Normalize, Dot, Cross or Transform, and
        /// no unit vectors such as Up or UnitY.
        /// </summary>
        public float X, Y, Z;
        public Vector3(float x, float y, float z) { X = x; Y = y; Z = z; }
        public static Vector3 Zero { get { return new Vector3(); } }
        public float Length() { return (float)Math.Sqrt(X * X + Y * Y + Z * Z); }
        public static float Distance(Vector3 a, Vector3 b) { return (a - b).Length(); }
        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.X + b.X, a.Y + b.Y, a.Z + b.Z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.X - b.X, a.Y - b.Y, a.Z - b.Z); }
        public static Vector3 operator -(Vector3 a) { return new Vector3(-a.X, -a.Y, -a.Z); }
        public static Vector3 operator *(Vector3 a, float s) { return new Vector3(a.X * s, a.Y * s, a.Z * s); }
        public static Vector3 operator *(float s, Vector3 a) { return a * s; }
        public static Vector3 operator /(Vector3 a, float s) { return new Vector3(a.X / s, a.Y / s, a.Z / s); }
        public static bool operator ==(Vector3 a, Vector3 b) { return a.X == b.X && a.Y == b.Y && a.Z == b.Z; }
        public static bool operator !=(Vector3 a, Vector3 b) { return !(a == b); }
        public override bool Equals(object obj) { return obj is Vector3 && (Vector3)obj == this; }
        public override int GetHashCode() { return X.GetHashCode() ^ Y.GetHashCode() * 17 ^ Z.GetHashCode() * 31; }
        public override string ToString() { return "{X:" + X + " Y:" + Y + " Z:" + Z + "}"; }
    }

    [Serializable]
    public struct Vector4
    {
        public float X, Y, Z, W;
        public Vector4(float x, float y, float z, float w) { X = x; Y = y; Z = z; W = w; }
        public override string ToString() { return "{X:" + X + " Y:" + Y + " Z:" + Z + " W:" + W + "}"; }
    }
}
