/*
 * Formats byte or bit counts as scaled values with unit labels and ratios as percentages. It also
 * converts gigabytes to bytes, joins two 32-bit halves into a 64-bit value and resolves types by
 * name. The scale order is floor(log of the count in the given base), and the same order picks
 * both the divisor and the label, so value and label stay in step. The unit enum only chooses the
 * label list; no conversion between bits and bytes happens.
 */
using System;
using System.Collections.Generic;

namespace LanroLia.Library.Utils
{
    public static class ValueConvertor
    {
        public enum DigitalInformationUnit
        {
            bits,
            bytes
        }

        /// <summary>
        /// The index is the order: 0 is plain units and each step up is one power of the base. Each
        /// list holds 9 labels, so the order must stay within 0 to 8.
        /// </summary>
        static List<string> labelsInBytes = new List<string> { "B", "KB", "MB", "GB", "TB", "PB", "EB", "ZB", "YB" };
        static List<string> labelsInBits = new List<string> { "b", "Kb", "Mb", "Gb", "Tb", "Pb", "Eb", "Zb", "Yb" };

        public static Type GetType(string typeName)
        {
            // Without an assembly-qualified name, Type.GetType finds only types in the calling
            // assembly and the core library, so every loaded assembly is tried next. Returns null
            // when no assembly has the type.
            var type = Type.GetType(typeName);
            if (type != null)
                return type;

            foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
            {
                type = a.GetType(typeName);
                if (type != null)
                    return type;
            }
            return null;
        }

        public static ulong GbToBytes(long sizeInGb)
        {
            // Multiplies by 1024 three times: 2 gives 2147483648.
            return (ulong)(sizeInGb * 1024 * 1024 * 1024);
        }
        public static string ConvertToCapacityWithUnitsAndReturnString(ulong inputBytes, int baseSize, DigitalInformationUnit units)
        {
            var labels = units == DigitalInformationUnit.bits ? labelsInBits : labelsInBytes;
            var order = 0;
            // The log of 0 is negative infinity, so zero keeps order 0 and gives "0B".
            if (inputBytes != 0)
                order = (int)Math.Floor(Math.Log(inputBytes, baseSize));
            // Example: 1536 with base 1024 gives order 1, then 1.5, so the result is "1.5KB".
            return ConvertToCapacity(inputBytes, baseSize).ToString() + labels[order];
        }

        public static string GetValueUnits(ulong inputBytes, DigitalInformationUnit units)
        {
            // Always uses 1024, whatever base the value was scaled with.
            double baseSize = 1024;
            var order = 0;
            var labels = units == DigitalInformationUnit.bits ? labelsInBits : labelsInBytes;

            if (inputBytes != 0)
                order = (int)Math.Floor(Math.Log(inputBytes, baseSize));

            return labels[order];
        }

        public static double ConvertToCapacity(ulong inputBytes, int baseSize)
        {
            int decimalPlaces = 2;

            if (inputBytes > 0)
            {
                var order = (int)Math.Floor(Math.Log(inputBytes, baseSize));
                return Math.Round(inputBytes / Math.Pow(baseSize, order), decimalPlaces);
            }

            return 0;
        }

        /// <summary>
        /// The caller fixes the order: 1536 with order 2 and base 1024 is about 0.00146, which
        /// rounds to 0.
        /// </summary>
        public static double ConvertToCapacity(ulong inputBytes, int order, int baseSize)
        {
            int decimalPlaces = 2;

            if (inputBytes > 0)
            {
                return Math.Round(inputBytes / Math.Pow(baseSize, order), decimalPlaces);
            }

            return 0;
        }

        public static string ConvertToPercentsAndReturnString(ulong numerator, ulong denominator)
        {
            int decimalPlaces = 0;

            if (denominator != 0)
            {
                // 1 of 3 gives "33%". A zero denominator gives "0 %", with a space.
                return Math.Round((double)numerator / denominator * 100, decimalPlaces).ToString() + "%";
            }

            return "0 %";
        }

        public static double ConvertToPercents(ulong numerator, ulong denominator)
        {
            int decimalPlaces = 2;

            if (denominator != 0)
            {
                // 1 of 3 gives 33.33; a zero denominator gives 0.
                return Math.Round((double)numerator / denominator * 100, decimalPlaces);
            }

            return 0;
        }

        public static long ConvertFrom32BitTo64(uint sizeHigh, uint sizeLow)
        {
            // Shifts the high word into the upper 32 bits: high 1 and low 5 give 4294967301. A
            // high word with its top bit set gives a negative result.
            return ((long)sizeHigh << 32) | (long)(sizeLow);
        }
    }
}
