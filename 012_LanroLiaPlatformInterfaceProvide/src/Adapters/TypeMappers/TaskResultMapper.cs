/*
 * Converts a DtoOperationResult into a TaskResult. It copies the message, status code and detailed
 * message, and picks how Value becomes a model. A referenced or plain value goes through the
 * components mapper, a container is unwrapped to its inner value, and a list is mapped item by
 * item. A value with no map falls back to the DTO itself.
 */
using LanroLia.Common.Data.Model;
using LanroLia.Common.Data.Model.Mapper;
using LanroLia.Common.DTO;
using LanroLia.DTO;
using System.Linq;
using RENVITEC.InterfaceProvider.Rest.Api.Models.Task;

namespace LanroLia.Platform.InterfaceProvider.VSAManagement.Adapters.TypeMappers;

public class TaskResultMapper : ModelDtoMapper
{
    public TaskResult From(DtoOperationResult operationResult)
    {
        object value = null;

        if (operationResult == null)
        {
            return null;
        }
        // ReturnReference is checked first, so a container or list carrying this flag is mapped
        // whole instead of being unwrapped.
        if (operationResult.ReturnReference)
        {
            value = MapToModel(operationResult.Value);
        }
        else if (operationResult.Value is DtoContainer dtoContainer)
        {
            value = dtoContainer?.Value;
        }
        else if (operationResult.Value is DtoList listResult)
        {
            value = MapFromDtoList(listResult);
        }
        else
        {
            value = MapToModel(operationResult.Value);
        }

        return new TaskResult
        {
            Message = operationResult.Message,
            StatusCode = (ulong)operationResult.StatusCode,
            DetailedMessage = operationResult.DetailedMessage,
            Value = value,
        };
    }

    /// <summary>
    /// The value as its model object; a value with no model map stays as it is, as the list's
    /// items do.
    /// </summary>
    private static object MapToModel(object dto)
    {
        try
        {
            return VSAManagmentRestProvider._componentsModelMapper.MapToModel(dto);
        }
        catch (MapperNotFoundException)
        {
            return dto;
        }
    }

    private object MapFromDtoList(DtoList listResult)
    {
        var dtoContainers = listResult.GetItems<DtoContainer>().ToList();
        // When the list holds no DtoContainer items, the original DtoList is returned unmapped.
        if (dtoContainers.Any())
        {
            try
            {
                return dtoContainers.Select(p => VSAManagmentRestProvider._componentsModelMapper.MapToModel(p.Value)).ToList();
            }
            catch
            {
                // If mapping any item throws, the containers themselves are returned instead of a
                // partly mapped list.
                return  dtoContainers;
            }
        }
        else
        {
            return listResult;
        }
    }
}
