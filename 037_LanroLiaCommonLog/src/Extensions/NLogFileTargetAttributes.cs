/*
 * Lists the FileTarget property names that log rotation options may use, as string constants plus
 * one array of all of them.
 */
namespace LanroLia.Common.Log.Extensions
{
    internal static class NLogFileTargetAttributes
    {
        /// <summary>
        /// NLogFileTargetHelper walks this array in its constructor to build its property cache, so
        /// an option is usable only if it appears here and FileTarget has a matching property. The
        /// entries are constants, resolved at compile time, so the array never picks up null values
        /// from field initialization order.
        /// </summary>
        public static readonly string[] AllAttributes = new[]
        {
            NameAttr,
            LayoutAttr,
            FileNameAttr,
            ArchiveFileNameAttr,
            ArchiveEveryAttr,
            ArchiveNumberingAttr,
            MaxArchiveFilesAttr,
            ConcurrentWritesAttr,
            HeaderAttr,
            FooterAttr,
            EncodingAttr,
            LineEndingAttr,
            ArchiveAboveSizeAttr,
            ArchiveDateFormatAttr,
            ArchiveOldFileOnStartupAttr,
            ReplaceFileContentsOnEachWriteAttr,
            FileAttributesAttr,
            DeleteOldFileOnStartupAttr,
            EnableFileDeleteAttr,
            CreateDirsAttr,
            OpenFileFlushTimeoutAttr,
            OpenFileCacheTimeoutAttr,
            OpenFileCacheSizeAttr,
            NetworkWritesAttr,
            ConcurrentWriteAttemptDelayAttr,
            ConcurrentWriteAttemptsAttr,
            BufferSizeAttr,
            AutoFlushAttr,
            KeepFileOpenAttr,
            ForceManagedAttr,
            EnableArchiveFileCompressionAttr,
            CleanupFileNameAttr,
            WriteFooterOnArchivingOnlyAttr,
            WriteBomAttr
        };

        /// <summary>
        /// Each value must match a FileTarget property name, ignoring case, for the reflection
        /// lookup to find it, and the helper's cache uses these strings as keys.
        /// </summary>
        public const string NameAttr = "Name";
        public const string LayoutAttr = "Layout";
        public const string FileNameAttr = "FileName";

        /// <summary>
        /// Archive options are set like all others: each string value is converted to the matching
        /// property's type, so that type must be one ConvertValueToType handles, or setting the
        /// option throws.
        /// </summary>
        public const string ArchiveFileNameAttr = "ArchiveFileName";
        public const string ArchiveEveryAttr = "ArchiveEvery";
        public const string ArchiveNumberingAttr = "ArchiveNumbering";
        public const string MaxArchiveFilesAttr = "MaxArchiveFiles";

        public const string ConcurrentWritesAttr = "ConcurrentWrites";

        public const string HeaderAttr = "Header";
        public const string FooterAttr = "Footer";

        /// <summary>
        /// Encoding and LineEnding have their own branches in ConvertValueToType: an encoding name
        /// goes to Encoding.GetEncoding, and a mode name goes to LineEndingMode.FromString.
        /// </summary>
        public const string EncodingAttr = "Encoding";
        public const string LineEndingAttr = "LineEnding";
        /// <summary>
        /// When the property is a long, the value must be a plain integer string, which
        /// Convert.ToInt64 parses.
        /// </summary>
        public const string ArchiveAboveSizeAttr = "ArchiveAboveSize";
        public const string ArchiveDateFormatAttr = "ArchiveDateFormat";
        public const string ArchiveOldFileOnStartupAttr = "ArchiveOldFileOnStartup";
        public const string ReplaceFileContentsOnEachWriteAttr = "ReplaceFileContentsOnEachWrite";
        public const string FileAttributesAttr = "FileAttributes";
        public const string DeleteOldFileOnStartupAttr = "DeleteOldFileOnStartup";
        public const string EnableFileDeleteAttr = "EnableFileDelete";
        public const string CreateDirsAttr = "CreateDirs";
        public const string OpenFileFlushTimeoutAttr = "OpenFileFlushTimeout";
        public const string OpenFileCacheTimeoutAttr = "OpenFileCacheTimeout";
        public const string OpenFileCacheSizeAttr = "OpenFileCacheSize";
        public const string NetworkWritesAttr = "NetworkWrites";
        public const string ConcurrentWriteAttemptDelayAttr = "ConcurrentWriteAttemptDelay";
        public const string ConcurrentWriteAttemptsAttr = "ConcurrentWriteAttempts";
        public const string BufferSizeAttr = "BufferSize";
        public const string AutoFlushAttr = "AutoFlush";
        public const string KeepFileOpenAttr = "KeepFileOpen";
        public const string ForceManagedAttr = "ForceManaged";
        public const string EnableArchiveFileCompressionAttr = "EnableArchiveFileCompression";
        public const string CleanupFileNameAttr = "CleanupFileName";
        public const string WriteFooterOnArchivingOnlyAttr = "WriteFooterOnArchivingOnly";
        public const string WriteBomAttr = "WriteBom";
    }
}
