// A stand-in for the Unity engine, written for these scripts: no drawing, sounds printed.
// Vectors, turns about z alone, colours, random numbers, game time and held keys.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }

        public static Vector2 zero => new Vector2(0, 0);
        public float magnitude => MathF.Sqrt(x * x + y * y);

        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
        public static Vector2 operator *(Vector2 v, float f) => new Vector2(v.x * f, v.y * f);
        public static Vector2 operator -(Vector2 v) => new Vector2(-v.x, -v.y);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z = 0) { this.x = x; this.y = y; this.z = z; }

        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 one => new Vector3(1, 1, 1);
        public static Vector3 up => new Vector3(0, 1, 0);
        public static Vector3 forward => new Vector3(0, 0, 1);
        public float magnitude => MathF.Sqrt(x * x + y * y + z * z);
        public Vector3 normalized => Normalize(this);

        public static Vector3 Normalize(Vector3 v) => v.magnitude > 1e-5f ? v * (1 / v.magnitude) : zero;
        public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;

        public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta)
        {
            Vector3 way = target - current;
            float length = way.magnitude;
            return length <= maxDistanceDelta || length == 0 ? target : current + way * (maxDistanceDelta / length);
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator -(Vector3 v) => new Vector3(-v.x, -v.y, -v.z);
        public static Vector3 operator *(Vector3 v, float f) => new Vector3(v.x * f, v.y * f, v.z * f);
        public static Vector3 operator *(float f, Vector3 v) => v * f;
    }

    // A turn about z alone, in degrees; every caller turns about z.
    public struct Quaternion
    {
        internal float degrees;

        public static Quaternion Euler(float x, float y, float z) => new Quaternion { degrees = z };
        public static Quaternion AngleAxis(float angle, Vector3 axis) => new Quaternion { degrees = angle * axis.z };
        // The z angle from -180 to 180.
        public Vector3 eulerAngles => new Vector3(0, 0, degrees - 360 * MathF.Round(degrees / 360));

        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion { degrees = a.degrees + b.degrees };

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            float cos = MathF.Cos(q.degrees * Mathf.Deg2Rad), sin = MathF.Sin(q.degrees * Mathf.Deg2Rad);
            return new Vector3(cos * v.x - sin * v.y, sin * v.x + cos * v.y, v.z);
        }
    }

    public static class Mathf
    {
        public const float Rad2Deg = 180 / MathF.PI;
        public const float Deg2Rad = MathF.PI / 180;
        public static float Atan2(float y, float x) => MathF.Atan2(y, x);
    }

    public static class Random
    {
        static System.Random source = new System.Random();

        public static void InitState(int seed) => source = new System.Random(seed);
        public static int Range(int min, int max) => source.Next(min, max);
        /// <summary>
        /// The result is always below max, while Unity's float Range can return max itself.
        /// </summary>
        public static float Range(float min, float max) => min + (float)source.NextDouble() * (max - min);
    }

    // No clamping: an alpha of 2 is the scripts' reveal marker.
    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }

        public static Color white => new Color(1, 1, 1);
        public static Color cyan => new Color(0, 1, 1);
    }

    public static class Time
    {
        internal static int frames;
        public static float time => frames * deltaTime;
        /// <summary>
        /// This is fixed at 1/60 s, while Unity measures each frame, so here sixty frames are
        /// always one second of game time.
        /// </summary>
        public static float deltaTime => 1 / 60f;
    }

    public enum KeyCode { A, D, S, W, Space, LeftShift }

    public static class Input
    {
        internal static HashSet<KeyCode> held = new HashSet<KeyCode>(), before = new HashSet<KeyCode>();

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => held.Contains(key) && !before.Contains(key);
        public static bool GetKeyUp(KeyCode key) => before.Contains(key) && !held.Contains(key);
    }
}
