using System;
using System.Text.RegularExpressions;

namespace LanroLia.Utils
{
    public static class DateTimeHelper
    {
        /// <summary>
        /// Parse any string representation of Unix Time (utc based timestamp), interpretted as milliseconds since Unix epoch should the length of the string
        /// exceed 10 characters, otherwise interpretted as seconds. Note will return Utc for DateTimeKind.
        /// </summary>
        public static bool TryParseUnixTime(string utcTime, out DateTime dateTime)
        {
            long utcTimeLng;
            if (long.TryParse(utcTime, out utcTimeLng))
            {
                // The string length picks the unit, not the size of the number. "1700000000" is
                // read as seconds and "1700000000000" as milliseconds. A sign or leading zero
                // counts toward the length.
                dateTime = utcTime.Length > 10
                    ? ParseUnixTimeMilliseconds(utcTimeLng)
                    : ParseUnixTimeSeconds(utcTimeLng);
                return true;
            }

            // On failure the out value is DateTime.MinValue.
            dateTime = DateTime.MinValue;
            return false;
        }

        /// <summary>
        /// Parses a PowerShell serialized date of the form /Date(value)/ into Unix time in seconds.
        /// Values longer than 10 digits are interpreted as milliseconds and converted to seconds.
        /// </summary>
        public static bool TryParsePowershellTimeToUnix(string powershellUtcTime, out long utcTime)
        {
            // Only unsigned digits inside /Date(...)/ match. A value with an offset, such as
            // /Date(123+0100)/, does not match.
            Regex re = new Regex(@"/Date\(([0-9]+)\)/");
            Match m = re.Match(powershellUtcTime);

            if (m.Success && m.Groups.Count > 1)
            {
                var dateTimeString = m.Groups[1].Value;
                long retTime;

                if (long.TryParse(dateTimeString, out retTime))
                {
                    if (dateTimeString.Length > 10)
                    {
                        // Integer division drops the sub-second part, e.g. 1700000000123 becomes
                        // 1700000000.
                        retTime /= 1000;
                    }

                    utcTime = retTime;
                    return true;
                }
            }

            utcTime = 0;
            return false;
        }

        public static bool TryParsePowershellTime(string powershellUtcTime, out DateTime dateTime)
        {
            Regex re = new Regex(@"/Date\(([0-9]+)\)/");
            Match m = re.Match(powershellUtcTime);

            if (m.Success && m.Groups.Count > 1)
            {
                DateTime retTime;
                // The same length rule as in TryParseUnixTime chooses seconds or milliseconds.
                if (TryParseUnixTime(m.Groups[1].Value, out retTime))
                {
                    //retTime is already in UTC due to the conversion factor applied to the Powershell parameter above
                    dateTime = retTime;
                    return true;
                }
            }

            dateTime = DateTime.MinValue;
            return false;
        }

        public static DateTime ParseUnixTimeMilliseconds(long utcTime)
        {
            // DateTimeOffset.DateTime has Unspecified kind. Rebuilding it from the ticks marks it
            // as Utc.
            DateTime retTime = DateTimeOffset.FromUnixTimeMilliseconds(utcTime).DateTime;
            return new DateTime(retTime.Ticks, DateTimeKind.Utc);
        }

        public static DateTime ParseUnixTimeSeconds(long utcTime)
        {
            var retTime = DateTimeOffset.FromUnixTimeSeconds(utcTime).DateTime;
            return new DateTime(retTime.Ticks, DateTimeKind.Utc);
        }

        public static long ToUnixTimeSeconds(this DateTime utcTime)
        {
            // DateTimeOffset treats Unspecified as local time, so pass Utc values to avoid an
            // offset shift.
            return new DateTimeOffset(utcTime).ToUnixTimeSeconds();
        }

        public static long ToUnixTimeMilliseconds(this DateTime utcTime)
        {
            return new DateTimeOffset(utcTime).ToUnixTimeMilliseconds();
        }

        public static string ToISOString(this DateTime utcTime)
        {
            // Z is copied as a literal and no conversion is done, so the value must already be
            // UTC.
            return utcTime.ToString("yyyy-MM-dd'T'HH:mm:ssZ");
        }

        /// <summary>
        /// Parses a UTC offset "+hh:mm", "+hhmm" or "+hh" (the sign is required), e.g. "+02:00" or "-0530".
        /// </summary>
        public static TimeSpan ParseUtcOffset(string utcOffset)
        {
            var m = Regex.Match(utcOffset?.Trim() ?? "", @"^([+-])(\d{2}):?(\d{2})?$");
            if (!m.Success)
                throw new FormatException($"Invalid UTC offset '{utcOffset}'.");
            var offset = new TimeSpan(int.Parse(m.Groups[2].Value), m.Groups[3].Success ? int.Parse(m.Groups[3].Value) : 0, 0);
            return m.Groups[1].Value == "-" ? offset.Negate() : offset;
        }
    }
}
