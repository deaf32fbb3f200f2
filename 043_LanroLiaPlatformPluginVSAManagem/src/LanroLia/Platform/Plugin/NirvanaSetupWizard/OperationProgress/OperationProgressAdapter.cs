/*
 * Forwards every report of one OperationProgress to the command execution context's TaskProgress,
 * wrapping the event args in an OperationProgressDtoProvider. It also translates internal progress
 * stages to their DTO counterparts. The subscription is made in the constructor, so reports raised
 * before the adapter exists are not forwarded.
 */
using System;
using LanroLia.Platform.Plugin.VSAManagement.DTO;
using LanroLia.Platform.Plugin.VSAManagement.OperationProgress;
using LanroLia.Common.Command;

namespace LanroLia.Platform.Plugin.NirvanaSetupWizard.OperationProgress
{
    internal class OperationProgressAdapter
    {
        public const string INVALID_SENDER_CAST_MESSAGE = "Invalid event sender received.";

        private ICommandExecutionContext _context;

        public OperationProgressAdapter(
            ICommandExecutionContext context,
            OperationProgress progress)
        {
            _context = context;

            // The handler runs inside the try block of OperationProgress.Report. Any exception it
            // throws is therefore logged there and makes Report return false.
            progress.OnReport += ProgressReport;
        }

        /// <summary>
        /// Maps each ProgressStage to the DTO value of the same name. Any value without a case here
        /// falls through to NotImplementedException.
        /// </summary>
        public static DtoProgressStage From(ProgressStage progressStage)
        {
            switch (progressStage)
            {
                case ProgressStage.OperationProgressStageNone:
                    return DtoProgressStage.OperationProgressStageNone;
                case ProgressStage.OperationProgressStageStarted:
                    return DtoProgressStage.OperationProgressStageStarted;
                case ProgressStage.OperationProgressStagePreparing:
                    return DtoProgressStage.OperationProgressStagePreparing;
                case ProgressStage.OperationProgressStageExecuting:
                    return DtoProgressStage.OperationProgressStageExecuting;
                case ProgressStage.OperationProgressStageFinalizing:
                    return DtoProgressStage.OperationProgressStageFinalizing;
                case ProgressStage.OperationProgressStageFinished:
                    return DtoProgressStage.OperationProgressStageFinished;
                case ProgressStage.OperationProgressStageCreatePool:
                    return DtoProgressStage.OperationProgressStageCreatePool;
                case ProgressStage.OperationProgressStageCreateVirtualVolume:
                    return DtoProgressStage.OperationProgressStageCreateVirtualVolume;
                case ProgressStage.OperationProgressStageChangeUserPassword:
                    return DtoProgressStage.OperationProgressStageChangeUserPassword;
                case ProgressStage.OperationProgressStageCreatePrivilegedUser:
                    return DtoProgressStage.OperationProgressStageCreatePrivilegedUser;
                case ProgressStage.OperationProgressStageEditPrivilegedUser:
                    return DtoProgressStage.OperationProgressStageEditPrivilegedUser;
                case ProgressStage.OperationProgressStageChangeTimeZoneSettings:
                    return DtoProgressStage.OperationProgressStageChangeTimeZoneSettings;
                case ProgressStage.OperationProgressStageChangeHostNetworkSettings:
                    return DtoProgressStage.OperationProgressStageChangeHostNetworkSettings;
            }

            throw new NotImplementedException();
        }

        private void ProgressReport(object sender, OperationProgressEventArgs eventArgs)
        {
            // The sender is the object raising OnReport. Subclasses such as ZeroDayWizardProgress
            // pass this check, while any other sender causes InvalidCastException.
            if (!(sender is OperationProgress))
            {
                throw new InvalidCastException(INVALID_SENDER_CAST_MESSAGE);
            }

            // A new DTO provider is built for every report, from the event args rather than from
            // the sender.
            _context.TaskProgress.Report(new OperationProgressDtoProvider(eventArgs));
        }
    }
}
