/*
 * Converts platform task DTOs into REST task models. From copies scalar fields and normalizes
 * finish time and duration. It routes metadata, progress and result through the shared mapper on
 * VSAManagmentRestProvider, with fallbacks for raw JObject values and unmapped results.
 * TaskMetadataMapper builds task metadata from either metadata DTO type. Every public From returns
 * null for a null DTO.
 */
using System;
using Newtonsoft.Json.Linq;
using NLog;
using LanroLia.Common;
using LanroLia.Common.Command;
using LanroLia.Common.Data.Model.Mapper;
using LanroLia.Common.DTO;
using LanroLia.Platform.InterfaceProvider.VSAManagement.DTO.Adapters;
using LanroLia.Platform.Plugin.VSAManagement.DTO;
using Task = RENVITEC.InterfaceProvider.Rest.Api.Models.Task.Task;
using TaskMetadata = RENVITEC.InterfaceProvider.Rest.Api.Models.Task.TaskMetadata;
using TaskResult = RENVITEC.InterfaceProvider.Rest.Api.Models.Task.TaskResult;


namespace LanroLia.Platform.InterfaceProvider.VSAManagement.Adapters.Platform.TypeMappers
{
    public class TaskMapper : ModelDtoMapper
    {
        public Task From(DtoTask dtoTask)
        {
            if (dtoTask == null)
            {
                return null;
            }

            var dtoMetadata = new DtoVSACommandMetadata(dtoTask.Metadata);

            var taskResult = MapTaskResult(dtoTask.Result);
            // ParentTask and SubTasks are always left null, so the task carries no hierarchy.
            var task = new Task(dtoTask.Uid)
            {
                Name = dtoTask.Name,
                StartTime = dtoTask.StartTime,
                FinishTime = ConvertFinishTime(dtoTask.FinishTime),
                Duration = Math.Round(dtoTask.Duration.TotalSeconds, 2),
                Status = dtoTask.Status,
                IsCancellationRequested = dtoTask.IsCancellRequested,
                Metadata = dtoMetadata != null ? VSAManagmentRestProvider._componentsModelMapper.Map<TaskMetadata>(dtoMetadata) : null,
                Progress = GetProgress(dtoTask.ProgressData),
                Result = taskResult,
                ParentTask = null,
                SubTasks = null
            };

            return task;
        }

        /// <summary>
        /// Unwraps a CommandResponse's DtoOperationResult and maps it; the fallbacks run only when
        /// that mapping yields null for a non-null input.
        /// </summary>
        private TaskResult MapTaskResult(object result)
        {
            var dtoResult = (result as CommandResponse)
            ?.GetResult<DtoOperationResult>();

            TaskResult taskResult = VSAManagmentRestProvider._componentsModelMapper.Map<TaskResult>(dtoResult);

            if (taskResult == null && result != null)
            {
                // For anything that is not a CommandResponse the null-conditional yields null and
                // ?? true picks this branch, so only a CommandResponse reporting no failure skips
                // it.
                if ((result as CommandResponse)?.IsFailed() ?? true)
                {
                    taskResult = new TaskResult
                    {
                        StatusCode = 1,
                        Message = "Command failed due to unexpected error"
                    };
                    if (result is CommandResponse)
                    {
                        // A failed CommandResponse ends here with status code 1; a successful one
                        // whose result mapped to null falls through and ends as a Value wrapper
                        // holding the response itself.
                        return taskResult;
                    }
                }
                // For a result that is not a CommandResponse this runs even after the failure result
                // was set, so for a non-JObject result the failure is replaced by null and then by the
                // raw value wrapper.
                try
                {                    
                    taskResult = (result as JObject)?.ToObject<TaskResult>();
                }
                catch (Exception) { }
                if (taskResult == null)
                {
                    taskResult = new TaskResult()
                    {
                        Value = result
                    };
                }
            }
            return taskResult;
                    }

        /// <summary>
        /// Chooses by runtime type: DtoOperationProgress maps to EstimatedTaskProgress,
        /// DtoCommandProgress to TaskProgress, a JObject is deserialized, and anything else, null
        /// included, is returned unchanged.
        /// </summary>
        private static object GetProgress(object progress)
        {
            if (progress is DtoOperationProgress)
            {
                return VSAManagmentRestProvider._componentsModelMapper.Map<RENVITEC.InterfaceProvider.Rest.Api.Models.Task.EstimatedTaskProgress>(progress);
            }
            else if (progress is DtoCommandProgress)
            {
                return VSAManagmentRestProvider._componentsModelMapper.Map<RENVITEC.InterfaceProvider.Rest.Api.Models.Task.TaskProgress>(progress);
            }
            else if (progress is JObject)
            {
                return TryDeserializeProgress((JObject)progress);
            }
            return progress;
        }

        /// <summary>
        /// EstimatedTaskProgress is tried only if the TaskProgress conversion throws, and the
        /// JObject itself comes back if both throw.
        /// </summary>
        private static object TryDeserializeProgress(JObject progress)
        {
            try
            {
                var taskProgress = progress.ToObject<RENVITEC.InterfaceProvider.Rest.Api.Models.Task.TaskProgress>();
                return taskProgress;
            }
            catch (Exception)
            {
            }
            try
            {
                var estimatedProgress = progress.ToObject<RENVITEC.InterfaceProvider.Rest.Api.Models.Task.EstimatedTaskProgress>();
                return estimatedProgress;
            }
            catch (Exception)
            {
            }
            return progress;
        }

        /// <summary>
        /// Any time before DateTime.MinValue plus one day counts as unset, so a default DateTime,
        /// which equals MinValue, becomes null; later values pass through.
        /// </summary>
        private DateTime? ConvertFinishTime(DateTime finishTime)
        {
            if (finishTime < DateTime.MinValue.AddDays(1))
            {
                return null;
            }
            else
            {
                return finishTime;
            }
        }
    }


    public class TaskMetadataMapper : ModelDtoMapper
    {
        /// <summary>
        /// Copies only caller id, caller name, entity name and entity type; action, source, entity
        /// id and node fields keep their defaults.
        /// </summary>
        public TaskMetadata From(DtoCommandMetadata dtoMetadata)
        {
            if (dtoMetadata == null)
            {
                return null;
            }
            var dtoVSAMetadata = new DtoVSACommandMetadata(dtoMetadata);
            TaskMetadata metadata = new TaskMetadata()
            {
                CallerId = dtoVSAMetadata.CallerId,
                CallerName = dtoVSAMetadata.CallerName,
                EntityName = dtoVSAMetadata.EntityName,
                EntityType = dtoVSAMetadata.EntityType
            };
            return metadata;
        }

        /// <summary>
        /// Copies all nine fields, adding action type, source type, entity id, node name and node
        /// id to what the other overload sets.
        /// </summary>
        public TaskMetadata From(DtoVSACommandMetadata metadata)
        {
            if (metadata == null)
            {
                return null;
            }
            TaskMetadata result = new TaskMetadata()
            {
                CallerId = metadata.CallerId,
                CallerName = metadata.CallerName,
                ActionType = metadata.ActionType,
                SourceType = metadata.SourceType,
                EntityId = metadata.EntityId,
                EntityName = metadata.EntityName,
                EntityType = metadata.EntityType,
                NodeName = metadata.NodeName,
                NodeId = metadata.NodeId
            };
            return result;
        }
    }
}
