namespace LanroLia.Common.DTO.Appliance
{
    /// <summary>
    /// The log level of the platform's logs.
    /// </summary>
    public class DtoLogSettings
    {
        public int LogLevel { get; set; }
    }
}
