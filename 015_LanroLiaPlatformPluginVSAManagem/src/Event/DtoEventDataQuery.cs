/*
 * Query for events in a UTC time window, filtered by log names and resource name; the array and
 * the name start null.
 */
using System;
using LanroLia.DTO;

namespace LanroLia.Platform.Plugin.VSAManagement.DTO.Event;

public class DtoEventDataQuery : DtoBase
{
    public DateTime StartTimeUtc { get; set; }
    
    public DateTime EndTimeUtc { get; set; }
    
    public string[] LogNames { get; set; }
    
    public string ResourceName { get; set; }
}
