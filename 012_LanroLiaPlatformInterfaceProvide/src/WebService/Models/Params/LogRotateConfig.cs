/*
 * Log rotation settings for archive name, numbering, size threshold, startup archiving, date
 * format and archive count; no value is parsed or checked here, so numeric ones such as
 * maxArchiveFiles arrive as text.
 */
using System;
using System.Runtime.Serialization;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models.Params
{
  [Serializable]
  [DataContract]
  public class LogRotateConfig
  {
    [DataMember(Name = "archiveFileName")]
    public string ArchiveFileName { get; set; }

    [DataMember(Name = "archiveNumbering")]
    public string ArchiveNumbering { get; set; }

    [DataMember(Name = "archiveAboveSize")]
    public string ArchiveAboveSize { get; set; }

    [DataMember(Name = "archiveOldFileOnStartup")]
    public string ArchiveOldFileOnStartup { get; set; }

    [DataMember(Name = "archiveDateFormat")]
    public string ArchiveDateFormat { get; set; }

    [DataMember(Name = "maxArchiveFiles")]
    public string MaxArchiveFiles { get; set; }
  }
}
