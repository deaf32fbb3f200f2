// Stand-in for the Carbon.Color package (not served): parses rgb()/rgba()/#hex colours and writes
// them back in one normal form (#rrggbb when opaque, rgba(r, g, b, a) otherwise).
using System.Globalization;
using System.Linq;

namespace Carbon.Color
{
    public readonly struct Rgba32
    {
        public Rgba32(byte r, byte g, byte b, byte a = 255)
        {
            R = r;
            G = g;
            B = b;
            A = a;
        }

        public byte R { get; }
        public byte G { get; }
        public byte B { get; }
        public byte A { get; }

        public static Rgba32 Parse(string text)
        {
            text = (text ?? throw new ArgumentNullException(nameof(text))).Trim();

            if (text.StartsWith("#"))
            {
                var hex = text.Substring(1);
                if (hex.Length == 3)
                    hex = string.Concat(hex.Select(c => new string(c, 2)));
                if (hex.Length != 6 && hex.Length != 8)
                    throw new FormatException($"Invalid color '{text}'.");

                var v = Convert.ToUInt32(hex, 16);
                return hex.Length == 6
                    ? new Rgba32((byte)(v >> 16), (byte)(v >> 8), (byte)v)
                    : new Rgba32((byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v);
            }

            var open = text.IndexOf('(');
            var name = open > 0 ? text.Substring(0, open).Trim().ToLowerInvariant() : null;
            if ((name != "rgb" && name != "rgba") || !text.EndsWith(")"))
                throw new FormatException($"Invalid color '{text}'.");

            var args = text.Substring(open + 1, text.Length - open - 2)
                .Split(new[] { ',', ' ', '/' }, StringSplitOptions.RemoveEmptyEntries);
            if (args.Length != 3 && args.Length != 4)
                throw new FormatException($"Invalid color '{text}'.");

            byte Channel(string s) => s.EndsWith("%")
                ? (byte)Math.Round(Math.Clamp(double.Parse(s.TrimEnd('%'), CultureInfo.InvariantCulture), 0, 100) * 2.55)
                : (byte)Math.Clamp(Math.Round(double.Parse(s, CultureInfo.InvariantCulture)), 0, 255);

            byte alpha = 255;
            if (args.Length == 4)
            {
                var a = args[3].EndsWith("%")
                    ? double.Parse(args[3].TrimEnd('%'), CultureInfo.InvariantCulture) / 100
                    : double.Parse(args[3], CultureInfo.InvariantCulture);
                alpha = (byte)Math.Round(Math.Clamp(a, 0, 1) * 255);
            }

            return new Rgba32(Channel(args[0]), Channel(args[1]), Channel(args[2]), alpha);
        }

        public override string ToString()
        {
            if (A == 255)
                return $"#{R:x2}{G:x2}{B:x2}";

            return string.Format(CultureInfo.InvariantCulture, "rgba({0}, {1}, {2}, {3})", R, G, B, Math.Round(A / 255d, 2));
        }
    }
}
