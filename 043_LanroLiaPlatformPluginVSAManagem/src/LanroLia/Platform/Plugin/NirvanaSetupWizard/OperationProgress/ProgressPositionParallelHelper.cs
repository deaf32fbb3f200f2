/*
 * Lets several concurrent workers report absolute positions for one stage. Each position is turned
 * into the increment since the last accepted position and passed to
 * OperationProgress.AddStageProgress. A position below the last accepted one or above the maximum
 * is logged and rejected with false.
 */
using System;

namespace LanroLia.Platform.Plugin.NirvanaSetupWizard.OperationProgress
{
    /// <summary>
    /// Helper class, does same job as OperationProgress, but works correctly with parallel tasks (message sending).
    /// </summary>
    internal class ProgressPositionParallelHelper
    {
        private static NLog.ILogger _logger = NLog.LogManager.GetCurrentClassLogger();

        private OperationProgress _operationProgress;
        private long _previousProgressPosition;
        private readonly long _maxProgressPosition;
        private readonly object _positionLock = new object();

        public ProgressPositionParallelHelper(OperationProgress operationProgress, long maxProgressPosition)
        {
            _previousProgressPosition = 0;
            _operationProgress = operationProgress;
            _maxProgressPosition = maxProgressPosition;
        }


        public bool Report(long reportPosition)
        {
            if (_operationProgress == null)
            {
                _logger.Warn("Failed to report stage progress. OperetionProgress is null.");
                return false;
            }

            long diffPositions;
            // The comparison and the update of the previous position happen under one lock, so two
            // workers cannot compute overlapping increments. The AddStageProgress call stays
            // outside the lock and relies on that method's own lock.
            lock (_positionLock)
            {
                if (reportPosition < _previousProgressPosition)
                {
                    _logger.Error($"Failed to report stage progress. Reported position less than previous.{Environment.NewLine}Reported position: {reportPosition}, previous position: {_previousProgressPosition}.");
                    return false;
                }

                if (reportPosition > _maxProgressPosition)
                {
                    _logger.Warn($"Failed to report stage progress. Reported position more than maximum position.{Environment.NewLine}Reported position: {reportPosition}, previous position: {_previousProgressPosition},  max position: {_maxProgressPosition}.");
                    return false;
                }

                // Example: with a previous position of 30, reporting 45 gives an increment of 15
                // and stores 45. Reporting 45 again gives 0 and still triggers a report.
                diffPositions = reportPosition - _previousProgressPosition;
                _previousProgressPosition = reportPosition;
            }

            return _operationProgress.AddStageProgress(diffPositions);
        }
    }
}
