// Stand-in for Mono.Android's Android.Graphics: colours and rectangles.
namespace Android.Graphics;

public struct Color : IEquatable<Color>
{
    readonly int _argb;

    public Color(int argb) => _argb = argb;

    public Color(byte r, byte g, byte b, byte a) => _argb = (a << 24) | (r << 16) | (g << 8) | b;

    public byte A => (byte)(_argb >> 24);
    public byte R => (byte)(_argb >> 16);
    public byte G => (byte)(_argb >> 8);
    public byte B => (byte)_argb;

    public int ToArgb() => _argb;

    public bool Equals(Color other) => _argb == other._argb;
    public override bool Equals(object? obj) => obj is Color c && Equals(c);
    public override int GetHashCode() => _argb;
    public static bool operator ==(Color a, Color b) => a.Equals(b);
    public static bool operator !=(Color a, Color b) => !a.Equals(b);
    public override string ToString() => $"#{unchecked((uint)_argb):X8}";
}

public class Rect : Java.Lang.Object
{
    public Rect() { }

    public Rect(int left, int top, int right, int bottom)
    {
        Left = left; Top = top; Right = right; Bottom = bottom;
    }

    public int Left { get; set; }
    public int Top { get; set; }
    public int Right { get; set; }
    public int Bottom { get; set; }

    public void Set(Rect src)
    {
        Left = src.Left; Top = src.Top; Right = src.Right; Bottom = src.Bottom;
    }
}
