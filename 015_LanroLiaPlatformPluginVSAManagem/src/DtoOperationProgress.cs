using System;
using System.Diagnostics;
using LanroLia.DTO;

namespace LanroLia.Platform.Plugin.VSAManagement.DTO
{
    /// <summary>
    /// Прогресс выполнения операции.
    /// </summary>
    public class DtoOperationProgress : DtoBase
    {
        /// <summary>
        /// Текущий этап выполнения операции.
        /// </summary>
        public DtoProgressStage Stage;
        /// <summary>
        /// Процент выполнения операции.
        /// </summary>
        public uint PercentComplete;
        /// <summary>
        /// Для оценки суммарного времени выполнения задачи и оставшегося времени выполнения.
        /// </summary>
        public Stopwatch TaskStopwatch;
        /// <summary>
        /// Оценка посчитанного по кумулятивному алгоритму суммарного времени выполнения задачи.
        /// </summary>
        public TimeSpan? TimeEstimated;
    }
}
