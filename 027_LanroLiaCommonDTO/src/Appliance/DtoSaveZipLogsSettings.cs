using LanroLia.DTO;

namespace LanroLia.Common.DTO.Appliance
{
    /// <summary>
    /// Where and how to pack the logs into a zip file.
    /// </summary>
    public class DtoSaveZipLogsSettings : DtoBase
    {
        public int ApiPort { get; set; }
        public bool IsHttps { get; set; }
        public string DestinationZipLogsPath { get; set; }
        public string ExternalScriptPath { get; set; }
        public string ExternalScriptArgs { get; set; }
        public string LogsZipFilePath { get; set; }
    }
}
