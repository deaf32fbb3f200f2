/*
 * Holds a job's repeat mode and its period, both fixed at construction and read by the scheduler
 * after each run.
 */
using System;
using JobScheduler.Enums;

namespace JobScheduler
{
    public class ExecutionConfig
    {
        public ExecutionType ExecutionType { get; }
        public TimeSpan Period { get; }

        public ExecutionConfig(ExecutionType executionType, TimeSpan period)
        {
            ExecutionType = executionType;
            Period = period;
        }
    }
}
