/*
 * Numbered stages that an operation reports as it advances. The values are explicit, so stored or
 * sent numbers keep their meaning.
 */
namespace LanroLia.Platform.Plugin.VSAManagement.DTO;

public enum DtoProgressStage
{
    OperationProgressStageNone = 0,
    OperationProgressStageStarted = 1,
    OperationProgressStagePreparing = 2,
    OperationProgressStageChangeUserPassword = 3,
    OperationProgressStageCreatePool = 4,
    OperationProgressStageCreateVirtualVolume = 5,
    OperationProgressStageExecuting = 6,
    OperationProgressStageFinalizing = 7,
    OperationProgressStageFinished = 8,
    /// <summary>
    /// Stages from 9 onward are numbered after Finished, so a test such as stage &gt;= Finished
    /// also matches them.
    /// </summary>
    OperationProgressStageCreatePrivilegedUser = 9,
    OperationProgressStageEditPrivilegedUser = 10,
    OperationProgressStageChangeTimeZoneSettings = 11,
    OperationProgressStageChangeHostNetworkSettings = 12
}
