/*
 * Query carrying the time period for performance data; Period is a public field rather than a
 * property.
 */
using LanroLia.Common.Data.Model;
using System.Runtime.Serialization;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.WebService.Models.Performance
{
  public class PerformanceDataQuery : ModelObject
  {
    [DataMember(Name = "period")]
    public TimePeriod Period;
  }
}
