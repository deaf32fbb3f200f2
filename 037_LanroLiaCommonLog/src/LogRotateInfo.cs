namespace LanroLia.Common.Log
{
    /// <summary>
    /// The archive (rotation) settings of a file target, as strings; a null value means "not set".
    /// </summary>
    public class LogRotateInfo
    {
        public string ArchiveFileName { get; set; }
        public string ArchiveNumbering { get; set; }
        public string ArchiveAboveSize { get; set; }
        public string ArchiveOldFileOnStartup { get; set; }
        public string ArchiveDateFormat { get; set; }
        public string MaxArchiveFiles { get; set; }
    }
}
