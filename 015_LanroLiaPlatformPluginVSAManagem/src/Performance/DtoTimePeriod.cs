/*
 * Time spans for performance data; NotUsed is zero, so an unset period reads as NotUsed.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
namespace LanroLia.Platform.Plugin.VSAManagement.DTO.Performance;

public enum DtoTimePeriod
{
    NotUsed = 0,
    Instant,
    Live,
    Hour,
    Day,
    Week,
    Month,
    Year,
    FortyMinutes,
    Real
}
