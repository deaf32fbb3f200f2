namespace LanroLia.Common.DTO.Appliance
{
    /// <summary>
    /// The log level of the platform's logs.
    /// </summary>
    public class DtoLogSettings : LanroLia.DTO.DtoBase
    {
        public int LogLevel { get; set; }
    }
}
