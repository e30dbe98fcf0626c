// Stand-in for Unity: vectors, rotations, bounds, time, random numbers and the console log.
using System;

namespace UnityEngine {
    public struct Vector2 {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 zero => new Vector2(0, 0);
        public float magnitude => MathF.Sqrt(x * x + y * y);
        public Vector2 normalized => magnitude > 1e-5f ? this * (1 / magnitude) : zero;

        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
        public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
        public override string ToString() => $"({x:F2}, {y:F2})";
    }

    public struct Vector3 {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 down => new Vector3(0, -1, 0);
        public static Vector3 forward => new Vector3(0, 0, 1);

        public float this[int i] {
            // Any index other than 0 or 1 reads or writes z here, where Unity throws
            // IndexOutOfRangeException.
            get => i == 0 ? x : i == 1 ? y : z;
            set {
                if (i == 0) x = value; else if (i == 1) y = value; else z = value;
            }
        }

        public float magnitude => MathF.Sqrt(Dot(this, this));
        public Vector3 normalized => magnitude > 1e-5f ? this / magnitude : zero;

        public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
        public static Vector3 Cross(Vector3 a, Vector3 b) => new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Math.Clamp(t, 0f, 1f);

        public static Vector3 ProjectOnPlane(Vector3 v, Vector3 normal)
        {
            float n = Dot(normal, normal);
            return n < 1e-12f ? v : v - normal * (Dot(v, normal) / n);
        }

        public static Vector3 SmoothDamp(Vector3 current, Vector3 target, ref Vector3 velocity, float smoothTime)
        {
            // A critically damped spring, solved exactly over one frame.
            float w = 2 / Math.Max(smoothTime, 1e-4f);
            float e = MathF.Exp(-w * Time.deltaTime);
            Vector3 change = current - target;
            Vector3 temp = (velocity + change * w) * Time.deltaTime;
            velocity = (velocity - temp * w) * e;
            return target + (change + temp) * e;
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator *(float d, Vector3 a) => a * d;
        public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);
        public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
    }

    public struct Quaternion {
        public float x, y, z, w;

        public Quaternion(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public static Quaternion identity => new Quaternion(0, 0, 0, 1);

        // Turns about z, then x, then y, in degrees.
        public static Quaternion Euler(float x, float y, float z) => Turn(0, 1, 0, y) * Turn(1, 0, 0, x) * Turn(0, 0, 1, z);
        public static Quaternion Euler(Vector3 angles) => Euler(angles.x, angles.y, angles.z);

        public static Quaternion LookRotation(Vector3 forward)
        {
            Vector3 f = forward.normalized;
            return Euler(-Degrees(MathF.Asin(f.y)), Degrees(MathF.Atan2(f.x, f.z)), 0);
        }

        public Vector3 eulerAngles => new Vector3(
            Positive(MathF.Asin(Math.Clamp(2 * (w * x - y * z), -1f, 1f))),
            Positive(MathF.Atan2(2 * (x * z + w * y), 1 - 2 * (x * x + y * y))),
            Positive(MathF.Atan2(2 * (x * y + w * z), 1 - 2 * (x * x + z * z))));

        static Quaternion Turn(float ax, float ay, float az, float degrees)
        {
            float half = degrees * MathF.PI / 360, s = MathF.Sin(half);
            return new Quaternion(ax * s, ay * s, az * s, MathF.Cos(half));
        }

        static float Degrees(float radians) => radians * 180 / MathF.PI;
        static float Positive(float radians) => (Degrees(radians) + 360) % 360;

        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
            a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
            a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
            a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
            a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            Vector3 u = new Vector3(q.x, q.y, q.z);
            Vector3 t = Vector3.Cross(u, v) * 2;
            return v + t * q.w + Vector3.Cross(u, t);
        }
    }

    public struct Bounds {
        public Vector3 min, max;

        public Bounds(Vector3 center, Vector3 size)
        {
            min = center - size / 2;
            max = center + size / 2;
        }

        public Vector3 size => max - min;

        public void Encapsulate(Vector3 point)
        {
            for (int i = 0; i < 3; i++) {
                min[i] = Math.Min(min[i], point[i]);
                max[i] = Math.Max(max[i], point[i]);
            }
        }

        // Overlap by more than a hair on every axis but the one skipped.
        internal bool Overlaps(Bounds other, int skip = -1)
        {
            for (int i = 0; i < 3; i++) {
                if (i != skip && (max[i] <= other.min[i] + Physics.Eps || min[i] >= other.max[i] - Physics.Eps)) return false;
            }
            return true;
        }
    }

    public static class Time {
        public static float time;
        /// <summary>
        /// Every frame advances by exactly a sixtieth of a second here, where Unity measures each
        /// frame's real length.
        /// </summary>
        public static float deltaTime = 1f / 60;
        public static int frameCount;
    }

    public static class Random {
        static readonly System.Random numbers = new System.Random();

        public static float Range(float min, float max) => min + (float)numbers.NextDouble() * (max - min);
        public static float RandomRange(float min, float max) => Range(min, max);
    }

    public static class Debug {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
    }
}
