/*
 * Converts text to and from Base64 through Convert, using the given Encoding or UTF-8 when none is
 * passed; a value round-trips only if both calls use the same encoding.
 */
using System;
using System.Text;

namespace LanroLia.Utils
{
    public static class Base64Helpers
    {
        public static string Base64Encode(string plainText, Encoding encodingType = null)
        {
            var plainTextBytes =
                encodingType == null
                    ? Encoding.UTF8.GetBytes(plainText)
                    : encodingType.GetBytes(plainText);

            return Convert.ToBase64String(plainTextBytes);
        }

        public static string Base64Decode(string base64EncodedData, Encoding encodingType = null)
        {
            // Input that is not valid Base64 throws FormatException here.
            var base64EncodedBytes = Convert.FromBase64String(base64EncodedData);

            return encodingType != null
                ? encodingType.GetString(base64EncodedBytes)
                : Encoding.UTF8.GetString(base64EncodedBytes);
        }
    }
}
