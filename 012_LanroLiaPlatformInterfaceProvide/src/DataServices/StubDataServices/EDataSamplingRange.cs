/*
 * Lists data sampling ranges, with SamplingNone set explicitly to zero and the rest numbered
 * upward from 1.
 */
namespace LanroLia.Platform.InterfaceProvider.VSAManagement.DataServices.StubDataServices
{
    public enum EDataSamplingRange
    {
        SamplingNone = 0,
        SamplingMinute,
        SamplingHour,
        SamplingDay,
        SamplingMonth,
        /// <summary>
        /// SamplingSecond is 5, after SamplingMonth at 4, so numeric order does not follow range
        /// size.
        /// </summary>
        SamplingSecond
    }
}
