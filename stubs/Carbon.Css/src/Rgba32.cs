// Stand-in for the Carbon.Color package (not served): parses rgb()/rgba() colours and writes them
// back in one normal form (#rrggbb when opaque, rgba(r, g, b, a) otherwise).
using System.Globalization;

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

            var open = text.IndexOf('(');
            var name = open > 0 ? text.Substring(0, open).Trim().ToLowerInvariant() : null;
            if ((name != "rgb" && name != "rgba") || !text.EndsWith(")"))
                throw new FormatException($"Invalid color '{text}'.");

            var args = text.Substring(open + 1, text.Length - open - 2)
                .Split(new[] { ',', ' ', '/' }, StringSplitOptions.RemoveEmptyEntries);
            if (args.Length != 3 && args.Length != 4)
                throw new FormatException($"Invalid color '{text}'.");

            byte Channel(string s) => (byte)Math.Clamp(Math.Round(double.Parse(s, CultureInfo.InvariantCulture)), 0, 255);

            var alpha = args.Length == 4
                ? (byte)Math.Round(Math.Clamp(double.Parse(args[3], CultureInfo.InvariantCulture), 0, 1) * 255)
                : (byte)255;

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
