/*
 * Tracks a long operation as a sequence of stages, each with a position inside a range, and
 * derives a percent complete and a remaining-time estimate from them. Callers advance it with
 * ReportStageStart, which sets a new stage and resets the position, and with ReportStageProgress
 * or AddStageProgress, which set a new position. Each of these ends in Report, which restarts the
 * per-stage stopwatch and raises OnReport with event args built by the subclass. Stages are
 * compared by their numeric enum value and may only move forward, and positions may only move
 * upward. A rejected call is logged and returns false instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using LanroLia.Platform.Plugin.NirvanaSetupWizard.OperationProgress;
using LanroLia.Platform.Plugin.VSAManagement.OperationProgress;

namespace LanroLia.Platform.Plugin.NirvanaSetupWizard.OperationProgress
{
    public abstract class OperationProgress<TEventArgs>
        where TEventArgs : OperationProgressEventArgs
    {
        private static NLog.ILogger _logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Serialises AddStageProgress callers so that reading the position and writing the new one
        /// cannot interleave. The other reporting methods do not take this lock.
        /// </summary>
        private object _lock = new object();

        /// <summary>
        /// Restarted on every Report, so its Elapsed is the time since the last report, not since
        /// the stage began. TimeEstimated subtracts it from the current stage's remaining share.
        /// </summary>
        private Stopwatch _stageStopwatch = new Stopwatch();

        /// <summary>
        /// Expected duration of each stage, used only by TimeEstimated. The constructor stores a
        /// copy, so later changes to the caller's dictionary do not reach this object.
        /// </summary>
        public Dictionary<ProgressStage, TimeSpan> TimePerStage;

        public OperationProgress(Dictionary<ProgressStage, TimeSpan> timePerStage,
            bool startOnCreate = true)
        {
            // With startOnCreate the operation begins in the Started stage with the task stopwatch
            // running. Otherwise it stays at None, and the stopwatch is started by the first
            // ReportStageProgress or ReportStageStart.
            Stage = startOnCreate ? ProgressStage.OperationProgressStageStarted : ProgressStage.OperationProgressStageNone;
            if (startOnCreate)
            {
                TaskStopwatch = Stopwatch.StartNew();
            }

            TimePerStage = new Dictionary<ProgressStage, TimeSpan>(timePerStage);
        }

        /// <summary>
        /// Stays null until the first ReportStageStart. While it is null, PercentComplete stays at
        /// the stage's lower limit and the current stage adds nothing to TimeEstimated.
        /// </summary>
        public long? StageProgressRange { get; protected set; }

        public long StageProgressPosition { get; protected set; }

        public ProgressStage Stage { get; protected set; }

        public Stopwatch TaskStopwatch { get; protected set; }

        /// <summary>
        /// Adds the durations of all stages numerically after the current one to the current
        /// stage's duration scaled by the share of its range still ahead, minus the stage stopwatch
        /// time and clamped at zero. Example: a 60 s stage with range 100 at position 25 leaves 45
        /// s; 10 s on the stage stopwatch makes that 35 s, and a later 30 s stage brings the total
        /// to 65 s. Returns null when TimePerStage is empty.
        /// </summary>
        public virtual TimeSpan? TimeEstimated
        {
            get
            {
                TimeSpan? res = null;
                if (TimePerStage != null && TimePerStage.Count > 0)
                {
                    var stagesTimeEstimated = TimeSpan.Zero;
                    var currentStageTimeRemained = TimeSpan.Zero;

                    foreach (var item in TimePerStage)
                    {
                        if (StageProgressRange != null && item.Key == Stage)
                        {
                            currentStageTimeRemained = item.Value * ((StageProgressRange.Value - StageProgressPosition) / (double)StageProgressRange.Value);
                            currentStageTimeRemained = currentStageTimeRemained < _stageStopwatch.Elapsed ? TimeSpan.Zero : currentStageTimeRemained - _stageStopwatch.Elapsed;
                        }

                        if (item.Key > Stage)
                        {
                            stagesTimeEstimated = stagesTimeEstimated + item.Value;
                        }
                    }

                    res = stagesTimeEstimated + currentStageTimeRemained;

                    // round to seconds
                    if (res != null)
                    {
                        // Rebuilding the value from days, hours, minutes and seconds drops the
                        // fractional second, so 65.8 s becomes 65 s.
                        res = new TimeSpan(res.Value.Days, res.Value.Hours, res.Value.Minutes, res.Value.Seconds);
                    }
                }

                return res;
            }
        }

        /// <summary>
        /// Maps the position linearly into the stage's percent band from GetStageLimits. With no
        /// range or a zero range, it returns the lower limit. Example: Executing (1 to 97) at
        /// position 50 of 100 gives 1 + 50 * 96 / 100 = 49. The uint cast truncates any fraction.
        /// </summary>
        public virtual uint PercentComplete
        {
            get
            {
                uint lowLimit, hiLimit;
                GetStageLimits(Stage, out lowLimit, out hiLimit);

                return StageProgressRange == null || StageProgressRange == 0
                    ? lowLimit
                    : (uint)(lowLimit + StageProgressPosition * (double)(hiLimit - lowLimit) / StageProgressRange.Value);
            }
        }

        public event EventHandler<TEventArgs> OnReport;

        protected abstract TEventArgs GetEventArgs();

        /// <summary>
        /// Default percent bands. Any stage not listed here, including None and Started, maps to
        /// 0..0.
        /// </summary>
        protected virtual void GetStageLimits(ProgressStage stage, out uint lowLimit, out uint hiLimit)
        {
            switch (stage)
            {
                case ProgressStage.OperationProgressStagePreparing:
                    lowLimit = 0;
                    hiLimit = 1;
                    break;

                case ProgressStage.OperationProgressStageExecuting:
                    lowLimit = 1;
                    hiLimit = 97;
                    break;

                case ProgressStage.OperationProgressStageFinalizing:
                    lowLimit = 98;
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
        /// Report progress change
        /// </summary>
        /// <returns></returns>
        public virtual bool Report()
        {
            try
            {
                _logger.Info($"Reporting operation progress. Reported info: {this}");
                // Restarting the stage stopwatch here is what makes it measure time since the
                // previous report. On Finished, both stopwatches are stopped and the stage
                // stopwatch is reset to zero.
                _stageStopwatch.Restart();
                if(Stage == ProgressStage.OperationProgressStageFinished)
                {
                    TaskStopwatch?.Stop();
                    _stageStopwatch.Stop();
                    _stageStopwatch.Reset();
                }
                // An exception thrown by a handler, such as OperationProgressAdapter rejecting its
                // sender, is caught below. Report then logs it and returns false.
                OnReport?.Invoke(this, GetEventArgs());
                return true;
            }
            catch (Exception ex)
            {
                _logger.Error($"Failed to report. Error message: '{ex.Message}'.{Environment.NewLine} Operation progress: {this}");
                return false;
            }
        }

        /// <summary>
        /// Add progress position to the current value and report.
        /// Note: For internal use.
        /// </summary>
        /// <param name="stageProgressAdd"></param>
        /// <returns></returns>
        public virtual bool AddStageProgress(long stageProgressAdd = 0)
        {
            try
            {
                lock (_lock)
                {
                    long progressNewPosition = StageProgressPosition + stageProgressAdd;
                    return ReportStageProgress(progressNewPosition);
                }
            }
            catch (Exception ex)
            {
                _logger.Error($"Failed to report stage progress.{Environment.NewLine}Reported object: {this}. {Environment.NewLine}Parameter: stageProgressAdd: '{stageProgressAdd}'.{Environment.NewLine}Error message: '{ex.Message}'.");
                return false;
            }
        }

        /// <summary>
        /// Change progress position and report
        /// Note: For internal use.
        /// </summary>
        /// <param name="stageProgressPosition"></param>
        /// <returns></returns>
        public virtual bool ReportStageProgress(long stageProgressPosition = 0)
        {
            try
            {
                // Positions may only grow within a stage. A negative AddStageProgress increment
                // also ends here, and the exception is logged and turned into false.
                if (stageProgressPosition < StageProgressPosition)
                {
                    throw new Exception("Invalid stage progress position is received.");
                }

                if (TaskStopwatch == null)
                {
                    TaskStopwatch = Stopwatch.StartNew();
                }

                // A position past the range is clamped to it; for example, 130 with range 100
                // stores 100. With no range, any position is kept.
                StageProgressPosition = (StageProgressRange == null || stageProgressPosition <= StageProgressRange) ? stageProgressPosition : StageProgressRange.Value;

                // The result of Report is not passed on. This method returns true once the
                // position has been stored.
                Report();

                return true;
            }
            catch (Exception ex)
            {
                _logger.Error($"Failed to report stage progress.{Environment.NewLine}Reported object: {this}. {Environment.NewLine}Parameter: stageProgressPosition: '{stageProgressPosition}'.{Environment.NewLine}Error message: '{ex.Message}'.");
                return false;
            }
        }

        /// <summary>
        /// Change stage and report operation progress
        /// Note: For internal use.
        /// </summary>
        /// <param name="stage"></param>
        /// <param name="stageProgressRange"></param>
        /// <returns></returns>
        public virtual bool ReportStageStart(ProgressStage stage, long stageProgressRange = 100)
        {
            try
            {
                // Repeating the current stage or moving to a numerically lower one is rejected.
                if (stage <= Stage)
                {
                    throw new Exception("Invalid stage is received.");
                }

                if (TaskStopwatch == null)
                {
                    TaskStopwatch = Stopwatch.StartNew();
                }

                // The position is reset and the new range installed before Report, so the percent
                // reported is the new stage's lower limit.
                Stage = stage;
                StageProgressPosition = 0;
                StageProgressRange = stageProgressRange;

                Report();
                return true;
            }
            catch (Exception ex)
            {
                _logger.Error($"Failed to report stage progress.{Environment.NewLine}Reported object: {this}. {Environment.NewLine}Parameter: stage: '{stage:G}', stageProgressRange: {stageProgressRange} .{Environment.NewLine}Error message: '{ex.Message}'.");
                return false;
            }
        }

        public override string ToString()
        {
            return $"Stage: {Stage:g}. Stage Progress Position: '{StageProgressPosition}'. Stage Progress Range: '{StageProgressRange}'. Percent completed: {PercentComplete}.";
        }
    }

    public class OperationProgress : OperationProgress<OperationProgressEventArgs>
    {
        public OperationProgress(Dictionary<ProgressStage, TimeSpan> timePerStage,
            bool startOnCreate = true)
            : base(timePerStage, startOnCreate)
        {
        }

        protected override OperationProgressEventArgs GetEventArgs()
        {
            return new OperationProgressEventArgs(this);
        }
    }
}
