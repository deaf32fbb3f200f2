using System;
using LanroLia.Common.DTO;

namespace LanroLia.Common.Command;

/// <summary>
/// A command failed; holds the failed operation result when there is one.
/// </summary>
public class CommandExecutionException : Exception
{
    public DtoOperationResult OperationResult { get; }

    public CommandExecutionException(string message) : base(message)
    {
    }

    public CommandExecutionException(DtoOperationResult operationResult) : base(operationResult?.Message)
    {
        OperationResult = operationResult;
    }
}
