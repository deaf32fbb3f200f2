/*
 * Adapts an operation-progress event into the task-progress model. The constructor stores the
 * event arguments and copies their percentage into the inherited progress value. The class reports
 * that it supports DTO progress, and GetDtoProgress builds a DTO from the stored arguments on
 * request.
 */
using LanroLia.Common.Task;
using LanroLia.DTO;
using LanroLia.Platform.Plugin.VSAManagement.DTO;
using LanroLia.Platform.Plugin.VSAManagement.OperationProgress;

namespace LanroLia.Platform.Plugin.NirvanaSetupWizard.OperationProgress
{
    internal class OperationProgressDtoProvider : TaskProgress
    {
        private OperationProgressEventArgs _operationProgressEventArgs;

        public OperationProgressDtoProvider(OperationProgressEventArgs operationProgressEventArgs)
        {
            _operationProgressEventArgs = operationProgressEventArgs;
            _value = _operationProgressEventArgs.PercentComplete;
        }

        public override DtoBase GetDtoProgress()
        {
            // Each call builds a new DTO from the stored arguments. The stage goes through
            // OperationProgressAdapter, and the other fields are passed straight through.
            return new DtoOperationProgress
            {
                PercentComplete = _operationProgressEventArgs.PercentComplete,
                Stage = OperationProgressAdapter.From(_operationProgressEventArgs.Stage),
                TaskStopwatch = _operationProgressEventArgs.TaskStopwatch,
                TimeEstimated = _operationProgressEventArgs.TimeEstimated,
            };
        }

        /// <summary>
        /// Returning true tells callers that GetDtoProgress can be used for this instance.
        /// </summary>
        public override bool DoesSupportDtoProgress()
        {
            return true;
        }
    }
}
