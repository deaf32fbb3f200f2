/*
 * Marks a property with a bin name for Aerospike and checks the name once, in the constructor,
 * throwing ArgumentException if it is blank, too long or holds a colon or semicolon.
 */
using System.Text;

namespace LanroLia.DTO.Annotations
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public sealed class AerospikePropertyNameAttribute : Attribute
    {
        // https://aerospike.com/docs/client/csharp/usage/data_types/bins_records.html#bin-types
        public static readonly int MaxNameLength = 15;

        private static readonly char[] s_reservedChars = new[] { ':', ';' };

        public AerospikePropertyNameAttribute(string name)
        {
            // Validation runs before the assignment, so a bad name throws and Name is never set.
            ValidateName(name);
            Name = name;
        }

        public string Name { get; }

        private static void ValidateName(string name)
        {
            if (string.IsNullOrWhiteSpace(name))
                throw new ArgumentException("Name is null or empty.", nameof(name));

            // Length is measured in ASCII bytes, so a 16-character name gives 16 bytes, exceeds 15
            // and throws.
            if (Encoding.ASCII.GetByteCount(name) > MaxNameLength)
                throw new ArgumentException($"The maximum name length must not exceed {MaxNameLength} ASCII characters.", nameof(name));

            if (name.IndexOfAny(s_reservedChars) >= 0)
                throw new ArgumentException($"Name contains any of the reserved characters: .{string.Join(", ", s_reservedChars)}", nameof(name));
        }
    }
}
