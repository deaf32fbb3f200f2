/*
 * Exception for a failed command that also carries the command result's value when that value is a
 * DtoBase.
 */
using LanroLia.Common.DTO;
using LanroLia.DTO;

namespace LanroLia.Common.Command;

/// <summary>
/// Исключение в результате выполнения команды приложения.
/// </summary>
public class CommandResultExecutionException : CommandExecutionException
{
    public DtoBase? ResultValue { get; set; }
    public CommandResultExecutionException(string message) : base(message)
    {
    }

    public CommandResultExecutionException(DtoOperationResult commandResult) : base(commandResult)
    {
        // If Value is null or not a DtoBase, the `as` cast leaves ResultValue null instead of
        // throwing.
        ResultValue = commandResult.Value as DtoBase;
    }
}
