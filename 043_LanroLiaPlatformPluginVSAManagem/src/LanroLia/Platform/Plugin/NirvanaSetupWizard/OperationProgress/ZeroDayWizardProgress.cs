/*
 * Specialises OperationProgress for the setup wizard with its own percent band for each wizard
 * stage. It starts a stage by returning a command context whose progress sink feeds that stage's
 * command progress back into this object. The context reuses the cancellation token and metadata
 * of the shared command context, so only progress reporting differs per stage.
 */
using System;
using System.Collections.Generic;
using LanroLia.Platform.Plugin.VSAManagement.OperationProgress;
using LanroLia.Common.Command;

namespace LanroLia.Platform.Plugin.NirvanaSetupWizard.OperationProgress
{
    public class ZeroDayWizardProgress : OperationProgress
    {
        ICommandExecutionContext _cmdCommonContext;

        public ZeroDayWizardProgress(
            ICommandExecutionContext cmdCommonContext,
            Dictionary<ProgressStage, TimeSpan> timePerStage,
            bool startOnCreate = true)
            : base(timePerStage, startOnCreate)
        {
            _cmdCommonContext = cmdCommonContext;
        }

        /// <summary>
        /// Bands are Preparing 0-1, password change 10-50, pool 50-90, virtual volume 90-95,
        /// finalizing 95-99 and finished 100. Any other stage, including Started, gets 0..0.
        /// </summary>
        protected override void GetStageLimits(ProgressStage stage, out uint lowLimit, out uint hiLimit)
        {
            switch (stage)
            {
                case ProgressStage.OperationProgressStagePreparing:

                    lowLimit = 0;
                    hiLimit = 1;
                    break;

                case ProgressStage.OperationProgressStageChangeUserPassword:
                    lowLimit = 10;
                    hiLimit = 50;
                    break;

                case ProgressStage.OperationProgressStageCreatePool:
                    lowLimit = 50;
                    hiLimit = 90;
                    break;

                case ProgressStage.OperationProgressStageCreateVirtualVolume:
                    lowLimit = 90;
                    hiLimit = 95;
                    break;

                case ProgressStage.OperationProgressStageFinalizing:
                    lowLimit = 95;
                    hiLimit = 99;
                    break;

                case ProgressStage.OperationProgressStageFinished:
                    lowLimit = 100;
                    hiLimit = 100;
                    break;

                default:
                    lowLimit = 0;
                    hiLimit = 0;
                    break;
            }
        }

        /// <summary>
        /// This is an overload next to the base ReportStageStart, not an override. As with the
        /// base, stages must be started in increasing enum order.
        /// </summary>
        public ICommandContext ReportStageStart(ProgressStage stage)
        {
            uint lowLimit, hiLimit;
            GetStageLimits(stage, out lowLimit, out hiLimit);

            ProgressTaskAdapter progressAdapter = new ProgressTaskAdapter(stage, this, lowLimit, hiLimit);
            CommandContext context = new CommandContext(_cmdCommonContext.CancelToken, progressAdapter, _cmdCommonContext.Metadata); // share context values

            // The stage's lower limit is passed to the base as the stage progress range.
            base.ReportStageStart(stage, lowLimit);

            return context;
        }
    }
}
