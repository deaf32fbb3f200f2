using LanroLia.Common.DTO;
using LanroLia.DTO;

namespace LanroLia.Common.Task
{
    /// <summary>
    /// A progress report of a task: a value and, where supported, a DTO describing it.
    /// </summary>
    public interface ITaskProgress
    {
        uint Value { get; }

        bool DoesSupportDtoProgress();

        DtoBase GetDtoProgress();
    }

    public class TaskProgress : ITaskProgress
    {
        protected uint _value;

        public TaskProgress()
        {
        }

        public TaskProgress(uint value)
        {
            _value = value;
        }

        public uint Value => _value;

        public virtual bool DoesSupportDtoProgress()
        {
            return false;
        }

        public virtual DtoBase GetDtoProgress()
        {
            return null;
        }
    }

    /// <summary>
    /// Progress of a command: percent complete, the current operation and the step reached.
    /// </summary>
    public class CommandProgress : TaskProgress
    {
        public CommandProgress(uint percentComplete = 0, string currentOperation = "", int step = 0) : base(percentComplete)
        {
            CurrentOperation = currentOperation;
            Step = step;
        }

        public string CurrentOperation { get; }

        public int Step { get; }

        public override bool DoesSupportDtoProgress()
        {
            return true;
        }

        public override DtoBase GetDtoProgress()
        {
            return new DtoCommandProgress { PercentComplete = Value, CurrentOperation = CurrentOperation, Step = Step };
        }
    }
}
