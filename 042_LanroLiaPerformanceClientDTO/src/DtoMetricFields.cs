/*
 * Empty base that TFields in DtoMetricBase must derive from.
 */
using LanroLia.DTO;

namespace LanroLia.Performance.Client.DTO;

public abstract class DtoMetricFields : DtoBase
{
   
}
