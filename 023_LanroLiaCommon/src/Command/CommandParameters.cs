using LanroLia.Common.Task;

namespace LanroLia.Common.Command
{
    /// <summary>
    /// How a command runs: at once (Synchronous), at once and one at a time (Serial), or as a task (Asynchronous).
    /// </summary>
    public enum CommandExecutionType
    {
        Synchronous,
        Serial,
        Asynchronous,
        // Names the VSA REST provider (012) sends; each runs as the kind it stands for (Execute: its file-share
        // jobs, which it answers as tasks).
        Execute = Asynchronous,
        Quick = Synchronous,
        CachedOrExecute = Synchronous,
        SynchronousForTask = Synchronous,
        Async = Asynchronous,
        IrpProcessorInExternalProcess = Asynchronous
    }

    public interface ICommandParameters
    {
        CommandExecutionType ExecutionType { get; }

        TaskType TaskType { get; }

        ICommandMetadata Metadata { get; }

        /// <summary>
        /// The handler's arguments, bound by position.
        /// </summary>
        object[] Args { get; }
    }

    public class CommandParameters : ICommandParameters
    {
        private CommandParameters(CommandExecutionType executionType, TaskType taskType, ICommandMetadata metadata, object[] args)
        {
            ExecutionType = executionType;
            TaskType = taskType;
            Metadata = metadata;
            Args = args ?? new object[0];
        }

        public CommandExecutionType ExecutionType { get; }

        public TaskType TaskType { get; }

        public ICommandMetadata Metadata { get; }

        public object[] Args { get; }

        public static CommandParameters Create(ICommandMetadata metadata, params object[] args)
        {
            return new CommandParameters(CommandExecutionType.Synchronous, TaskType.Internal, metadata, args);
        }

        public static CommandParameters Create(CommandExecutionType executionType, ICommandMetadata metadata, params object[] args)
        {
            return new CommandParameters(executionType, TaskType.Internal, metadata, args);
        }

        public static CommandParameters Create(CommandExecutionType executionType, TaskType taskType, ICommandMetadata metadata, params object[] args)
        {
            return new CommandParameters(executionType, taskType, metadata, args);
        }
    }
}
