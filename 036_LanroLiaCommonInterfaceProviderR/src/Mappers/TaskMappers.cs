/*
 * Turns platform tasks, their results and their progress into the REST task models.
 * ModelDtoMapper.From picks each mapper's From method by its parameter type. TaskMapper passes
 * nested result and progress objects back to Context.Map, so it must be bound through BindContext
 * to a context that can map them.
 */
using LanroLia.Common.Command;
using LanroLia.Common.Data.Model.Mapper;
using LanroLia.Common.DTO;
using LanroLia.Common.InterfaceProvider.Rest.Model;
using LanroLia.Common.Task;

namespace LanroLia.Common.InterfaceProvider.Rest.Mappers
{
    /// <summary>
    /// Platform task to its REST model; the result and progress go through the other task mappers.
    /// </summary>
    public class TaskMapper : ModelDtoMapper
    {
        public TaskModel From(DtoTask dtoTask)
        {
            if (dtoTask == null)
            {
                return null;
            }
            // A CommandResponse is unwrapped first; when that gives null, or Result is not a
            // CommandResponse, Result itself is tried as a DtoOperationResult.
            var operationResult = (dtoTask.Result as CommandResponse)?.GetResult<DtoOperationResult>() ?? dtoTask.Result as DtoOperationResult;
            // FinishTime stays null until the task completes; Duration is rounded to two decimals,
            // e.g. 12.346 s gives 12.35. Progress and Result that are not of a mappable type pass
            // through unchanged.
            return new TaskModel(dtoTask.Uid)
            {
                Name = dtoTask.Name,
                Status = dtoTask.Status,
                StartTime = dtoTask.StartTime,
                FinishTime = dtoTask.IsCompleted() ? dtoTask.FinishTime : null,
                Duration = System.Math.Round(dtoTask.Duration.TotalSeconds, 2),
                IsCancellationRequested = dtoTask.IsCancellRequested,
                Progress = dtoTask.ProgressData is ITaskProgress progress ? Context.Map<TaskProgressModel>(progress) : dtoTask.ProgressData,
                Result = operationResult != null ? Context.Map<TaskResultModel>(operationResult) : dtoTask.Result
            };
        }
    }

    public class TaskResultMapper : ModelDtoMapper
    {
        public TaskResultModel From(DtoOperationResult operationResult)
        {
            return operationResult == null ? null : new TaskResultModel
            {
                StatusCode = operationResult.StatusCode,
                Message = operationResult.Message,
                DetailedMessage = operationResult.DetailedMessage
            };
        }
    }

    public class TaskProgressMapper : ModelDtoMapper
    {
        public TaskProgressModel From(ITaskProgress progress)
        {
            // CurrentOperation is set only for a CommandProgress and stays null for other progress
            // kinds.
            return progress == null ? null : new TaskProgressModel
            {
                Percent = progress.Value,
                CurrentOperation = (progress as CommandProgress)?.CurrentOperation
            };
        }
    }

    public class TaskLogMapper : ModelDtoMapper
    {
        public TaskLogModel From(DtoTask dtoTask)
        {
            // Time is the finish time once the task has completed, otherwise the start time.
            return dtoTask == null ? null : new TaskLogModel
            {
                TaskId = dtoTask.Uid,
                Name = dtoTask.Name,
                Status = dtoTask.Status,
                Time = dtoTask.IsCompleted() ? dtoTask.FinishTime : dtoTask.StartTime
            };
        }
    }
}
