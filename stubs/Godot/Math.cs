// Stand-in for the Godot 3 engine's C# API: Vector2, Rect2, Color and Mathf.
using System;
using System.Globalization;

namespace Godot
{
    public struct Vector2 : IEquatable<Vector2>
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public Vector2(Vector2 v)
        {
            x = v.x;
            y = v.y;
        }

        public static Vector2 Zero => new Vector2(0, 0);

        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
        public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
        public static Vector2 operator *(Vector2 a, Vector2 b) => new Vector2(a.x * b.x, a.y * b.y);
        public static Vector2 operator *(Vector2 a, float s) => new Vector2(a.x * s, a.y * s);
        public static Vector2 operator /(Vector2 a, Vector2 b) => new Vector2(a.x / b.x, a.y / b.y);
        public static Vector2 operator /(Vector2 a, float s) => new Vector2(a.x / s, a.y / s);
        public static bool operator ==(Vector2 a, Vector2 b) => a.Equals(b);
        public static bool operator !=(Vector2 a, Vector2 b) => !a.Equals(b);

        public bool Equals(Vector2 other) => x == other.x && y == other.y;
        public override bool Equals(object obj) => obj is Vector2 tmpOther && Equals(tmpOther);
        public override int GetHashCode() => x.GetHashCode() ^ (y.GetHashCode() * 397);
        public override string ToString() => $"({x}, {y})";
    }

    public struct Rect2
    {
        public Vector2 Position { get; set; }
        public Vector2 Size { get; set; }

        public Rect2(float x, float y, float width, float height)
        {
            Position = new Vector2(x, y);
            Size = new Vector2(width, height);
        }
    }

    public struct Color
    {
        internal float r;
        internal float g;
        internal float b;
        internal float a;

        public Color(float r, float g, float b, float a = 1)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        /// <summary>
        /// Reads "#rrggbb" or, with alpha first as ToHtml writes it, "#aarrggbb".
        /// </summary>
        public Color(string code)
        {
            var tmpHex = code.TrimStart('#');
            float Part(int inIndex) => int.Parse(tmpHex.Substring(inIndex, 2), NumberStyles.HexNumber) / 255f;
            var tmpOffset = tmpHex.Length == 8 ? 2 : 0;
            a = tmpHex.Length == 8 ? Part(0) : 1;
            r = Part(tmpOffset);
            g = Part(tmpOffset + 2);
            b = Part(tmpOffset + 4);
        }

        public string ToHtml(bool includeAlpha = true)
        {
            string Hex(float inValue) => ((int)Math.Round(Math.Clamp(inValue, 0, 1) * 255)).ToString("x2");
            return (includeAlpha ? Hex(a) : "") + Hex(r) + Hex(g) + Hex(b);
        }
    }

    public static class Mathf
    {
        public static float InverseLerp(float from, float to, float weight)
        {
            return (weight - from) / (to - from);
        }
    }
}
