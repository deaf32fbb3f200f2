/*
 * Defines the numbered stages of a long operation and the event data an operation's progress hands
 * to listeners, copied from OperationProgress when it reports.
 */
using System;
using System.Diagnostics;
using LanroLia.Platform.Plugin.NirvanaSetupWizard.OperationProgress;

namespace LanroLia.Platform.Plugin.VSAManagement.OperationProgress
{
    /// <summary>
    /// The stages a long operation goes through, in the order and numbering of DtoProgressStage.
    /// </summary>
    public enum ProgressStage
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
        /// Stages 9 to 12 are numbered after Finished, so comparing numeric values against Finished
        /// does not tell whether an operation has ended.
        /// </summary>
        OperationProgressStageCreatePrivilegedUser = 9,
        OperationProgressStageEditPrivilegedUser = 10,
        OperationProgressStageChangeTimeZoneSettings = 11,
        OperationProgressStageChangeHostNetworkSettings = 12
    }

    /// <summary>
    /// The state of an operation's progress when it reports.
    /// </summary>
    public class OperationProgressEventArgs : EventArgs
    {
        public uint PercentComplete { get; }
        public ProgressStage Stage { get; }
        public Stopwatch TaskStopwatch { get; }
        public TimeSpan? TimeEstimated { get; }

        /// <summary>
        /// The constructor snapshots the values at report time, except TaskStopwatch, which is the
        /// same Stopwatch object, so its elapsed time can change after the event is raised.
        /// </summary>
        public OperationProgressEventArgs(OperationProgress<OperationProgressEventArgs> progress)
        {
            PercentComplete = progress.PercentComplete;
            Stage = progress.Stage;
            TaskStopwatch = progress.TaskStopwatch;
            TimeEstimated = progress.TimeEstimated;
        }
    }
}
