using System;
using System.Threading;
using LanroLia.Common.Task;

namespace LanroLia.Common.Command
{
    /// <summary>
    /// What a command runs with: its metadata, the cancellation token and the progress sink.
    /// </summary>
    public interface ICommandContext
    {
        ICommandMetadata Metadata { get; }

        CancellationToken CancelToken { get; }

        IProgress<ITaskProgress> TaskProgress { get; }
    }

    /// <summary>
    /// The context a plugin command handler gets as its last argument.
    /// </summary>
    public interface ICommandExecutionContext
    {
        ICommandMetadata Metadata { get; }

        CancellationToken CancelToken { get; }

        IProgress<ITaskProgress> TaskProgress { get; }
    }

    public class CommandContext : ICommandContext, ICommandExecutionContext
    {
        public CommandContext(CancellationToken cancelToken, IProgress<ITaskProgress> taskProgress, ICommandMetadata metadata)
        {
            CancelToken = cancelToken;
            TaskProgress = taskProgress;
            Metadata = metadata;
        }

        public ICommandMetadata Metadata { get; }

        public CancellationToken CancelToken { get; }

        public IProgress<ITaskProgress> TaskProgress { get; }
    }

    public static class CommandContextExtensions
    {
        /// <summary>
        /// Reports the step of the running command to its progress sink.
        /// </summary>
        public static void Report(this ICommandContext context, string currentOperation, int step)
        {
            context?.TaskProgress?.Report(new CommandProgress(currentOperation: currentOperation, step: step));
        }
    }
}
