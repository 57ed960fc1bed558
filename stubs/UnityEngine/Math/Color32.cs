// Stand-in for Unity's Color32 (the engine is not rebuilt): RGBA byte colour and its Color conversions.
using System;
using System.Globalization;

namespace UnityEngine
{
    [Serializable]
    public struct Color32 : IEquatable<Color32>
    {
        public byte r;
        public byte g;
        public byte b;
        public byte a;

        public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }

        public static Color32 LerpUnclamped(Color32 a, Color32 b, float t)
        {
            return new Color32(Channel(a.r + (b.r - a.r) * t), Channel(a.g + (b.g - a.g) * t),
                Channel(a.b + (b.b - a.b) * t), Channel(a.a + (b.a - a.a) * t));
        }

        // Truncates toward zero; values outside 0..255 (t outside 0..1) wrap.
        static byte Channel(float v) { return unchecked((byte)(int)v); }

        public static implicit operator Color32(Color c)
        {
            return new Color32(ToByte(c.r), ToByte(c.g), ToByte(c.b), ToByte(c.a));
        }

        static byte ToByte(float v) { return (byte)Mathf.Round(Mathf.Clamp01(v) * 255f); }

        public static implicit operator Color(Color32 c) { return new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f); }

        public bool Equals(Color32 other) { return r == other.r && g == other.g && b == other.b && a == other.a; }
        public override bool Equals(object other) { return other is Color32 c && Equals(c); }
        public override int GetHashCode() { return r | g << 8 | b << 16 | a << 24; }

        public override string ToString()
        {
            return "RGBA(" + r.ToString(CultureInfo.InvariantCulture) + ", " + g.ToString(CultureInfo.InvariantCulture) + ", "
                + b.ToString(CultureInfo.InvariantCulture) + ", " + a.ToString(CultureInfo.InvariantCulture) + ")";
        }
    }
}
