/*
 * Names of FileTarget settings that the file-target helper may set by name. The constants and
 * AllAttributes list the same 33 names, and the helper's constructor looks each entry of
 * AllAttributes up as a public instance property of FileTarget, so only names in the array can
 * ever be set.
 */
namespace LanroLia.Common.Log.Extenssions;

internal static class NLogFileTargetAttributes
{
    public const string NameAttr = "Name";

    public const string LayoutAttr = "Layout";

    public const string FileNameAttr = "FileName";

    public const string ArchiveFileNameAttr = "ArchiveFileName";

    public const string ArchiveEveryAttr = "ArchiveEvery";

    public const string ArchiveNumberingAttr = "ArchiveNumbering";

    public const string MaxArchiveFilesAttr = "MaxArchiveFiles";

    public const string ConcurrentWritesAttr = "ConcurrentWrites";

    public const string HeaderAttr = "Header";

    public const string FooterAttr = "Footer";

    public const string EncodingAttr = "Encoding";

    public const string LineEndingAttr = "LineEnding";

    /// <summary>
    /// ArchiveFileName, ArchiveNumbering, ArchiveAboveSize, ArchiveOldFileOnStartup,
    /// ArchiveDateFormat and MaxArchiveFiles are the six options ApplyLogRotate passes for a
    /// LogRotateInfo, written there as literals rather than through these constants.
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

    /// <summary>
    /// The array repeats the constants as literals, so a new constant takes effect only once its
    /// name is added here too. A name with no matching FileTarget property is logged as a warning
    /// and skipped; a property whose type the helper's converter does not handle is found but fails
    /// with InvalidOperationException when set.
    /// </summary>
    public static readonly string[] AllAttributes = new string[]
    {
        "Name", "Layout", "FileName", "ArchiveFileName", "ArchiveEvery", "ArchiveNumbering", "MaxArchiveFiles", "ConcurrentWrites", "Header", "Footer",
        "Encoding", "LineEnding", "ArchiveAboveSize", "ArchiveDateFormat", "ArchiveOldFileOnStartup", "ReplaceFileContentsOnEachWrite", "FileAttributes", "DeleteOldFileOnStartup", "EnableFileDelete", "CreateDirs",
        "OpenFileFlushTimeout", "OpenFileCacheTimeout", "OpenFileCacheSize", "ConcurrentWriteAttemptDelay", "ConcurrentWriteAttempts", "BufferSize", "AutoFlush", "KeepFileOpen", "ForceManaged", "EnableArchiveFileCompression",
        "CleanupFileName", "WriteFooterOnArchivingOnly", "WriteBom"
    };
}
