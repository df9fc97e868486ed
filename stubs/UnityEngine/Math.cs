// Plain stand-in for the Unity engine's math types (the engine is not rebuilt): only the members
// that src/ and host/ call. Quaternion hands on to System.Numerics.
using System;
using N = System.Numerics;

namespace UnityEngine
{
    public record struct Vector2(float x, float y)
    {
        public float magnitude => MathF.Sqrt(x * x + y * y);
        public static Vector2 operator +(Vector2 a, Vector2 b) => new(a.x + b.x, a.y + b.y);
        public static Vector2 operator *(float d, Vector2 a) => new(d * a.x, d * a.y);
    }

    public record struct Vector3(float x, float y, float z)
    {
        public static Vector3 back => new(0, 0, -1);
        public static Vector3 down => new(0, -1, 0);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new(a.x - b.x, a.y - b.y, a.z - b.z);
        internal N.Vector3 numerics => new(x, y, z);
    }

    public record struct Vector3Int(int x, int y, int z)
    {
        public static Vector3Int operator +(Vector3Int a, Vector3Int b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
    }

    public record struct Quaternion(N.Quaternion value)
    {
        const float degree = MathF.PI / 180;

        public static Quaternion identity => new(N.Quaternion.Identity);

        /// Unity's order, z then x then y, is System.Numerics' roll, pitch, yaw.
        public static Quaternion Euler(float x, float y, float z) => new(N.Quaternion.CreateFromYawPitchRoll(y * degree, x * degree, z * degree));

        public static Quaternion Lerp(Quaternion a, Quaternion b, float t) => new(N.Quaternion.Lerp(a.value, b.value, Math.Clamp(t, 0, 1)));

        public static Quaternion Inverse(Quaternion q) => new(N.Quaternion.Inverse(q.value));

        /// Forward along +z and up along +y, turned to the given directions.
        public static Quaternion LookRotation(Vector3 forward, Vector3 up)
        {
            N.Vector3 f = N.Vector3.Normalize(forward.numerics), r = N.Vector3.Normalize(N.Vector3.Cross(up.numerics, f)), u = N.Vector3.Cross(f, r);
            return new(N.Quaternion.CreateFromRotationMatrix(new N.Matrix4x4(r.X, r.Y, r.Z, 0, u.X, u.Y, u.Z, 0, f.X, f.Y, f.Z, 0, 0, 0, 0, 1)));
        }

        /// The angles that Euler takes, each in 0-360.
        public Vector3 eulerAngles
        {
            get
            {
                N.Quaternion q = value;
                float sin_x = 2 * (q.W * q.X - q.Y * q.Z), r10 = 2 * (q.X * q.Y + q.W * q.Z), r11 = 1 - 2 * (q.X * q.X + q.Z * q.Z);
                float cos_x = MathF.Sqrt(r10 * r10 + r11 * r11), x = MathF.Atan2(sin_x, cos_x);
                // Looking straight up or down, yaw and roll turn about one axis: roll is taken as 0.
                bool locked = cos_x < 0.001f;
                float y = locked ? MathF.Atan2(sin_x * 2 * (q.X * q.Y - q.W * q.Z), 1 - 2 * (q.Y * q.Y + q.Z * q.Z))
                                 : MathF.Atan2(2 * (q.X * q.Z + q.W * q.Y), 1 - 2 * (q.X * q.X + q.Y * q.Y));
                float z = locked ? 0 : MathF.Atan2(r10, r11);
                return new((x / degree + 360) % 360, (y / degree + 360) % 360, (z / degree + 360) % 360);
            }
        }

        public static Quaternion operator *(Quaternion a, Quaternion b) => new(a.value * b.value);

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            N.Vector3 r = N.Vector3.Transform(v.numerics, q.value);
            return new(r.X, r.Y, r.Z);
        }
    }

    public static class Mathf
    {
        public static float Sqrt(float f) => MathF.Sqrt(f);
        public static float Clamp(float value, float min, float max) => Math.Clamp(value, min, max);
        public static float Lerp(float a, float b, float t) => a + (b - a) * Math.Clamp(t, 0, 1);
        public static int Abs(int value) => Math.Abs(value);
    }
}
