/*
 * Connection settings: address, port, namespace and set, plus separate write and read policies.
 */
using LanroLia.DTO;

namespace LanroLia.Performance.Client.DTO;

public sealed class DtoPerformanceClientSettings : DtoBase
{
    public string Ip { get; set; }
    
    public short Port { get; set; }
    
    public string Namespace { get; set; }
    
    public string Set { get; set; }
    
    public DtoPolicySettings WritePolicy { get; set; }
    
    public DtoPolicySettings ReadPolicy { get; set; }

    /// <summary>
    /// Both policies are created here, so they start with the DtoPolicySettings defaults instead of
    /// null.
    /// </summary>
    public DtoPerformanceClientSettings()
    {
        WritePolicy = new DtoPolicySettings();
        ReadPolicy = new DtoPolicySettings();
    }
}
