/*
 * Per-operation policy values. SocketTimeoutMs starts at 30000, RecordTtl and the other integers
 * at zero, and SendKey at false.
 */
using LanroLia.DTO;

namespace LanroLia.Performance.Client.DTO;

public sealed class DtoPolicySettings : DtoBase
{
    public int RecordTtl { get; set; }

    public int SocketTimeoutMs { get; set; } = 30000;
    
    public int TotalTimeoutMs { get; set; } = 0;
    
    public int MaxRetries { get; set; } = 0;
    
    public int SleepBetweenRetriesMs { get; set; } = 0;
    
    public bool SendKey { get; set; }
}
