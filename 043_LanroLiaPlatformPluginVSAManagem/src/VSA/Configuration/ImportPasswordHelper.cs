/*
 * Overwrites the password-hash field of one user's line in the system shadow file, and rewrites
 * the file only when a matching line is found.
 */
using NLog;


namespace LanroLia.Platform.Plugin.VSAManagement.VSA.Configuration
{
    internal static class ImportPasswordHelper
    {
        private const string ShadowFile = "/etc/shadow";
        private static readonly NLog.ILogger _logger = LogManager.GetCurrentClassLogger();
        private static readonly char[] ShadowFieldBreakChars = { ':', '\r', '\n' };

        public static void UpdatePasswordHash(string username, string hash)
        {
            // A colon or line break would split the entry into extra fields or lines; null values
            // pass these checks.
            if (username != null && username.IndexOfAny(ShadowFieldBreakChars) >= 0)
            {
                throw new ArgumentException("User name contains characters not allowed in a shadow entry.", nameof(username));
            }

            if (hash != null && hash.IndexOfAny(ShadowFieldBreakChars) >= 0)
            {
                throw new ArgumentException("Password hash contains characters not allowed in a shadow entry.", nameof(hash));
            }

            var lines = File.ReadAllLines(ShadowFile);
            var convigured = false;

            for (int line = 0; line < lines.Length; line++)
            {
                string lineText = lines[line];
                // Only the first line starting with "name:" changes. For example,
                // "user1:OLD:19000:0:99999:7:::" becomes "user1:NEW:19000:0:99999:7:::", with all
                // other fields kept.
                if (!string.IsNullOrEmpty(lineText) && lineText.StartsWith(username + ":"))
                {
                    _logger.Info("Configure user password hash [ username: " + username + "]");
                    convigured = true;

                    var words = lineText.Split(':');
                    words[1] = hash;

                    lines[line] = string.Join(":", words);
                    break;
                }
            }

            // With no matching user the file is left untouched and no error is raised.
            if (convigured)
            {
                File.WriteAllLines(ShadowFile, lines);
            }
        }
    }
}
