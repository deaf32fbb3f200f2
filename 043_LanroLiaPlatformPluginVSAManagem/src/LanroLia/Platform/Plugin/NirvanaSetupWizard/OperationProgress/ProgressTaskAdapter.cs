/*
 * Acts as the IProgress sink of a running command and converts the command's percent into a
 * position inside one stage's percent band. It then passes that position to
 * OperationProgress.ReportStageProgress as an absolute value.
 */
using System;
using System.Threading.Tasks;
using LanroLia.Common.Task;
using LanroLia.Common.Command;
using LanroLia.Common.DTO;
using LanroLia.Platform.Plugin.VSAManagement.OperationProgress;
using NLog;

namespace LanroLia.Platform.Plugin.NirvanaSetupWizard.OperationProgress
{
    /// <summary>
    /// Adapter for Task Progress, for reporting properly.
    /// </summary>
    class ProgressTaskAdapter : IProgress<ITaskProgress>
    {
        /// <summary>
        /// Used only in the trace message.
        /// </summary>
        private ProgressStage _stage;

        private uint _lowLimit;
        private uint _hiLimit;

        private OperationProgress _operationProgress;

        NLog.ILogger _logger = NLog.LogManager.GetCurrentClassLogger();

        public ProgressTaskAdapter(ProgressStage stage, OperationProgress operationProgress, uint lowLimit, uint hiLimit)
        {
            _stage = stage;
            _operationProgress = operationProgress;
            _lowLimit = lowLimit;
            _hiLimit = hiLimit;
        }

        public void Report(ITaskProgress value)
        {
            // Only a CommandProgress carrying a DtoCommandProgress is accepted. Anything else
            // throws NotSupportedException back to the command that reported.
            var taskProgress = value as CommandProgress;
            if (taskProgress == null)
            {
                throw new NotSupportedException("Task progress type is not supported: " + value.GetType().FullName);
            }

            var dtoProgress = taskProgress.GetDtoProgress();

            var progress = dtoProgress as DtoCommandProgress;
            if (progress == null)
            {
                throw new NotSupportedException("Task DtoProgress type is not supported: " + dtoProgress.GetType().FullName);
            }

            _logger.Trace($"Report stage progress: [Stage: '{Enum.GetName(typeof(ProgressStage), _stage)}', Progress: {progress?.PercentComplete}");

            // Example: 50 percent with limits 10 and 50 gives 50 * 40 / 100 + 10 = 30.
            long currentStageProgress = progress.PercentComplete * (_hiLimit - _lowLimit) / 100 + _lowLimit; // normalize according to limits.

            _operationProgress.ReportStageProgress(currentStageProgress);
        }
    }
}
