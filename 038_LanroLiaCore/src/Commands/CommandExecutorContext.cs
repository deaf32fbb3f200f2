using System;
using System.Threading;
using LanroLia.Common.Command;
using LanroLia.Common.Task;

namespace LanroLia.Core.Commands
{
    /// <summary>
    /// The execution context handed to a command handler: the caller's metadata, the cancellation token and
    /// the progress sink of the task it runs in.
    /// </summary>
    public class CommandExecutorContext : ICommandExecutionContext
    {
        public CommandExecutorContext(ICommandMetadata metadata, CancellationToken cancelToken, IProgress<ITaskProgress> taskProgress)
        {
            Metadata = metadata;
            CancelToken = cancelToken;
            TaskProgress = taskProgress ?? new Progress<ITaskProgress>();
        }

        public ICommandMetadata Metadata { get; }

        public CancellationToken CancelToken { get; }

        public IProgress<ITaskProgress> TaskProgress { get; }
    }
}
