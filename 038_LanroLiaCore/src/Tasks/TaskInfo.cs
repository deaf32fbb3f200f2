/*
 * Holds the mutable record of one task: fixed id, timing, naming, caller, parent, outcome and
 * status. Fill copies creation parameters in and returns the same instance, so it can be chained
 * after the constructor.
 */
using LanroLia.Common.Command;
using LanroLia.Common.DTO;
using LanroLia.Common.Task;
using System;
using System.Threading.Tasks;
using TaskStatus = LanroLia.Common.Task.TaskStatus;

namespace LanroLia.Core.Tasks
{
  public class TaskInfo
  {
    public readonly TaskID Id;

    public DateTime StartTime;
    public DateTime FinishTime;

    public string Description;
    public string Name;

    public object UserData;

    public CallerId CallerId;

    public TaskID ParentTask;

    public Exception Exception = null;

    public TaskType Type;
    public TaskStatus Status = TaskStatus.Created;

    public CommandResponse Result;

    public ICommandMetadata CommandMetadata = null;

    public TaskInfo(TaskID id)
    {
      Id = id;
    }

    /// <summary>
    /// With null parameters only the status is reset; the copied fields keep whatever values they
    /// already had.
    /// </summary>
    public TaskInfo Fill(TaskCreationParams fromCreationParams)
    {
      if (fromCreationParams!=null)
      {
        Name = fromCreationParams.TaskName;
        Description = fromCreationParams.TaskDescription;
        UserData = fromCreationParams.UserData;
        CommandMetadata = fromCreationParams.Metadata;
        Type = fromCreationParams.TaskType;
      }

      // Runs even for null input, so a refill always puts the task back to Created.
      Status = TaskStatus.Created;
      return this;
    }
  }
}
